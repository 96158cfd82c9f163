using System.Windows.Media.Imaging;

namespace LicenseWizard.Model.Adapter
{
    /// <summary>
    /// Provides the properties of a protection object type usined in the wizard pages as items presenterd for selection.
    /// </summary>
    public interface IProjectTypeDescription
    {
        /// <summary>
        /// Provides the protected type image.
        /// </summary>
        BitmapSource ProjectTypeImage { get; }

        /// <summary>
        /// Provides the protected type name.
        /// </summary>
        string ProjectTypeName { get; }

        /// <summary>
        /// Gets an information abount that this is no project data as it should be.
        /// </summary>
        bool IsEmpty { get; }
    }
}
