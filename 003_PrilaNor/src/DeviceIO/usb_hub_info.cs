/*
 * Holds one USB hub's device path, ID, type code, port count and bus-power flag, and turns the
 * type code into a display label.
 */
using Delimon.Win32.IO;

namespace DeviceIO
{
    /// <summary>
    ///     usb hub 描述
    /// </summary>
    public struct usb_hub_info
    {
        public string devicePath;
        public int hub_id;
        public int hub_type;
        public int port_num;
        public bool is_bus_power;

        public string HubName
        {
            get
            {
                var hubName = "";
                // Codes 1 to 4 give labels padded to 13 characters so they line up; any other
                // code, including 0, gives the unpadded "Other".
                if (hub_type == 1)
                    hubName = "USB RootHub  ";
                else if (hub_type == 2)
                    hubName = "USB RootHub20";
                else if (hub_type == 3)
                    hubName = "USB RootHub30";
                else if (hub_type == 4)
                    hubName = "External Hub ";
                else
                    hubName = "Other";
                return hubName;
            }
        }
    }
}
