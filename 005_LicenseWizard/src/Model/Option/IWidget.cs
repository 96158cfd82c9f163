namespace LicenseWizard.Model.Option {
    /// <summary>
    /// Denotes the variable visibility for user interface.
    /// </summary>
    internal interface IWidget {
        /// <summary>
        /// Gets a value indicating that the variable must be visibile it the user interface.
        /// </summary>
        bool Visible { get; }
    }
}
