using System;
using System.Windows.Interop;
using System.Windows;
using System.Runtime.InteropServices;

namespace LicenseWizard.Model.Engine.EventHandling
{
    //device events dispatcher class (retranslates to notification targets).
    //There is one notificator for eash interface class.
    internal class DeviceEventHandler
    {
        //--- DEVICE EVENTS FUNCTIONS AND TYPES ---//
        public static readonly uint DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;

        private static readonly uint DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        private static readonly uint DEVICE_NOTIFY_SERVICE_HANDLE = 0x00000001;

        [DllImport("user32.dll", SetLastError=true, CharSet=CharSet.Ansi)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, uint Flags);

        [DllImport("user32.dll", SetLastError=true, CharSet=CharSet.Ansi)]
        private static extern bool UnregisterDeviceNotification(IntPtr Handle); 

        //--------------------------------------------//

        private Guid _guidDeviceClass;
        private IntPtr _notifyHandle;

        public DeviceEventHandler(Guid guidDeviceClass)
        {
            _guidDeviceClass = guidDeviceClass;
        }

        public bool Register(IntPtr hWindowOrService, bool isService)
        {
            //Specify what we want to receive. Note that we receive messages for
            //ALL devices, and then decide via iFace.dbcc_classguid whether it's
            //something we want or not.
            DEV_BROADCAST_DEVICEINTERFACE iFace = new DEV_BROADCAST_DEVICEINTERFACE();

            // dbcc_size must equal the marshalled size of the structure, or the system rejects the
            // filter.
            iFace.dbcc_size = (uint) Marshal.SizeOf(iFace);
            iFace.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            iFace.dbcc_classguid = _guidDeviceClass;

            //Marshal the structure before giving it to system
            IntPtr ifaceMemoryBlock = Marshal.AllocHGlobal(Marshal.SizeOf(iFace));
            // fDeleteOld is false because the block was just allocated and holds nothing to
            // release.
            Marshal.StructureToPtr(iFace, ifaceMemoryBlock, false);

            // The flag tells the system whether the handle is a window or a service status handle.
            // A zero return handle means no notifications will arrive.
            _notifyHandle = RegisterDeviceNotification(hWindowOrService,
                ifaceMemoryBlock, (isService ? DEVICE_NOTIFY_SERVICE_HANDLE : DEVICE_NOTIFY_WINDOW_HANDLE));

            // The filter is read only during the call, so the block is freed right after
            // registering.
            Marshal.FreeHGlobal(ifaceMemoryBlock);
            return true;
        }

        public void Unregister()
        {
            UnregisterDeviceNotification(_notifyHandle);
            _notifyHandle = IntPtr.Zero;
        }
    }
}
