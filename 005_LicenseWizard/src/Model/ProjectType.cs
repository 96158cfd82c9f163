/*
 * Describes a project template: whether protection is local, whether masks are set automatically,
 * which dongle models serve as the first and the optional second dongle, plus an icon and a name.
 * Every public constructor funnels into one private constructor, which validates the combination
 * and loads the icon from the resources. An existing instance has therefore passed those rules,
 * and its properties cannot change afterwards. Static helpers list the dongle models allowed as
 * primary or as secondary. The parameterless constructor picks a fresh template name from the
 * persisted settings, advancing and saving the stored index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using LicenseWizard.Model.Adapter;
using LicenseWizard.Model.XmlPattern;

using DongleResourcesPattern = LicenseWizard.Properties.Resources;
using System.Windows.Media.Imaging;

namespace LicenseWizard.Model
{
    public class ProjectType: IProjectTypeDescription
    {
        /// <summary>
        /// GetDefaultProjectTypeImageResourceName fills this with 0 to name the icon used when none
        /// is given.
        /// </summary>
        public static string ProjectTypeIconResourceFormat = "ProjectTypeIcon_{0}";

        public static string ProjectTypeColorIconResourceFormat = "ProjectTypeColorIcon_{0}";

        public static readonly int ProjectTypeIconResourceCount = 12;
        
        /// <summary>
        /// Names must be shorter than this: 29 characters pass and 30 throw, because the check uses
        /// &lt;=.
        /// </summary>
        public static readonly int ProjectTypeNameMaxLength = 30;

        /// <summary>
        /// Offered as primary models while ExtendedSettingsAvailable is false; it is
        /// _allDongleModels without eStealth2USB and eNet2USB.
        /// </summary>
        private static readonly EDongleModel[] _primaryDongleModels = new EDongleModel[] 
                                                                                        { 
                                                                                            EDongleModel.eTimeUSB,
                                                                                            EDongleModel.eSignUSB,
                                                                                            EDongleModel.eTimeNetUSB, 
                                                                                            EDongleModel.eSignNetUSB, 
                                                                                            EDongleModel.eCodeUSB, 
                                                                                            EDongleModel.eCodeTimeUSB, 
                                                                                            EDongleModel.eCodeNetUSB,
                                                                                            EDongleModel.eSPTimeDongle,
                                                                                            EDongleModel.eSPNetDongle
                                                                                        };

        /// <summary>
        /// Offered as primary models when extended settings are on, and the pool from which
        /// GetSecondaryDongleModels filters secondary candidates.
        /// </summary>
        private static readonly EDongleModel[] _allDongleModels = new EDongleModel[] 
                                                                                    { 
                                                                                        EDongleModel.eStealth2USB,
                                                                                        EDongleModel.eNet2USB, 
                                                                                        EDongleModel.eTimeUSB,
                                                                                        EDongleModel.eSignUSB,
                                                                                        EDongleModel.eTimeNetUSB, 
                                                                                        EDongleModel.eSignNetUSB, 
                                                                                        EDongleModel.eCodeUSB, 
                                                                                        EDongleModel.eCodeTimeUSB, 
                                                                                        EDongleModel.eCodeNetUSB,
                                                                                        EDongleModel.eSPTimeDongle, 
                                                                                        EDongleModel.eSPNetDongle 
                                                                                    };

        /// <summary>
        /// The defaults are a generated name, local protection, automatic masks, eSignUSB as first
        /// dongle, no second dongle, no SP dongle and the default icon. It is the only constructor
        /// here that sets IsEmpty to true.
        /// </summary>
        public ProjectType() 
            : this(GenerateNextAvailableName(), true, true, true, EDongleModel.eSignUSB, false, EDongleModel.eStealth2USB, false, true, string.Empty)
        {
        }

        /// <summary>
        /// Same as the private constructor, with IsEmpty false.
        /// </summary>
        public ProjectType(string projectTypeName, 
                           bool localProtection, bool maskAuto, 
                           bool useFirstDongle, EDongleModel eModelFirst, 
                           bool useSecondDongle, EDongleModel eModelSecond,
                           bool createSPDongle,
                           string projectTypeImage) 
            : this(projectTypeName, localProtection, maskAuto, useFirstDongle, eModelFirst, useSecondDongle, eModelSecond, createSPDongle, false, projectTypeImage)
        {
        }

        private ProjectType(string projectTypeName,
                            bool localProtection, bool maskAuto,
                            bool useFirstDongle, EDongleModel eModelFirst, 
                            bool useSecondDongle, EDongleModel eModelSecond,
                            bool createSPDongle, bool emptyProject,
                            string projectTypeImage)
        {
            // A null name throws NullReferenceException here, before any other check.
            if (ProjectTypeNameMaxLength <= projectTypeName.Length)
            {
                throw new ArgumentException(String.Format(DongleResourcesPattern.IDS_MODEL_PROJECT_TYPE_TEMPLATE_NAME_WRONG_LENGTH, ProjectTypeNameMaxLength));
            }

            bool firstDongleUsed = useFirstDongle;
            bool secondDongleUsed = useSecondDongle;

            // A second dongle without a first is rejected, and the nested check below also rejects
            // both dongles together with automatic masks.
            if (secondDongleUsed && !firstDongleUsed)
            {
                throw new Exception(DongleResourcesPattern.IDS_ER_ENGINE_WRONG_PROJECT_TEMPLATE);
            }

            if (firstDongleUsed)
            {
                if (secondDongleUsed)
                {
                    if (maskAuto)
                    {
                        throw new Exception(DongleResourcesPattern.IDS_ER_ENGINE_WRONG_PROJECT_TEMPLATE);
                    }
                }
            }

            // The pairing check runs only when a second dongle is used, so eModelSecond can be any
            // value otherwise, as with the default eStealth2USB.
            if (secondDongleUsed && !EDongleModelHelper.CheckModelAsSecondary(eModelFirst, eModelSecond))
            {
                throw new Exception(DongleResourcesPattern.IDS_ER_ENGINE_WRONG_PROJECT_TEMPLATE);
            }

            // Both models are stored even when unused, so FirstDongleModel or SecondDongleModel
            // may hold a value whose Used flag is false.
            LocalProtection = localProtection;
            MaskAuto = maskAuto;

            FirstDongleUsed = firstDongleUsed;
            FirstDongleModel = eModelFirst;

            SecondDongleUsed = secondDongleUsed;
            SecondDongleModel = eModelSecond;

            CreateSPDongle = createSPDongle;
             
            ProjectTypeName = projectTypeName;

            // A null or empty image name falls back to ProjectTypeIcon_0, and the fallback name is
            // the one stored.
            if (string.IsNullOrEmpty(projectTypeImage))
            {
                projectTypeImage = GetDefaultProjectTypeImageResourceName();
            }

            ProjectTypeImageResourceName = projectTypeImage;
            
            // GetObject returns null for a missing resource, which leaves ProjectTypeImage null; a
            // resource of another type makes the cast throw InvalidCastException. The bitmap
            // becomes a WPF BitmapSource through a GDI handle.
            System.Drawing.Bitmap colorIconBitmap = (System.Drawing.Bitmap)DongleResourcesPattern.ResourceManager.GetObject(projectTypeImage);
            if (colorIconBitmap != null)
            {
                ProjectTypeImage = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    colorIconBitmap.GetHbitmap(),
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }

            IsEmpty = emptyProject;
        }

        public string ProjectTypeName
        {
            get;
            private set;
        }

        public bool LocalProtection
        {
            get;
            private set;
        }

        public bool MaskAuto
        {
            get;
            private set;
        }

        public bool FirstDongleUsed
        {
            get;
            private set;
        }

        public bool SecondDongleUsed
        {
            get;
            private set;
        }

        public EDongleModel FirstDongleModel
        {
            get;
            private set;
        }

        public EDongleModel SecondDongleModel
        {
            get;
            private set;
        }

        public bool CreateSPDongle
        {
            get;
            private set;
        }

        public BitmapSource ProjectTypeImage
        {
            get;
            private set;
        }

        public string ProjectTypeImageResourceName
        {
            get;
            private set;
        }

        public bool IsEmpty
        {
            get;
            private set;
        }

        /// <summary>
        /// The static flag is read on every call, so changing ExtendedSettingsAvailable also
        /// changes the list for existing templates.
        /// </summary>
        public IEnumerable<EDongleModel> AvailablePrimaryDongleModels
        {
            get 
            {
                if (!LicenseWizardModel.ExtendedSettingsAvailable)
                {
                    return _primaryDongleModels;
                }
                return _allDongleModels;
            }
            
        }

        /// <summary>
        /// Filters _allDongleModels in its own order. When no model qualifies, the result is the
        /// single entry eNone, so callers never receive an empty sequence.
        /// </summary>
        public static IEnumerable<EDongleModel> GetSecondaryDongleModels(EDongleModel primaryDongleModel)
        {
            List<EDongleModel> result = (from dm in _allDongleModels
                                        where EDongleModelHelper.CheckModelAsSecondary(primaryDongleModel, dm)
                                        select dm).ToList();

            if (!result.Any())
            {
                result.Add(EDongleModel.eNone);
            }

            return result;
        }

        private static string GetDefaultProjectTypeImageResourceName()
        {
            return string.Format(ProjectTypeIconResourceFormat, 0);
        }

        /// <summary>
        /// Reload discards unsaved in-memory setting changes before the index is read. Starting
        /// from LatestAvailableTemplateIndex, the index goes up while a saved project type already
        /// uses the formatted name: with index 3 and saved names for 3 and 4, it stops at 5 and
        /// returns that name. The advanced index is saved only when the saved list exists.
        /// </summary>
        private static string GenerateNextAvailableName()
        {
            Properties.Settings.Default.Reload();

            string avaliableTemplateName = string.Format(DongleResourcesPattern.IDS_MODEL_PROJECT_TYPE_TEMPLATE_NAME_FORMAT, Properties.Settings.Default.LatestAvailableTemplateIndex);

            if (null != Properties.Settings.Default.AvailableProjectTypes)
            {
                while (Properties.Settings.Default.AvailableProjectTypes.Any(pt => pt.ProjectTypeName == avaliableTemplateName))
                {
                    // At uint.MaxValue the loop stops rather than wrapping, and the name is
                    // returned even though it is taken.
                    if (uint.MaxValue == Properties.Settings.Default.LatestAvailableTemplateIndex)
                    {
                        break;
                    }
                    ++Properties.Settings.Default.LatestAvailableTemplateIndex;
                    avaliableTemplateName = string.Format(DongleResourcesPattern.IDS_MODEL_PROJECT_TYPE_TEMPLATE_NAME_FORMAT, Properties.Settings.Default.LatestAvailableTemplateIndex);
                }

                Properties.Settings.Default.Save();
            }

            return avaliableTemplateName;
        }
    }
}
