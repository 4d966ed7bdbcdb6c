using System;
using System.Runtime.InteropServices;

namespace RALDATIA.WINAPI;

/// <summary>
/// P/Invoke declarations for SetupAPI device enumeration and HID interface lookup.
/// </summary>
public class SetupAPI
{
    /// <summary>
    /// Contains information about a device interface.
    /// </summary>
    public struct SP_DEVICE_INTERFACE_DATA
    {
        /// <summary>
        /// Size of the structure, in bytes. This member must be set to the size of the SP_DEVICE_INTERFACE_DATA structure for filling in by the SetupDiGetDeviceInterfaceDetail function.
        /// </summary>
        public int cbSize;
        /// <summary>
        /// GUID of the interface class to which the interface belongs.
        /// </summary>
        public Guid InterfaceClassGuid;
        /// <summary>
        /// One SPINT_x constant.
        /// </summary>
        public int Flags;
        /// <summary>
        /// Reserved. Do not use.
        /// </summary>
        public IntPtr Reserved;
    }

    /// <summary>
    /// Contains data that uniquely identifies a device information element.
    /// </summary>
    public struct SP_DEVINFO_DATA
    {
        /// <summary>
        /// Size of the structure, in bytes. This member must be set to the size of the SP_DEVINFO_DATA structure for filling in by the SetupDiEnumDeviceInfo function.
        /// </summary>
        public int cbSize;
        /// <summary>
        /// GUID of the device's setup class.
        /// </summary>
        public Guid ClassGuid;
        /// <summary>
        /// Handle to the device instance. This handle is a value returned from CM_Locate_DevNode.
        /// </summary>
        public int DevInst;
        /// <summary>
        /// Reserved; do not use.
        /// </summary>
        public IntPtr Reserved;
    }

    /// <summary>
    /// Extended details of device interface in the SP_DEVICE_INTERFACE_DATA Struct.
    /// </summary>
    public struct SP_DEVICE_INTERFACE_DETAIL_DATA
    {
        /// <summary>
        /// Size in bytes of this structure.  This should be set to 4 + sizeof(TCHAR) for compatibility with Windows 95/98/ME.
        /// </summary>
        public int cbSize;
        /// <summary>
        /// Path to the item.  This is the first TCHAR of a variable length string.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string DevicePath;
    }


    /// <summary>
    /// The DATA_BUFFER structure is used to parse an unknown buffer type.
    /// </summary>
    public struct DATA_BUFFER
    {
        /// <summary>
        /// 1024 character buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string Buffer;
    }

    /// <summary>
    /// Contains information about the device power states that can be supported by a device and the system power states that can wake the device.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct CM_POWER_DATA
    {
        /// <summary>
        /// Filled with the size in bytes assigned to the CM_POWER_DATA structure.
        /// </summary>
        public uint PD_Size;
        /// <summary>
        /// Contains the last known DEVICE_POWER_STATE of the device.
        /// </summary>
        public DEVICE_POWER_STATE PD_MostRecentPowerState;
        /// <summary>
        /// A bitmask of the capabilities of the device and related power policy owner (PDO), plus the device-reported capability flags. The following flags
        /// are defined: PDCAP_D0_SUPPORTED, PDCAP_D1_SUPPORTED, PDCAP_D2_SUPPORTED, PDCAP_D3_SUPPORTED, PDCAP_WAKE_FROM_D0_SUPPORTED, 
        /// PDCAP_WAKE_FROM_D1_SUPPORTED, PDCAP_WAKE_FROM_D2_SUPPORTED, PDCAP_WAKE_FROM_D3_SUPPORTED, PDCAP_WARM_EJECT_SUPPORTED
        /// </summary>
        public uint PD_Capabilities;
        /// <summary>
        /// Specifies the maximum power delay, in milliseconds, when transitioning from DEVICE_POWER_STATE D1 to D0.
        /// </summary>
        public uint PD_D1Latency;
        /// <summary>
        /// Specifies the maximum power delay, in milliseconds, when transitioning from DEVICE_POWER_STATE D2 to D0.
        /// </summary>
        public uint PD_D2Latency;
        /// <summary>
        /// Specifies the maximum power delay, in milliseconds, when transitioning from DEVICE_POWER_STATE D3 to D0.
        /// </summary>
        public uint PD_D3Latency;
        /// <summary>
        /// Specifies an array of SYSTEM_POWER_STATE values defining the mapping between a system power state and a device power state.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public DEVICE_POWER_STATE[] PD_PowerStateMapping;
        /// <summary>
        /// Specifies the lowest system power state from which the device can be awakened.
        /// </summary>
        public SYSTEM_POWER_STATE PD_DeepestSystemWake;
    }



