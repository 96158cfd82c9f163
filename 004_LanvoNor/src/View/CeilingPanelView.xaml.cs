using System.Windows.Controls;

namespace LanvoNor.View
{
  /// <summary>
  /// Interaction logic for CeilingPanelView.xaml
  /// </summary>
  public partial class CeilingPanelView : UserControl
  {
    /// <summary>
    /// No code-behind logic; the layout is all in XAML.
    /// </summary>
    public CeilingPanelView()
    {
      InitializeComponent();
    }
  }
}
