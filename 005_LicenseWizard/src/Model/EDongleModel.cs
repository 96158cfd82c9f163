/*
 * Lists dongle models, attaching metadata to each through attributes: a command-line prefix, a
 * default EAlgorithm, a numeric ID, EInterfaceType flags and EFeature flags.
 */
using System;


namespace LicenseWizard.Model {
    /// <summary>
    /// Every member's ID attribute equals its underlying value: 0 to 12 implicitly, then 19 to 22
    /// from eSPDongle = 19, leaving 13 to 18 unused. A member inserted after eSPDongle without an
    /// explicit value shifts the later values and breaks that match.
    /// </summary>
    public enum EDongleModel {
        /// <summary>
        /// CmdLine prefixes repeat, e.g. /GS2= for both eStealth2LPT and eStealth2USB, so a prefix
        /// alone does not identify a member.
        /// </summary>
        [CmdLine("/GS2="), DefaultAlgorithm(EAlgorithm.GSII64), ID(0), Interface(EInterfaceType.LPT), Feature(EFeature.Obsolete)] eStealth2LPT,
        [CmdLine("/GN2="), DefaultAlgorithm(EAlgorithm.GSII64), ID(1), Interface(EInterfaceType.LPT), Feature(EFeature.Obsolete | EFeature.Net)] eNet2LPT,
        [CmdLine("/GS2="), DefaultAlgorithm(EAlgorithm.GSII64), ID(2), Interface(EInterfaceType.USB), Feature(EFeature.Obsolete)] eStealth2USB,                        
        [CmdLine("/GN2="), DefaultAlgorithm(EAlgorithm.GSII64), ID(3), Interface(EInterfaceType.Net), Feature(EFeature.Obsolete | EFeature.Net)] eNet2USB,

        /// <summary>
        /// eStealth3USB carries no Feature attribute.
        /// </summary>
        [CmdLine("/GS3="), DefaultAlgorithm(EAlgorithm.GSII64), ID(4), Interface(EInterfaceType.USB)] eStealth3USB,
        [CmdLine("/GN3="), DefaultAlgorithm(EAlgorithm.GSII64), ID(5), Interface(EInterfaceType.Net), Feature(EFeature.Net)] eNet3USB, 

        [CmdLine("/GS3S="), DefaultAlgorithm(EAlgorithm.GSII64), ID(6), Interface(EInterfaceType.USB | EInterfaceType.HID | EInterfaceType.WINUSB), Feature(EFeature.Time | EFeature.ECC)] eTimeUSB,
        [CmdLine("/GS3S="), DefaultAlgorithm(EAlgorithm.GSII64), ID(7),  Interface(EInterfaceType.USB | EInterfaceType.HID | EInterfaceType.WINUSB), Feature(EFeature.ECC)] eSignUSB,
        [CmdLine("/GN3S="), DefaultAlgorithm(EAlgorithm.GSII64), ID(8), Interface(EInterfaceType.Net | EInterfaceType.HID | EInterfaceType.WINUSB), Feature(EFeature.Time | EFeature.Net | EFeature.ECC)] eTimeNetUSB,
        [CmdLine("/GN3S="), DefaultAlgorithm(EAlgorithm.GSII64), ID(9), Interface(EInterfaceType.Net | EInterfaceType.HID | EInterfaceType.WINUSB), Feature(EFeature.Net | EFeature.ECC)] eSignNetUSB,

        /// <summary>
        /// From here the default algorithm is AES128; IDs 0 to 9 use GSII64.
        /// </summary>
        [CmdLine("/GC="), DefaultAlgorithm(EAlgorithm.AES128), ID(10), Interface(EInterfaceType.USB | EInterfaceType.HID | EInterfaceType.WINUSB), Feature(EFeature.Time | EFeature.ECC | EFeature.LoadableCode)] eCodeTimeUSB,
        [CmdLine("/GC="), DefaultAlgorithm(EAlgorithm.AES128), ID(11), Interface(EInterfaceType.USB | EInterfaceType.HID | EInterfaceType.WINUSB), Feature(EFeature.ECC | EFeature.LoadableCode)] eCodeUSB,
        [CmdLine("/GCN="), DefaultAlgorithm(EAlgorithm.AES128), ID(12), Interface(EInterfaceType.Net | EInterfaceType.HID | EInterfaceType.WINUSB), Feature(EFeature.Net | EFeature.ECC | EFeature.LoadableCode)] eCodeNetUSB,

        [CmdLine("/GSP="), DefaultAlgorithm(EAlgorithm.AES128), ID(19), Interface(EInterfaceType.SP), Feature(EFeature.Time | EFeature.ECC)] eSPDongle = 19,
        [CmdLine("/GSP="), DefaultAlgorithm(EAlgorithm.AES128), ID(20), Interface(EInterfaceType.SP), Feature(EFeature.Time | EFeature.ECC)] eSPTimeDongle,
        [CmdLine("/GSPN="), DefaultAlgorithm(EAlgorithm.AES128), ID(21), Interface(EInterfaceType.SP), Feature(EFeature.Time | EFeature.Net | EFeature.ECC)] eSPNetDongle,
        /// <summary>
        /// eNone has only the ID attribute, so reading any other attribute from it yields null.
        /// </summary>
        [ID(22)] eNone
    }
}
