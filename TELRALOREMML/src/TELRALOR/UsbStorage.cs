/*
 * Finds which removable drive letters belong to USB storage devices and ejects them, using
 * SetupAPI and configuration-manager calls. The constructor first maps each removable drive's
 * volume GUID name to its letter, then walks the present device interfaces of one class, reads
 * each device path and checks whether it is USB storage, with one check for Windows major version
 * 6 and later and another for earlier versions. A device that passes has its volume name looked up
 * in that map, and its drive letter is recorded in driveMap and driveIndex. EjectDrive and
 * IsUsbStorageDrive only read those two tables, so they reflect the devices present when the
 * object was built.
 */
namespace TELRALOR
{
	namespace Usb 
	{
		using System;
		using System.Runtime.InteropServices; 
		using System.Collections;
		using System.Text;

		public class UsbStorage 
		{

			/// <summary>
			/// Keyed by drive letter (char). driveMap holds the DriveData for the device and
			/// driveIndex holds the loop index i at which the constructor found it; only the
			/// constructor writes either table.
			/// </summary>
			Hashtable		driveMap   = new Hashtable();
		    Hashtable       driveIndex = new Hashtable();
			/// <summary>
			/// On the pre-version-6 path IsUsbStorage sets devInst to the grandparent devnode and
			/// fills deviceDesc; on the version 6 path both keep their defaults.
			/// </summary>
			internal class	DriveData
			{
				public  nint    devInst;
				public  string	deviceDesc;
			}
		
