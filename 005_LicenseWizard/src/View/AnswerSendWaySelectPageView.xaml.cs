/*
 * Code-behind for a WPF user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace LicenseWizard.View
{
    public partial class AnswerSendWaySelectPageView : UserControl
    {
        public AnswerSendWaySelectPageView()
        {
            InitializeComponent();
        }
    }
}
