/*
 * Maps a Bluetooth class of device to one of a fixed list of image resource names, and loads those
 * images from a small or a large resource set. CODImageIndex turns the major and minor class into
 * an index into cod_images, and CODImageName looks up the name at that index. LoadCODImages adds
 * the images in list order, so an ImageList it fills can be indexed directly by CODImageIndex. The
 * two ResourceManagers are created on first use and then reused.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using BlueDorvidor;

namespace BlueScan;

// --------------------------------------------------------------------------------
// Class CDeviceResx
//
// Loads and hands back bitmap resource objects for the Device Class of Device Images
//
// --------------------------------------------------------------------------------
public sealed class CDeviceResx
{
	/// <summary>
	/// Cached for each size by getResManager; null until that size is first requested.
	/// </summary>
	private static ResourceManager res_small = null;
	private static ResourceManager res_large = null;
	/// <summary>
	/// Entry order is the index contract: CODImageIndex returns positions in this array, with 0 as
	/// the generic fallback, and LoadCODImages adds the images in the same order.
	/// </summary>
	private static string[] cod_images = {
	    "COD",
		"COD_COMPUTER_MINOR_UNCLASSIFIED",
		"COD_COMPUTER_MINOR_DESKTOP",
		"COD_COMPUTER_MINOR_SERVER",
		"COD_COMPUTER_MINOR_LAPTOP",
		"COD_COMPUTER_MINOR_HANDHELD",
		"COD_COMPUTER_MINOR_PALM",
		"COD_COMPUTER_MINOR_WEARABLE",
		"COD_PHONE_MINOR_UNCLASSIFIED",
		"COD_PHONE_MINOR_CELLULAR",
		"COD_PHONE_MINOR_CORDLESS",
		"COD_PHONE_MINOR_SMART",
		"COD_PHONE_MINOR_WIRED_MODEM",
		"COD_AUDIO_MINOR_UNCLASSIFIED",
		"COD_AUDIO_MINOR_HEADSET",
		"COD_AUDIO_MINOR_HANDS_FREE",
		"COD_AUDIO_MINOR_HEADSET_HANDS_FREE",
		"COD_AUDIO_MINOR_MICROPHONE",
		"COD_AUDIO_MINOR_LOUDSPEAKER",
		"COD_AUDIO_MINOR_HEADPHONES",
		"COD_AUDIO_MINOR_PORTABLE_AUDIO",
		"COD_AUDIO_MINOR_CAR_AUDIO",
		"COD_AUDIO_MINOR_SET_TOP_BOX",
		"COD_AUDIO_MINOR_HIFI_AUDIO",
		"COD_AUDIO_MINOR_VCR",
		"COD_AUDIO_MINOR_VIDEO_CAMERA",
		"COD_AUDIO_MINOR_CAMCORDER",
		"COD_AUDIO_MINOR_VIDEO_MONITOR",
		"COD_AUDIO_MINOR_VIDEO_DISPLAY_LOUDSPEAKER",
		"COD_AUDIO_MINOR_VIDEO_DISPLAY_CONFERENCING",
		"COD_AUDIO_MINOR_GAMING_TOY",
		"COD_PERIPHERAL_MINOR_NO_CATEGORY",
		"COD_PERIPHERAL_MINOR_JOYSTICK",
		"COD_PERIPHERAL_MINOR_GAMEPAD",
		"COD_PERIPHERAL_MINOR_REMOTE_CONTROL",
		"COD_PERIPHERAL_MINOR_SENSING",
		"COD_IMAGING_MINOR_DISPLAY_MASK",
		"COD_IMAGING_MINOR_CAMERA_MASK",
		"COD_IMAGING_MINOR_SCANNER_MASK",
		"COD_IMAGING_MINOR_PRINTER_MASK",
		"COD_LAN_MINOR_UNCLASSIFIED"
	};



	//--------------------------------------------------
	public static Image resourceImage(string ImageName, bool UseSmallImages) {
        // GetObject returns null for an unknown name, and the cast passes that null through.
        return (Image)getResManager(UseSmallImages).GetObject(ImageName);
	}

	//--------------------------------------------------
	public static Bitmap resourceBitmap(string ImageName, bool UseSmallImages) {
        // Same lookup as resourceImage but cast to Bitmap, so the stored object must be a Bitmap.
        return (Bitmap)getResManager(UseSmallImages).GetObject(ImageName);
	}

	//--------------------------------------------------
	public static Icon resourceIcon(string ImageName, bool UseSmallImages) {
        Bitmap bm = (Bitmap)getResManager(UseSmallImages).GetObject(ImageName);
		Icon ri = Icon.FromHandle(bm.GetHicon());
		if (bm != null)	bm.Dispose();
		return ri;
	}

	//--------------------------------------------------
	public static void LoadCODImages(ImageList il, bool UseSmallImages) {
        ResourceManager rm = getResManager(UseSmallImages);

		// Adds all 41 names in order, so image i in the list matches cod_images[i] when the list
		// starts empty; if the list already holds images, CODImageIndex(COD, BaseIndex) adds that
		// offset.
		for (int i = 0; i < cod_images.Length; i++)
			il.Images.Add((Image)rm.GetObject(cod_images[i]));
	}

	//--------------------------------------------------
	public static unsafe string CODImageName(BTClassOfDevice * COD) {
		// Example: a computer device with the laptop minor class gives index 4, which is the name
		// COD_COMPUTER_MINOR_LAPTOP.
		return cod_images[CODImageIndex(COD)];
	}

	//--------------------------------------------------
	public static unsafe int CODImageIndex(BTClassOfDevice * COD, int BaseIndex) {
		// BaseIndex shifts the result for lists in which the COD images do not start at position
		// 0.
		return CODImageIndex(COD) + BaseIndex;
	}

	//--------------------------------------------------
	public static unsafe int CODImageIndex(BTClassOfDevice * COD) {
		// Major and minor are matched separately; any pair not listed falls through to 0, the
		// generic COD image.
		UInt32 minor = COD->Minor; 
		switch (COD->Major) {
			case BTMajor.BT_COD_MAJOR_COMPUTER:
				switch (minor) {
					case (UInt32) BTMinorComputers.BT_COD_MINOR_UNCLASSIFIED:
						return 1;
					case (UInt32) BTMinorComputers.BT_COD_MINOR_DESKTOP:
						return 2;
					case (UInt32) BTMinorComputers.BT_COD_MINOR_SERVER:
						return 3;
					case (UInt32) BTMinorComputers.BT_COD_MINOR_LAPTOP:
						return 4;
					case (UInt32) BTMinorComputers.BT_COD_MINOR_HANDHELD:
						return 5;
					case (UInt32) BTMinorComputers.BT_COD_MINOR_PALM:
						return 6;
					case (UInt32) BTMinorComputers.BT_COD_MINOR_WEARABLE:
						return 7;
				}
				break;
			case BTMajor.BT_COD_MAJOR_PHONE:
				switch (minor) {
					case (UInt32) BTMinorPhones.BT_COD_MINOR_UNCLASSIFIED:
						return 8;
					case (UInt32) BTMinorPhones.BT_COD_MINOR_CELLULAR:
						return 9;
					case (UInt32) BTMinorPhones.BT_COD_MINOR_CORDLESS:
						return 10;
					case (UInt32) BTMinorPhones.BT_COD_MINOR_SMART:
						return 11;
					case (UInt32) BTMinorPhones.BT_COD_MINOR_WIRED_MODEM:
						return 12;
				}
				break;
			case BTMajor.BT_COD_MAJOR_LAN_AP:
                // Every LAN access point maps to one image, whatever its minor class.
                return 40;
            case BTMajor.BT_COD_MAJOR_AUDIO:
				switch (minor) {
					case (UInt32) BTMinorAudio.BT_COD_MINOR_UNCLASSIFIED:
						return 13;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_HEADSET:
						return 14;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_HANDS_FREE:
						return 15;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_HEADSET_HANDS_FREE:
						return 16;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_MICROPHONE:
						return 17;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_LOUDSPEAKER:
						return 18;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_HEADPHONES:
						return 19;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_PORTABLE_AUDIO:
						return 20;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_CAR_AUDIO:
						return 21;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_SET_TOP_BOX:
						return 22;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_HIFI_AUDIO:
						return 23;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_VCR:
						return 24;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_VIDEO_CAMERA:
						return 25;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_CAMCORDER:
						return 26;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_VIDEO_MONITOR:
						return 27;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_VIDEO_DISPLAY_LOUDSPEAKER:
						return 28;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_VIDEO_DISPLAY_CONFERENCING:
						return 29;
					case (UInt32) BTMinorAudio.BT_COD_MINOR_GAMING_TOY:
						return 30;
				}
				break;
			case BTMajor.BT_COD_MAJOR_PERIPERAL:
				// Only the low four bits of the minor are compared, so higher bits set alongside a
				// category still match that category.
				switch (minor & 0x0F) {
					case (UInt32) BTMinorPeripheral.BT_COD_MINOR_NO_CATEGORY:
						return 31;
					case (UInt32) BTMinorPeripheral.BT_COD_MINOR_JOYSTICK:
						return 32;
					case (UInt32) BTMinorPeripheral.BT_COD_MINOR_GAMEPAD:
						return 33;
					case (UInt32) BTMinorPeripheral.BT_COD_MINOR_REMOTE_CONTROL:
						return 34;
					case (UInt32) BTMinorPeripheral.BT_COD_MINOR_SENSING:
						return 35;
				}
				break;
			case BTMajor.BT_COD_MAJOR_IMAGING:
				// Imaging minors are bit flags checked in this order, so the first set bit wins: a
				// minor of 0x0C has both 0x04 and 0x08 set and returns 36.
				if ((minor & 0x04) != 0) return 36;
				if ((minor & 0x08) != 0) return 37;
				if ((minor & 0x10) != 0) return 38;
				if ((minor & 0x20) != 0) return 39;
				break;
		}
		// Also reached by a major class that no case handles.
		return 0;
	}

	//--------------------------------------------------
	private static ResourceManager getResManager(bool UseSmallImages) {
		// Each size has its own manifest resource set in the executing assembly, created only when
		// first requested.
		if (UseSmallImages) {
			if (res_small == null) {
				res_small = new ResourceManager("BlueScan.Bitmaps_SMALL", Assembly.GetExecutingAssembly());
			}
			return res_small;
		} else {
			if (res_large == null) {
				res_large = new ResourceManager("BlueScan.Bitmaps_LARGE", Assembly.GetExecutingAssembly());
			}
			return res_large;
		}
	}
}