			public UsbStorage()
			{

				OperatingSystem os = Environment.OSVersion;
			    IntPtr	hDevInfo;
				Win32.SP_DEVICE_INTERFACE_DATA	devInterfaceData 
					= new Win32.SP_DEVICE_INTERFACE_DATA();
				Guid WinIoClass_GUID = new Guid("53f5630d-b6bf-11d0-94f2-00a0c91efb8b" );

				Hashtable vols = new Hashtable();
				// Built before enumeration so each device's volume name can be turned back into a
				// drive letter; keys are volume name strings and values are drive letter chars.
				RemovableVolumeMap(vols);
			    
			    hDevInfo = Win32.SetupDiGetClassDevs(ref WinIoClass_GUID, 0, IntPtr.Zero,
					Win32.DIGCF_PRESENT | Win32.DIGCF_DEVICEINTERFACE);
			    // If the device list cannot be opened, both tables stay empty, so every drive
			    // later reports as not USB storage.
			    if(hDevInfo.ToInt64() == Win32.INVALID_HANDLE_VALUE) 
					{
						Console.WriteLine("SetupDiGetClassDev() failed. GetLastError() = {0}",
							Marshal.GetLastWin32Error());
						return;
					}
			    
			    // cbSize must be set before SetupDiEnumDeviceInterfaces will fill the struct; the
			    // same struct is reused for every index.
			    devInterfaceData.cbSize = Marshal.SizeOf(devInterfaceData);
			    // Ends only when enumeration fails, normally after the last interface; i counts
			    // every interface, including the ones skipped by continue.
			    for(int i = 0;; i++) 
					{
				        DriveData devInfo = new DriveData();
                        string		devPath;
						Win32.SP_DEVINFO_DATA devInfo_platform = new Win32.SP_DEVINFO_DATA();
						if (!Win32.SetupDiEnumDeviceInterfaces(hDevInfo, null,
							ref WinIoClass_GUID, (UInt32)i, devInterfaceData)) 
						{
							Console.WriteLine("SetupDiEnumDeviceInterfaces() failed. i = {1}, GetLastError() = {0}",
								Marshal.GetLastWin32Error(), i);
							break;
						}

						uint size = 0;
						// The first call passes no buffer and size 0 only to learn the needed
						// size; failing with ERROR_INSUFFICIENT_BUFFER is the expected result and
						// is not treated as an error.
						if (!Win32.SetupDiGetDeviceInterfaceDetail(hDevInfo, devInterfaceData,
							IntPtr.Zero, 0, ref size, 
							devInfo_platform) &&
							Win32.ERROR_INSUFFICIENT_BUFFER != Marshal.GetLastWin32Error()
							)
						{
							Console.WriteLine("SetupDiGetDeviceInterfaceDetail() failed. GetLastError() = {0}", 
								Marshal.GetLastWin32Error());
							continue;
						}

						IntPtr em = Marshal.AllocHGlobal((int)size);
						// The detail buffer must begin with cbSize set to the fixed struct size,
						// not to the allocated size, before the second call fills it.
						Win32.SP_DEVICE_INTERFACE_DETAIL_DATA dinfoDeit = new Win32.SP_DEVICE_INTERFACE_DETAIL_DATA();
						dinfoDeit.cbSize = Marshal.SizeOf(typeof (Win32.SP_DEVICE_INTERFACE_DETAIL_DATA));
						Marshal.StructureToPtr(dinfoDeit, em, false);
						devInfo_platform.cbSize = Marshal.SizeOf(devInfo_platform);
						if (!Win32.SetupDiGetDeviceInterfaceDetail(hDevInfo, 
							devInterfaceData,
							em, 
							size, 
							ref size,
							devInfo_platform)) 
						{
							Console.WriteLine("SetupDiGetDeviceInterfaceDetail() failed. GetLastError() = {0}", 
								Marshal.GetLastWin32Error());
							Marshal.FreeHGlobal(em);
							continue;
						}
	
                        // The device path string starts right after the 4-byte cbSize field, so it
                        // is read from em + 4.
                        IntPtr pDevicePath = IntPtr.Add(em, Marshal.SizeOf(typeof (Int32)));
						
						devPath = Marshal.PtrToStringAuto(pDevicePath);
						Console.WriteLine("DevicePath = " + devPath);
						Marshal.FreeHGlobal(em);
						// Major version 6 and later check by enumeration index; earlier versions
						// check through the devnode parents, which also fills devInfo for
						// ejecting.
						if (Win32.VER_PLATFORM_WIN32_NT == (int)os.Platform &&
							os.Version.Major >= 6
							)
						{
							if (IsUsbStorageInVista(i) == false)
							{
								Console.WriteLine("this is not usb device." );
								continue;
							}
						}
						else if (IsUsbStorage(devInfo_platform, devInfo) != true)
						{
							Console.WriteLine("this is not usb device.");
							continue;
						}

                        // Vista と 2000 で処理は同じ
						devPath += "\\";
						StringBuilder volName = new StringBuilder(1024);
						if (Win32.GetVolumeNameForVolumeMountPoint(devPath, volName, (uint)volName.Capacity) &&
							volName.Length != 0)
						{

							Console.WriteLine("volume name = {0}", volName);

							// Only volumes that RemovableVolumeMap found on removable drive
							// letters are recorded; if a later interface resolves to the same
							// letter, it overwrites the earlier entry.
							if (vols.ContainsKey(volName.ToString()))
							{
								char drive = (char)vols[volName.ToString()];
								if (drive != '\0')
								{
									driveMap[drive] = devInfo;
									driveIndex[drive] = i; 
								}
							}
						}
				}

			    Win32.SetupDiDestroyDeviceInfoList(hDevInfo);
			}

			/// <summary>
			/// Returns false when the letter was not recorded by the constructor; otherwise the
			/// result comes from the version-specific eject path.
			/// </summary>
			public bool	EjectDrive(char drive)
			{

				DriveData	devInfo = (DriveData)driveMap[drive];

				OperatingSystem os = Environment.OSVersion;

				if (devInfo == null)
				{
					Console.WriteLine("drive {0} is not usb storage.", drive);
					return false;
				}

				// Windows major version 6 and later eject through this step, as the constructor
				// recorded them. Earlier versions go straight to CM_Request_Device_Eject.
				if (Win32.VER_PLATFORM_WIN32_NT == (int)os.Platform &&
					os.Version.Major >= 6
					)
				{
					// The stored loop index is passed minus one, so a drive recorded at i = 3 is
					// looked up at device index 2.
					return IsUsbStorageInVistaEject((int)driveIndex[drive] - 1);
				}

				if (Win32.CR_SUCCESS != Win32.CM_Request_Device_Eject(devInfo.devInst, IntPtr.Zero, IntPtr.Zero, 0, 0))
				{
					Console.WriteLine("CM_Request_Device_Eject is failed.");
					return false;
				}

				return true;
			}


