/*
 * Describes dongle models through attributes attached to EDongleModel members and reads them back
 * by reflection. Each extension method fetches one attribute with GetAttributeOfType and tests or
 * returns its value. When the member carries none, it uses a neutral answer: -1 for the ID, false
 * for interface and feature tests, eGSII64 for the algorithm and null for the command line.
 * GetName maps models to localized names directly, and CheckModelAsSecondary decides from the two
 * models alone whether one may pair with the other.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LicenseWizard.Model
{
    /// <summary>
    /// Marker attributes read by EDongleModelHelper; each holds the one value given to its
    /// constructor, and AttributeTargets.All lets them sit on enum fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    class IDAttribute : Attribute
    {
        public Int32 Value { get; private set; }
        public IDAttribute(Int32 id)
        {
            Value = id;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    class InterfaceAttribute : Attribute
    {
        public EInterfaceType Value { get; private set; }
        public InterfaceAttribute(EInterfaceType type)
        {
            Value = type;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    class FeatureAttribute : Attribute
    {
        public EFeature Value { get; private set; }
        public FeatureAttribute(EFeature feature)
        {
            Value = feature;
        }
    }
    
    [AttributeUsage(AttributeTargets.All)]
    class DefaultAlgorithmAttribute : Attribute
    {
        public EAlgorithm Value { get; private set; }
        public DefaultAlgorithmAttribute(EAlgorithm algorithm)
        {
            Value = algorithm;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    class CmdLineAttribute : Attribute
    {
        public string Value { get; private set; }
        public CmdLineAttribute(string cmdLine)
        {
            Value = cmdLine;
        }
    }

    public static class EDongleModelHelper
    {
        /// <summary>
        /// eNone and any model without a case get the "none" name resource.
        /// </summary>
        public static string GetName(this EDongleModel enumVal)
        {
            EDongleModel val = enumVal;
            switch (val)
            {
                case EDongleModel.eStealth2LPT: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_STEALTH_II_LPT;
                case EDongleModel.eNet2LPT: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_NET_II_LPT;
                case EDongleModel.eStealth2USB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_STEALTH_II_USB;
                case EDongleModel.eNet2USB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_NET_II_USB;
                case EDongleModel.eStealth3USB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_STEALTH_III_USB;
                case EDongleModel.eNet3USB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_NET_III_USB;
                case EDongleModel.eTimeUSB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_TIME_USB;
                case EDongleModel.eSignUSB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_SIGN_USB;
                case EDongleModel.eTimeNetUSB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_TIME_NET_USB;
                case EDongleModel.eSignNetUSB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_SIGN_NET_USB;
                case EDongleModel.eCodeTimeUSB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_CODE_TIME_USB;
                case EDongleModel.eCodeUSB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_CODE_USB;
                case EDongleModel.eCodeNetUSB: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_CODE_NET_USB;
                case EDongleModel.eSPDongle: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_VIRTUAL_DONGLE;
                case EDongleModel.eSPTimeDongle: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_VIRTUAL_TIME_DONGLE;
                case EDongleModel.eSPNetDongle: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_VIRTUAL_NET_DONGLE;
                default: return Properties.Resources.IDS_MODEL_DONGLE_MODEL_NAME_NONE;
            }
        }

        /// <summary>
        /// Finds the enum field whose name matches the value and returns its first attribute of
        /// type T, without searching inherited attributes; returns null when the field has none.
        /// </summary>
        private static T GetAttributeOfType<T>(this EDongleModel enumVal) where T : Attribute
        {
            var type = enumVal.GetType();
            var memInfo = type.GetMember(enumVal.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }

        /// <summary>
        /// Returns -1 when the model has no IDAttribute.
        /// </summary>
        public static Int32 GetID(this EDongleModel enumVal)
        {
            IDAttribute attribute = GetAttributeOfType<IDAttribute>(enumVal);
            return attribute == null ? -1 : attribute.Value;
        }

        /// <summary>
        /// Scans values in the order Enum.GetValues returns them, sorted by underlying value, and
        /// returns the first whose ID matches, else eNone. A model without IDAttribute has ID -1,
        /// so GetModel(-1) returns the first such model.
        /// </summary>
        public static EDongleModel GetModel(Int32 modelID)
        {
            foreach (var model in Enum.GetValues(typeof(EDongleModel))) { if(modelID == GetID((EDongleModel)model)) {return (EDongleModel)model; } }
            return EDongleModel.eNone;
        }

        /// <summary>
        /// Flag test: true only when every bit of itype is present in the model's
        /// InterfaceAttribute value; a model without the attribute has no interfaces.
        /// </summary>
        private static Boolean HasInterface(EDongleModel enumVal, EInterfaceType itype)
        {
            var attribute = GetAttributeOfType<InterfaceAttribute>(enumVal);
            return attribute != null && (attribute.Value & itype) == itype;
        }

        // Dongle uses USB interface?
        public static Boolean USBUsed(this EDongleModel enumVal)
        {
            return HasInterface(enumVal, EInterfaceType.USB);
        }

        public static Boolean DongleModeUsed(this EDongleModel enumVal)
        {
            // Requires both the HID and the WINUSB flags; either one alone gives false.
            return HasInterface(enumVal, EInterfaceType.HID) && HasInterface(enumVal, EInterfaceType.WINUSB);
        }

        // Dongle uses SP component?
        public static Boolean SPUsed(this EDongleModel enumVal)
        {
            return HasInterface(enumVal, EInterfaceType.SP);
        }

        /// <summary>
        /// Applies the same all-bits test as HasInterface, here to FeatureAttribute.
        /// </summary>
        private static Boolean HasFeature(EDongleModel enumVal, EFeature itype)
        {
            var attribute = GetAttributeOfType<FeatureAttribute>(enumVal);
            return attribute != null && ((attribute.Value & itype) == itype);
        }

        // Dongle supports loadable codes?
        public static Boolean CodeUsed(this EDongleModel enumVal)
        {
            return HasFeature(enumVal, EFeature.LoadableCode);
        }

        // Dongle supports time limitation?
        public static Boolean TimeUsed(this EDongleModel enumVal)
        {
            return HasFeature(enumVal, EFeature.Time);
        }

        // Dongle supports floating technology?
        public static Boolean NetUsed(this EDongleModel enumVal)
        {
            return HasFeature(enumVal, EFeature.Net);
        }

        //  get the default algorithm of Algorithm class supporting by the dongle model
        public static EAlgorithmType DefaultAlgorithmType(this EDongleModel enumVal)
        {
            var attribute = GetAttributeOfType<DefaultAlgorithmAttribute>(enumVal);
            // Only an explicit AES128 attribute gives eAES128. A missing attribute or any other
            // algorithm falls back to eGSII64, whose question sizes AlgorithmHelper then supplies.
            return attribute != null && attribute.Value == EAlgorithm.AES128 ? EAlgorithmType.eAES128 : EAlgorithmType.eGSII64;
        }

        // Dongle has ECC160?
        public static Boolean ECC160Present(this EDongleModel enumVal)
        {
            return HasFeature(enumVal, EFeature.ECC);
        }

        // Dongle is obsolete?
        public static Boolean Obsolete(this EDongleModel enumVal)
        {
            return HasFeature(enumVal, EFeature.Obsolete);
        }

        public static String CmdLine(this EDongleModel enumVal)
        {
            CmdLineAttribute attribute = GetAttributeOfType<CmdLineAttribute>(enumVal);
            // Returns null, not an empty string, when the model has no CmdLineAttribute.
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// Decides whether eSecond may be used as the secondary model of eFirst. eNone on either
        /// side is accepted. Otherwise eFirst must lie between eTimeUSB and eSignNetUSB by
        /// underlying enum value, or the pair is refused. Within that range, each check below
        /// narrows eSecond, and a value in the range that is not named below accepts any eSecond.
        /// Examples: (eTimeUSB, eStealth3USB) gives true, (eTimeUSB, eNet3USB) gives false, and
        /// (eSignNetUSB, eNet2USB) gives true.
        /// </summary>
        public static Boolean CheckModelAsSecondary(this EDongleModel eFirst, EDongleModel eSecond)
        {
            if (eFirst == EDongleModel.eNone || eSecond == EDongleModel.eNone)
            {
                return true;
            }
            else if(eFirst < EDongleModel.eTimeUSB || eFirst > EDongleModel.eSignNetUSB)
            {
                return false;
            }

            if(eFirst == EDongleModel.eSignUSB || eFirst == EDongleModel.eTimeUSB)
            {
                if( eSecond != EDongleModel.eNone && 
                    eSecond != EDongleModel.eStealth2USB && 
                    eSecond != EDongleModel.eStealth3USB)
                {
                    return false;
                }
            }

            // The network variants instead require one of the three network models, LPT or USB.
            if (eFirst == EDongleModel.eSignNetUSB || eFirst == EDongleModel.eTimeNetUSB)
            {
                if( eSecond != EDongleModel.eNet2LPT && 
                    eSecond != EDongleModel.eNet2USB && 
                    eSecond != EDongleModel.eNet3USB)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
