/*
 * Pairs USB device records with storage records whose device path equals the device's instance ID.
 * For each pair it builds a port record holding the hub and port indexes, the storage path, and
 * vendor and product IDs parsed from the instance ID. Match replaces the caller's array with these
 * records. GetDetialInfo walks a port array, treating null as empty.
 */
namespace DeviceIO
{
    public class StoragePortMapping
    {
        public static void Match(usb_dev_info[] usbdevs, usb_storage_info[] storages, ref usb_port_device_info[] port_devs)
        {
            var list = new System.Collections.Generic.List<usb_port_device_info>();

            for (var i = 0; i < usbdevs.Length; i++)
                for (var j = 0; j < storages.Length; j++)
                    if (usbdevs[i].instanceId == storages[j].devicePath)
                    {
                        var port_dev = new usb_port_device_info();
                        port_dev.deviceHubId = usbdevs[i].hubIdx;
                        port_dev.devicePortId = usbdevs[i].portIdx;
                        port_dev.storagePath = storages[j].storage_device_path;
                        string dev = usbdevs[i].instanceId;
                        var trimmed_id = dev.Trim();
                        string[] id_parts, vid_pid_parts;
                        // For an instance ID such as "USB\VID_1234&PID_5678\X", index 1 gives
                        // "VID_1234&PID_5678", and splitting on '_' gives "1234&PID" (first four
                        // characters "1234") and "5678". IDs with fewer parts throw.
                        id_parts = trimmed_id.Split('\\');
                        var vid_pid = id_parts[1].Trim();
                        vid_pid_parts = vid_pid.Split('_');
                        port_dev.deviceVid = vid_pid_parts[1].Substring(0, 4);
                        port_dev.devicePid = vid_pid_parts[2];
                        list.Add(port_dev);
                        // Each USB device keeps only its first matching storage.
                        break;
                    }
            // The caller's array is replaced even when nothing matched.
            port_devs = list.ToArray();
        }

        public static void GetDetialInfo(usb_port_device_info[] port_devs)
        {
            var len = 0;
            if (port_devs == null)
                len = 0;
            else
                len = port_devs.Length;
            for (var i = 0; i < len; i++)
            {
            }
        }
    }
}
