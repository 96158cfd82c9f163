using System.Windows;
using System.Windows.Controls;

namespace LanvoNor.View
{
    /// <summary>
    /// Interaction logic for MainPanelView.xaml
    /// </summary>
    public partial class MainPanelView : UserControl
    {
        public MainPanelView()
        {
            InitializeComponent();
        }
    }
}
