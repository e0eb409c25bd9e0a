/*
 * STAND-IN for the Windows Bluetooth stack and the radios it drives, which no machine here has.
 * It reads the neighbourhood from the text file named by the environment variable BLUESCAN_RADIO
 * (one line a thing, '#' starts a comment, names in double quotes):
 *   radio   ADDRESS COD "name"
 *   device  ADDRESS COD "name" [pin=PIN] [remembered] [connected] [authenticated] [away]
 *           [seen=DATE] [used=DATE]
 *   service ADDRESS CLASS PROTOCOL PORT "name" "comment"   (a device's or a radio's, always in reach)
 *   inquiry SECONDS
 * Its state lives for the run; a new file name is read anew. With no radio line every query fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
	public static class BluetoothStack
	{
		public sealed class Device
		{
			public ulong Address;
			public uint ClassOfDevice;
			public string Name;
			public string Pin;
			public bool Remembered, Connected, Authenticated, Away, Found;
			public DateTime Seen, Used;

			public Device Copy() { return (Device)MemberwiseClone(); }
		}

		public sealed class Service
		{
			public ulong Address;
			public uint ServiceClass;
			public string Protocol;
			public uint Port;
			public string Name;
			public string Comment;
		}

		private static readonly object gate = new object();
		private static string loaded;
		private static List<Device> radios, devices;
		private static List<Service> services;
		private static int inquirySeconds;

		/// <summary>The radios of this computer.</summary>
		public static Device[] Radios()
		{
			lock (gate) {
				Load();
				return radios.Select(r => r.Copy()).ToArray();
			}
		}

		/// <summary>
		/// With `inquiry`, waits the inquiry time and answers every device in range, now seen;
		/// otherwise answers at once the devices already known: remembered or found in this run.
		/// </summary>
		public static Device[] Devices(bool inquiry)
		{
			int seconds;
			lock (gate) {
				Load();
				if (!inquiry)
					return devices.Where(d => d.Remembered || d.Found).Select(d => d.Copy()).ToArray();
				seconds = inquirySeconds;
			}
			Thread.Sleep(seconds * 1000);
			lock (gate) {
				foreach (Device d in devices.Where(d => !d.Away)) {
					d.Found = true;
					d.Seen = DateTime.Now;
				}
				return devices.Where(d => !d.Away).Select(d => d.Copy()).ToArray();
			}
		}

		/// <summary>One device's state, whether in range or not.</summary>
		public static Device Find(ulong address)
		{
			lock (gate) {
				return Known(address).Copy();
			}
		}

		/// <summary>Asks the device or radio for its services; a device out of range can't answer.</summary>
		public static Service[] Services(ulong address)
		{
			lock (gate) {
				Load();
				if (!radios.Any(r => r.Address == address))
					Reachable(address);
				return services.Where(s => s.Address == address).ToArray();
			}
		}

		/// <summary>Pairs with the device: only its own PIN is accepted.</summary>
		public static bool Authenticate(ulong address, string pin)
		{
			lock (gate) {
				Device d = Reachable(address);
				if (d.Pin != pin)
					return false;
				d.Authenticated = d.Remembered = true;
				return true;
			}
		}

		/// <summary>Forgets the pairing with the device; false when there was none.</summary>
		public static bool Remove(ulong address)
		{
			lock (gate) {
				Device d = Known(address);
				bool paired = d.Authenticated || d.Remembered;
				d.Authenticated = d.Remembered = false;
				return paired;
			}
		}

		private static Device Known(ulong address)
		{
			Load();
			Device d = devices.FirstOrDefault(x => x.Address == address);
			if (d == null)
				throw new Win32Exception(1168, "The Bluetooth device is not known.");
			return d;
		}

		private static Device Reachable(ulong address)
		{
			Device d = Known(address);
			if (d.Away)
				throw new Win32Exception(1167, "The Bluetooth device can't be reached.");
			return d;
		}

		private static void Load()
		{
			string path = Environment.GetEnvironmentVariable("BLUESCAN_RADIO") ?? string.Empty;
			if (path != loaded) {
				radios = new List<Device>();
				devices = new List<Device>();
				services = new List<Service>();
				inquirySeconds = 0;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
						Parse(line);
				loaded = path;
			}
			if (radios.Count == 0)
				throw new Win32Exception(1167, "No Bluetooth radio was found.");
		}

		private static void Parse(string line)
		{
			List<string> words = Regex.Matches(line.Split('#')[0], "\"([^\"]*)\"|(\\S+)")
				.Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
			if (words.Count == 0)
				return;
			switch (words[0]) {
				case "inquiry":
					inquirySeconds = int.Parse(words[1]);
					break;
				case "service":
					services.Add(new Service {
						Address = Address(words[1]), ServiceClass = Number(words[2]), Protocol = words[3],
						Port = uint.Parse(words[4]), Name = words[5], Comment = words.Count > 6 ? words[6] : string.Empty
					});
					break;
				case "radio":
				case "device":
					Device d = new Device { Address = Address(words[1]), ClassOfDevice = Number(words[2]), Name = words[3] };
					foreach (string flag in words.Skip(4)) {
						string value = flag.Substring(flag.IndexOf('=') + 1);
						if (flag.StartsWith("pin=")) d.Pin = value;
						else if (flag.StartsWith("seen=")) d.Seen = DateTime.Parse(value, CultureInfo.InvariantCulture);
						else if (flag.StartsWith("used=")) d.Used = DateTime.Parse(value, CultureInfo.InvariantCulture);
						else if (flag == "remembered") d.Remembered = true;
						else if (flag == "connected") d.Connected = true;
						else if (flag == "authenticated") d.Authenticated = true;
						else if (flag == "away") d.Away = true;
					}
					(words[0] == "radio" ? radios : devices).Add(d);
					break;
			}
		}

		private static ulong Address(string text)
		{
			return ulong.Parse(text.Replace(":", string.Empty), NumberStyles.HexNumber);
		}

		private static uint Number(string text)
		{
			return text.StartsWith("0x") ? uint.Parse(text.Substring(2), NumberStyles.HexNumber) : uint.Parse(text);
		}
	}
}
