/*
 * Pairs USB devices with storage entries whose device path equals the device's instance id,
 * producing port records with hub index, port index, storage path, vendor id and product id. A
 * struct also describes a hub and turns its numeric type into a fixed label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

namespace DeviceIO
{
    public struct usb_hub_info
    {
        public string devicePath;
        public int hub_id;
        public int hub_type;
        public int port_num;
        public bool is_bus_power;
        /// <summary>
        /// Types 1 to 4 map to labels padded to 13 characters so they line up; any other value
        /// gives Other.
        /// </summary>
        public string HubName
        {
            get
            {
                string type_name = "";
                if (hub_type == 1)
                {
                    type_name = "USB RootHub  ";
                }
                else if (hub_type == 2)
                {
                    type_name = "USB RootHub20";
                }
                else if (hub_type == 3)
                {
                    type_name = "USB RootHub30";
                }
                else if (hub_type == 4)
                {
                    type_name = "External Hub ";
                }
                else
                {
                    type_name = "Other";
                }
                return type_name;
            }
        }
    }

    public class StoragePortMapping
    {
        /// <summary>
        /// For each USB device, takes the first storage entry with a matching path and stops
        /// searching for that device. The output follows the order of usbdevs and replaces
        /// port_devs, which is empty when nothing matches.
        /// </summary>
        public static void Match(usb_dev_info[] usbdevs, usb_storage_info[] storages, ref usb_port_device_info[] port_devs)
        {
            List<usb_port_device_info> list_port = new List<usb_port_device_info>();
            for (int i = 0; i < usbdevs.Length; i++)
            {
                for (int j = 0; j < storages.Length; j++)
                {
                    if (usbdevs[i].instanceId == storages[j].devicePath)
                    {
                        usb_port_device_info port_dev = new usb_port_device_info();
                        port_dev.deviceHubId = usbdevs[i].hubIdx;
                        port_dev.devicePortId = usbdevs[i].portIdx;
                        port_dev.storagePath = storages[j].storage_device_path;
                        // Splits an id such as USB\VID_1234&PID_5678\SN. Splitting its middle part
                        // on underscores gives VID, 1234&PID and 5678, so the vendor id is 1234
                        // and the product id is 5678. An id with fewer parts throws
                        // IndexOutOfRangeException.
                        string[] id_parts = usbdevs[i].instanceId.Trim().Split('\\');
                        string[] vid_pid_parts = id_parts[1].Trim().Split('_');
                        port_dev.deviceVid = vid_pid_parts[1].Substring(0, 4);
                        port_dev.devicePid = vid_pid_parts[2];
                        list_port.Add(port_dev);
                        break;
                    }
                }
            }

            port_devs = list_port.ToArray();
        }

        public static void GetDetialInfo(usb_port_device_info[] port_devs)
        {
            int i;
            int n = 0;
            // A null array is treated as empty.
            if (port_devs == null)
                n = 0;
            else
                n = port_devs.Length;
            for (i = 0; i < n; i++)
            {
            }
        }

    }
}