    /// <summary>
    /// Contains the device power states that can be supported by a device.
    /// </summary>
    public enum DEVICE_POWER_STATE
    {
        /// <summary>
        /// Not specified
        /// </summary>
        PowerDeviceUnspecified = 0,
        /// <summary>
        /// Working state. Device is on.
        /// </summary>
        PowerDeviceD0,
        /// <summary>
        /// Sleeping with low power state 1
        /// </summary>
        PowerDeviceD1,
        /// <summary>
        /// Sleeping with low power state 2
        /// </summary>
        PowerDeviceD2,
        /// <summary>
        /// Off state, sleeping with lowest level of power. Device is off.
        /// </summary>
        PowerDeviceD3,
        /// <summary>
        /// Maximum power state
        /// </summary>
        PowerDeviceMaximum
    }

    /// <summary>
    /// Contains the system power states that can be mapped to device power states.
    /// </summary>
    public enum SYSTEM_POWER_STATE
    {
        /// <summary>
        /// Not specified
        /// </summary>
        PowerSystemUnspecified = 0,
        /// <summary>
        /// Working power state. Fully on.
        /// </summary>
        PowerSystemWorking,
        /// <summary>
        /// Sleeping with low power state 1
        /// </summary>
        PowerSystemSleeping1,
        /// <summary>
        /// Sleeping with low power state 2
        /// </summary>
        PowerSystemSleeping2,
        /// <summary>
        /// Sleeping with low power state 3
        /// </summary>
        PowerSystemSleeping3,
        /// <summary>
        /// Hibernating. Off with plug and play validation and hibernation file.
        /// </summary>
        PowerSystemHibernate,
        /// <summary>
        /// Powering down - shutdown.
        /// </summary>
        PowerSystemShutdown,
        /// <summary>
        /// Maximum system state
        /// </summary>
        PowerSystemMaximum
    }

    /// <summary>
    /// Flag values can be combined, for example DIGCF_PRESENT | DIGCF_DEVICEINTERFACE = 0x12.
    /// </summary>
    [Flags]
    public enum ClassDevsFlags
    {
        /// <summary>
        /// Return only the device that is associated with the system default device interface, if one is set, for the specified device interface classes.
        /// </summary>
        DIGCF_DEFAULT = 0x00000001,
        /// <summary>
        /// Return only devices that are currently present in a system.
        /// </summary>
        DIGCF_PRESENT = 0x00000002,
        /// <summary>
        /// Return a list of installed devices for all device setup classes or all device interface classes.
        /// </summary>
        DIGCF_ALLCLASSES = 0x00000004,
        /// <summary>
        /// Return only the device that is associated with the current hardware profile.
        /// </summary>
        DIGCF_PROFILE = 0x00000008,
        /// <summary>
        /// Return devices that support device interfaces for the specified device interface classes. 
        /// </summary>
        DIGCF_DEVICEINTERFACE = 0x00000010,
    }

    [DllImport("hid.dll", SetLastError = true)]
    public static extern void HidD_GetHidGuid(ref Guid lpHidGuid);

    /// <summary>
    /// Returns INVALID_HANDLE_VALUE (-1) on failure, not zero. A successful handle must be released
    /// with SetupDiDestroyDeviceInfoList.
    /// </summary>
    [DllImport("setupapi.dll", SetLastError = true)]
    public static extern nint SetupDiGetClassDevs(
    ref Guid lpGuid,
    nint Enumerator,
    nint hwndParent,
    ClassDevsFlags Flags
    );


    /// <summary>
    /// A nonzero return means success. Enumeration ends when the call returns zero, with last error
    /// ERROR_NO_MORE_ITEMS.
    /// </summary>
    [DllImport("setupapi.dll", SetLastError = true)]
    public static extern int SetupDiEnumDeviceInfo(
    nint DeviceInfoSet,
    int Index,
    ref SP_DEVINFO_DATA DeviceInfoData
    );

