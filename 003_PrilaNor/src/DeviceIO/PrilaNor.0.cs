using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Management;
using System.IO;
using System.Resources;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Media;
using Delimon.Win32.IO;
using Microsoft.Win32.TaskScheduler;


namespace DeviceIO {
   #region USB Components Structs

   /// <summary>
   /// Pairs the hub and port indexes with the path, instance id and driver key of one USB device.
   /// </summary>
   public struct usb_dev_info
   {
      public string devicePath;
      public string instanceId;
      public string driverKey;
      public int hubIdx;
      public int portIdx;

   };

   public struct usb_port_device_info
   {
      public int deviceHubId;
      public int devicePortId;
      public string storagePath;
      public string deviceVid;
      public string devicePid;

   };

   public struct usb_storage_info
   {
      public string storage_device_path;
      public string devicePath;

      }

   #endregion



}



namespace PrilaNor._0 {


   #region


   /// <summary>
   /// A TransferProgressDelegate is an event handler you can write to recieve updated copy information in case you want to update a progress bar.
   /// </summary>
   public delegate CopyFileCallbackAction CopyFileCallback(Delimon.Win32.IO.FileInfo source, Delimon.Win32.IO.FileInfo destination, Object state, long totalFileSize, long totalBytesTransferred);

   /// <summary>
   /// Options for copy operations
   /// </summary>
   [Flags]
   public enum CopyFileOptions : int
   {


      /// <summary>
      /// No Options
      /// </summary>
      None = 0,

      /// <summary>
      /// The copy operation fails immediately if the target file already exists.
      /// </summary>
      FailIfDestinationExists = 0x00000001,

      /// <summary>
      /// 
      /// Progress of the copy is tracked in the target file in case the copy fails. 
      /// The failed copy can be restarted at a later time by specifying the same values for existingFileName and newFileName as those used in the call that failed. 
      /// This can significantly slow down the copy operation as the new file may be flushed multiple times during the copy operation.
      /// 
      /// </summary>
      Restartable = 0x00000002,

      /// <summary>
      /// 
      /// If the exisiting file is an encrypted file, the new file is created as a decrypted file. 
      /// This flag has no effect if the destination volume does not support encrypted files.
      /// 
      /// </summary>
      AllowDecryptedDestination = 0x00000008,

      /// <summary>
      /// 
      /// Copy all the parameters together.
      /// 
      /// </summary>
      All = FailIfDestinationExists | Restartable | AllowDecryptedDestination,

      /// <summary>
      /// Unlike None through AllowDecryptedDestination, this flag is not part of All, so it has to
      /// be combined explicitly.
      /// </summary>
      COPY_FILE_COPY_SYMLINK = 0x00000800      // Copy symlink instead of Target

   }

   /// <summary>
   /// An enum indicating what action should be taken when a file exists
   /// </summary>
   public enum CopyFileCallbackAction
   {

      /// <summary>
      /// Continue the copy
      /// </summary>
      Continue,


      /// <summary>
      /// Cancel the copy
      /// </summary>
      Cancel,


      /// <summary>
      /// Stop the copy, but don't cancel. You can call the copy again later.
      /// </summary>
      Stop,

      /// <summary>
      /// 
      /// Do not inform for this file copy.     
      /// 
      /// </summary>
      Quiet

   }

   #endregion


   #region public delegate

   /// <summary>
   /// The task name identifies which backup task the handler is running.
   /// </summary>
   public delegate void backupProcessFunction(string taskName);
   public delegate void DeviceStatusCallback(object msg);
   public delegate void ExplorerFileBoxScan();
   public delegate void ExplorerFileBoxReady();
   
   #endregion



   #region enum

   public enum OperationMode
   {
      Encrypt,
      Decrypt,
   }


   #endregion


   #region ProgressBar


   #region ProgressBar

   public enum ProgressBarDisplayText
   {
      Percentage,
      CustomText,
      AlignLeftText,
   }


   #endregion


   #endregion



   #region usb device

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct USBDevInfo_
   {
      public System.IntPtr m_hDevice; // HANDLE	m_hDevice; 
      /// <summary>
      /// ByValTStr with SizeConst 16 makes this an inline 16-character buffer; longer strings are
      /// truncated when marshaled, and the native side must reserve the same width.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]  public string DriveLetter;
      public uint DevNum; 
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]   public string FWVer;
      /// <summary>
      /// Pack = 1 places these bytes with no padding, so the following ulong starts directly after
      /// them; native code must use the same one-byte packing or every later field is misread.
      /// </summary>
      public byte m_ucPhysicalAddress; //byte m_ucPhysicalAddress; 
      public byte m_ucPhysicalAddressCdrom; //byte m_ucPhysicalAddressCdrom;  
      public ulong m_dwlHardDriveTotalDiskSize; //DWORDLONG m_dwlHardDriveTotalDiskSize; 
      /// <summary>
      /// A bool marshals as a 4-byte Win32 BOOL by default, not a 1-byte C++ bool, so the native
      /// struct must declare a matching type or the layout shifts.
      /// </summary>
      public bool m_bUpdateFWResult; // bool m_bUpdateFWResult; 
   }


   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct USBDevList_
   {
      public Int32 DevNums;
      /// <summary>
      /// The array is always exactly 16 entries inline; DevNums says how many are filled, and the
      /// unused slots are left as default values.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public USBDevInfo_[] Devs;
   }


   /// <summary>
   /// Size = 64 fixes the struct at 64 bytes, matching the inline 64-byte instanceID buffer, so
   /// each list entry has the same stride.
   /// </summary>
   [Serializable()]
   [StructLayout(LayoutKind.Sequential, Size = 64)]
   public struct USB_ID
   {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
      public byte[] instanceID;
   }


   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct USB_ID_LIST
   {
      /// <summary>
      /// 256 entries of 64 bytes each make this a fixed 16,384-byte block; the array must hold
      /// exactly 256 elements when marshaled back to native code.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
      public USB_ID[] Usb_Id;
   }

   #endregion



}