			/// <summary>
			/// Opens a fresh device list for the same class GUID as the constructor, takes the
			/// DeviceIndex-th element, and reads its registry properties. It returns true only when
			/// the driver key's text after the first '}' is not "\0000" and the class is "Volume";
			/// for example, "{guid}\0001" splits into "{guid" and "\0001" and passes.
			/// </summary>
			private unsafe bool IsUsbStorageInVista (int DeviceIndex)
			{
				Guid ClassGuid = new Guid("53f5630d-b6bf-11d0-94f2-00a0c91efb8b" );
				IntPtr PnPHandle = SetupAPI.SetupDiGetClassDevs(ref ClassGuid, null, null, SetupAPI.ClassDevsFlags.DIGCF_PRESENT | SetupAPI.ClassDevsFlags.DIGCF_DEVICEINTERFACE );

				Console.WriteLine("PnPHandle={0}", PnPHandle );

				int Success = -1;
				SetupAPI.SP_DEVINFO_DATA DeviceInfoData = new SetupAPI.SP_DEVINFO_DATA();
				DeviceInfoData.cbSize = Marshal.SizeOf( DeviceInfoData);
				Success = SetupAPI.SetupDiEnumDeviceInfo(PnPHandle, DeviceIndex, ref DeviceInfoData );

				string[] list = new string[7];

				if (Success == 1)
				{
					int Required = 0;
					SetupAPI.DATA_BUFFER Data = new SetupAPI.DATA_BUFFER();
					Success = SetupAPI.SetupDiGetDeviceRegistryProperty (PnPHandle, ref DeviceInfoData, SetupAPI.RegPropertyType.SPDRP_DEVICEDESC, null, ref Data, 1024, ref Required);
					list[0] = Data.Buffer;
#pragma warning disable
					list[1] = GetRegistryProperty (PnPHandle, ref DeviceInfoData,  SetupAPI.RegPropertyType.SPDRP_DEVICEDESC);
					list[2] = GetRegistryProperty (PnPHandle, ref DeviceInfoData,  SetupAPI.RegPropertyType.SPDRP_CLASS);
					list[3] = GetRegistryProperty (PnPHandle, ref DeviceInfoData,  SetupAPI.RegPropertyType.SPDRP_CLASSGUID);
					list[4] = GetRegistryProperty (PnPHandle, ref DeviceInfoData,  SetupAPI.RegPropertyType.SPDRP_DRIVER);
					list[5] = GetRegistryProperty (PnPHandle, ref DeviceInfoData,  SetupAPI.RegPropertyType.SPDRP_MFG);
					list[6] = GetRegistryProperty (PnPHandle, ref DeviceInfoData,  SetupAPI.RegPropertyType.SPDRP_LOCATION_PATHS);

#pragma warning restore

					string[] parts = list[4].Split(new char[] { '}' });

					// A driver string with no '}' splits into one part, so parts[1] throws; the
					// exception is caught and the method returns false.
					try
					{
						if (parts[1] != "\\0000" && list[2] == "Volume"
							)
						{
							return true;
						}
					}catch{}
				}
				return false;
			}

