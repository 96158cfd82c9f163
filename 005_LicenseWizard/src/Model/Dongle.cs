/*
 * Holds one dongle's identity and configuration, most of it fixed at construction, and derives
 * display data from its model. The constructor stores the typed attribute wrappers and the raw
 * GeneralFields, and keeps GVD fields only for SP models. The read-only properties map
 * DongleModelType through resources to an image, display names and a server name. LMS modules are
 * the one collection that grows after construction, through AddLMSModule. CheckAlgorithm hands the
 * dongle to DongleSearchEngine and turns any failure into a message string.
 */
using System;
using System.Collections.Generic;
using LicenseWizard.Model.Adapter;
using System.Windows;
using System.Windows.Media.Imaging;
using LicenseWizard.Model.Engine;
using LicenseWizard.Properties;

namespace LicenseWizard.Model
{
    public class Dongle : IDongleDescription
    {
        /// <summary>
        /// Maps module number to resource value. SortedList keeps keys unique and ordered: adding a
        /// module number that is already present throws ArgumentException, and LMSModules
        /// enumerates in ascending module number.
        /// </summary>
        private readonly SortedList<Int32, UInt32> _LMSModules = new SortedList<Int32, UInt32>();

        public static readonly Int32 MaxModuleNumber = 127;
        public static readonly Int32 MinModuleNumber = 0;

        /// <summary>
        /// MaxModuleResValue also serves as MaxNetRes for the two empty SP dongles below.
        /// </summary>
        public static readonly UInt32 MaxModuleResValue = 0xFFFF;
        public static readonly UInt32 MinModuleResValue = 0x0000;

        public static readonly Int32 FeaturesFlagsSupportValue = 1;

        /// <summary>
        /// Template dongles with every attribute at its default (ID, serial, version, mask and
        /// application number all zero), MaxNetRes at 0xFFFF and feature flag 0. Their GVD fields
        /// are kept only if the model passes SPUsed. As static readonly fields they are built once,
        /// when the Dongle type is initialised, and building them runs DongleGVDFields'
        /// constructor, which reads the saved settings at that moment.
        /// </summary>
        public static readonly Dongle EmptySPTimeDongle = new Dongle(
            EDongleModel.eSPTimeDongle, new DongleID(), new DongleSerial(),
            new DongleVersion(), new DongleMask(), new DongleApplicationNumber(), MaxModuleResValue,
                new GeneralFields(),
                    new DongleGVDFields(), 0);

        public static readonly Dongle EmptySPNetDongle = new Dongle(
            EDongleModel.eSPNetDongle, new DongleID(), new DongleSerial(),
            new DongleVersion(), new DongleMask(), new DongleApplicationNumber(), MaxModuleResValue,
                new GeneralFields(),
                    new DongleGVDFields(), 0);

        public GeneralFields GeneralFields { get; private set; }

        /// <summary>
        /// Placeholder dongle of model eNone with zero attributes, zero MaxNetRes and feature flag
        /// 0.
        /// </summary>
        public Dongle() : this(EDongleModel.eNone, new DongleID(), new DongleSerial(), new DongleVersion(),
                                new DongleMask(), new DongleApplicationNumber(), 0, new GeneralFields(), new DongleGVDFields(), 0) { }
        /// <summary>
        /// Stores the arguments as given, without null checks. GVDFields is assigned only when the
        /// model's InterfaceAttribute includes SP; for any other model it stays null and gvdFields
        /// is discarded.
        /// </summary>
        public Dongle(EDongleModel dongleModel, DongleID id, DongleSerial serial, DongleVersion version, DongleMask mask, 
            DongleApplicationNumber appNumber, UInt32 maxNetRes, GeneralFields generalFields, DongleGVDFields gvdFields, Byte featuresSupportFlag)
        {
            DongleModelType = dongleModel;
            DongleID = id;
            DongleSerial = serial;
            DongleVersion = version;
            DongleMask = mask;
            ApplicationNumber = appNumber;
            MaxNetRes = maxNetRes;
            GeneralFields = generalFields;

            if (DongleModelType.SPUsed())
            {
                GVDFields = gvdFields;
            }
            FeaturesSupportFlag = featuresSupportFlag;
        }

        public UInt32 MaxNetRes { get; private set; }

        public EDongleModel DongleModelType { get; private set; }
        public DongleID DongleID { get; private set; }
        public DongleSerial DongleSerial { get; private set; }
        public DongleVersion DongleVersion { get; private set; }
        public DongleMask DongleMask { get; private set; }
        public DongleApplicationNumber ApplicationNumber { get; private set; }
        public DongleGVDFields GVDFields { get; private set; }
        /// <summary>
        /// This is the only property with a public setter, so the features flag can change after
        /// construction.
        /// </summary>
        public Byte FeaturesSupportFlag { get; set; }

        public void AddLMSModule(Int32 module, UInt32 resource)
        {
            _LMSModules.Add(module, resource);
        }

        /// <summary>
        /// Exposes the sorted list itself, typed as a sequence, so reads reflect modules added
        /// later.
        /// </summary>
        public IEnumerable<KeyValuePair<Int32, UInt32>> LMSModules
        {
            get { return _LMSModules; }
        }

