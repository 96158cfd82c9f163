/*
 * Code-behind for the application select page that stops list selection while the view model
 * reports errors. Mouse presses are swallowed unless they land on a text block showing the add-app
 * or remove-app label, so those two actions stay usable. Selection-change events are also marked
 * handled in that state.
 */
using LicenseWizard.Properties;
using LicenseWizard.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace LicenseWizard.View
{
    public partial class ApplicationSelectPageView
    {
        public ApplicationSelectPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Блокировка событий выделения списка
        /// </summary>
        private void ListBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as ApplicationSelectPageViewModel;
            var currentTextBlock = e.MouseDevice.Target as TextBlock;
            // If DataContext is not this view model, or it has no errors, nothing is blocked.
            if (viewModel != null && viewModel.HasErrors)
            {
                if (currentTextBlock == null
                    || (Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_REMOVE_APP != currentTextBlock.Text
                        && Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_ADD_APP != currentTextBlock.Text))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Блокировка событий выделения списка
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as ApplicationSelectPageViewModel;
            if (viewModel != null && viewModel.HasErrors)
            {
                // Marking the routed event handled stops it bubbling to outer handlers; it does
                // not undo the selection itself.
                e.Handled = true;
            }
        }
    }
}
