namespace DeviceIO
{
    public class StoragePortMapping
    {
        /// <summary>
        /// Pairs each USB device with the first storage whose devicePath equals its instanceId.
        /// Unmatched devices are dropped, so port_devs can be shorter than usbdevs, or empty.
        /// </summary>
        public static void Match(usb_dev_info[] usbdevs, usb_storage_info[] storages, ref usb_port_device_info[] port_devs)
        {
            var list = new System.Collections.Generic.List<usb_port_device_info>();

            for (var i = 0; i < usbdevs.Length; i++)
                for (var j = 0; j < storages.Length; j++)
                    if (usbdevs[i].instanceId == storages[j].devicePath)
                    {
                        var o = new usb_port_device_info();
                        o.deviceHubId = usbdevs[i].hubIdx;
                        o.devicePortId = usbdevs[i].portIdx;
                        o.storagePath = storages[j].storage_device_path;
                        string dev = usbdevs[i].instanceId;
                        var p1 = dev.Trim();
                        string[] vid_pid, _p1;
                        // For example, "USB\VID_1234&PID_5678\X" gives the segment
                        // "VID_1234&PID_5678". Splitting that on '_' gives "1234" as the vendor
                        // code and "5678" as the product code. An id with fewer parts throws.
                        vid_pid = p1.Split('\\');
                        var _vid_pid = vid_pid[1].Trim();
                        _p1 = _vid_pid.Split('_');
                        o.deviceVid = _p1[1].Substring(0, 4);
                        o.devicePid = _p1[2];
                        list.Add(o);
                        break;
                    }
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
