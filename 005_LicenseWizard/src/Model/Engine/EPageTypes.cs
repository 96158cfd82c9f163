namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Defined the existing page types.
    /// </summary>
    public enum EPageTypes
    {
        /// <summary>
        /// The start page.
        /// </summary>
        eStartPage,

        /// <summary>
        /// The project properties page.
        /// </summary>
        eProjectPropertiesPage,

        /// <summary>
        /// The route select page.
        /// </summary>
        eRouteSelectPage,

        /// <summary>
        /// The task select page.
        /// </summary>
        eTaskSelectPage,

        /// <summary>
        /// The dongle select page.
        /// </summary>
        eDongleSelectPage,

        /// <summary>
        /// The dongle general fields page.
        /// </summary>
        eDongleGeneralFieldsPage,

        /// <summary>
        /// The application select page.
        /// </summary>
        eApplicationSelectPage,

        /// <summary>
        /// The obfuscation page.
        /// </summary>
        eObfuscationPage,

        /// <summary>
        /// The update page.
        /// </summary>
        eUpdatePage,

        /// <summary>
        /// The replication page.
        /// </summary>
        eReplicationPage,

        /// <summary>
        /// The additional autoprotection otions page.
        /// </summary>
        eAdditionalAutoprotectionOptionsPage,

        /// <summary>
        /// The additional licensing options page.
        /// </summary>
        eAdditionalLicensingOptionsPage,

        /// <summary>
        /// The text change page.
        /// </summary>
        eMsgTextChange,

        /// <summary>
        /// The final page.
        /// </summary>
        eFinalPage,

        /// <summary>
        /// An answer send way selection page.
        /// </summary>
        eAnswerSendWaySelectPage,

        /// <summary>
        /// A response waiting page.
        /// </summary>
        eResponseWaitingPage
    }
}