			/// <summary>
			/// Opens a list for a different class GUID, takes the DeviceIndex-th element and moves
			/// to its parent devnode. If the parent's class is "USB" and its class GUID matches the
			/// fixed value, it requests an eject without UI and returns true; the eject call's own
			/// result is not checked.
			/// </summary>
			private unsafe bool IsUsbStorageInVistaEject (int DeviceIndex)
			{
				Guid ClassGuid = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b" );
				bool bReturn = false;
				IntPtr PnPHandle = SetupAPI.SetupDiGetClassDevs(ref ClassGuid, null, null, SetupAPI.ClassDevsFlags.DIGCF_PRESENT | SetupAPI.ClassDevsFlags.DIGCF_DEVICEINTERFACE );

				Console.WriteLine("PnPHandle={0}", PnPHandle );

				int Success = -1;
				SetupAPI.SP_DEVINFO_DATA DeviceInfoData = new SetupAPI.SP_DEVINFO_DATA();
				DeviceInfoData.cbSize = Marshal.SizeOf( DeviceInfoData);
				Success = SetupAPI.SetupDiEnumDeviceInfo(PnPHandle, DeviceIndex, ref DeviceInfoData );

				string[] list = new string[7];

				if (Success == 1)
				{
					int tmp = 0;
					Native.CM_Get_Parent (ref tmp, DeviceInfoData.DevInst, 0);
					Native.SP_DEVINFO_DATA ParentData = GetInfo (tmp, PnPHandle);

					// Native and SetupAPI declare separate SP_DEVINFO_DATA types, so the parent's
					// data is copied across field by field.
					SetupAPI.SP_DEVINFO_DATA DeviceInfoData2 = new SetupAPI.SP_DEVINFO_DATA ();
					DeviceInfoData2.cbSize = ParentData.cbSize;
					DeviceInfoData2.ClassGuid = ParentData.classGuid;
					DeviceInfoData2.DevInst = ParentData.devInst;
					DeviceInfoData2.Reserved = ParentData.reserved;


					list[0] = GetRegistryProperty (PnPHandle, ref DeviceInfoData2,  SetupAPI.RegPropertyType.SPDRP_DEVICEDESC);
					list[1] = GetRegistryProperty (PnPHandle, ref DeviceInfoData2,  SetupAPI.RegPropertyType.SPDRP_CLASS);
					list[2] = GetRegistryProperty (PnPHandle, ref DeviceInfoData2,  SetupAPI.RegPropertyType.SPDRP_CLASSGUID);
					list[3] = GetRegistryProperty (PnPHandle, ref DeviceInfoData2,  SetupAPI.RegPropertyType.SPDRP_DRIVER);
					list[4] = GetRegistryProperty (PnPHandle, ref DeviceInfoData2,  SetupAPI.RegPropertyType.SPDRP_MFG);
					list[5] = GetRegistryProperty (PnPHandle, ref DeviceInfoData2,  SetupAPI.RegPropertyType.SPDRP_LOCATION_PATHS);
				

					list[4].Split(new char[] { '}' });

					try
					{
						if (list[1] == "USB" && list[2] == "{36fc9e60-c465-11cf-8056-444553540000}" )
						{
							Native.CM_Request_Device_Eject_NoUi (DeviceInfoData2.DevInst, IntPtr.Zero, null, 0, 0);
							bReturn = true;
						}
						else
							bReturn = false;
					}catch{}

				}
				return bReturn;
			
			}


			/// <summary>
			/// Converts a devnode to its device ID string and opens that ID in the given device
			/// list. If either step fails, it returns a default struct with cbSize and devInst 0.
			/// </summary>
			internal Native.SP_DEVINFO_DATA GetInfo (int dnDevInst, nint devhandle)
			{
				StringBuilder stringb = new StringBuilder(1024);

				int cr = Native.CM_Get_Device_ID(dnDevInst, stringb, stringb.Capacity, 0);

				if (cr != Native.CR_SUCCESS)
					return new Native.SP_DEVINFO_DATA ();


				Native.SP_DEVINFO_DATA dinfo = new Native.SP_DEVINFO_DATA ();
				dinfo.cbSize = Marshal.SizeOf (typeof (Native.SP_DEVINFO_DATA));

				if (!Native.SetupDiOpenDeviceInfo(devhandle, stringb.ToString(), IntPtr.Zero, 0, dinfo))
				{ // opened failed

					return new Native.SP_DEVINFO_DATA ();
				}

				return dinfo;



			}

			/// <summary>
			/// Makes one property request with a 1024-byte limit and ignores its result, so the
			/// caller gets whatever the buffer holds, which may be empty or null when the property
			/// is missing.
			/// </summary>
			unsafe static String GetRegistryProperty (IntPtr PnPHandle, ref SetupAPI.SP_DEVINFO_DATA DeviceInfoData, SetupAPI.RegPropertyType Property)
			{
				int Required = 0;
				SetupAPI.DATA_BUFFER Data = new SetupAPI.DATA_BUFFER();
				SetupAPI.SetupDiGetDeviceRegistryProperty (PnPHandle, ref DeviceInfoData, Property, null, ref Data, 1024, ref Required);

				return Data.Buffer;
			}


			/// <summary>
			/// For each removable root such as "E:\", stores volume name -&gt; 'E'. Drives whose
			/// volume name cannot be read are left out, and the StringBuilder is reused because
			/// each call overwrites it.
			/// </summary>
			public void	RemovableVolumeMap(Hashtable map)
			{
				string[] drives = RemovableDrives();
				StringBuilder  volName = new StringBuilder(1024);
				foreach (string drive in drives)
				{
					if (Win32.GetVolumeNameForVolumeMountPoint(drive, volName, (uint)volName.Capacity))
					{
						map[volName.ToString()] = drive[0];
						Console.WriteLine("drive = {0}, volume = {1}",
							drive[0], volName.ToString());
					}
				}
			}

