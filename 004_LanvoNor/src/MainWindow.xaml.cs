/*
 * Creates the window's view model before loading the XAML, showing only the error message if that
 * fails, and asks the view model to save user settings while the window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LanvoNor.ViewModel;

namespace LanvoNor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            try
            {
                this.DataContext = new LanvoNorViewModel();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            LanvoNorViewModel viewModel = this.DataContext as LanvoNorViewModel;
            // The cast yields null when the constructor failed to create the view model, so
            // nothing is saved then.
            if (viewModel != null)
            {
                viewModel.SaveUserSettings();
            }
        }
    }
}
