using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TELRALOR.Usb
{
    /// <summary>
    /// SetupAPI declarations used by UsbStorage's Vista path (Windows only; never reached under
    /// Mono, where no device arrival message comes).
    /// </summary>
    internal class SetupAPI
    {
        [Flags]
        internal enum ClassDevsFlags
        {
            DIGCF_DEFAULT = 0x00000001,
            DIGCF_PRESENT = 0x00000002,
            DIGCF_ALLCLASSES = 0x00000004,
            DIGCF_PROFILE = 0x00000008,
            DIGCF_DEVICEINTERFACE = 0x00000010,
        }

        internal enum RegPropertyType
        {
            SPDRP_DEVICEDESC = 0x00000000,
            SPDRP_CLASS = 0x00000007,
            SPDRP_CLASSGUID = 0x00000008,
            SPDRP_DRIVER = 0x00000009,
            SPDRP_MFG = 0x0000000B,
            SPDRP_LOCATION_PATHS = 0x00000023,
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct SP_DEVINFO_DATA
        {
            internal int cbSize;
            internal Guid ClassGuid;
            internal int DevInst;
            internal IntPtr Reserved;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct DATA_BUFFER
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            internal string Buffer;
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, string Enumerator, int[] hwndParent, ClassDevsFlags Flags);

        [DllImport("setupapi.dll")]
        internal static extern int SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, int MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        internal static extern int SetupDiGetDeviceRegistryProperty(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, RegPropertyType Property, int[] PropertyRegDataType, ref DATA_BUFFER PropertyBuffer, int PropertyBufferSize, ref int RequiredSize);
    }

    /// <summary>
    /// Configuration manager declarations for the same path.
    /// </summary>
    internal class Native
    {
        internal const int CR_SUCCESS = 0;

        [StructLayout(LayoutKind.Sequential)]
        internal class SP_DEVINFO_DATA
        {
            internal int cbSize;
            internal Guid classGuid;
            internal int devInst;
            internal IntPtr reserved;
        }

        [DllImport("cfgmgr32.dll")]
        internal static extern int CM_Get_Parent(ref int pdnDevInst, int dnDevInst, int ulFlags);

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Auto)]
        internal static extern int CM_Get_Device_ID(int dnDevInst, StringBuilder Buffer, int BufferLen, int ulFlags);

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Auto)]
        internal static extern int CM_Request_Device_Eject_NoUi(int dnDevInst, IntPtr pVetoType, StringBuilder pszVetoName, int ulNameLength, int ulFlags);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        internal static extern bool SetupDiOpenDeviceInfo(IntPtr DeviceInfoSet, string DeviceInstanceId, IntPtr hwndParent, int OpenFlags, [In, Out] SP_DEVINFO_DATA DeviceInfoData);
    }
}
