namespace LicenseWizard.Model.Option {
    /// <summary>
    /// Provides the base interface for posible file options.
    /// </summary>
    internal interface IFileBase {
        /// <summary>
        /// Gets the full file route.
        /// </summary>
        string Route { get; }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the clear file name.
        /// </summary>
        string NameClear { get; }

        /// <summary>
        /// Gets the file extension.
        /// </summary>
        string Extension { get; }

        /// <summary>
        /// Gets the clear file extension.
        /// </summary>
        string ExtensionClear { get; }

        /// <summary>
        /// Gets a value indicating that the file exists in the file system.
        /// </summary>
        bool Exists();
    }
}
