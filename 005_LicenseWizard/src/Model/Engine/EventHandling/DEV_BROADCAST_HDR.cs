/*
 * Managed layout of the Win32 DEV_BROADCAST_HDR header, three 32-bit fields.
 */
namespace LicenseWizard.Model.Engine.EventHandling
{
    internal struct DEV_BROADCAST_HDR
    {
        public uint	dbch_size;
        public uint 	dbch_devicetype;
        public uint	dbch_reserved;
    }
}