    /// <summary>
    /// cbSize in the data argument must be set to the struct size before calling. MemberIndex
    /// counts up from 0 until the call returns false.
    /// </summary>
    [DllImport("setupapi.dll", SetLastError = true)]
    public static extern bool SetupDiEnumDeviceInterfaces(
    nint DeviceInfoSet,
    nint DeviceInfoData,
    ref Guid lpHidGuid,
    int MemberIndex,
    ref SP_DEVICE_INTERFACE_DATA lpDeviceInterfaceData
    );

    /// <summary>
    /// This overload passes a null detail buffer to ask for the required size. The call returns
    /// false with ERROR_INSUFFICIENT_BUFFER and fills requiredSize.
    /// </summary>
    [DllImport("setupapi.dll", SetLastError = true)]
    public static extern bool SetupDiGetDeviceInterfaceDetail(
    nint DeviceInfoSet,
    ref SP_DEVICE_INTERFACE_DATA lpDeviceInterfaceData,
    nint myPSP_DEVICE_INTERFACE_DETAIL_DATA,
    int detailSize,
    ref int requiredSize,
    nint bPtr
    );

    /// <summary>
    /// This overload fills a fixed buffer of 1024 characters. cbSize must hold the native header
    /// size, not the managed struct size.
    /// </summary>
    [DllImport("setupapi.dll", SetLastError = true)]
    public static extern bool SetupDiGetDeviceInterfaceDetail(
    nint DeviceInfoSet,
    ref SP_DEVICE_INTERFACE_DATA lpDeviceInterfaceData,
    ref SP_DEVICE_INTERFACE_DETAIL_DATA myPSP_DEVICE_INTERFACE_DETAIL_DATA,
    int detailSize,
    ref int requiredSize,
    nint bPtr
    );

