/*
 * Feature bit flags; bit 2 (value 4) is left unassigned.
 */
using System;

namespace LicenseWizard.Model {
    [Flags]
    internal enum EFeature {
        Obsolete = 1 << 0,
        Time = 1 << 1,
        Net = 1 << 3,
        ECC = 1 << 4,
        LoadableCode = 1 << 5
    }
}
