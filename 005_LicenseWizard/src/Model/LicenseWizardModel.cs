/*
 * Holds the wizard's shared state as one instance reached through Singleton<LicenseWizardModel>:
 * the current project, the environment mode, the found dongles, the chosen template and the worker
 * engine. Option classes read Instance.Project directly, so Project must be set before their
 * properties are evaluated.
 */
using LicenseWizard.Model.Engine;
using LicenseWizard.Model.Engine.Threading;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model
{
    public class LicenseWizardModel : Singleton<LicenseWizardModel> 
    {
        public Engine.Threading.UniquenessBase _threadEngine;

        public static bool ExtendedSettingsAvailable = false;

        protected LicenseWizardModel()
        {
            Reset();
        }

        /// <summary>
        /// Clears the found dongles and the project and returns to eCreateProject; ProjectTemplate
        /// and _threadEngine keep their values.
        /// </summary>
        public void Reset()
        {
            FoundDongles = new FoundDonglesList();
            CurrentEnvironmentMode = EEnvironmentMode.eCreateProject;
            Project = null;
        }

        public LicenseProject Project
        {
            get; set;
        }

        public EEnvironmentMode CurrentEnvironmentMode
        {
            get;
            set;
        }

        public bool ProcessActive
        {
            get
            {
                return (null != _threadEngine) && _threadEngine.Locked;
            }
        }

        public FoundDonglesList FoundDongles
        {
            get;
            set;
        }

        public ProjectType ProjectTemplate
        {
            get;
            set;
        }
    }
}