    /// <summary>
    /// The SPDRP_ codes of the device registry properties.
    /// </summary>
    public enum RegPropertyType
    {
        /// <summary>
        /// The device description.
        /// </summary>
        SPDRP_DEVICEDESC = 0,
        /// <summary>
        /// An array of strings containing the hardware ID (first string in the array), and a list of compatible IDs if there are any.
        /// </summary>
        SPDRP_HARDWAREID = 1,
        /// <summary>
        /// An array of strings containing the compatible IDs for the device.
        /// </summary>
        SPDRP_COMPATIBLEIDS = 2,
        /// <summary>
        /// Currently not used.
        /// </summary>
        SPDRP_UNUSED0 = 3,
        /// <summary>
        /// The name of the service that is installed for this device.
        /// </summary>
        SPDRP_SERVICE = 4,
        /// <summary>
        /// Currently not used.
        /// </summary>
        SPDRP_UNUSED1 = 5,
        /// <summary>
        /// Currently not used.
        /// </summary>
        SPDRP_UNUSED2 = 6,
        /// <summary>
        /// The setup class to which this device instance belongs.
        /// </summary>
        SPDRP_CLASS = 7,
        /// <summary>
        /// The setup class GUID for this device instance.
        /// </summary>
        SPDRP_CLASSGUID = 8,
        /// <summary>
        /// A REG_SZ that uniquely identifies the driver key in the registry.
        /// </summary>
        SPDRP_DRIVER = 9,
        /// <summary>
        /// Flags indicating configuration flags for the device instance.  See CONFIGFLAG constants below.
        /// </summary>
        SPDRP_CONFIGFLAGS = 0xA,
        /// <summary>
        /// A manufacturer name.
        /// </summary>
        SPDRP_MFG = 0xB,
        /// <summary>
        /// An optional 'friendly' name for the device, if one is available.
        /// </summary>
        SPDRP_FRIENDLYNAME = 0xC,
        /// <summary>
        /// A 'friendly' name for the location of a device that can be displayed to a user.
        /// </summary>
        SPDRP_LOCATION_INFORMATION = 0xD,
        /// <summary>
        /// The name of the device object that represents the bus relations for a multifunction adapter, which is the most common type of device with multiple logical devices that have information in the HKLM\HARDWARE sub-hive. 
        /// </summary>
        SPDRP_PHYSICAL_DEVICE_OBJECT_NAME = 0xE,
        /// <summary>
        /// Flags indicating the capabilities of the device.  
        /// </summary>
        SPDRP_CAPABILITIES = 0xF,
        /// <summary>
        /// A REG_SZ corresponding to the UINumber of the device.
        /// </summary>
        SPDRP_UI_NUMBER = 0x10,
        /// <summary>
        /// An array of strings where each string contains the name of a device upper-filter service to be added to or removed from the front of the class chain for this device instance.
        /// </summary>
        SPDRP_UPPERFILTERS = 0x11,
        /// <summary>
        /// An array of strings where each string contains the name of a device lower-filter service to be added to or removed from the front of the class chain for this device instance.
        /// </summary>
        SPDRP_LOWERFILTERS = 0x12,
        /// <summary>
        /// A REG_SZ representing the bus type GUID.
        /// </summary>
        SPDRP_BUSTYPEGUID = 0x13,
        /// <summary>
        /// An INTERFACE_TYPE value representing the type of bus to which the device is attached, or one of the PNPBus values.
        /// </summary>
        SPDRP_LEGACYBUSTYPE = 0x14,
        /// <summary>
        /// The bus number of the bus to which the device is attached.
        /// </summary>
        SPDRP_BUSNUMBER = 0x15,
        /// <summary>
        /// A REG_SZ that uniquely identifies the device instance.
        /// </summary>
        SPDRP_ENUMERATOR_NAME = 0x16,
        /// <summary>
        /// A REG_BINARY value that represents the security descriptor.
        /// </summary>
        SPDRP_SECURITY = 0x17,
        /// <summary>
        /// A REG_SZ that represents the security descriptor in SDDL form.
        /// </summary>
        SPDRP_SECURITY_SDS = 0x18,
        /// <summary>
        /// A REG_DWORD that represents the device type. 
        /// </summary>
        SPDRP_DEVTYPE = 0x19,
        /// <summary>
        /// A REG_DWORD that represents the device exclusivity. Used to indicate whether the device is exclusive or not.
        /// </summary>
        SPDRP_EXCLUSIVE = 0x1A,
        /// <summary>
        /// A REG_DWORD that represents device characteristics, stored in the registry under the hardware key.  
        /// </summary>
        SPDRP_CHARACTERISTICS = 0x1B,
        /// <summary>
        /// A REG_DWORD that represents the device address and is stored in the registry under the hardware key. Device address refers to PCI IO space.
        /// </summary>
        SPDRP_ADDRESS = 0x1C,
        /// <summary>
        /// A REG_SZ corresponding to an alternative format for the UINumber that can be formatted as a printable string.  This alternative format is for WMI and WMI can also use SPDRP_UI_NUMBER. 
        /// </summary>
        SPDRP_UI_NUMBER_DESC_FORMAT = 0x1D,
        /// <summary>
        /// Used with ERROR_INVALID_REG_PROPERTY to send a CM_POWER_DATA structure. Microsoft recommends using IOCTL_GET_SYS_BUTTON_EVENT to obtain system power information relating to the power button state. 
        /// </summary>
        SPDRP_DEVICE_POWER_DATA = 0x1E,
        /// <summary>
        /// Maximum register property.
        /// </summary>
        SPDRP_MAXIMUM_PROPERTY = 0x1F,
    }

    /// <summary>
    /// Gets a registry property for a device (such as the friendly name) and stores it in a buffer, along with a value indicating its registry data-type.
    /// </summary>
    /// <param name="DeviceInfoSet">Handle to a device information set that contains a SP_DEVINFO_DATA structure that defines the device instance. This handle is typically returned by the SetupDiGetClassDevs function.</param>
    /// <param name="DeviceInfoData">Contains a valid SP_DEVINFO_DATA structure that specifies the device information element in DeviceInfoSet for which to return a registry property.</param>
    /// <param name="Property">Specifies an SPDRP_XXX constant, which indicates the property to be retrieved.</param>
    /// <param name="PropertyRegDataType">Variable of type DWORD that receives a value indicating the registry data type of the property being retrieved. This parameter is optional and can be set to NULL if not needed.</param>
    /// <param name="PropertyBuffer">Pointer to a buffer that receives the requested device property.</param>
    /// <param name="PropertyBufferSize">Size of the buffer, in bytes.</param>
    /// <param name="RequiredSize">Variable that receives the required size, in bytes, of the buffer. This parameter is optional and can be NULL. If this value exceeds the supplied PropertyBufferSize, an error will be displayed and thus can be used to determine the value passed in is too small.</param>
    /// <returns>0 if successful, a Windows Error Code otherwise.</returns>
    [DllImport("setupapi.dll", SetLastError = true)]
    public static extern int SetupDiGetDeviceRegistryProperty
        (
        nint DeviceInfoSet,
        ref SP_DEVINFO_DATA DeviceInfoData,
        RegPropertyType Property,
        ref int PropertyRegDataType,
        ref DATA_BUFFER PropertyBuffer,
        int PropertyBufferSize,
        ref int RequiredSize
        );

