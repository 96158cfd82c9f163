/*
 * Managed layout of the Win32 DEV_BROADCAST_DEVICEINTERFACE structure; dbcc_name is marshaled
 * inline as a fixed array of 150 UTF-16 units.
 */
using System;
using System.Runtime.InteropServices;

namespace LicenseWizard.Model.Engine.EventHandling
{
    internal struct DEV_BROADCAST_DEVICEINTERFACE
    {
        public uint dbcc_size;
        public uint dbcc_devicetype;
        public uint dbcc_reserved;
        public Guid dbcc_classguid;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 150 )]
        public ushort[] dbcc_name;
    }
}
