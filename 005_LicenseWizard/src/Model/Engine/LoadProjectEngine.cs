/*
 * Loads a project file into the shared LicenseWizardModel singleton. LoadProjectFromFile checks
 * the file's format, its project marker comment and its version, then takes one of two paths.
 * Current-format files are deserialized and built directly. Old-format files are converted only
 * after the user confirms: their tags are normalized, they are deserialized into the old schema,
 * converted, and saved under the default project route. During loading the environment mode is
 * switched to project-opening and put back after the chosen path returns, and both paths end by
 * recording the route in user settings and the available-projects list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using System.Windows;

using LicenseWizard.Model.Option;

using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
    static class LoadProjectEngine
    {
        public static void LoadProjectFromFile( string projectRoute )
        {
            // check if the selected project file is VALID.
            if ( !XmlCheckLoadingEngine.IsThisProperFileFormat(projectRoute) )
                throw new Exception( string.Format( Properties.Resources.IDS_ENGINE_LOAD_PROJECT_BAD_FILE, projectRoute ) );

            // check if is a project file.
            if ( !XmlCheckLoadingEngine.IsThisProperFile( projectRoute, Properties.Resources.IDS_MODEL_FILE_PROJECT_COMMENT) )
                throw new Exception( string.Format( Properties.Resources.IDS_ENGINE_LOAD_PROJECT_UNSUPPORTED_FILE, projectRoute ) );

            // check the version of the project
            bool bOldStyle = true;
            // "ProjectVersion" is tried first; because of short-circuiting, "ProgrammVersion" is
            // checked only when that fails, so bOldStyle comes from whichever call ran last, and
            // the exception is thrown only when both checks fail.
            if ( !XmlCheckLoadingEngine.IsFileVersionCorrect( projectRoute, "ProjectVersion", out bOldStyle ) &&
                 !XmlCheckLoadingEngine.IsFileVersionCorrect( projectRoute, "ProgrammVersion", out bOldStyle ) )
                throw new Exception( string.Format( Properties.Resources.IDS_ENGINE_LOAD_PROJECT_WRONG_VERSION, projectRoute ) );

            // The previous mode is kept here so it can be restored once either load path has
            // returned.
            EEnvironmentMode appstate = Singleton<LicenseWizardModel>.Instance.CurrentEnvironmentMode;
            Singleton<LicenseWizardModel>.Instance.CurrentEnvironmentMode = EEnvironmentMode.eProjectOpening;

            // Check if we need to create the project from the old node style
            if ( bOldStyle )
            {                
                // ask if open to convert file
                if ( MessageBoxResult.OK == MessageBox.Show( string.Format( Properties.Resources.IDS_ENGINE_LOAD_PROJECT_CONVERT_OLD_PROJECT_MSG, new FileBase( projectRoute ).Name, DefaultProjectRouteEngine.GetDefaultProjectRoute() ), Properties.Resources.IDS_ENGINE_LOAD_PROJECT_CONVERT_OLD_PROJECT_CAPTION, MessageBoxButton.OKCancel, MessageBoxImage.Question ))
                {
                    // If the user cancels, nothing is loaded and the method still returns normally
                    // after restoring the mode.
                    CreateProjectOldVersion( projectRoute );
                }
            }
            else
            {                
                CreateProjectCurrentVersion( projectRoute );
            }

            Singleton<LicenseWizardModel>.Instance.CurrentEnvironmentMode = appstate;
        }


        #region Create project from file route

        /// <summary>
        /// Deserializes the current schema, builds the model project from it, then copies the new
        /// project's type into ProjectTemplate; that copy must follow CreateProject because it
        /// reads the freshly created Project.
        /// </summary>
        private static void CreateProjectCurrentVersion( string projectRoute )
        {
            // Deserialize the project
            LicenseWizard.Model.XmlPattern.XmlProject loadedProject = null;

            try
            {
                System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create( projectRoute );
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer( typeof( LicenseWizard.Model.XmlPattern.XmlProject ) );
                loadedProject = serializer.Deserialize( xmlReader ) as LicenseWizard.Model.XmlPattern.XmlProject;
                xmlReader.Close();
            }
            catch ( Exception )
            {                
                // Any reader or serializer failure is reported as a bad file, and the original
                // exception is not attached here.
                throw new Exception( string.Format( Properties.Resources.IDS_ENGINE_LOAD_PROJECT_BAD_FILE, projectRoute ) );
            }

            CreateProjectEngine.CreateProject( loadedProject, projectRoute );
            Singleton<LicenseWizardModel>.Instance.ProjectTemplate = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
            SaveProjectRouteSettings( projectRoute );            
        }

        /// <summary>
        /// Converts an old project. It normalizes the numbered tags, deserializes the old schema
        /// and checks network-license compatibility, then builds the project and loads mask
        /// determinants if needed. Finally it moves the project to the default route, creates its
        /// folder structure and saves it, so the next load takes the current-version path.
        /// </summary>
        private static void CreateProjectOldVersion( string projectRoute )
        {
            // Deserialize the project
            LicenseWizard.Model.XmlPattern.OldVersion.XmlOldProject loadedProject = null;
            try
            {
                System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create( RenameOldStyleTags( projectRoute ) );                
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer( typeof( LicenseWizard.Model.XmlPattern.OldVersion.XmlOldProject ) );
                loadedProject = serializer.Deserialize( xmlReader ) as LicenseWizard.Model.XmlPattern.OldVersion.XmlOldProject;
                xmlReader.Close();
            }
            catch ( Exception ex )
            {
                // Unlike the current-version path, this keeps the underlying error as the inner
                // exception.
                throw new Exception( string.Format( Properties.Resources.IDS_ENGINE_LOAD_PROJECT_BAD_FILE, projectRoute ), ex );
            }
            
            // Check if project is compatible with new GrdAPI 7.x
            if ( EDongleModelHelper.NetUsed( (EDongleModel)loadedProject.DongleData.DongleModel ) )
            {
                // This applies only to network-capable dongle models: a license that allows local
                // access but not remote access triggers the warning. Choosing Cancel aborts the
                // load with an exception, and choosing OK continues the conversion.
                if ( loadedProject.Licenses.Any( lic => (bool)lic.AccessModeLocal && !(bool)lic.AccessModeRemote ) &&                    
                     MessageBoxResult.Cancel == MessageBox.Show( Resources.IDS_ENGINE_LOAD_PROJECT_WARNING_NET_LOCAL_FORBIDDEN, Resources.IDS_ER_WARNING, MessageBoxButton.OKCancel ) )
                {
                    // Cannot create project
                    throw new Exception( Resources.IDS_ENGINE_LOAD_PROJECT_ERROR );
                }
            }

            CreateOldVersionProjectEngine.CreateProject( loadedProject, projectRoute );

            // Old-style mask determinants are loaded only for project types with MaskAuto set.
            if ( Singleton<LicenseWizardModel>.Instance.Project.ProjectType.MaskAuto )
            {
                LicenseWizard.Model.Engine.MaskEngine maskEngine = new MaskEngine();
                maskEngine.LoadOldVersionDeterminants();
            }

            // Complete the project
            Singleton<LicenseWizardModel>.Instance.Project.ProjectFile = new ProjectFile( DefaultProjectRouteEngine.GetDefaultProjectRoute() );
            // The project file is repointed to the default route first, so the folder structure
            // and the save below target the new location rather than the old file.
            ProjectPathStructureCreateEngine.CreateProjectPathStructure( null, Singleton<LicenseWizardModel>.Instance.Project.ProjectFile, Singleton<LicenseWizardModel>.Instance.Project.ProjectType.LocalProtection );
            Singleton<LicenseWizardModel>.Instance.ProjectTemplate = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;

            // Data is Converted. Finally save project and activate command to Save again the project avoiding to convert again.
            SaveProjectEngine.SaveProject( Singleton<LicenseWizardModel>.Instance.Project, false );
            // Records the converted project's route, not the original old-format file.
            SaveProjectRouteSettings( Singleton<LicenseWizardModel>.Instance.Project.ProjectRoute );
        }

        /// <summary>
        /// Reads the whole file and strips trailing digits from numbered names, so repeated
        /// elements share one name for the old-project serializer; for example
        /// "ApplicationLicense3" becomes "ApplicationLicense". The patterns apply to any match in
        /// the text, so "ProjectFile2" would also become "ProjectFile".
        /// </summary>
        private static Stream RenameOldStyleTags( string projectRoute )
        {
            StreamReader xmlFile = new StreamReader( projectRoute );
            string totalText = xmlFile.ReadToEnd();
            xmlFile.Close();

            // Rename license tags
            totalText = Regex.Replace( totalText, "ApplicationLicense\\d*", "ApplicationLicense" );

            // Rename obfuscator group tags
            totalText = Regex.Replace( totalText, "ObfuscatorGroup\\d*", "ObfuscatorGroup" );
            
            // Rename depedent tags
            totalText = Regex.Replace( totalText, "Dependent\\d*", "Dependent" );

            // Rename project files
            totalText = Regex.Replace( totalText, "File\\d*", "File" );

            // The text is re-encoded as UTF-16 bytes, without a byte order mark, and handed to
            // XmlReader as an in-memory stream.
            return new MemoryStream( Encoding.Unicode.GetBytes( totalText ) );
        }

        /// <summary>
        /// Reload fetches the stored settings before the latest-route value is changed and saved,
        /// and then the route is added to the available-projects list.
        /// </summary>
        private static void SaveProjectRouteSettings( string projectRoute )
        {
            // Save the latest project file
            LicenseWizard.Properties.Settings.Default.Reload();
            LicenseWizard.Properties.Settings.Default.LatestProjectFileRoute = projectRoute;            
            LicenseWizard.Properties.Settings.Default.Save();          
            LoadAvailableProjectsEngine.AddNewAvailableProject( new FileBase( projectRoute ) );
        }

        #endregion
    }
}