    /// <summary>
    /// Gets a registry property for a device (such as the friendly name) and stores it in a buffer, along with a value indicating its registry data-type.
    /// </summary>
    /// <param name="DeviceInfoSet">Handle to a device information set that contains a SP_DEVINFO_DATA structure that defines the device instance. This handle is typically returned by the SetupDiGetClassDevs function.</param>
    /// <param name="DeviceInfoData">Contains a valid SP_DEVINFO_DATA structure that specifies the device information element in DeviceInfoSet for which to return a registry property.</param>
    /// <param name="Property">Specifies an SPDRP_XXX constant, which indicates the property to be retrieved.</param>
    /// <param name="PropertyRegDataType">Variable of type DWORD that receives a value indicating the registry data type of the property being retrieved. This parameter is optional and can be set to NULL if not needed.</param>
    /// <param name="PropertyBuffer">Pointer to a buffer that receives the requested device property.</param>
    /// <param name="PropertyBufferSize">Size of the buffer, in bytes.</param>
    /// <param name="RequiredSize">Variable that receives the required size, in bytes, of the buffer. This parameter is optional and can be NULL. If this value exceeds the supplied PropertyBufferSize, an error will be displayed and thus can be used to determine the value passed in is too small.</param>
    /// <returns>0 if successful, a Windows Error Code otherwise.</returns>
    [DllImport("setupapi.dll", SetLastError = true)]
    public static extern int SetupDiGetDeviceRegistryProperty
        (
        nint DeviceInfoSet,
        ref SP_DEVINFO_DATA DeviceInfoData,
        RegPropertyType Property,
        ref int PropertyRegDataType,
        ref CM_POWER_DATA PropertyBuffer,
        int PropertyBufferSize,
        ref int RequiredSize
        );

    /// <summary>
    /// Gets a registry property for a device (such as the friendly name) and stores it in a buffer, along with a value indicating its registry data-type.
    /// </summary>
    /// <param name="DeviceInfoSet">Handle to a device information set that contains a SP_DEVINFO_DATA structure that defines the device instance. This handle is typically returned by the SetupDiGetClassDevs function.</param>
    /// <param name="DeviceInfoData">Contains a valid SP_DEVINFO_DATA structure that specifies the device information element in DeviceInfoSet for which to return a registry property.</param>
    /// <param name="Property">Specifies an SPDRP_XXX constant, which indicates the property to be retrieved.</param>
    /// <param name="PropertyRegDataType">Variable of type DWORD that receives a value indicating the registry data type of the property being retrieved. This parameter is optional and can be set to NULL if not needed.</param>
    /// <param name="PropertyBuffer">Pointer to a buffer that receives the requested device property.</param>
    /// <param name="PropertyBufferSize">Size of the buffer, in bytes.</param>
    /// <param name="RequiredSize">Variable that receives the required size, in bytes, of the buffer. This parameter is optional and can be NULL. If this value exceeds the supplied PropertyBufferSize, an error will be displayed and thus can be used to determine the value passed in is too small.</param>
    /// <returns>0 if successful, a Windows Error Code otherwise.</returns>
    [DllImport("setupapi.dll", SetLastError = true)]
    public static extern int SetupDiGetDeviceRegistryProperty
        (
        int DeviceInfoSet,
        ref SP_DEVINFO_DATA DeviceInfoData,
        RegPropertyType Property,
        ref int PropertyRegDataType,
        ref DATA_BUFFER PropertyBuffer,
        int PropertyBufferSize,
        ref int RequiredSize
        );

    /// <summary>
    /// Deletes a device information set and frees all associated memory.
    /// </summary>
    /// <param name="DeviceInfoSet">Pointer to the device information set to delete.</param>
    /// <returns></returns>
    [DllImport("setupapi.dll", SetLastError = true)]
    public static extern bool SetupDiDestroyDeviceInfoList
        (
        nint DeviceInfoSet
        );
}
