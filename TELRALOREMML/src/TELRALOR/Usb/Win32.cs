/*
 * Declares the Windows constants, native entry points in SetupApi, cfgmgr32 and kernel32, and
 * managed mirrors of native structs needed to enumerate device interfaces, query volumes and drive
 * types, walk and eject device nodes, and read WM_DEVICECHANGE volume broadcasts. The SetupDi
 * functions follow the usual Win32 order: SetupDiGetClassDevs returns a device information set,
 * SetupDiEnumDeviceInterfaces is called with a rising MemberIndex until it returns false,
 * SetupDiGetDeviceInterfaceDetail reads each interface's path, and SetupDiDestroyDeviceInfoList
 * must release the set afterwards. The struct layouts must match the native definitions byte for
 * byte, so fields must not be reordered.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TELRALOR.Usb
{
    /// <summary>
    /// Win32
    /// </summary>
    internal class Win32
    {
        // Windows Messages
        internal const int WM_DEVICECHANGE = 0x0219;

        // Event WParam
        internal const int DBT_DEVICEARRIVAL = 0x8000;

        // Event LParam
        internal const int DBT_DEVTYP_VOLUME = 0x00000002;

        internal const Int32 ANYSIZE_ARRAY = 1;
        /// <summary>
        /// SetupDiGetClassDevs returns this value on failure, so compare its IntPtr result against
        /// it rather than against IntPtr.Zero.
        /// </summary>
        internal const Int32 INVALID_HANDLE_VALUE = -1;
        internal const UInt32 DRIVE_REMOVABLE = 0x00000002;
        /// <summary>
        /// Reported through the last Win32 error when a detail or property buffer is too small; the
        /// call then still fills in the required size.
        /// </summary>
        internal const int ERROR_INSUFFICIENT_BUFFER = 122;
        internal const int VER_PLATFORM_WIN32_NT = 2;

        /// <summary>
        /// These flags are bits and can be combined with a bitwise OR, for example DIGCF_PRESENT |
        /// DIGCF_DEVICEINTERFACE.
        /// </summary>
        internal const UInt32 DIGCF_DEFAULT = 0x00000001;  // only valid with DIGCF_DEVICEINTERFACE
        internal const UInt32 DIGCF_PRESENT = 0x00000002;
        internal const UInt32 DIGCF_ALLCLASSES = 0x00000004;
        internal const UInt32 DIGCF_PROFILE = 0x00000008;
        internal const UInt32 DIGCF_DEVICEINTERFACE = 0x00000010;

        /// <summary>
        /// The CM_ functions return a CONFIGRET code rather than a bool, and only this value means
        /// success.
        /// </summary>
        internal const UInt32 CR_SUCCESS = 0;
        internal const UInt32 CM_DRP_DEVICEDESC = 0x00000001;
        internal const UInt32 CM_DRP_CLASSGUID = 0x00000009;

        /// <summary>
        /// Must be parsed with new Guid(...) before use, because the SetupDi imports take the GUID
        /// by ref.
        /// </summary>
        internal const string GUID_DEVINTERFACE_VOLUME = "53f5630d-b6bf-11d0-94f2-00a0c91efb8b";

        /// <summary>
        /// Enumerator is declared as Int32, so passing 0 stands for a null enumerator string, which
        /// applies no enumerator filter.
        /// </summary>
        [DllImport("SetupApi.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, Int32 Enumerator, IntPtr hwndParent, UInt32 Flags);

        /// <summary>
        /// The SP_ types are classes, so they marshal as pointers to the native struct, and null
        /// can be passed for the optional SP_DEVINFO_DATA.
        /// </summary>
        [DllImport("SetupApi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr DeviceInfoSet, SP_DEVINFO_DATA DeviceInfoData, ref Guid InterfaceClassGuid, UInt32 MemberIndex, SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

        /// <summary>
        /// The detail buffer is a raw IntPtr, so the caller must allocate and free unmanaged
        /// memory; a first call with size 0 only reports RequiredSize.
        /// </summary>
        [DllImport("SetupApi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr DeviceInfoSet, SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, IntPtr DeviceInterfaceDetailData, UInt32 DeviceInterfaceDetailDataSize, ref UInt32 RequiredSize, SP_DEVINFO_DATA DeviceInfoData);

        [DllImport("SetupApi.dll", CharSet = CharSet.Auto)]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        /// <summary>
        /// Passing IntPtr.Zero for vetoType and vetoName means no veto information is returned when
        /// the eject is refused.
        /// </summary>
        [DllImport("SetupApi.dll", CharSet = CharSet.Auto)]
        internal static extern UInt32 CM_Request_Device_Eject(IntPtr devInst, IntPtr vetoType, IntPtr vetoName, UInt32 nameLength, UInt32 flags);

        /// <summary>
        /// On CR_SUCCESS, the parent device node of devInst is written into parentDevInst.
        /// </summary>
        [DllImport("cfgmgr32.dll")]
        internal static extern UInt32 CM_Get_Parent(ref IntPtr parentDevInst, IntPtr devInst, UInt32 flags);

        /// <summary>
        /// Called with a null buffer, this reports the needed byte count in length, so it is
        /// usually called twice.
        /// </summary>
        [DllImport("cfgmgr32.dll", CharSet = CharSet.Auto)]
        internal static extern UInt32 CM_Get_DevNode_Registry_Property(IntPtr devInst, UInt32 property, IntPtr regDataType, IntPtr buffer, ref UInt32 length, UInt32 flags);

        /// <summary>
        /// The mount point must end with a backslash, and cchBufferLength counts characters, not
        /// bytes.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern bool GetVolumeNameForVolumeMountPoint(string lpszVolumeMountPoint, StringBuilder lpszVolumeName, UInt32 cchBufferLength);

        /// <summary>
        /// Compare the result with DRIVE_REMOVABLE to detect removable drives.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern UInt32 GetDriveType(string lpRootPathName);

        /// <summary>
        /// Common header of every device broadcast; check dbch_devicetype against DBT_DEVTYP_VOLUME
        /// before reading lParam as DEV_BROADCAST_VOLUME.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        internal struct DEV_BROADCAST_HDR
        {
            internal Int32 dbch_size;
            internal Int32 dbch_devicetype;
            internal Int32 dbch_reserved;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct DEV_BROADCAST_VOLUME
        {
            internal Int32 dbcv_size;
            internal Int32 dbcv_devicetype;
            internal Int32 dbcv_reserved;
            /// <summary>
            /// Bit n stands for drive letter 'A' + n, so a mask of 0x10 (bit 4) means drive E:.
            /// </summary>
            internal Int32 dbcv_unitmask;
            internal Int32 dbcv_flags;
        }

        /// <summary>
        /// DevicePath holds only the first character of the variable-length path; with Pack = 2 the
        /// full path starts at byte offset 4 of the native buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Auto)]
        internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            internal Int32 cbSize;
            internal Int16 DevicePath;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal class SP_DEVICE_INTERFACE_DATA
        {
            /// <summary>
            /// The native API checks cbSize, so the field initializer sets it to the marshaled size
            /// before any call.
            /// </summary>
            internal Int32 cbSize = Marshal.SizeOf(typeof(SP_DEVICE_INTERFACE_DATA));
            internal Guid InterfaceClassGuid = Guid.Empty;
            internal Int32 Flags = 0;
            internal IntPtr Reserved = IntPtr.Zero;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal class SP_DEVINFO_DATA
        {
            internal Int32 cbSize = Marshal.SizeOf(typeof(SP_DEVINFO_DATA));
            internal Guid ClassGuid = Guid.Empty;
            internal Int32 DevInst = 0;
            internal IntPtr Reserved = IntPtr.Zero;
        }
    }
}
