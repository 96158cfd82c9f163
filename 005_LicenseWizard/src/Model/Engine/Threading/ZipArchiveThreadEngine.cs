/*
 * Zips the server folder next to the given path into the archive route supplied by
 * FileServerZipProject, on a worker thread, and reports progress on each DotNetZip save event.
 */
using System;
using System.IO;
using Ionic.Zip;

using LicenseWizard.Properties;

using LicenseWizard.Model.Option;

namespace LicenseWizard.Model.Engine.Threading
{
    internal class ZipArchiveThreadEngine : ThreadEngineBase
    {
        protected override object EngineMethod( object parameters, IntPtr mainWindowHandle, uint messageNumber )
        {
            // Resets progress so that every run starts from zero.
            _progressStep = 0;
            
            string zipDirectoryPath = parameters as string;
            var zip = new ZipFile( new FileServerZipProject( zipDirectoryPath ).Route );
            zip.SaveProgress += SaveProgress;
            // The folder is the given path's directory plus the server folder name; the empty
            // second argument places its contents at the archive root.
            zip.AddDirectory( String.Format( "{0}{1}{2}", Path.GetDirectoryName( zipDirectoryPath ), Path.DirectorySeparatorChar, Resources.IDS_MODEL_PATH_SERVER ), String.Empty );
            zip.Save();

            return null;
        }

        private void SaveProgress( object sender, SaveProgressEventArgs e )
        {
            // Only the Saving_Completed event finalizes progress.
            ThreadProgressChanged( ZipProgressEventType.Saving_Completed == e.EventType );
        }

        protected override int CalculatePercentage( bool bFinalize = false )
        {
           // Each non-final step adds a fifth of the gap left to _maxPercent; with a maximum of
           // 100 the steps give 20, then 36, while finalization jumps straight to the maximum.
           _progressStep = bFinalize ? _maxPercent : _progressStep += ( ( _maxPercent - _progressStep ) / 5 );            
           return (int)_progressStep;
        }
    }
}