			/// <summary>
			/// Walks from the volume's devnode to its parent and then its grandparent, storing the
			/// grandparent in driveData.devInst for EjectDrive. It returns false if either parent
			/// lookup fails or if the grandparent's class GUID, compared in upper case, differs
			/// from the fixed value.
			/// </summary>
			private	bool	IsUsbStorage(Win32.SP_DEVINFO_DATA devInfoData, DriveData driveData)
			{
				uint	cr;
				nint devInfoDataParent;

				devInfoDataParent = new nint();
				IntPtr p = Marshal.AllocHGlobal(256);
				uint len = 256;

				// get parent
				cr = Win32.CM_Get_Parent(ref devInfoDataParent, (IntPtr)devInfoData.DevInst, 0);
				if (cr != Win32.CR_SUCCESS)
				{
					Console.WriteLine("isUsbStorage(): CM_Get_Parent() failed. cr = 0x{0:X}", cr);
					return false;
				}

				// get grandparent
				cr = Win32.CM_Get_Parent(ref driveData.devInst, devInfoDataParent, 0);
				if (cr != Win32.CR_SUCCESS)
				{
					Console.WriteLine("isUsbStorage(): CM_Get_Parent() failed. cr = 0x{0:X}", cr);
					return false;
				}

				cr = Win32.CM_Get_DevNode_Registry_Property(driveData.devInst,
					Win32.CM_DRP_CLASSGUID, IntPtr.Zero, p, ref len, 0);
				if (cr != Win32.CR_SUCCESS)
				{
					Console.WriteLine("isUsbStorage(): CM_Get_DevNode_Registry_Property() failed. cr = 0x{0:X}", cr);
					Marshal.FreeHGlobal(p);
					return false;
				}
				string gudi = Marshal.PtrToStringAuto(p);
				Console.WriteLine("isUsbStorage(): grandparent gudi = " + gudi);
				Marshal.FreeHGlobal(p);

				// confirm gudi is {36FC9E60-C465-11CF-8056-444553540000}
				if (gudi.ToUpper() != "{36FC9E60-C465-11CF-8056-444553540000}")
					return false;

				// get device description
				p = Marshal.AllocHGlobal(256);
				len = 256;
				cr = Win32.CM_Get_DevNode_Registry_Property(driveData.devInst,
					Win32.CM_DRP_DEVICEDESC, IntPtr.Zero, p, ref len, 0);
				// A failed description read is not fatal: p becomes IntPtr.Zero, PtrToStringAuto
				// then yields null for deviceDesc, and the method still returns true.
				if (cr != Win32.CR_SUCCESS)
				{
					Console.WriteLine("isUsbStorage(): CM_Get_DevNode_Registry_Property() failed. cr = 0x{0:X}", cr);
					Marshal.FreeHGlobal(p);
					p = IntPtr.Zero;
				}
				driveData.deviceDesc = Marshal.PtrToStringAuto(p);
				Marshal.FreeHGlobal(p);
				Console.WriteLine("isUsbStorage(): device description = " + driveData.deviceDesc);

				return true;

		}

		/// <summary>
		/// Keeps only the entries of GetLogicalDrives whose drive type is DRIVE_REMOVABLE, in the
		/// same order; the result is empty if there are none.
		/// </summary>
		public static string[] RemovableDrives()
		{
			ArrayList ret = new ArrayList();
			string[] drives = System.Environment.GetLogicalDrives();

			foreach (string drive in drives)
			{
				if (Win32.GetDriveType(drive) == Win32.DRIVE_REMOVABLE)
				{
					ret.Add(drive);
				}
			}

			string[]	res = new string[ret.Count];
			for (int i = 0; i < ret.Count; i++)
				res[i] = (string)ret[i];

			return res;

		}

		/// <summary>
		/// True only for letters that the constructor recorded as USB storage.
		/// </summary>
		public bool IsUsbStorageDrive(char drive)
			{
				return driveMap[drive] != null;
			}
		}


	}
}
