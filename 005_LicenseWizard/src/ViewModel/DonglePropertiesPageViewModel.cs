/*
 * Wizard page for editing the project's first dongle. The constructor takes a separate copy of
 * that dongle and creates exactly one editor: DongleSPFieldsViewModel for models where
 * EDongleModelHelper.SPUsed is true, DongleGeneralFieldsViewModel otherwise. GetDongle builds the
 * edited dongle from whichever editor exists. FlipNext stores it in the project and advances only
 * after the binding check or in update mode. FlipBack may save the project first, then stores the
 * dongle while ignoring build errors.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using WMessageBox = System.Windows.MessageBox;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using LicenseWizard;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel
{
	/// <summary>
	///   Dongle Properties page.
	/// </summary>
	public class DonglePropertiesPageViewModel : PageViewModelBase
	{
        #region Constructor

        #region Common

        /// <summary>
        /// Copy of the project's first dongle taken at construction; GetDongle uses it as the base
        /// on the SP path.
        /// </summary>
        private readonly Dongle _defaultDongle;

		/// <summary>
		///   Constructor.
		/// </summary>
        public DonglePropertiesPageViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
			: base(licenseProject, flipPageCommand)
		{
            _defaultDongle = _licenseProject.Project.FirstDongle;
            // A new Dongle object is built from the same parts, so the editors receive an object
            // other than the project's FirstDongle reference.
            _defaultDongle = new Dongle(_defaultDongle.DongleModelType,
                                        _defaultDongle.DongleID,
                                        _defaultDongle.DongleSerial,
                                        _defaultDongle.DongleVersion,
                                        _defaultDongle.DongleMask,
                                        _defaultDongle.ApplicationNumber,
                                        _defaultDongle.MaxNetRes,
                                        _defaultDongle.GeneralFields,
                                        _defaultDongle.GVDFields,
                                        _defaultDongle.FeaturesSupportFlag);

            // The SP editor gets the GVD fields, and the application number becomes its
            // ProductNumber; only one of SPFields or GeneralFields is ever set.
            if (EDongleModelHelper.SPUsed(_defaultDongle.DongleModelType))
            {
                SPFields = new DongleSPFieldsViewModel(_defaultDongle.GVDFields) {ProductNumber = _defaultDongle.ApplicationNumber.ApplicationNumber};
            }
            else
                GeneralFields = new DongleGeneralFieldsViewModel(_defaultDongle);

		}
		#endregion

        #endregion

        #region Properties

        /// <summary>
        ///   Common properties
        /// </summary>
        #region Common

        public ViewModelBase GeneralFields { get; private set; }

        public ViewModelBase SPFields { get; private set; }

	    protected override bool CanFlipNext(object obj)
	    {
	        // The SP editor must report IsValid; the general-fields path adds no check here.
	        return base.CanFlipNext(obj) &&
	               (SPFields == null || ((DongleSPFieldsViewModel) SPFields).IsValid);
	    }

	    public bool CanGoNext
		{
		    get
		    {
		        // Going forward is not offered in replication or update mode.
		        return _licenseProject.CurrentEnvironmentMode != EEnvironmentMode.eReplication  &&
                       _licenseProject.CurrentEnvironmentMode != EEnvironmentMode.eUpdate;
            }
		}

	    public string BackButtonTitle
	    {
	        get
	        {
	            // Because && binds tighter than ||, this reads as: first dongle not used, or (SP
	            // model and CreateSPDongle).
	            if (!_licenseProject.Project.ProjectType.FirstDongleUsed || 
                        EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel) && 
                        _licenseProject.Project.ProjectType.CreateSPDongle)
	                return Properties.Resources.IDS_VIEW_PAGE_GO_MAIN_BUTTON;

	            return Properties.Resources.IDS_VIEW_PAGE_BACK_BUTTON;
	        }
	    }
        #endregion

        #endregion

        #region UI methods

        /// <summary>
        /// On the SP path the result keeps the default dongle's other parts and takes the product
        /// number as its application number and the GVD fields from the editor. On the general path
        /// it is the editor's CurrentDongle. Exceptions from either path reach the caller.
        /// </summary>
        private Dongle GetDongle()
        {
            Dongle newdongle = null;

            if (SPFields != null)
            {
                DongleGVDFields gvd = ((DongleSPFieldsViewModel) SPFields).GetSPFields();

                newdongle = new Dongle(_defaultDongle.DongleModelType,
                                       _defaultDongle.DongleID,
                                       _defaultDongle.DongleSerial,
                                       _defaultDongle.DongleVersion,
                                       _defaultDongle.DongleMask,
                                       new DongleApplicationNumber(((DongleSPFieldsViewModel) SPFields).ProductNumber),
                                       _defaultDongle.MaxNetRes,
                                       _defaultDongle.GeneralFields,
                                       gvd,
                                       _defaultDongle.FeaturesSupportFlag);
            }

            if (GeneralFields != null)
            {
                newdongle = ((DongleGeneralFieldsViewModel) GeneralFields).CurrentDongle;
            }

            return newdongle;

            
        }

		protected override void FlipNext(object obj)
		{
		    try
		    {
		        // If building the dongle throws, the message is shown and the page does not
		        // advance.
		        _licenseProject.Project.FirstDongle = GetDongle();
		    }
		    catch (Exception ex)
		    {
		        WMessageBox.Show(ex.Message, Properties.Resources.IDS_ER_ERROR, System.Windows.MessageBoxButton.OK,
		                         System.Windows.MessageBoxImage.Hand);
                return;
		    }


		    // Short-circuit: in update mode CheckSelectedDongleBindings is not called at all.
		    if (EEnvironmentMode.eUpdate == _licenseProject.CurrentEnvironmentMode || 
                CheckProjectOptionsEngine.CheckSelectedDongleBindings())
		        base.FlipNext(obj);
		}

		protected override bool CanFlipBack(object obj)
		{
			return true;
		}

        protected override void FlipBack(object obj)
        {
            // For SP models that create an SP dongle, going back saves the project first; a false
            // result from the save keeps the page open.
            if (EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel) && 
                    _licenseProject.Project.ProjectType.CreateSPDongle)
            {
                if (!SaveProjectEngine.SaveProject(_licenseProject.Project, true)) return;
            }

            // Errors are swallowed so going back always works; if GetDongle throws, FirstDongle
            // keeps its previous value because the assignment never runs.
            try
            {
                _licenseProject.Project.FirstDongle = GetDongle();
            }
            catch (Exception)
            {
            }

            base.FlipBack(obj);
        }

        #endregion
	}
}
