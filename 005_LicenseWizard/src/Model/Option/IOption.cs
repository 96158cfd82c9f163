namespace LicenseWizard.Model.Option {
    /// <summary>
    /// Provides the interface of a protection option.
    /// </summary>
    public interface IOption {
        /// <summary>
        /// Provides the command line instructions of the option.
        /// </summary>
        /// <returns>Option instruction.</returns>
        string GetCommandLine();

        /// <summary>
        /// Gets or sets a value indicating that an option is being used.
        /// </summary>
        bool Used { get; set; }
    }
}
