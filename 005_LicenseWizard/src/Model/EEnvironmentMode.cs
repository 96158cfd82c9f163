namespace LicenseWizard.Model
{
    /// <summary>
    /// Defines the operation mode of wizard.
    /// </summary>
    public enum EEnvironmentMode
    {
        /// <summary>
        /// The initial mode.
        /// </summary>
        eProjectOpening = -1,

        /// <summary>
        /// The mode of new project creation.
        /// </summary>
        eCreateProject,

        /// <summary>
        /// The mode of existing project opening.
        /// </summary>
        eOpenProject,

        /// <summary>
        /// The mode of replication.
        /// </summary>
        eReplication,

        /// <summary>
        /// The mode of dongle updating.
        /// </summary>
        eUpdate,

        /// <summary>
        /// The mode of files overprotecting.
        /// </summary>
        eOverProtect,

        /// <summary>
        /// The mode of the entire project copying.
        /// </summary>
        eCreateProjectCopy
    }
}
