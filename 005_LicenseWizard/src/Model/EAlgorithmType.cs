/*
 * Two algorithm enums: EAlgorithm as bit flags, EAlgorithmType as sequential values.
 */
using System;

namespace LicenseWizard.Model {
    [Flags]
    internal enum EAlgorithm {
        GSII64 = 1 << 0,
        AES128 = 1 << 1
    }

    public enum EAlgorithmType
    {
        eGSII64,
        eAES128
    }
}