        /// <summary>
        /// Starts from the Image1 resource so that eNone and any model without a case still get a
        /// picture; the three SP models share one image. Each read converts the GDI+ bitmap through
        /// an HBITMAP into a new BitmapSource.
        /// </summary>
        public BitmapSource DongleModelImage
        {
            get
            {
                var bmp = Properties.Resources.Image1;
                switch(DongleModelType)
                {
                    case EDongleModel.eStealth2LPT: bmp = Resources.DongleModel_Stealth_II_LPT; break;
                    case EDongleModel.eNet2LPT: bmp = Resources.DongleModel_Net_II_LPT; break;
                    case EDongleModel.eStealth2USB: bmp = Resources.DongleModel_Stealth_II; break;
                    case EDongleModel.eNet2USB: bmp = Resources.DongleModel_Net_II; break;
                    case EDongleModel.eStealth3USB: bmp = Resources.DongleModel_Stealth_III; break;
                    case EDongleModel.eNet3USB: bmp = Resources.DongleModel_Net_III; break;
                    case EDongleModel.eTimeUSB: bmp = Resources.DongleModel_Stealth_III_Time; break;
                    case EDongleModel.eSignUSB: bmp = Resources.DongleModel_Stealth_III_Sign; break;
                    case EDongleModel.eTimeNetUSB: bmp = Resources.DongleModel_Net_III_Time; break;
                    case EDongleModel.eSignNetUSB: bmp = Resources.DongleModel_Net_III_Sign; break;
                    case EDongleModel.eCodeTimeUSB: bmp = Resources.DongleModel_Code_Time; break;
                    case EDongleModel.eCodeUSB: bmp = Resources.DongleModel_Code; break;
                    case EDongleModel.eCodeNetUSB: bmp = Resources.DongleModel_Code_Net; break;
                    case EDongleModel.eSPDongle:
                    case EDongleModel.eSPTimeDongle:
                    case EDongleModel.eSPNetDongle: bmp = Resources.DongleModel_Virtual; break;
                    default: break;
                }

                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    bmp.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        public String DongleModelName { get { return DongleModelType.GetName(); } }

        /// <summary>
        /// Display name with the company name and the USB and LPT port names removed. Replace drops
        /// every occurrence of each resource string, and any surrounding spaces stay in place.
        /// </summary>
        public String DongleModelNameWOPorts
        {
            get
            {
                var modelName = DongleModelName;
                modelName = modelName.Replace(Resources.IDS_MODEL_DONGLE_MODEL_COMPANY_NAME, string.Empty);
                modelName = modelName.Replace(Resources.IDS_MODEL_DONGLE_MODEL_PORT_NAME_USB, string.Empty);
                modelName = modelName.Replace(Resources.IDS_MODEL_DONGLE_MODEL_PORT_NAME_LPT, string.Empty);
                return modelName;
            }
        }

        /// <summary>
        /// Groups models into families for server naming; eNone and any model without a case get an
        /// empty string.
        /// </summary>
        public String DongleModelServerName
        {
            get
            {
                switch (DongleModelType)
                {
                    case EDongleModel.eStealth2LPT:
                    case EDongleModel.eNet2LPT:
                    case EDongleModel.eStealth2USB:
                    case EDongleModel.eNet2USB:
                        return Resources.IDS_MODEL_DONGLE_SERVER_MODEL_NAME_STEALTH2;

                    case EDongleModel.eStealth3USB:
                    case EDongleModel.eNet3USB:
                        return Resources.IDS_MODEL_DONGLE_SERVER_MODEL_NAME_STEALTH3;

                    case EDongleModel.eTimeUSB:
                    case EDongleModel.eSignUSB:
                    case EDongleModel.eTimeNetUSB:
                    case EDongleModel.eSignNetUSB:
                        return Resources.IDS_MODEL_DONGLE_SERVER_MODEL_NAME_SIGN;

                    case EDongleModel.eCodeTimeUSB:
                    case EDongleModel.eCodeUSB:
                    case EDongleModel.eCodeNetUSB:
                        return Resources.IDS_MODEL_DONGLE_SERVER_MODEL_NAME_CODE;

                    case EDongleModel.eSPDongle:
                    case EDongleModel.eSPTimeDongle:
                    case EDongleModel.eSPNetDongle:
                        return Resources.IDS_MODEL_DONGLE_SERVER_MODEL_NAME_VIRTUAL;

                    default: return String.Empty;
                }
            }
        }

        public UInt32 DongleNumericID { get { return DongleID.ID; } }

        /// <summary>
        /// Uses the algorithm type's default question size: eQS16 for eAES128, eQS8 for any other
        /// type.
        /// </summary>
        private String CheckAlgorithm(UInt32 algNumber, EAlgorithmType algType)
        {
            return CheckAlgorithm(algNumber, algType.DefaultQuestionSize());
        }

        /// <summary>
        /// Returns an empty string on success. Any exception from
        /// DongleSearchEngine.CheckDongleAlgorithm is caught and its Message returned instead, so
        /// callers test for an empty string rather than catch.
        /// </summary>
        public String CheckAlgorithm(UInt32 algNumber, EQuestionSize qsz)
        {
            var strError = String.Empty;
            try { DongleSearchEngine.CheckDongleAlgorithm(this, algNumber, qsz); }
            catch (Exception excp) { strError = excp.Message; }
            return strError;
        }
    }
}
