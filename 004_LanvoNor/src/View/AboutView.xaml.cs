using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using LanvoNor.ViewModel;

namespace LanvoNor.View
{
  /// <summary>
  /// Interaction logic for AboutView.xaml
  /// </summary>
  public partial class AboutView : Window
  {
    public AboutView(bool openAboutTab = false)
    {
      InitializeComponent();
      var vm = new AboutViewModel();

      // Change open tab index accorging to the specified parameters
      // (before DataContext: SelectedTab raises no change, so the binding reads it only once)
      vm.SelectedTab = openAboutTab ? 1 : 0;

      DataContext = vm;
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      // Starting the URI through the shell opens it in the default handler; Handled stops WPF from
      // also navigating.
      Process.Start(new ProcessStartInfo(e.Uri.ToString()));
      e.Handled = true;
    }

    private void Hyperlink_RequestNavigateEMail(object sender, RequestNavigateEventArgs e)
    {
      // The hyperlink holds only the address, so the mailto scheme is prepended here.
      Process.Start(new ProcessStartInfo("mailto:" + e.Uri.ToString()));
      e.Handled = true;
    }
  }
}
