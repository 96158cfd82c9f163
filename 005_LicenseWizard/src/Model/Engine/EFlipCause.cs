namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Defines the reason for <see cref="FrameNavigatedEventHandler"/> event occurring.
    /// </summary>
    public enum EFlipCause
    {
        /// <summary>
        /// The flip back method called.
        /// </summary>
        eFlipBack,

        /// <summary>
        /// The flip next method called.
        /// </summary>
        eFlipNext,

        /// <summary>
        /// Knwon project was opened.
        /// </summary>
        eFlipExistingProjectOpened,

        /// <summary>
        /// Not empty project tempate was selected.
        /// </summary>
        eFlipProjectTemplateSelected,

        /// <summary>
        /// An empty project tempate was selected.
        /// </summary>
        eFlipEmptyProjectTemplateSelected,

        /// <summary>
        /// Additional licensing options page was opened.
        /// </summary>
        eFlipAdditionalLicensingOptions,

        /// <summary>
        /// Additional autoprotecting options page was opened.
        /// </summary>
        eFlipAdditionalProtectingOptions,

        /// <summary>
        /// Chenge message page was opened.
        /// </summary>
        eFlipChangeMessageText,

        /// <summary>
        /// Dongle general fields page was opened.
        /// </summary>
        eFlipDongleGeneralFields,

        /// <summary>
        /// The overprotect flipping.
        /// </summary>
        eFlipTaskOverProtect,

        /// <summary>
        /// The replication flipping.
        /// </summary>
        eFlipTaskReplication,

        /// <summary>
        /// The update dongle flipping.
        /// </summary>
        eFlipTaskUpdate,

        /// <summary>
        /// The create project copy flipping.
        /// </summary>
        eFlipTaskCreateCopy,

        /// <summary>
        /// The open or edit  project.
        /// </summary>
        eFlipTaskOpenEdit,

        /// <summary>
        /// Change licensing options page was opened.
        /// </summary>
        eFlipChangeLicensingOptions,
        
        /// <summary>
        /// A response waiting page was opened.
        /// </summary>
        eFlipSendNumberAnswer
    }
}
