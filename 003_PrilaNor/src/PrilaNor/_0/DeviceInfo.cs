using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Management;

namespace PrilaNor._0
{
    /// <summary>
    /// Keeps the ready fixed and removable drives, with a flag saying whether each one counts as
    /// removable.
    /// </summary>
    class DeviceInfo
    {
        public List<bool> removable = new List<bool>();

        public List<DriveInfo> info = new List<DriveInfo>();
        public DeviceStatusCallback callBack;
        // эта функция при каждом вызове записывает дронфы подкл устрйоства в список. и записывает ID тех устройств, которые могут
        // быть флэшками

        public void scanDevice(ref List<string> disk)
        {
            DriveInfo[] alldrives = DriveInfo.GetDrives();


            int i;


            // The caller's list and both own lists are emptied first, so after each call they hold
            // only the drives found by this scan.
            disk.Clear();
            info.Clear();
            removable.Clear();

            for (i = 0; i < alldrives.Length; i++)
            {
                if (alldrives[i].IsReady)
                { 
                    // Only fixed and removable drives are recorded, so network, optical and RAM
                    // drives are skipped.
                    if (alldrives[i].DriveType == DriveType.Fixed || alldrives[i].DriveType == DriveType.Removable)
                    {
                        info.Add(alldrives[i]);

                        if (alldrives[i].DriveType == DriveType.Removable)
                        {
                            // The flag is added in the same step as the name, so removable[i]
                            // stays paired with disk[i].
                            removable.Add(true);
                        }
                        else
                        {
                            removable.Add(false);
                        }

                        disk.Add(  alldrives[i].Name);
                    }

                }

            }
            //запос по WMI
            ManagementClass diskClass = new ManagementClass("Win32_Diskdrive"); ///общий класс диск

            ManagementObjectCollection disks = diskClass.GetInstances();
            string  ltr;

            foreach (ManagementObject diskDrive in disks) 
            { 
                // The null check comes first because calling ToString on a missing InterfaceType
                // would throw.
                if (diskDrive["InterfaceType"] != null && diskDrive["InterfaceType"].ToString() == "USB")
                { 
                    // Найдены USB – диски, получим дочерние разделы
                    // Диск -> Разделы (ассоц. Win32_DiskDriveToDiskPartition)
                    foreach (ManagementObject partition in diskDrive.GetRelated("Win32_DiskPartition")) 
                    {
                        // Разделы -> Логические диски (ассоц. Win32_LogicalDiskToPartition)
                        foreach (ManagementBaseObject part in partition.GetRelated("Win32_LogicalDisk")) 
                        {
                            // Это букву (e.g., "C:\") назначает OS
                            // Получим букву для LogicalDevice, ассоциированного с разделом, ассоциированным с диском
                            if (part["Name"] != null)
                            {
                                ltr = (part["Name"].ToString());
                                for (i = 0; i < disk.Count; i++)
                                {
                                    // ltr has no trailing backslash, so "E:" is found inside the
                                    // drive name "E:\".
                                    if (disk[i].IndexOf(ltr) != -1)
                                    {
                                        // A USB hard disk can report DriveType.Fixed, so its flag
                                        // is switched to true here.
                                        removable[i] = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
