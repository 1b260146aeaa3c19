/*
 * Declares two parameterless callback delegates and the fixed-layout structures used to pass USB
 * device lists through native calls. Each structure marshals fixed-size arrays and strings, so its
 * native size never depends on how many devices are present.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PrilaNor._0
{
    public delegate void ExplorerFileBoxReady();
    public delegate void ExplorerFileBoxScan();      // delegate

    /// <summary>
    /// Pack 1 with a 16-entry inline array: Devs always marshals as exactly 16 USBDevInfo_ records,
    /// whatever value DevNums holds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct USBDevList_
    {
        public Int32 DevNums;
        // max 16 items for array
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public USBDevInfo_[] Devs;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct USBDevInfo_
    {
        public IntPtr m_hDevice;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string DriveLetter;    // USB device drive letter, if all of the partitions are been removed, the volume letter is empty
        public UInt32 DevNum;         //Disk number, internal mapping of the number , default of the system is 0
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string FWVer;          //USB device FW version

        public byte m_ucPhysicalAddress;

        public byte m_ucPhysicalAddressCdrom;

        public UInt64 m_dwlHardDriveTotalDiskSize;
        /// <summary>
        /// By default a C# bool field marshals as a 4-byte Win32 BOOL, not as one byte.
        /// </summary>
        public bool m_bUpdateFWResult;
    }

    /// <summary>
    /// Size 64 together with a 64-byte array makes each entry exactly 64 bytes.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 64)]
    public struct USB_ID
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] instanceID;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct USB_ID_LIST
    {
        /// <summary>
        /// 256 entries of 64 bytes each give a 16384-byte block.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public USB_ID[] Usb_Id;
    };
}
