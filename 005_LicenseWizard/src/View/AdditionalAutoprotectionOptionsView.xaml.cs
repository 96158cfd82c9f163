/*
 * Code-behind for a WPF user control; the constructor only loads the content its XAML defines.
 */
using System.Windows.Controls;

namespace LicenseWizard.View
{
    public partial class AdditionalAutoprotectionOptionsView : UserControl
    {
        public AdditionalAutoprotectionOptionsView()
        {
            InitializeComponent();
        }
    }
}
