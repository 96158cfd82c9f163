/*
 * Shows a standard open-file dialog and returns the chosen files wrapped as FileBase objects.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace LicenseWizard.Model.Engine
{
    internal static class FileOpenDlgEngine
    {
        public static List<Option.FileBase> OpenFile(string title,string filter, string defaultRoute, string extension, bool multiselect)
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = filter, 
                Multiselect = multiselect, 
                DefaultExt = extension, 
                Title = title
            };

            // A non-empty default route presets the dialog's folder and file name from that path;
            // only an exact empty string skips this.
            if (defaultRoute != string.Empty)
            {
                Option.FileBase file = new Option.FileBase(defaultRoute);
                dlg.InitialDirectory = file.Dir;
                dlg.FileName = file.Name;
            }

            List<Option.FileBase> dlgFiles = new List<Option.FileBase>();

            // Cancelling or closing the dialog returns an empty list rather than null; with
            // multiselect off, FileNames holds the single choice.
            if (dlg.ShowDialog() == true)
                foreach(string name in dlg.FileNames)
                    dlgFiles.Add(new Option.FileBase(name));

            return dlgFiles;
        }
    }
}
