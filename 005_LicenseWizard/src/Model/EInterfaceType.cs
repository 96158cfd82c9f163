/*
 * Interface bit flags, one bit each from 1 to 32, combinable with |.
 */
using System;

namespace LicenseWizard.Model {
    [Flags]
    internal enum EInterfaceType {
        LPT = 1 << 0,
        USB = 1 << 1,
        Net = 1 << 2,
        HID = 1 << 3,
        SP = 1 << 4,
        WINUSB = 1 << 5
    }
}
