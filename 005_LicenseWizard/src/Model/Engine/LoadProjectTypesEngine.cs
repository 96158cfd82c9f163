using System;
using System.Collections.Generic;
using System.Linq;
using LicenseWizard.Model.XmlPattern;
using System.Windows;
using LicenseWizard.Model.Adapter;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Class has all nesseccary functions to load \ save project templates
    /// </summary>
    public static class LoadProjectTypesEngine
    {
        /// <summary>
        /// Add new project template
        /// </summary>
        /// <param name="projectType">Template</param>
        /// <exception cref="Exception">When loaded template with the same name uploaded before</exception>
        public static void AddNewProjectType(ProjectType projectType)
        {
            Properties.Settings.Default.Reload();

            if (Properties.Settings.Default.AvailableProjectTypes != null)
            {
                // Names are compared exactly and case-sensitively.
                if (Properties.Settings.Default.AvailableProjectTypes.Any(pt => pt.ProjectTypeName == projectType.ProjectTypeName))
                    throw new Exception(String.Format(Properties.Resources.IDS_VIEW_PAGE_PROJECT_PROPERTIES_TEMPLATE_NAME_ALREADY_EXIST, projectType.ProjectTypeName));
            }

            if (Properties.Settings.Default.AvailableProjectTypes == null)
                Properties.Settings.Default.AvailableProjectTypes = new XmlProjectTypeList();
            // New templates go at the front, so the most recently added template is listed first.
            Properties.Settings.Default.AvailableProjectTypes.Insert(0, CreateXMLTypePattern(projectType));

            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Remove project template
        /// </summary>
        /// <param name="projectType">Remove template</param>
        public static void RemoveProjectType(ProjectType projectType)
        {
            Properties.Settings.Default.Reload();

            if (Properties.Settings.Default.AvailableProjectTypes != null)
            {
                foreach (XmlProjectType tp in Properties.Settings.Default.AvailableProjectTypes)
                {
                    // Only the first template with a matching name is removed. Modifying the list
                    // is safe here only because the loop breaks right after the removal.
                    if (tp.ProjectTypeName == projectType.ProjectTypeName)
                    {
                        Properties.Settings.Default.AvailableProjectTypes.Remove(tp);
                        break;
                    }
                }
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Take Project templates from memory XML document
        /// </summary>
        /// <returns>Templates for use in pages</returns>
        public static List<IProjectTypeDescription> LoadProjectTypes()
        {
            List<IProjectTypeDescription> pts = new List<IProjectTypeDescription>();
            // letting to upload all templates and custom next project type
            try {
                // Errors from reading settings are reported in a message box, and the default
                // template is still returned.
                Properties.Settings.Default.Reload();
                if (Properties.Settings.Default.AvailableProjectTypes != null)
                {
                    //Try to Load custom project types
                    pts.AddRange(Properties.Settings.Default.AvailableProjectTypes.Select(tp => CreateProjectType(tp)));
                }
            }
            catch (Exception )
            {
                MessageBox.Show("Error loading templates");
            }

            //Load default project type
            pts.Add(new ProjectType());
            return pts;
        }

        /// <summary>
        /// Mapping XML structure project template to programm project template
        /// </summary>
        /// <param name="tp">XML Structure</param>
        /// <returns>Project Template</returns>
        private static ProjectType CreateProjectType(XmlProjectType tp)
        {
            return new ProjectType(
                tp.ProjectTypeName, 
                tp.LocalProtection, 
                tp.MaskAuto,
                tp.FirstDongleModel != EDongleModel.eNone, 
                tp.FirstDongleModel,
                tp.SecondDongleModel != EDongleModel.eNone, 
                tp.SecondDongleModel,
                tp.CreateVirtualDongle,
                tp.ProjectTypeImage
                );
        }

        /// <summary>
        /// Mapping programm project template to XML project template
        /// </summary>
        /// <param name="pt">Project template</param>
        /// <returns>XML project template</returns>
        private static XmlProjectType CreateXMLTypePattern(ProjectType pt)
        {
            XmlProjectType type = new XmlProjectType()
            {
                ProjectTypeName = pt.ProjectTypeName,
                LocalProtection = pt.LocalProtection,
                MaskAuto = pt.MaskAuto,
                FirstDongleModel = (pt.FirstDongleUsed) ? pt.FirstDongleModel : EDongleModel.eNone,
                SecondDongleModel = (pt.SecondDongleUsed) ? pt.SecondDongleModel : EDongleModel.eNone,
                ProjectTypeImage = pt.ProjectTypeImageResourceName,
                CreateVirtualDongle = pt.CreateSPDongle,
            };
            return type;
        }
    }
}
