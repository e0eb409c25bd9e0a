/*
 * The native layer of BlueScan: native memory, the device lists, services and error texts over the
 * Bluetooth stack, and the window messages sent to the list views. Workers refresh a list while
 * the forms draw its devices, so a device stays allocated until its list is deleted and an error
 * text until the run ends: nothing a form holds is freed by a refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Stubs;

namespace BlueDorvidor
{
	public static unsafe class Module1
	{
		private const uint LVM_GETHEADER = 0x101F;
		private const uint LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1036;
		private const int LVS_EX_DOUBLEBUFFER = 0x10000;
		private const uint HDM_GETITEMW = 0x120B;
		private const uint HDM_SETITEMW = 0x120C;
		private const uint HDI_FORMAT = 0x0004;
		private const int HDF_SORTDOWN = 0x0200;
		private const int HDF_SORTUP = 0x0400;

		[StructLayout(LayoutKind.Sequential)]
		private struct HDITEMW
		{
			public uint mask;
			public int cxy;
			public IntPtr pszText;
			public IntPtr hbm;
			public int cchTextMax;
			public int fmt;
			public IntPtr lParam;
			public int iImage;
			public int iOrder;
			public uint type;
			public IntPtr pvFilter;
			public uint state;
		}

		/// <summary>
		/// Error texts, keyed by their wording, so that each distinct text is allocated once and
		/// kept for the run; `RunText` guards it with a lock because workers may report errors
		/// while the forms read them.
		/// </summary>
		private static readonly Dictionary<string, IntPtr> texts = new Dictionary<string, IntPtr>();
		/// <summary>
		/// Created on the first call to `BTNetwork_GetInstance` and never freed; each caller shares
		/// this one block.
		/// </summary>
		private static BTNetwork* network;

		//--------------------------------------------------
		public static void* @new(uint size)
		{
			// Native memory that is never zeroed here; callers such as `Update` clear or fill
			// every field they read.
			return (void*)Marshal.AllocHGlobal((int)size);
		}

		public static void delete(void* p)
		{
			if (p != null)
				Marshal.FreeHGlobal((IntPtr)p);
		}

		/// <summary>
		/// Owned by the caller and released with `delete`, unlike the texts from `RunText`.
		/// </summary>
		private static char* NewText(string s)
		{
			return (char*)Marshal.StringToHGlobalUni(s);
		}

		//--------------------------------------------------
		public static ErrorBuffer* ErrorBuffer_Create(ErrorBuffer* err)
		{
			// Starts with the shared empty text, so `GetChars` returns a readable string before
			// any failure.
			err->Text = RunText(string.Empty);
			return err;
		}

		public static void ErrorBuffer_Destroy(ErrorBuffer* err)
		{
			// Only drops the pointer: the text belongs to `texts` and may be held by other
			// buffers.
			err->Text = null;
		}

		public static char* ErrorBuffer_GetText(ErrorBuffer* err)
		{
			return err->Text;
		}

		public static char* GetChars(ErrorBuffer* err)
		{
			return ErrorBuffer_GetText(err);
		}

		/// <summary>
		/// Looks the text up before allocating, so repeated failures with the same message cost no
		/// memory: two errors "x" and "x" yield the same pointer.
		/// </summary>
		private static char* RunText(string s)
		{
			lock (texts) {
				IntPtr p;
				if (!texts.TryGetValue(s, out p))
					texts[s] = p = (IntPtr)NewText(s);
				return (char*)p;
			}
		}

		/// <summary>
		/// Returns false so each failing call can end with `return Fail(err, e);`.
		/// </summary>
		private static bool Fail(ErrorBuffer* err, Win32Exception e)
		{
			err->Text = RunText(e.Message);
			return false;
		}

		//--------------------------------------------------
		public static BTNetwork* BTNetwork_GetInstance()
		{
			if (network == null) {
				network = (BTNetwork*)@new((uint)sizeof(BTNetwork));
				network->Inquiring = 0;
			}
			return network;
		}

		public static bool BTNetwork_IsInquiring(BTNetwork* net)
		{
			return net->Inquiring != 0;
		}

		//--------------------------------------------------
		// The radios: filled when created, read again by Refresh.
		public static NativeDeviceList* NativeDeviceList_Create(NativeDeviceList* list)
		{
			*list = default(NativeDeviceList);
			try {
				Update(list, BluetoothStack.Radios(), EDeviceType.Local);
			}
			catch (Win32Exception) {
			}
			return list;
		}

		public static bool NativeDeviceList_Refresh(NativeDeviceList* list, ErrorBuffer* err)
		{
			try {
				Update(list, BluetoothStack.Radios(), EDeviceType.Local);
				return true;
			}
			catch (Win32Exception e) {
				return Fail(err, e);
			}
		}

		public static uint NativeDeviceList_Count(NativeDeviceList* list)
		{
			return list->Count;
		}

		public static BTLocalDevice* NativeDeviceList_Item(NativeDeviceList* list, uint index)
		{
			return (BTLocalDevice*)list->Items[index];
		}

		public static void NativeDeviceList_Delete(NativeDeviceList* list, uint flags)
		{
			for (uint i = 0; i < list->Total; i++) {
				ClearServices(&list->Items[i]->Services);
				delete(list->Items[i]);
			}
			delete(list->Items);
			if ((flags & 1u) != 0)
				delete(list);
		}

		//--------------------------------------------------
		// The remote devices: created with those already known, refreshed by an inquiry or from
		// the stack's cache.
		public static NativeRemoteDeviceList* NativeRemoteDeviceList_Create(NativeRemoteDeviceList* list)
		{
			*list = default(NativeRemoteDeviceList);
			try {
				Update(&list->List, BluetoothStack.Devices(false), EDeviceType.Remote);
			}
			catch (Win32Exception) {
			}
			return list;
		}

		public static bool NativeRemoteDeviceList_Refresh(NativeRemoteDeviceList* list, ErrorBuffer* err, bool cached)
		{
			BTNetwork* net = BTNetwork_GetInstance();
			// The flag is raised only for a real inquiry; a cached read returns at once.
			if (!cached)
				net->Inquiring = 1;
			try {
				Update(&list->List, BluetoothStack.Devices(!cached), EDeviceType.Remote);
				return true;
			}
			catch (Win32Exception e) {
				return Fail(err, e);
			}
			finally {
				// Cleared in `finally`, so a failed inquiry does not leave the network reported as
				// inquiring.
				if (!cached)
					net->Inquiring = 0;
			}
		}

		public static uint NativeRemoteDeviceList_Count(NativeRemoteDeviceList* list)
		{
			return list->List.Count;
		}

		public static BTRemoteDevice* NativeRemoteDeviceList_Item(NativeRemoteDeviceList* list, uint index)
		{
			return (BTRemoteDevice*)list->List.Items[index];
		}

		public static void NativeRemoteDeviceList_Delete(NativeRemoteDeviceList* list, uint flags)
		{
			// Passes 0 because `List` is embedded in this structure and must not be freed on its
			// own.
			NativeDeviceList_Delete(&list->List, 0u);
			if ((flags & 1u) != 0)
				delete(list);
		}

		/// <summary>
		/// Puts the devices found first, in the stack's order, and keeps the others after them. A
		/// device already listed is updated in place; only the block of pointers is replaced.
		/// </summary>
		private static void Update(NativeDeviceList* list, BluetoothStack.Device[] found, EDeviceType type)
		{
			// Allocates the larger remote layout only for remote lists; `Fill` writes the remote
			// fields only when `Type` says remote, so a local block is never overrun.
			uint size = (uint)(type == EDeviceType.Local ? sizeof(BTLocalDevice) : sizeof(BTRemoteDevice));
			// Room for every found device plus every old one: each old device lands in the new
			// block at most once, so `found.Length + Total` is enough. Example: old [A, B, C],
			// found [C, D] gives a block of 5.
			BTDevice** items = (BTDevice**)@new((uint)(sizeof(BTDevice*) * (found.Length + list->Total)));
			uint count = 0;
			foreach (BluetoothStack.Device record in found) {
				BTDevice* device = null;
				// Matches by address, so a device keeps its pointer, services and `Supported`
				// value across refreshes.
				for (uint i = 0; i < list->Total && device == null; i++)
					if (list->Items[i]->Address.Value == record.Address)
						device = list->Items[i];
				if (device == null) {
					device = (BTDevice*)@new(size);
					// Zeroes the new device so its service list, `Supported` and unset fields
					// start empty.
					for (uint b = 0; b < size; b++)
						((byte*)device)[b] = 0;
					device->Type = type;
				}
				Fill(device, record);
				items[count++] = device;
			}
			// Continuing the example, items is now [C, D] with count 2; the loop below appends A
			// and B, giving Total 4.
			uint total = count;
			for (uint i = 0; i < list->Total; i++) {
				bool listed = false;
				for (uint j = 0; j < count; j++)
					listed |= items[j] == list->Items[i];
				if (!listed)
					items[total++] = list->Items[i];
			}
			// The new block is installed before the old one is freed; the devices themselves are
			// untouched, so pointers the forms hold stay valid.
			BTDevice** old = list->Items;
			list->Items = items;
			list->Count = count;
			list->Total = total;
			delete(old);
		}

		private static void Fill(BTDevice* device, BluetoothStack.Device record)
		{
			device->Address.Value = record.Address;
			device->ClassOfDevice.Value = record.ClassOfDevice;
			// At most 247 characters, leaving index 247 for the terminator; an empty name puts the
			// terminator at index 0, which `IsEmpty` reports.
			int length = Math.Min(record.Name.Length, BTDeviceName.Size - 1);
			for (int i = 0; i < length; i++)
				device->Name.Chars[i] = record.Name[i];
			device->Name.Chars[length] = '\0';
			if (device->Type == EDeviceType.Remote) {
				BTRemoteDevice* remote = (BTRemoteDevice*)device;
				remote->Connected = record.Connected ? 1u : 0u;
				remote->Remembered = record.Remembered ? 1u : 0u;
				remote->Authenticated = record.Authenticated ? 1u : 0u;
				// A never-set date (`DateTime.MinValue`) is stored as 0.
				remote->LastSeen = record.Seen == DateTime.MinValue ? 0 : record.Seen.ToFileTime();
				remote->LastUsed = record.Used == DateTime.MinValue ? 0 : record.Used.ToFileTime();
			}
		}

		//--------------------------------------------------
		public static EDeviceType BTDevice_GetType(BTDevice* device)
		{
			return device->Type;
		}

		public static BTAddress BTDevice_GetAddress(BTDevice* device)
		{
			return device->Address;
		}

		public static ulong BTAddress_ToUInt64(BTAddress address)
		{
			return address.Value;
		}

		/// <summary>Six hex pairs, most significant first: "00:1E:3A:12:34:56".</summary>
		public static string BTAddress_ToString(BTAddress address)
		{
			// Shifts by 40, 32, 24, 16, 8, 0 and masks each byte: 0x001E3A123456 gives
			// "00:1E:3A:12:34:56".
			return string.Join(":", Enumerable.Range(0, 6).Select(i => ((address.Value >> (40 - 8 * i)) & 0xFF).ToString("X2")));
		}

		public static BTClassOfDevice* BTDevice_GetClassOfDevice(BTDevice* device)
		{
			return &device->ClassOfDevice;
		}

		public static uint BTLocalDevice_GetClassOfDevice(BTLocalDevice* device)
		{
			return device->Device.ClassOfDevice.Value;
		}

		public static BTDeviceName* GetDeviceName(BTDevice* device)
		{
			return &device->Name;
		}

		public static bool IsEmpty(BTDeviceName* name)
		{
			return name->Chars[0] == '\0';
		}

		public static char* GetChars(BTDeviceName* name)
		{
			return name->Chars;
		}

		public static bool IsConnected(BTRemoteDevice* device)
		{
			return device->Connected != 0;
		}

		public static bool IsRemembered(BTRemoteDevice* device)
		{
			return device->Remembered != 0;
		}

		public static bool IsAuthenticated(BTRemoteDevice* device)
		{
			return device->Authenticated != 0;
		}

		public static long BTRemoteDevice_GetLastSeen(BTRemoteDevice* device)
		{
			return device->LastSeen;
		}

		public static long BTRemoteDevice_GetLastUsed(BTRemoteDevice* device)
		{
			return device->LastUsed;
		}

		public static DateTime toDateTime(long fileTime)
		{
			return DateTime.FromFileTime(fileTime);
		}

		/// <summary>Reads the device's state from the stack again.</summary>
		public static bool BTDevice_Refresh(BTDevice* device, ErrorBuffer* err)
		{
			// A local device is looked up among the radios by address, a remote one through
			// `Find`, which also answers for devices out of range.
			ulong address = device->Address.Value;
			try {
				Fill(device, device->Type == EDeviceType.Local
					? BluetoothStack.Radios().First(r => r.Address == address)
					: BluetoothStack.Find(address));
				return true;
			}
			catch (Win32Exception e) {
				return Fail(err, e);
			}
		}

		public static bool BTDevice_Authenticate(BTDevice* device, string pin)
		{
			try {
				// A wrong PIN gives false from the stack; a stack error gives false as well, so
				// callers can't tell them apart.
				return BluetoothStack.Authenticate(device->Address.Value, pin);
			}
			catch (Win32Exception) {
				return false;
			}
		}

		public static bool RemoveDevice(BTDevice* device)
		{
			try {
				return BluetoothStack.Remove(device->Address.Value);
			}
			catch (Win32Exception) {
				return false;
			}
		}

		//--------------------------------------------------
		public static BTService* BTService_CreateCopy(BTService* service, BTService* source)
		{
			*service = *source;
			// Deep copy: the three texts get their own memory, so `BTService_Delete` on the copy
			// leaves the source intact.
			service->Name = NewText(new string(source->Name));
			service->Comment = NewText(new string(source->Comment));
			service->Protocol = NewText(new string(source->Protocol));
			return service;
		}

		/// <summary>
		/// Bit 1 of `flags` also frees the service; `ClearServices` passes 0 because its services
		/// sit in one shared block.
		/// </summary>
		public static void BTService_Delete(BTService* service, uint flags)
		{
			delete(service->Name);
			delete(service->Comment);
			delete(service->Protocol);
			if ((flags & 1u) != 0)
				delete(service);
		}

		public static NativeServiceList* GetServices(BTDevice* device)
		{
			return &device->Services;
		}

		public static uint Count(NativeServiceList* services)
		{
			return services->Count;
		}

		public static BTService* NativeServiceList_Item(NativeServiceList* services, uint index)
		{
			return &services->Items[index];
		}

		/// <summary>Asks the device for its services and keeps them as the device's services.</summary>
		public static bool BTDevice_DiscoverServices(BTDevice* device, ErrorBuffer* err)
		{
			// On failure the device keeps its previous services untouched.
			BluetoothStack.Service[] found;
			try {
				found = BluetoothStack.Services(device->Address.Value);
			}
			catch (Win32Exception e) {
				return Fail(err, e);
			}
			NativeServiceList services;
			services.Items = (BTService*)@new((uint)(sizeof(BTService) * found.Length));
			services.Count = (uint)found.Length;
			for (int i = 0; i < found.Length; i++) {
				services.Items[i].ServiceClass = found[i].ServiceClass;
				services.Items[i].Port = found[i].Port;
				services.Items[i].Name = NewText(found[i].Name);
				services.Items[i].Comment = NewText(found[i].Comment);
				services.Items[i].Protocol = NewText(found[i].Protocol);
			}
			// The new list is complete before it replaces the old one, which is freed only after
			// the swap.
			NativeServiceList old = device->Services;
			device->Services = services;
			ClearServices(&old);
			return true;
		}

		private static void ClearServices(NativeServiceList* services)
		{
			for (uint i = 0; i < services->Count; i++)
				BTService_Delete(&services->Items[i], 0u);
			delete(services->Items);
		}

		/// <summary>Asks the device whether it offers the service's class; the answer is kept for
		/// `BTDevice_IsSupported`.</summary>
		public static uint BTDevice_CheckService(BTDevice* device, BTService* service)
		{
			uint serviceClass = service->ServiceClass;
			try {
				// Asks the stack anew rather than reading the device's stored list.
				device->Supported = BluetoothStack.Services(device->Address.Value).Any(s => s.ServiceClass == serviceClass) ? 1u : 0u;
			}
			catch (Win32Exception) {
				// A failed query counts as not supported, and that 0 is what
				// `BTDevice_IsSupported` returns afterwards.
				device->Supported = 0;
			}
			return device->Supported;
		}

		public static uint BTDevice_IsSupported(BTDevice* device)
		{
			return device->Supported;
		}

		//--------------------------------------------------
		public static IntPtr SendMessageW(NativeWindowHandle* hwnd, uint msg, uint wParam, int lParam)
		{
			return User32.SendMessageW((IntPtr)hwnd, msg, (IntPtr)wParam, (IntPtr)lParam);
		}

		/// <summary>Under Mono a Details list view loses its header when its handle is read before it
		/// is shown, as on a tab page not yet shown; so until the handle exists, `send` waits for it.</summary>
		private static bool Deferred(ListView list, Action send)
		{
			// Returns false when the handle exists and the caller should send its message now;
			// otherwise it registers `send` and returns true so the caller stops.
			if (list.IsHandleCreated)
				return false;
			EventHandler created = null;
			// The handler unsubscribes itself first, so `send` runs once even if the handle is
			// created again.
			created = (s, e) => { list.HandleCreated -= created; send(); };
			list.HandleCreated += created;
			return true;
		}

		public static void Listview_DoubleBuffer(ListView list)
		{
			// The deferred call re-enters this method, which by then finds the handle created and
			// sends the message.
			if (Deferred(list, () => Listview_DoubleBuffer(list)))
				return;
			SendMessageW((NativeWindowHandle*)list.Handle, LVM_SETEXTENDEDLISTVIEWSTYLE, (uint)LVS_EX_DOUBLEBUFFER, LVS_EX_DOUBLEBUFFER);
		}

		/// <summary>Puts the sort arrow on the header of `column`, up when ascending, and takes it off
		/// the other columns.</summary>
		public static void ListView_SetHeaderSortImage(ListView list, int column, bool ascending)
		{
			if (Deferred(list, () => ListView_SetHeaderSortImage(list, column, ascending)))
				return;
			// Without a header (no Details view) there is nothing to mark.
			IntPtr header = User32.SendMessageW(list.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
			if (header == IntPtr.Zero)
				return;
			for (int i = 0; i < list.Columns.Count; i++) {
				HDITEMW item = new HDITEMW();
				item.mask = HDI_FORMAT;
				// Reads the current format first so that only the two sort bits change and the
				// alignment and other format bits are kept.
				User32.SendMessageW(header, HDM_GETITEMW, (IntPtr)i, (IntPtr)(&item));
				item.fmt &= ~(HDF_SORTUP | HDF_SORTDOWN);
				// Example: column 1 descending on three columns clears the arrow on columns 0 and
				// 2 and sets the down arrow on 1.
				if (i == column)
					item.fmt |= ascending ? HDF_SORTUP : HDF_SORTDOWN;
				User32.SendMessageW(header, HDM_SETITEMW, (IntPtr)i, (IntPtr)(&item));
			}
		}
	}
}
