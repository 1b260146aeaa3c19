/*
 * Enumerates USB hubs, the non-hub devices connected to their ports, and storage device interfaces
 * through SetupAPI, configuration manager calls and hub IOCTLs, and polls all three until they
 * stop changing. EnumUsbHub produces the hub list, and EnumUsbDevice depends on it: it opens each
 * hub's devicePath and reads ports 1 through port_num. EnumUsbDevice then cross-references each
 * device's driver key against SetupAPI device lists to fill in instance IDs and interface paths.
 * WaitForUsbSystemStabilizing calls all three enumerators each round and compares the results with
 * the previous round. The public static opened_hub_count is the only state kept between calls.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Management;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DeviceIO
{
	/// <summary>
	/// Static helpers only; every method returns its results through an array parameter built from
	/// a local list.
	/// </summary>
	public class USB { 
		#pragma warning disable 0169
		#pragma warning disable 0414
		#pragma warning disable 0219

		/// <summary>
		/// SetupAPI requires cbSize to be set to the marshaled size before each call, which every
		/// caller here does with Marshal.SizeOf.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SP_DEVICE_INTERFACE_DATA
		{
			public Int32 cbSize;
			public Guid InterfaceClassGuid;
			public Int32 Flags;
			public IntPtr Reserved;
		}

		/// <summary>
		/// The path is marshaled as an inline character buffer of BUFFER_SIZE characters, so
		/// SetupAPI writes the path directly into the marshaled copy of this struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct SP_DEVICE_INTERFACE_DETAIL_DATA
		{
			public Int32 cbSize;
			[MarshalAs( UnmanagedType.ByValTStr  , SizeConst = USB.BUFFER_SIZE ) ]
			public string DevicePath;
		} 

		/// <summary>
		/// DevInst is the device node handle that EnumUsbStorageDevice passes to CM_Get_Parent.
		/// </summary>
		private struct SP_DEVINFO_DATA
		{
			public Int32 cbSize;
			public Guid ClassGuid;
			public Int32 DevInst;
			public IntPtr Reserved;
		}

		/// <summary>
		/// Members take the default values 0 to 8 in declaration order, so the cast of
		/// DeviceConnected gives 1, which is compared with the raw ConnectionStatus.
		/// </summary>
		private enum USB_CONNECTION_STATUS
		{
			NoDeviceConnected,
			DeviceConnected,
			DeviceFailedEnumeration,
			DeviceGeneralFailure,
			DeviceCausedOvercurrent,
			DeviceNotEnoughPower,
			DeviceNotEnoughBandwidth,
			DeviceHubNestedTooDeeply,
			DeviceInLegacyHub}
		;

		private struct USB_DESCRIPTOR_REQUEST
		{
			public Int32 ConnectionIndex;
			public USB_SETUP_PACKET SetupPacket;
		}

		/// <summary>
		/// Pack = 1 keeps the layout at the 18-byte device descriptor size: eight single bytes plus
		/// four Int16 fields is 8 + 8 = 16, plus bLength and bDescriptorType... counted field by
		/// field, 1+1+2+1+1+1+1+2+2+2+1+1+1+1 = 18, with no padding before the Int16 fields.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct USB_DEVICE_DESCRIPTOR
		{
			public Byte bLength;
			public Byte bDescriptorType;
			public Int16 bcdUSB;
			public Byte bDeviceClass;
			public Byte bDeviceSubClass;
			public Byte bDeviceProtocol;
			public Byte bMaxPacketSize0;
			public Int16 idVendor;
			public Int16 idProduct;
			public Int16 bcdDevice;
			public Byte iManufacturer;
			public Byte iProduct;
			public Byte iSerialNumber;
			public Byte bNumConfigurations;
		}

		private enum USB_DEVICE_SPEED : byte
		{
			UsbLowSpeed = 0, 
			UsbFullSpeed, 
			UsbHighSpeed,
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct USB_HCD_DRIVERKEY_NAME
		{
			public Int32 ActualLength;
			[MarshalAs( UnmanagedType.ByValTStr  , SizeConst = USB.BUFFER_SIZE ) ]
			public string DriverKeyName;
		} 

		/// <summary>
		/// Packed so that wHubCharacteristics follows bNumberOfPorts directly; bNumberOfPorts is
		/// what EnumUsbHub stores as port_num.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct USB_HUB_DESCRIPTOR
		{
			public byte bDescriptorLength;
			public byte bDescriptorType;
			public byte bNumberOfPorts;
			public Int16 wHubCharacteristics;
			public byte bPowerOnToPowerGood;
			public byte bHubControlCurrent;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 64)]
			public Byte[] bRemoveAndPowerMask;
		}

		private struct USB_HUB_INFORMATION
		{
			public USB.USB_HUB_DESCRIPTOR HubDescriptor;
			public byte HubIsBusPowered;
		}

		private enum USB_HUB_NODE
		{
			UsbHub, 
			UsbMIParent
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct USB_NODE_CONNECTION_DRIVERKEY_NAME
		{
			public Int32 ConnectionIndex;
			public Int32 ActualLength;
			[MarshalAs( UnmanagedType.ByValTStr  , SizeConst = USB.BUFFER_SIZE ) ]
			public string DriverKeyName;
		} 

		/// <summary>
		/// Packed so that the embedded device descriptor and the trailing fields line up byte for
		/// byte with the buffer the hub driver fills.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct USB_NODE_CONNECTION_INFORMATION_EX
		{
			public Int32 ConnectionIndex;
			public USB.USB_DEVICE_DESCRIPTOR DeviceDescriptor;
			public byte CurrentConfigurationValue;
			public byte Speed;
			public byte DeviceIsHub;
			public Int16 DeviceAddress;
			public Int32 NumberOfOpenPipes;
			public Int32 ConnectionStatus;
		} 

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct USB_NODE_CONNECTION_NAME
		{
			public Int32 ConnectionIndex;
			public Int32 ActualLength;

			[MarshalAs( UnmanagedType.ByValTStr  , SizeConst = USB.BUFFER_SIZE ) ]
			public string NodeName;
		} 

		/// <summary>
		/// NodeType is set on input before the IOCTL, and HubInformation is read back out of the
		/// same buffer.
		/// </summary>
		private struct USB_NODE_INFORMATION
		{
			public Int32 NodeType;
			public USB.USB_HUB_INFORMATION HubInformation;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct USB_ROOT_HUB_NAME
		{
			public Int32 ActualLength;
			[MarshalAs( UnmanagedType.ByValTStr  , SizeConst = USB.BUFFER_SIZE ) ]
			public string RootHubName;
		} 

		private struct USB_SETUP_PACKET
		{
			public byte bmRequest;
			public byte bRequest;
			public Int16 wValue;
			public Int16 wIndex;
			public Int16 wLength;
		}

		/// <summary>
		/// The string field is sized by MAXIMUM_USB_STRING_LENGTH characters rather than
		/// BUFFER_SIZE.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct USB_STRING_DESCRIPTOR
		{
			public byte bLength;
			public byte bDescriptorType;
			[MarshalAs( UnmanagedType.ByValTStr  , SizeConst = USB.MAXIMUM_USB_STRING_LENGTH ) ]
			public string bString;
		} 

      /// <summary>
      /// Two overloads: this one filters by an interface class GUID, and the next passes 0 for the
      /// GUID and an enumerator name, for use with DIGCF_ALLCLASSES.
      /// </summary>
      [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
      private static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, Int32 Enumerator, IntPtr hwndParent, Int32 Flags);
      [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
      private static extern IntPtr SetupDiGetClassDevs(Int32 ClassGuid, String Enumerator, IntPtr hwndParent, Int32 Flags);
      [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
      private static extern Boolean SetupDiEnumDeviceInterfaces(IntPtr DeviceInfoSet, IntPtr DeviceInfoData, ref Guid InterfaceClassGuid, Int32 MemberIndex, ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);
      [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
      private static extern Boolean SetupDiGetDeviceInterfaceDetail(IntPtr DeviceInfoSet, ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, ref SP_DEVICE_INTERFACE_DETAIL_DATA DeviceInterfaceDetailData, Int32 DeviceInterfaceDetailDataSize, ref Int32 RequiredSize, ref SP_DEVINFO_DATA DeviceInfoData);
      [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
      private static extern Boolean SetupDiGetDeviceRegistryProperty(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, Int32 iProperty, ref Int32 PropertyRegDataType, IntPtr PropertyBuffer, Int32 PropertyBufferSize, ref Int32 RequiredSize);
      [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
      private static extern Boolean SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, Int32 MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);
      [DllImport("setupapi.dll", SetLastError = true)]
      private static extern Boolean SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);
      [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
      private static extern Boolean SetupDiGetDeviceInstanceId(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, StringBuilder DeviceInstanceId, Int32 DeviceInstanceIdSize, out Int32 RequiredSize);
      [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
      private static extern Boolean DeviceIoControl(IntPtr hDevice, Int32 dwIoControlCode, IntPtr lpInBuffer, Int32 nInBufferSize, IntPtr lpOutBuffer, Int32 nOutBufferSize, out Int32 lpBytesReturned, IntPtr lpOverlapped);
      [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
      private static extern IntPtr CreateFile(String lpFileName, Int32 dwDesiredAccess, Int32 dwShareMode, IntPtr lpSecurityAttributes, Int32 dwCreationDisposition, Int32 dwFlagsAndAttributes, IntPtr hTemplateFile);
      [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
      private static extern Boolean CloseHandle(IntPtr hObject);
      /// <summary>
      /// Both configuration manager calls return a status code; the caller in this file ignores it.
      /// </summary>
      [DllImport("setupapi.dll")]
      private static extern Int32 CM_Get_Parent(out IntPtr pdnDevInst, Int32 dnDevInst, Int32 ulFlags);
      [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
      private static extern Int32 CM_Get_Device_ID(IntPtr dnDevInst, IntPtr Buffer, Int32 BufferLen, Int32 ulFlags);

		#pragma warning restore 0169
		#pragma warning restore 0414
		#pragma warning restore 0219


		private const Int32 MAXIMUM_USB_STRING_LENGTH = 255; 
		/// <summary>
		/// Serves as a character count in the ByValTStr fields and as a byte count for the
		/// AllocHGlobal buffers and the sizes passed to SetupAPI.
		/// </summary>
		private const Int32 BUFFER_SIZE = 2048;

		/// <summary>
		/// Control codes sent through DeviceIoControl to an opened hub handle; each call uses one
		/// unmanaged buffer as both input and output.
		/// </summary>
		private const Int32 IOCTL_GET_HCD_DRIVERKEY_NAME =            0x220424; 
		private const Int32 IOCTL_USB_GET_ROOT_HUB_NAME =             0x220408; 
		private const Int32 IOCTL_USB_GET_NODE_INFORMATION =          0x220408;
		private const Int32 IOCTL_USB_GET_NODE_CONNECTION_INFORMATION_EX =  0x220448; 
		private const Int32 IOCTL_USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION = 0x220410;
		private const Int32 IOCTL_USB_GET_NODE_CONNECTION_NAME =            0x220414; 
		private const Int32 IOCTL_USB_GET_NODE_CONNECTION_DRIVERKEY_NAME =  0x220420;

		private const Int32 GENERIC_WRITE = 0x40000000;
		private const Int32 FILE_SHARE_READ = 0x00000001;
		private const Int32 FILE_SHARE_WRITE = 0x00000002;
		private const Int32 OPEN_EXISTING = 3;

		/// <summary>
		/// Compared against IntPtr.ToInt64(), which yields -1 for an invalid handle on both 32-bit
		/// and 64-bit processes.
		/// </summary>
		private const int INVALID_HANDLE_VALUE = -1;
		private const int DIGCF_PRESENT = 0x00000002;
		private const int DIGCF_ALLCLASSES = 0x00000004;
		private const int DIGCF_DEVICEINTERFACE = 0x00000010;
		private const int SPDRP_DRIVER = 9;	
		private const int SPDRP_DEVICEDESC = 0x00000000;	
		private const int REG_SZ = 1;	

		/// <summary>
		/// Incremented once for every hub handle EnumUsbHub opens successfully, across all calls;
		/// nothing in this class resets it.
		/// </summary>
		public static uint opened_hub_count =0;


		/// <summary>
		/// Walks every present interface of the hub class, opens each interface path and asks the
		/// hub for its node information. Only hubs whose handle opens are added, so hub_id counts
		/// up from 0 and matches the hub's index in the returned array. EnumUsbDevice relies on
		/// that when it stores the array index as hubIdx.
		/// </summary>
		public static void EnumUsbHub(ref usb_hub_info[] hub_infos){

			List<usb_hub_info> hub_info_list = new List<usb_hub_info>();

			Guid guidDeviceInterface = new Guid("f18a0e88-c30c-11d0-8815-00a0c906bed8");
			IntPtr hDevInfo = USB.SetupDiGetClassDevs(ref guidDeviceInterface, 0, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE );


			Int32 iHubIndex = 0;


			List<String> device_paths = new List<string>();

			// If the device list cannot be created, hub_infos is still replaced with an empty
			// array.
			if (hDevInfo.ToInt64() != INVALID_HANDLE_VALUE)
			{
				bool bSuccess;
				Int32 iDeviceIndex = 0;


				// The loop ends at the first index where SetupDiEnumDeviceInterfaces fails. A
				// failure further down only skips that one interface.
				do
				{
					SP_DEVICE_INTERFACE_DATA DeviceInterfaceData=new SP_DEVICE_INTERFACE_DATA();
					DeviceInterfaceData.cbSize = Marshal.SizeOf(DeviceInterfaceData);
                    bSuccess = USB.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref guidDeviceInterface, iDeviceIndex, ref DeviceInterfaceData);

					if (bSuccess)
					{
						SP_DEVINFO_DATA devInfoData = new SP_DEVINFO_DATA();
						devInfoData.cbSize = Marshal.SizeOf(devInfoData);

						SP_DEVICE_INTERFACE_DETAIL_DATA DeviceInterfaceDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
						// cbSize is the size of the fixed header SetupAPI expects, not the managed
						// struct size. A 32-bit process with 2-byte characters gives 4 + 2 = 6,
						// and a 64-bit process gives 8.
						DeviceInterfaceDetailData.cbSize= IntPtr.Size == 4 ? 4 + Marshal.SystemDefaultCharSize : 8;
						Int32 RequiredSize = 0;

						Int32 iBufferSize = BUFFER_SIZE;

                        // Succeeds when the path fits in the BUFFER_SIZE buffer, and also fills
                        // devInfoData for this interface.
                        if (USB.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref DeviceInterfaceData, ref DeviceInterfaceDetailData, iBufferSize, ref RequiredSize, ref devInfoData))
						{
							usb_hub_info    hub_info=new usb_hub_info();

                            // Opened with write access because the hub IOCTLs below are sent on
                            // this handle.
                            IntPtr hHubDevice = USB.CreateFile(DeviceInterfaceDetailData.DevicePath, USB.GENERIC_WRITE, USB.FILE_SHARE_WRITE, IntPtr.Zero, USB.OPEN_EXISTING, 0, IntPtr.Zero);

							if (hHubDevice.ToInt64() != INVALID_HANDLE_VALUE)
							{
								USB.USB_NODE_INFORMATION HubInfo= new USB.USB_NODE_INFORMATION();
								// Fills the input half of the shared buffer: the struct is copied
								// out with NodeType set, and the same memory receives the reply.
								HubInfo.NodeType = (int)USB.USB_HUB_NODE.UsbHub; 
								iBufferSize = Marshal.SizeOf(HubInfo);
								IntPtr pHubInfo = Marshal.AllocHGlobal(iBufferSize);
								Marshal.StructureToPtr(HubInfo, pHubInfo, true);

								hub_info.devicePath = DeviceInterfaceDetailData.DevicePath;
								
								device_paths.Add(DeviceInterfaceDetailData.DevicePath);
								hub_info.hub_id = iHubIndex;
								opened_hub_count++;
								
								// Order matters: root_hub20 paths also start with root_hub, so
								// testing the shorter prefix first would classify USB 2 root hubs
								// as USB1. Paths matching none of the prefixes, including non-root
								// hubs, get USB_Unknown.
								if(DeviceInterfaceDetailData.DevicePath.StartsWith(@"\\?\usb#root_hub20")){
									hub_info.hub_type=(int)USB_Hub_TYPE.USB2;
								}else if(DeviceInterfaceDetailData.DevicePath.StartsWith(@"\\?\usb#root_hub")){
									hub_info.hub_type=(int)USB_Hub_TYPE.USB1;
								}else if(DeviceInterfaceDetailData.DevicePath.StartsWith(@"\\?\nusb3#root_hub")){
									hub_info.hub_type=(int)USB_Hub_TYPE.USB3;
								}else{
									hub_info.hub_type=(int)USB_Hub_TYPE.USB_Unknown;
								}
								
								int bytes_returned;
                                // If this call fails, the hub is still added, with is_bus_power
                                // and port_num left as new usb_hub_info() sets them.
                                if (USB.DeviceIoControl(hHubDevice, USB.IOCTL_USB_GET_NODE_INFORMATION, pHubInfo, iBufferSize, pHubInfo, iBufferSize, out bytes_returned , IntPtr.Zero))
								{
									HubInfo = (USB.USB_NODE_INFORMATION) Marshal.PtrToStructure(pHubInfo, typeof(USB.USB_NODE_INFORMATION));
									
									hub_info.is_bus_power = Convert.ToBoolean(HubInfo.HubInformation.HubIsBusPowered);
									hub_info.port_num = HubInfo.HubInformation.HubDescriptor.bNumberOfPorts;	
								}
								
								Marshal.FreeHGlobal(pHubInfo);
								
								// Incremented only for opened hubs, so the ids stay contiguous
								// even when some interfaces fail to open.
								iHubIndex++;
								hub_info_list.Add(hub_info);
								
							}

                            USB.CloseHandle(hHubDevice);
						}
					}

					iDeviceIndex++;

				} while (bSuccess);

                USB.SetupDiDestroyDeviceInfoList(hDevInfo);
			}

			hub_infos=hub_info_list.ToArray();



		}

		/// <summary>
		/// Returns true once the hub, device and storage lists come back unchanged in more than
		/// ConsecutiveSuccessCount rounds in a row. Returns false if Timeout seconds pass first; a
		/// Timeout of 0 or less means no limit. Both intervals are milliseconds passed to
		/// Thread.Sleep.
		/// </summary>
		public static bool WaitForUsbSystemStabilizing(int ConsecutiveSuccessCount,int PollingInterval ,int AdditionalWaitingInterval, double Timeout){
			bool ret = true;
			int cur_cnt=0;

			usb_hub_info[] hub_infos=null;
			usb_dev_info[] dev_infos=null;
			usb_storage_info[] storage_infos=null;

			usb_hub_info[] prev_hub_infos=null;
			usb_dev_info[] prev_dev_infos=null;
			usb_storage_info[] prev_storage_infos=null;


			Stopwatch sw=new Stopwatch();
			sw.Reset();
			sw.Start();

			while(true)
			{

					bool is_all_same=true;


					// The previous round's array is kept before each enumerator replaces it, so
					// every round compares against the round just before it.
					prev_hub_infos=hub_infos;
					USB.EnumUsbHub(ref hub_infos);

					// Two lists count as the same when their lengths match and every previous
					// element is found in the current one via Contains, which uses the element
					// type's equality. In the first round there is no previous list, and any
					// non-empty result counts as a change. An entirely empty system therefore
					// counts as unchanged from the first round on.
					if(prev_hub_infos!=null){
						if(prev_hub_infos.Count()==hub_infos.Count()){
							for(int i=0;i<prev_hub_infos.Count();i++){
								is_all_same&=hub_infos.Contains(prev_hub_infos[i]);
							}
						}else{
							is_all_same=false;
						}
					}else if(hub_infos.Count()>0){
						is_all_same=false;
					}

					// The devices and storage interfaces are enumerated every round even after a
					// hub change, so that their previous copies stay current for the next round.
					prev_dev_infos=dev_infos;
					USB.EnumUsbDevice(hub_infos,ref dev_infos);

					// Device and storage comparisons run only while nothing has differed yet; once
					// one list differs, the round already counts as a change.
					if(is_all_same){
						if(prev_dev_infos!=null){
							if(prev_dev_infos.Count()==dev_infos.Count()){
								for(int i=0;i<prev_dev_infos.Count();i++){
									is_all_same&=dev_infos.Contains(prev_dev_infos[i]);
								}
							}else{
								is_all_same=false;
							}
						}else if(dev_infos.Count()>0){
							is_all_same=false;
						}
					}

					prev_storage_infos=storage_infos;
					USB.EnumUsbStorageDevice(ref storage_infos);

					if(is_all_same){
						if(prev_storage_infos!=null){
							if(prev_storage_infos.Count()==storage_infos.Count()){
								for(int i=0;i<prev_storage_infos.Count();i++){
									is_all_same&=storage_infos.Contains(prev_storage_infos[i]);
								}
							}else{
								is_all_same=false;
							}
						}else if(storage_infos.Count()>0){
							is_all_same=false;
						}
					}

					// Any change adds an extra wait of AdditionalWaitingInterval and restarts the
					// count. For example, with ConsecutiveSuccessCount = 2, three unchanged rounds
					// in a row are needed, because the test is strictly greater than.
					if(is_all_same){
						cur_cnt++;
					}else{

						Thread.Sleep(AdditionalWaitingInterval);
			            cur_cnt=0;

					}


					if(cur_cnt>ConsecutiveSuccessCount){
						break;
					}

					// Elapsed ticks divided by Stopwatch.Frequency gives seconds. Stability is
					// checked before the timeout, so a round that reaches the count returns true
					// even if time has also run out.
					if(Timeout>0){
						if((double)sw.ElapsedTicks/Stopwatch.Frequency>Timeout){
							ret=false;
							break;
						}
					}

					Thread.Sleep(PollingInterval);

			}

			sw.Stop();

			return ret;
		}
		
		/// <summary>
		/// Three passes. First, each hub in hub_infos is opened and its ports are queried; every
		/// connected non-hub port yields an entry holding the hub index, the port number and its
		/// driver key. Then all present devices of the USB enumerator are scanned, and each one
		/// whose driver key matches an entry supplies that entry's instance ID. Finally, the
		/// interfaces of the class in guidDeviceInterface are scanned the same way to supply the
		/// device path. Entries with no match keep "".
		/// </summary>
		public static void EnumUsbDevice (usb_hub_info[] hub_infos,ref usb_dev_info[] usb_devs)
		{

			Guid guidDeviceInterface = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED"); 

			List<usb_dev_info> usb_dev_info_list =new List<usb_dev_info>();

			for (int i = 0; i < hub_infos.Length; i++)
			{
				IntPtr hHubDevice = USB.CreateFile(hub_infos[i].devicePath, USB.GENERIC_WRITE, USB.FILE_SHARE_WRITE, IntPtr.Zero, USB.OPEN_EXISTING, 0, IntPtr.Zero);
				
				if (hHubDevice.ToInt64() != INVALID_HANDLE_VALUE)
				{
					// Hub ports are numbered from 1, so the loop runs from 1 through port_num
					// inclusive. A hub whose port_num is 0 is skipped.
					for (Int32 portIndex = 1; portIndex <= hub_infos[i].port_num; portIndex++)
					{
						USB.USB_NODE_CONNECTION_INFORMATION_EX conn_info= new USB.USB_NODE_CONNECTION_INFORMATION_EX();
						
						Int32 iBufferSize = Marshal.SizeOf(typeof(USB.USB_NODE_CONNECTION_INFORMATION_EX));
						
						IntPtr pConnInfo = Marshal.AllocHGlobal(iBufferSize);
						
						// ConnectionIndex is the only input field; the IOCTL overwrites the rest
						// of the buffer.
						conn_info.ConnectionIndex = portIndex;
						
						Marshal.StructureToPtr(conn_info, pConnInfo, true);
						
						Int32 bytes_returned;
						
						if (USB.DeviceIoControl(hHubDevice, IOCTL_USB_GET_NODE_CONNECTION_INFORMATION_EX, pConnInfo, iBufferSize, pConnInfo, iBufferSize, out bytes_returned, IntPtr.Zero))
						{	
							
							conn_info = (USB.USB_NODE_CONNECTION_INFORMATION_EX) Marshal.PtrToStructure(pConnInfo, typeof(USB.USB_NODE_CONNECTION_INFORMATION_EX));
							
							
							bool is_hub = Convert.ToBoolean(conn_info.DeviceIsHub);
							bool is_device_connected= conn_info.ConnectionStatus==(int)USB.USB_CONNECTION_STATUS.DeviceConnected;
							
							// Ports with a hub, or with any status other than DeviceConnected, add
							// no entry.
							if(!is_hub)
							{
								if(is_device_connected){
									USB.USB_NODE_CONNECTION_DRIVERKEY_NAME driver_keyname = new USB.USB_NODE_CONNECTION_DRIVERKEY_NAME();
									driver_keyname.ConnectionIndex=portIndex;
									iBufferSize = Marshal.SizeOf(driver_keyname);
									IntPtr pDriverKeyName = Marshal.AllocHGlobal(iBufferSize);
									Marshal.StructureToPtr(driver_keyname, pDriverKeyName, true);
									
									if (USB.DeviceIoControl(hHubDevice, IOCTL_USB_GET_NODE_CONNECTION_DRIVERKEY_NAME, pDriverKeyName, iBufferSize, pDriverKeyName, iBufferSize, out bytes_returned, IntPtr.Zero))
									{
										
										usb_dev_info dev_info=new usb_dev_info();
										
										// Start as empty strings so that entries with no match in
										// the later passes still hold "".
										dev_info.devicePath="";
										dev_info.instanceId="";
										
										dev_info.hubIdx=i;
										dev_info.portIdx=portIndex;
										
										driver_keyname = (USB.USB_NODE_CONNECTION_DRIVERKEY_NAME)Marshal.PtrToStructure(pDriverKeyName, typeof(USB.USB_NODE_CONNECTION_DRIVERKEY_NAME));
										
										dev_info.driverKey =  driver_keyname.DriverKeyName;
										
										usb_dev_info_list.Add(dev_info);
										
									}
									
									Marshal.FreeHGlobal(pDriverKeyName);
									
								}
							}
						}
						
						Marshal.FreeHGlobal(pConnInfo);
					}

					USB.CloseHandle(hHubDevice);
				}
			}
			
			// The array is built from the list before the later passes, so index j in the list and
			// index j in usb_devs refer to the same entry, and the passes write results into
			// usb_devs.
			usb_devs=usb_dev_info_list.ToArray();
			
			// Get instanceid
			IntPtr hDevInfo = USB.SetupDiGetClassDevs(0, "USB", IntPtr.Zero, DIGCF_PRESENT | DIGCF_ALLCLASSES);
			
			// One BUFFER_SIZE buffer is reused for the driver-key property of every device in this
			// pass and freed after the loop.
			if(hDevInfo.ToInt64()!=USB.INVALID_HANDLE_VALUE){
				
				SP_DEVINFO_DATA devInfoData;
				bool bSuccess;
				int i = 0;
				
				IntPtr pBuffer= Marshal.AllocHGlobal(USB.BUFFER_SIZE);
				
				do
				{
					devInfoData = new SP_DEVINFO_DATA();
					devInfoData.cbSize = Marshal.SizeOf(devInfoData);
                    bSuccess = USB.SetupDiEnumDeviceInfo(hDevInfo, i, ref devInfoData);
					
					if (bSuccess)
					{
						
						Int32 RequiredSize = 0;
						Int32 type = USB.REG_SZ;
						
						string driverKey="";
						
                        // The driver key is left as "" when the property cannot be read, and the
                        // driverKey != "" test below keeps such devices from matching anything.
                        if (USB.SetupDiGetDeviceRegistryProperty(hDevInfo, ref devInfoData, USB.SPDRP_DRIVER, ref type, pBuffer, USB.BUFFER_SIZE, ref RequiredSize))
						{
							driverKey= Marshal.PtrToStringAuto(pBuffer);
						}
						
						// Every entry with an equal driver key receives this device's instance ID,
						// so duplicate keys would all get the same value.
						for(int j=0;j<usb_dev_info_list.Count;j++){
							if(usb_dev_info_list[j].driverKey == driverKey && driverKey!=""){
								
								int iBufferSize=USB.BUFFER_SIZE;
								
								StringBuilder strbuilder = new StringBuilder(iBufferSize);

                                if (USB.SetupDiGetDeviceInstanceId(hDevInfo, ref devInfoData, strbuilder, iBufferSize, out RequiredSize))
								{
									usb_devs[j].instanceId=strbuilder.ToString();
								}
							}
						}
					}
					
					i++;
					
				}while (bSuccess);
				
                Marshal.FreeHGlobal(pBuffer);
				

                USB.SetupDiDestroyDeviceInfoList(hDevInfo);
			}
			
			
			// Get device path
			hDevInfo = USB.SetupDiGetClassDevs(ref guidDeviceInterface, 0, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE );
			
			
			
			
			// Walks the device interfaces of the class in guidDeviceInterface. The driver-key
			// property of each interface's device decides which entries get that interface path.
			if (hDevInfo.ToInt64() != INVALID_HANDLE_VALUE)
			{
			
				IntPtr pBuffer= Marshal.AllocHGlobal(USB.BUFFER_SIZE);
				
				bool bSuccess;
				Int32 iDeviceIndex = 0;
				
				do
				{
					SP_DEVICE_INTERFACE_DATA DeviceInterfaceData=new SP_DEVICE_INTERFACE_DATA();
					DeviceInterfaceData.cbSize = Marshal.SizeOf(DeviceInterfaceData);
                    bSuccess = USB.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref guidDeviceInterface, iDeviceIndex, ref DeviceInterfaceData);
					
					if (bSuccess)
					{
						int iBufferSize;
						SP_DEVINFO_DATA devInfoData = new SP_DEVINFO_DATA();
						devInfoData.cbSize = Marshal.SizeOf(devInfoData);
						
						SP_DEVICE_INTERFACE_DETAIL_DATA DeviceInterfaceDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
						DeviceInterfaceDetailData.cbSize=IntPtr.Size == 4 ? 4 + Marshal.SystemDefaultCharSize : 8;
						Int32 RequiredSize = 0;
						
						iBufferSize = USB.BUFFER_SIZE;

                        if (USB.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref DeviceInterfaceData, ref DeviceInterfaceDetailData, iBufferSize, ref RequiredSize, ref devInfoData))
						{

							int type = USB.REG_SZ;
							RequiredSize = 0;

                            if (USB.SetupDiGetDeviceRegistryProperty(hDevInfo, ref devInfoData, USB.SPDRP_DRIVER, ref type, pBuffer, USB.BUFFER_SIZE, ref RequiredSize))
							{

								string regpath= Marshal.PtrToStringAuto(pBuffer);

								// As in the instance-ID pass, each matching entry is overwritten
								// by index in usb_devs, and an empty key never matches.
								for(int i=0;i<usb_dev_info_list.Count;i++){
									if(usb_dev_info_list[i].driverKey == regpath && regpath!=""){
										
										usb_devs[i].devicePath=DeviceInterfaceDetailData.DevicePath;
									}
								}
							}
						}
					}
					
					iDeviceIndex++;
					
				} while (bSuccess);
				
                Marshal.FreeHGlobal(pBuffer);

                USB.SetupDiDestroyDeviceInfoList(hDevInfo);
			}
			
		}
		
		
		/// <summary>
		/// Lists every present interface of the class in guidDeviceInterface. For each interface it
		/// records the interface path in storage_device_path. It then takes the parent device node
		/// from CM_Get_Parent and stores that parent's ID string from CM_Get_Device_ID in
		/// devicePath.
		/// </summary>
		static public void EnumUsbStorageDevice(ref usb_storage_info[] storages){
			
			List<usb_storage_info> storage_devices=new List<usb_storage_info>();
			
			Guid guidDeviceInterface = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b");
			
			IntPtr hDevInfo = USB.SetupDiGetClassDevs(ref guidDeviceInterface, 0, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE );
			
			if (hDevInfo.ToInt64() != INVALID_HANDLE_VALUE)
			{
				
				IntPtr pBufer= Marshal.AllocHGlobal(USB.BUFFER_SIZE);
				
				bool bSuccess;
				Int32 iDeviceIndex = 0;
				
				do
				{
					SP_DEVICE_INTERFACE_DATA DeviceInterfaceData=new SP_DEVICE_INTERFACE_DATA();
					DeviceInterfaceData.cbSize = Marshal.SizeOf(DeviceInterfaceData);
                    bSuccess = USB.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref guidDeviceInterface, iDeviceIndex, ref DeviceInterfaceData);
					
					if (bSuccess)
					{
						
						SP_DEVINFO_DATA devInfoData = new SP_DEVINFO_DATA();
						devInfoData.cbSize = Marshal.SizeOf(devInfoData);
						
						SP_DEVICE_INTERFACE_DETAIL_DATA DeviceInterfaceDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
						DeviceInterfaceDetailData.cbSize=IntPtr.Size == 4 ? 4 + Marshal.SystemDefaultCharSize : 8;
						Int32 RequiredSize = 0;
						
						Int32 iBufferSize = USB.BUFFER_SIZE;
						
                        // devInfoData is filled here, and its DevInst supplies the device node
                        // whose parent is looked up below.
                        if (USB.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref DeviceInterfaceData, ref DeviceInterfaceDetailData, iBufferSize, ref RequiredSize, ref devInfoData))
						{

							usb_storage_info storage_device=new usb_storage_info();
							
							storage_device.storage_device_path=DeviceInterfaceDetailData.DevicePath;

                            
                            IntPtr parentDevInst; 
							// The status codes of both configuration manager calls are not
							// checked. devicePath holds whatever string ends up in the buffer.
							USB.CM_Get_Parent( out parentDevInst, devInfoData.DevInst, 0);
							
							IntPtr ptrParentInstanceId = Marshal.AllocHGlobal(iBufferSize);
							
							USB.CM_Get_Device_ID(parentDevInst, ptrParentInstanceId, iBufferSize, 0);
							
							storage_device.devicePath= Marshal.PtrToStringAuto(ptrParentInstanceId);
							
							
							
							storage_devices.Add(storage_device);
							
							
							Marshal.FreeHGlobal(ptrParentInstanceId);
						}
					}
					iDeviceIndex++;
				} while (bSuccess);
				
                Marshal.FreeHGlobal(pBufer);

                USB.SetupDiDestroyDeviceInfoList(hDevInfo);
			}
			
			// An empty array results when the device list cannot be created or no interfaces are
			// present.
			storages=storage_devices.ToArray();
		}
	}
}
