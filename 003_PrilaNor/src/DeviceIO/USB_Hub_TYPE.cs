/*
 * Kind of USB hub, stored as an int in usb_hub_info.hub_type; the values match the labels of
 * usb_hub_info.HubName (1 root hub, 2 USB 2.0 root hub, 3 USB 3.0 root hub, 4 any other hub).
 */
namespace DeviceIO
{
    public enum USB_Hub_TYPE
    {
        USB1 = 1,
        USB2 = 2,
        USB3 = 3,
        USB_Unknown = 4
    }
}
