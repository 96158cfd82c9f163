using System.Windows.Controls;

namespace LanvoNor.View
{
  /// <summary>
  /// Interaction logic for BasementPanelView.xaml
  /// </summary>
  public partial class BasementPanelView : UserControl
  {
    /// <summary>
    /// No code-behind logic; the layout is all in XAML.
    /// </summary>
    public BasementPanelView()
    {
      InitializeComponent();
    }
  }
}
