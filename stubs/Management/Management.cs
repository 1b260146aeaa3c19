/*
 * Stand-in for the WMI disk classes of System.Management (ManagementClass, ManagementObject,
 * ManagementBaseObject, ManagementObjectCollection), which Mono does not implement. It is built as
 * ManagementStub.dll so that it is not taken for the real assembly; only the members the program
 * calls are here, and only the disk chain Win32_DiskDrive -> Win32_DiskPartition ->
 * Win32_LogicalDisk.
 * The environment variable WMI_USB_DISKS lists, separated by ';', the mount points that count as
 * USB disks (none when unset). Each one that is mounted now gives one USB disk drive with one
 * partition holding one logical disk whose Name and DeviceID are the mount point (e.g.
 * "/mnt/usb1"); sizes come from DriveInfo of that mount point.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// A WMI class; GetInstances lists the objects of the class as they are now.
    /// </summary>
    public class ManagementClass
    {
        private string className;

        public ManagementClass(string path)
        {
            // "root\cimv2:Win32_DiskDrive" names the same class as "Win32_DiskDrive".
            className = path.Substring(path.LastIndexOf(':') + 1);
        }

        public ManagementObjectCollection GetInstances()
        {
            int level = ManagementBaseObject.LevelOf(className);
            if (level < 0)
                throw new NotSupportedException("Only Win32_DiskDrive, Win32_DiskPartition and Win32_LogicalDisk are stood in for, not " + className + ".");
            List<ManagementObject> found = new List<ManagementObject>();
            foreach (UsbDisk disk in UsbDisk.Scan())
                found.Add(new ManagementObject(disk, level));
            return new ManagementObjectCollection(found);
        }
    }

    /// <summary>
    /// The objects a query gives.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// One object of the disk chain with its properties.
    /// </summary>
    public class ManagementBaseObject
    {
        private static readonly string[] chain = { "Win32_DiskDrive", "Win32_DiskPartition", "Win32_LogicalDisk" };

        internal UsbDisk disk;
        internal int level;
        private Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(UsbDisk disk, int level)
        {
            this.disk = disk;
            this.level = level;
            ulong size = (ulong)disk.drive.TotalSize;
            switch (level)
            {
                case 0:
                    properties["DeviceID"] = @"\\.\PHYSICALDRIVE" + disk.index;
                    properties["Index"] = (uint)disk.index;
                    properties["InterfaceType"] = "USB";
                    properties["Model"] = "USB Disk " + disk.mountPoint;
                    properties["Partitions"] = 1u;
                    properties["Size"] = size;
                    break;
                case 1:
                    properties["DeviceID"] = "Disk #" + disk.index + ", Partition #0";
                    properties["DiskIndex"] = (uint)disk.index;
                    properties["Index"] = 0u;
                    properties["Size"] = size;
                    break;
                default:
                    properties["DeviceID"] = disk.mountPoint;
                    properties["Name"] = disk.mountPoint;
                    properties["FileSystem"] = disk.drive.DriveFormat;
                    properties["VolumeName"] = disk.drive.VolumeLabel;
                    properties["Size"] = size;
                    properties["FreeSpace"] = (ulong)disk.drive.TotalFreeSpace;
                    break;
            }
        }

        /// <summary>
        /// The value of a property of the object's class; a name the class lacks throws.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!properties.TryGetValue(propertyName, out value))
                    throw new ArgumentException("Not found: " + chain[level] + " has no property " + propertyName + ".", "propertyName");
                return value;
            }
        }

        internal static int LevelOf(string className)
        {
            for (int i = 0; i < chain.Length; i++)
                if (string.Equals(chain[i], className, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(UsbDisk disk, int level) : base(disk, level)
        {
        }

        /// <summary>
        /// The objects of relatedClass next to this one in the chain (a drive's partition, a
        /// partition's drive or logical disk, a logical disk's partition); none for other classes.
        /// </summary>
        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            List<ManagementObject> found = new List<ManagementObject>();
            int other = LevelOf(relatedClass);
            if (other >= 0 && Math.Abs(other - level) == 1)
                found.Add(new ManagementObject(disk, other));
            return new ManagementObjectCollection(found);
        }
    }

    /// <summary>
    /// A mount point named in WMI_USB_DISKS that is mounted now.
    /// </summary>
    internal class UsbDisk
    {
        internal int index;
        internal string mountPoint;
        internal DriveInfo drive;

        internal static List<UsbDisk> Scan()
        {
            List<UsbDisk> disks = new List<UsbDisk>();
            string setting = Environment.GetEnvironmentVariable("WMI_USB_DISKS");
            if (string.IsNullOrEmpty(setting))
                return disks;
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string mountPoint = Trim(entry);
                if (mountPoint.Length == 0)
                    continue;
                foreach (DriveInfo d in drives)
                {
                    if (Trim(d.Name) == mountPoint && d.IsReady)
                    {
                        disks.Add(new UsbDisk { index = disks.Count, mountPoint = mountPoint, drive = d });
                        break;
                    }
                }
            }
            return disks;
        }

        private static string Trim(string path)
        {
            path = path.Trim();
            return path.Length > 1 ? path.TrimEnd('/') : path;
        }
    }
}
