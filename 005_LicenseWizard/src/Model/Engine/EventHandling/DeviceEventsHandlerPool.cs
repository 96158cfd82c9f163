using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Interop;
using System.Windows;
using System.Runtime.InteropServices;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine.EventHandling
{
    //this is a controler for device connect/disconnect events
    //in the associated Main Window. 
    internal class DeviceEventsHandlerPool
    {
        //FIELDS
        //Dictionary containing information about all device notificator for service and dongle,
        //which was registerd for devices notification
        private Dictionary<Guid, DeviceEventHandler> _mapDeviceNotificators = new Dictionary<Guid, DeviceEventHandler>();
        private const uint DBT_DEVICEARRIVAL = 0x8000;
        private const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private static readonly Guid GUID_CLASS_TORLAVIK_USB_DEVICE = new Guid(0x46B89760, 0xC784, 0x11D4, 0x81, 0xA8, 0x00, 0x80, 0xAD, 0x87, 0xAF, 0x5C);
        private static readonly Guid GUID_CLASS_USBHID_DEVICE = new Guid(0x4D1E55B2, 0xF16F, 0x11CF, 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30);
        private static readonly Guid GUID_CLASS_COMMON_USB_DEVICE = new Guid(0xA5DCBF10, 0x6530, 0x11D2, 0x90, 0x1F, 0x00, 0xC0, 0x4F, 0xB9, 0x51, 0xED);
        private static readonly string[] hardwareIDs = {
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_U_STEALTH_II,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_U_STEALTH_III,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_U_STEALTH_II_CUSTOM,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_U_STEALTH_III_SIGN,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_U_STEALTH_III_SIGN_HID,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_U_CODE,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_U_CODE_HID,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_STEALTH_II,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_STEALTH_III,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_STEALTH_II_CUSTOM,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_STEALTH_III_SIGN,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_STEALTH_III_SIGN_HID,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_CODE,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_CODE_HID,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_SIGN_WINUSB,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_CODE_WINUSB,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_SIGN_U_WINUSB,
		                                         	   	Resources.IDS_ENGINE_DEVICE_EVENT_VPID_CODE_U_WINUSB
		                                         	   };
        //METHODS
        public DeviceEventsHandlerPool()
        {

        }
        /// <summary>
        /// Replaces any earlier registrations, then registers the three interface classes. It is
        /// all or nothing: if one class fails, every class registered so far is dropped and false
        /// is returned.
        /// </summary>
        public bool RegisterEventsHandler(System.IntPtr hWindowOrService, bool isService = false)
        {
            UnregisterEventsHandler();

            if (!AddDeviceNotificator(GUID_CLASS_TORLAVIK_USB_DEVICE, hWindowOrService, isService) ||
                !AddDeviceNotificator(GUID_CLASS_USBHID_DEVICE, hWindowOrService, isService) ||
                !AddDeviceNotificator(GUID_CLASS_COMMON_USB_DEVICE, hWindowOrService, isService))
            {
                UnregisterEventsHandler();
                return false;
            }

            return true;
        }

        //This will (un)register a window to receive (USB) device notifications
        //for a specific class of GUIDs.
        private bool AddDeviceNotificator(System.Guid guidDeviceClass, System.IntPtr hWindowOrService, bool isService)
        {
            // Dictionary.Add throws if this class GUID is already present, so the map must be
            // cleared first, as RegisterEventsHandler does.
            DeviceEventHandler _handleNotify = new DeviceEventHandler(guidDeviceClass);
            _mapDeviceNotificators.Add(guidDeviceClass, _handleNotify);

            if (!_mapDeviceNotificators[guidDeviceClass].Register(hWindowOrService, isService))
            {
                _mapDeviceNotificators.Remove(guidDeviceClass);
                return false;
            }

            return true;
        }

        public void UnregisterEventsHandler()
        {
            // Drops the handler objects, so IsRegistered reports false afterwards.
            _mapDeviceNotificators.Clear();
        }

        public bool IsRegistered()
        {
            // True once at least one class is registered. After a failed RegisterEventsHandler the
            // map is empty, so this returns false.
            return _mapDeviceNotificators.Count > 0;
        }

        //This method is the handler for the device events.

        //Note that, for USB devices Arrival and Remove comprise two message waves.
        //The first wave (Query) asks for permission to perform
        //the change - any of the apps may cancel the request.
        //The second wave (Notify Arrival or complete removal) merely notifies.
        //To put it another way, if you reply "No!" to the first wave,
        //the second wave will not occur.
        //Arrival and Remove both include a "Name" parameter that can be used to for
        //a specific port change.
        protected void OnDeviceEvent(uint eventType, System.IntPtr eventData)
        {
            DEV_BROADCAST_DEVICEINTERFACE _iFace = new DEV_BROADCAST_DEVICEINTERFACE();
            DEV_BROADCAST_HDR _devType = new DEV_BROADCAST_HDR();
            try
            {
                // The event data can be absent for some events. DBT_DEVNODES_CHANGED carries no
                // structure and is reported as an unknown notification instead.
                _devType = (DEV_BROADCAST_HDR) Marshal.PtrToStructure(eventData, typeof(DEV_BROADCAST_HDR));
            }
            catch (Exception)
            {
                // Sometimes happens
                if (eventType == (uint)DeviceEventType.DBT_DEVNODES_CHANGED)
                {
                    (this).OnUnknownDeviceNotification();
                    return;
                }
            }
           
            // Only device-interface broadcasts go further. Other header types are ignored, and so
            // is a header that failed to read, since its dbch_devicetype stays zero.
            if (DeviceEventHandler.DBT_DEVTYP_DEVICEINTERFACE == _devType.dbch_devicetype)
            {
                _iFace = (DEV_BROADCAST_DEVICEINTERFACE) Marshal.PtrToStructure(eventData, _iFace.GetType());
                // A device of one of the watched classes must also carry a listed hardware ID in
                // its name. Interfaces of other classes pass this filter.
                if (((_iFace.dbcc_classguid == GUID_CLASS_TORLAVIK_USB_DEVICE) ||
                    (_iFace.dbcc_classguid == GUID_CLASS_USBHID_DEVICE) ||
                    (_iFace.dbcc_classguid == GUID_CLASS_COMMON_USB_DEVICE)) && !CheckForTorlavikHardwareID(_iFace))
                    return;
            }
            else
                return;

            // Every other event type, including query and remove-pending, is ignored.
            switch (eventType)
            {
                case DBT_DEVICEARRIVAL:
                    this.OnDeviceArrival(_iFace);
                    break;
                case DBT_DEVICEREMOVECOMPLETE:
                    this.OnDeviceRemoveComplete(_iFace);
                    break;
            }
        }

        //Routines you may override to provide device-specific processing.
        //You want to look at the data in (iface) and determine if the
        //device change applies to you. If so, do what you have to do...
        protected virtual void OnDeviceArrival(DEV_BROADCAST_DEVICEINTERFACE iface) { }

        protected virtual void OnDeviceRemoveComplete(DEV_BROADCAST_DEVICEINTERFACE iface) { }

        protected virtual void OnUnknownDeviceNotification() { }
        
        //-----------------------------------------------------------------

        private bool CheckForTorlavikHardwareID(DEV_BROADCAST_DEVICEINTERFACE iface)
        {
            // The comparison starts 8 characters into the device path, past its leading prefix,
            // where the vendor and product part begins.
            int _hardwareIdStartPos = 8;
            int _comparedHardwareIDsPartStartPos = 0;

            StringBuilder _device = new StringBuilder(iface.dbcc_name.Length);

            foreach (char symbol in iface.dbcc_name)
                _device.Append(symbol);

            foreach (string _hardwareID in hardwareIDs)
            {
                // Only the first hardwareID.Length characters are compared, so each entry matches
                // as a prefix of that part of the path. The comparison is case-sensitive.
                if (string.Compare(_device.ToString(), _hardwareIdStartPos,
                        _hardwareID, _comparedHardwareIDsPartStartPos, _hardwareID.Length) == 0)
                    return true;
            }

            return false;
        }
    }
}
