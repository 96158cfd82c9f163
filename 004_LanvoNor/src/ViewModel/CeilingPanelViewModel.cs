/*
 * Top-panel commands. Two of them open fixed web addresses through Process.Start. The third shows
 * the about dialog modally over the main window and flags the main view model as having a modal
 * window open for as long as the dialog stays up.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using LanvoNor.View;
using LanvoNor.ViewModel.Helpers;

namespace LanvoNor.ViewModel
{
    internal class CeilingPanelViewModel : ViewModelBase
    {
        public ICommand OpenDocumentationCommand
        {
            get
            {
                // The address is passed as FileName, so the shell has to open it with the system's
                // handler; the working directory is the folder holding this assembly. A new
                // command object is built on every read.
                return new GeneralCommand(o=> {
                    string urlPath="http://developer.vendor.example/";
                    var proc=new Process{
                        StartInfo={
                            FileName=urlPath,
                            WorkingDirectory=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                            WindowStyle=ProcessWindowStyle.Normal
                        }
                    };
                    proc.Start();
                });
            }
        }

        public ICommand OpenSupportCommand
        {
            get
            {
                return new GeneralCommand(o=> {
                    string urlPath="http://www.vendor.example/support/";
                    var proc=new Process{
                        StartInfo={
                            FileName=urlPath,
                            WorkingDirectory=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                            WindowStyle=ProcessWindowStyle.Normal
                        }
                    };
                    proc.Start();
                });
            }
        }

        public ICommand ShowAboutCommand
        {
            get
            {
                // Mirrors the settings command of the bottom panel but builds AboutView with true.
                // The flag is cleared only after ShowDialog returns, and the main window's
                // DataContext has to be a LanvoNorViewModel for both assignments to work.
                return new GeneralCommand(o=>{
                    Window parentWindow=Application.Current.MainWindow;
                    (parentWindow.DataContext as LanvoNorViewModel).ModalWindowIsOpened=true;
                    var aboutWindow=new AboutView(true)
                    {
                        Owner = parentWindow,
                        WindowStartupLocation=WindowStartupLocation.CenterOwner
                    };
                    aboutWindow.ShowDialog();
                    (parentWindow.DataContext as LanvoNorViewModel).ModalWindowIsOpened=false;
                });
            }
        }
    }
}
