using LicenseWizard.Model.Option;

namespace LicenseWizard.Model.Adapter
{
    /// <summary>
    /// Provides the properties needed to build a path to load protected assembly from available classes namespaces.
    /// </summary>
    public interface IObfuscatedAssemblyDescription : IOption
    {
        /// <summary>
        /// Gets the file name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the full file route.
        /// </summary>
        string Route { get; }
    }
}
