namespace LicenseWizard.Model.Option
{/// <summary>
    /// Defines the dongle's operating instruction mode.
    /// </summary>
    public enum RCSOptionMode
    {
        /// <summary>
        /// The user defined mode.
        /// </summary>
        eUserDefined,

        /// <summary>
        /// Dongle operating instruction by the program data.
        /// </summary>
        eProgramData,

        /// <summary>
        /// Dongle operating instruction by the environment variable data.
        /// </summary>
        eEnvironmentVariable
    }
}
