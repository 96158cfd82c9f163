/*
 * Backs the service tab for one License. Most properties map straight to an option on that
 * license, either flipping Used in place or replacing the option with a new instance. Turning on
 * the General License option for this license first clears it on another license, after the user
 * confirms. The RCS mode is cached as an int for the radio buttons and converted to and from
 * RCSOptionMode; changing it recreates the RCS option while keeping Used and ConfigPath. Browse
 * commands persist the chosen file in user Settings and assign it through the bound property.
 */
using System;
using System.Collections.Generic;
using LicenseWizard.Model;
using LicenseWizard.Model.Option;
using LicenseWizard.Model.Engine;
using System.Windows.Input;
using LicenseWizard.Properties;
using System.Windows;

namespace LicenseWizard.ViewModel
{
    internal class OptionsServiceViewModel : OptionsViewModel
    {
        /// <summary>
        /// Shared singleton model; it supplies the project state and the list of all licenses that
        /// the General License check walks.
        /// </summary>
        private LicenseWizardModel _licenseProject;
        private License _license;

        /// <summary>
        /// -1 marks the cache as unset, and the OptionRCSMode getter fills it from the license on
        /// first read.
        /// </summary>
        private int _optionRCSMode = -1;  //Edit variable == invalid value

        public OptionsServiceViewModel(License license)
            : base(Properties.Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_SERVICE_TAB)
        {
            _license = license;

            _licenseProject = Model.Engine.Singleton<LicenseWizardModel>.Instance;
        }

        // SERVICE OPTIONS

        public bool ServiceOptionsVisible
        {
            // Read from the shared project rather than from _license, so the result is the same
            // for every license.
            get
            {
                //Can't edit verify options if the wrap is finished or is a dongle-less license
                return _licenseProject.Project.ProjectType.FirstDongleUsed && !_licenseProject.Project.FinishedProject;
            }
        }

        #region OptionExitDelay

        public bool OptionExitDelayVisible
        {
            get { return _license.OptionExitDelay.Visible; }
        }

        public bool OptionExitDelayUsed
        {
            get
            {
                return _license.OptionExitDelay.Used;
            }
            // Changes Used on the existing option without any notification.
            set
            {
                _license.OptionExitDelay.Used = value;
            }
        }

        public uint OptionExitDelayCount
        {
            get
            {
                return _license.OptionExitDelay.Delay;
            }
            set
            {
                // Rebuilds the exit-delay option with the current Used flag and the new delay,
                // then announces the count.
                _license.OptionExitDelay = new ExitDelayOption(OptionExitDelayUsed, _license, value, false);

                OnPropertyChanged("OptionExitDelayCount");
            }
        }
        #endregion

        #region OptionSplash

        public bool OptionSplashVisible
        {
            get
            {
                return _license.OptionSplash.Visible;
            }
        }

        public bool OptionSplashUsed
        {
            get
            {
                return _license.OptionSplash.Used;
            }
            // In-place toggle with no notification.
            set
            {
                _license.OptionSplash.Used = value;
            }
        }

        public string OptionSplashImageRoute
        {
            get
            {
                return _license.OptionSplash.ImageRoute;
            }
            set
            {
                // Replaces the splash option with one that carries the current Used flag and the
                // new image route.
                _license.OptionSplash = new SplashOption(OptionSplashUsed, _license, value);
                OnPropertyChanged("OptionSplashImageRoute");
            }
        }

        //BrowseSplash command
        public ICommand OptionSplashBrowseImageCommand
        {
            get
            {
                return new RelayCommand<object>(o => OptionSplashBrowseImage());
            }
        }

        /// <summary>
        /// A cancelled dialog returns early. Otherwise the last-image setting is reloaded, updated
        /// and saved, and the first file becomes the image route.
        /// </summary>
        private void OptionSplashBrowseImage()
        {
            List<Model.Option.FileBase> files = FileOpenDlgEngine.OpenFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_SPLASH_BMP, Resources.IDS_MODEL_FILTER_BMP, Properties.Settings.Default.LatestSplashImageRoute, Resources.IDS_MODEL_EXTENSION_BMP, false);


            if (files.Count == 0)
            {
                return;
            }

            // Reloading first means Save writes back the persisted values plus this one change.
            Properties.Settings.Default.Reload();
            Properties.Settings.Default.LatestSplashImageRoute = files[0].Route;
            Properties.Settings.Default.Save();

