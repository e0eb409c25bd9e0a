/*
 * The native structures of the BlueDorvidor layer. The forms only hold pointers to them; memory
 * comes from `Module1.@new` and each structure is set up and torn down by its `Module1` calls.
 */
using System;

namespace BlueDorvidor
{
	[Flags]
	public enum EDeviceType { Local = 1, Remote = 2 }

	[Flags]
	public enum EDeviceInfo { Details = 1, Services = 2, All = Details | Services }

	/// <summary>Major device classes: bits 8 to 12 of the class of device.</summary>
	public enum BTMajor
	{
		BT_COD_MAJOR_MISCELLANEOUS = 0x00,
		BT_COD_MAJOR_COMPUTER = 0x01,
		BT_COD_MAJOR_PHONE = 0x02,
		BT_COD_MAJOR_LAN_AP = 0x03,
		BT_COD_MAJOR_AUDIO = 0x04,
		BT_COD_MAJOR_PERIPERAL = 0x05,
		BT_COD_MAJOR_IMAGING = 0x06,
		BT_COD_MAJOR_WEARABLE = 0x07,
		BT_COD_MAJOR_TOY = 0x08,
		BT_COD_MAJOR_HEALTH = 0x09,
		BT_COD_MAJOR_UNCLASSIFIED = 0x1F
	}

	/// <summary>Minor device classes (bits 2 to 7) of each major class.</summary>
	public enum BTMinorComputers : uint
	{
		BT_COD_MINOR_UNCLASSIFIED = 0, BT_COD_MINOR_DESKTOP = 1, BT_COD_MINOR_SERVER = 2, BT_COD_MINOR_LAPTOP = 3,
		BT_COD_MINOR_HANDHELD = 4, BT_COD_MINOR_PALM = 5, BT_COD_MINOR_WEARABLE = 6
	}

	public enum BTMinorPhones : uint
	{
		BT_COD_MINOR_UNCLASSIFIED = 0, BT_COD_MINOR_CELLULAR = 1, BT_COD_MINOR_CORDLESS = 2, BT_COD_MINOR_SMART = 3,
		BT_COD_MINOR_WIRED_MODEM = 4
	}

	public enum BTMinorAudio : uint
	{
		BT_COD_MINOR_UNCLASSIFIED = 0x00, BT_COD_MINOR_HEADSET = 0x01, BT_COD_MINOR_HANDS_FREE = 0x02,
		BT_COD_MINOR_HEADSET_HANDS_FREE = 0x03, BT_COD_MINOR_MICROPHONE = 0x04, BT_COD_MINOR_LOUDSPEAKER = 0x05,
		BT_COD_MINOR_HEADPHONES = 0x06, BT_COD_MINOR_PORTABLE_AUDIO = 0x07, BT_COD_MINOR_CAR_AUDIO = 0x08,
		BT_COD_MINOR_SET_TOP_BOX = 0x09, BT_COD_MINOR_HIFI_AUDIO = 0x0A, BT_COD_MINOR_VCR = 0x0B,
		BT_COD_MINOR_VIDEO_CAMERA = 0x0C, BT_COD_MINOR_CAMCORDER = 0x0D, BT_COD_MINOR_VIDEO_MONITOR = 0x0E,
		BT_COD_MINOR_VIDEO_DISPLAY_LOUDSPEAKER = 0x0F, BT_COD_MINOR_VIDEO_DISPLAY_CONFERENCING = 0x10,
		BT_COD_MINOR_GAMING_TOY = 0x12
	}

	public enum BTMinorPeripheral : uint
	{
		BT_COD_MINOR_NO_CATEGORY = 0, BT_COD_MINOR_JOYSTICK = 1, BT_COD_MINOR_GAMEPAD = 2,
		BT_COD_MINOR_REMOTE_CONTROL = 3, BT_COD_MINOR_SENSING = 4
	}

	public struct BTAddress
	{
		public ulong Value;
	}

	/// <summary>The 24-bit class of device: service classes from bit 13, major class, minor class.</summary>
	public struct BTClassOfDevice
	{
		public uint Value;

		public BTMajor Major { get { return (BTMajor)((Value >> 8) & 0x1F); } }
		public uint Minor { get { return (Value >> 2) & 0x3F; } }
	}

	public unsafe struct BTDeviceName
	{
		public const int Size = 248;
		public fixed char Chars[Size];
	}

	/// <summary>One service of a device; the three texts are owned by the service.</summary>
	public unsafe struct BTService
	{
		public uint ServiceClass;
		public uint Port;
		public char* Name;
		public char* Comment;
		public char* Protocol;
	}

	/// <summary>The services of a device: `Count` services in one block.</summary>
	public unsafe struct NativeServiceList
	{
		public BTService* Items;
		public uint Count;
	}

	/// <summary>What every device holds; `BTLocalDevice` and `BTRemoteDevice` start with it.</summary>
	public struct BTDevice
	{
		public EDeviceType Type;
		public BTAddress Address;
		public BTClassOfDevice ClassOfDevice;
		public BTDeviceName Name;
		public NativeServiceList Services;
		public uint Supported;
	}

	public struct BTLocalDevice
	{
		public BTDevice Device;
	}

	public struct BTRemoteDevice
	{
		public BTDevice Device;
		public uint Connected;
		public uint Remembered;
		public uint Authenticated;
		public long LastSeen;   // FILETIME, 0 when never seen
		public long LastUsed;
	}

	/// <summary>
	/// Devices of one kind. A device, once listed, stays allocated until the list is deleted: the
	/// first `Count` of the `Total` devices are those of the last refresh.
	/// </summary>
	public unsafe struct NativeDeviceList
	{
		public BTDevice** Items;
		public uint Count;
		public uint Total;
	}

	public struct NativeRemoteDeviceList
	{
		public NativeDeviceList List;
	}

	/// <summary>Holds the text of the last error; the texts themselves live for the run.</summary>
	public unsafe struct ErrorBuffer
	{
		public char* Text;
	}

	public struct BTNetwork
	{
		public int Inquiring;
	}
}

/// <summary>What a window handle points to; only its address is used.</summary>
public struct NativeWindowHandle
{
}
