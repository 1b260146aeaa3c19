/*
 * Plain value types that carry USB details: a device's path, instance ID, driver key and hub and
 * port indexes; a port's hub, port, storage path and VID and PID strings; and a storage path
 * paired with a device path.
 */
namespace DeviceIO
{
    public struct usb_dev_info
    {
        public string devicePath;
        public string instanceId;
        public string driverKey;

        public int hubIdx;
        public int portIdx;
    }

    public struct usb_port_device_info
    {
        public int deviceHubId;
        public int devicePortId;
        public string storagePath;
        public string deviceVid;
        public string devicePid;
    }

    public struct usb_storage_info
    {
        public string storage_device_path;
        public string devicePath;
    }
}