            OptionSplashImageRoute = files[0].Route;
        }

        #endregion

        #region OptionRC

        public bool OptionRCVisible
        {
            get
            {
                return _license.OptionRC.Visible;
            }
        }

       public bool OptionRCUsed
       {
           get
           {
               return _license.OptionRC.Used;
           }
           set
           {
               _license.OptionRC.Used = value;
           }
       }

        #endregion

        #region OptionExcept

        public bool OptionExceptVisible
        {
            get
            {
                return _license.OptionExcept.Visible;
            }
        }
        public bool OptionExceptUsed
      {
          get
          {
              return _license.OptionExcept.Used;
          }
          set
          {
              _license.OptionExcept.Used = value;
          }
      }
        #endregion


        #region OptionGeneral

        public bool OptionGeneralLicenseVisible
        {
            get
            {
                return _license.OptionGeneralLicense.Visible;
            }
        }

        public bool OptionGeneralLicenseUsed
        {
            get
            {
                return _license.OptionGeneralLicense.Used;
            }
            // Setting false skips the check and simply clears this license. Setting true walks the
            // other licenses; at the first one that has the option on, the user is asked. OK
            // clears it there and ends the loop, after which this license is set. Cancel leaves
            // every license unchanged.
            set
            {

                //Verify all licenses because only one license can store this option.
                if (value)
                {
                    foreach (License lic in _licenseProject.Project.Licenses)
                    {
                        // Licenses are told apart by Route, so this license itself is skipped.
                        if (lic.Route != this._license.Route)
                        {
                            if (lic.OptionGeneralLicense.Used)
                            {
                                string question = String.Format(Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_OPTION_GENERAL_LICENSE_WARNING, lic.Route, this._license.Route);

                                if (MessageBoxResult.OK == MessageBox.Show(question, Resources.IDS_ER_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                                {
                                    lic.OptionGeneralLicense.Used = false;
                                    break;
                                }

                                // Reached only on Cancel. The notification makes the bound
                                // checkbox reread the model value, which is still false, and the
                                // return skips the assignment below.
                                OnPropertyChanged("OptionGeneralLicenseUsed");
                                return;

                            }
                        }
                    }
                }

                _license.OptionGeneralLicense.Used = value;

            }
        }

        public bool OptionUseNetAsLocalVisible
        {
            get
            {
                return _license.OptionUseNetAsLocal.Visible;
            }
        }
        public bool OptionUseNetAsLocalUsed
        {
            get
            {
                return _license.OptionUseNetAsLocal.Used;
            }
            set
            {
                _license.OptionUseNetAsLocal.Used = value;
            }
        }
        #endregion


      #region OptionRCSVisible

       public bool OptionRCSVisible
       {
           get
           {
               return _license.OptionRCS.Visible;
           }
       }


       public bool OptionRCSUsed
       {
           get
           {
               return _license.OptionRCS.Used;
           }
           set
           {
               // Used is changed in place, and only this property is announced.
               _license.OptionRCS.Used = value;
               OnPropertyChanged("OptionRCSUsed");
           }
       }

       /// <summary>
       /// Maps modes to radio indices 0, 1 and 2. Any other enum value gives -1, which leaves the
       /// cache unset, so it is recomputed on the next read.
       /// </summary>
       private int RCSOptionMode2Int(RCSOptionMode mode)
       {
           switch (mode)
           {
               case RCSOptionMode.eUserDefined:
                   return 0;
               case RCSOptionMode.eProgramData:
                   return 1;
               case RCSOptionMode.eEnvironmentVariable:
                   return 2;
               default:
                   return -1;
           }
       }

       /// <summary>
       /// Inverse mapping. Any index other than 0 to 2, including the -1 sentinel, falls back to
       /// eUserDefined.
       /// </summary>
       private RCSOptionMode Int2RCSOptionMode(int mode)
       {
           switch (mode)
           {
               case 0:
                   return RCSOptionMode.eUserDefined;
               case 1:
                   return RCSOptionMode.eProgramData;
               case 2:
                   return RCSOptionMode.eEnvironmentVariable;
           }

           return RCSOptionMode.eUserDefined;
       }

       public int OptionRCSMode
       {
           get
           {
               //If the variable has an invalid value, initialize the variable with the current license state
               if (_optionRCSMode < 0)
               {
                   _optionRCSMode = RCSOptionMode2Int(_license.OptionRCS.Mode);
               }

               return _optionRCSMode;
           }
           set
           {
               // Example: selecting index 2 stores 2 and rebuilds the option as
               // eEnvironmentVariable with the old ConfigPath and Used passed as false. Used is
               // captured beforehand so it can be restored afterwards.
               _optionRCSMode = value;
               bool used = _license.OptionRCS.Used;

               //We have to reset the control each time the user changes the option mode because there isn't any other way to manage the radioboxes OnCheck event properly
               _license.OptionRCS = new RCSOption(false, Int2RCSOptionMode(_optionRCSMode), _license.OptionRCS.ConfigPath);

               _license.OptionRCS.Used = used;

               OnPropertyChanged("OptionRCSMode");
           }
       }


       public string OptionRCSConfigPath
       {
           get
           {
               return _license.OptionRCS.ConfigPath;
           }
           set
           {
               // Rebuilds the option with the current Used flag and the mode converted from the
               // cached field. Whitespace around the new path is trimmed.
               _license.OptionRCS = new RCSOption(_license.OptionRCS.Used, Int2RCSOptionMode(_optionRCSMode), value.Trim());
               OnPropertyChanged("OptionRCSConfigPath");
           }
       }

       #endregion

       #region OptionSPActivate

       public bool OptionSPActivateVisible
       {
           get { return _license.OptionSPActivate.Visible; }
       }

       public bool OptionSPActivateVisibleExtra
       {
           get
           {
               return _license.OptionSPActivate.VisibleExtra;
           }
       }


       public bool OptionSPActivateUsed
       {
           get
           {
               return _license.OptionSPActivate.Used;
           }
           set
           {
               _license.OptionSPActivate.Used = value;
           }
       }

       public string OptionSPActivateTemplatePath
       {
           get
           {
               return _license.OptionSPActivate.TemplateFileName;
           }
           set
           {
               // The template name is written onto the existing option rather than replacing it.
               _license.OptionSPActivate.TemplateFileName = value;
               OnPropertyChanged("OptionSPActivateTemplatePath");
           }
       }

       public ICommand OptionSPActivateBrowseFileCommand
       {
           get
           {
               return new RelayCommand<object>(o => OptionSPActivateBrowseFile());
           }
       }

       /// <summary>
       /// Dialog for select new virtual dongle verify template
       /// </summary>
       private void OptionSPActivateBrowseFile()
       {
           // The dialog is seeded from the last template route. A cancelled dialog returns early;
           // otherwise the setting is reloaded, updated and saved, and the first file becomes the
           // template path.
           List<Model.Option.FileBase> files = FileOpenDlgEngine.OpenFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_SP_TEMPLATE, Resources.IDS_MODEL_FILTER_GRDVD, Properties.Settings.Default.LatestVDTemplateFileRoute, Resources.IDS_MODEL_EXTENSION_GRDVD, false);


           if (files.Count == 0)
           {
               return;
           }

           Properties.Settings.Default.Reload();
           Properties.Settings.Default.LatestVDTemplateFileRoute = files[0].Route;
           Properties.Settings.Default.Save();

           OptionSPActivateTemplatePath = files[0].Route;
       }
       #endregion

       #region OptionSPTrialActivate

       public bool OptionSPTrialActivateVisible
       {
           // The trial settings are nested under the SPActivate option, not held as a separate
           // license option.
           get { return _license.OptionSPActivate.Trial.Visible; }
       }

       public bool OptionSPTrialActivateUsed
       {
           get
           {
               return _license.OptionSPActivate.Trial.Used;
           }
           set
           {
               _license.OptionSPActivate.Trial.Used = value;
           }
       }

       public string OptionSPTrialActivateSerialNumber
       {
           get
           {
               return _license.OptionSPActivate.Trial.SerialNumber;
           }
           set
           {
               // The empty check depends on the parent OptionSPActivateUsed flag, not on the
               // trial's own Used. When it throws, the stored serial number is left unchanged.
               if ((OptionSPActivateUsed) && (string.IsNullOrEmpty(value)))
               {
                   throw new ArgumentException(Resources.IDS_ER_VALIDATION_FIELD_MUST_NOT_BE_EMPTY);
               }

               _license.OptionSPActivate.Trial.SerialNumber = value;
           }
       }
       #endregion

    }
}
