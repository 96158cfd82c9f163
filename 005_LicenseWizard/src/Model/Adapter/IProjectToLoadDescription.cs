using System;

namespace LicenseWizard.Model.Adapter
{
    /// <summary>
    /// Provides the info about project file.
    /// </summary>
    public interface IProjectToLoadDescription
    {
        /// <summary>
        /// Gets the full project route.
        /// </summary>
        string Route { get; }

        /// <summary>
        /// Gets the project name.
        /// </summary>
        string NameClear { get; }

        /// <summary>
        /// Gets the project creation date.
        /// </summary>
        DateTime CreationDate { get; }

        /// <summary>
        /// Gets information about the existence of the project file.
        /// </summary>
        /// <returns>True if the file exists; otherwise, false.</returns>
        bool Exists();
    }
}
