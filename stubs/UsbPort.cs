// Stand-in for the USB port and the attached synthesizer, set by the ACOUSTICS_USB folder: each
// subfolder vvvv-pppp-serial (hex vendor and product ids, e.g. 0483-a2a1-0001) of the folder that
// the ACOUSTICS_USB environment variable names is one attached device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Acoustics
{
	/// <summary>
	/// The USB host: lists the attached devices by vendor and product id.
	/// </summary>
	internal static class UsbHost
	{
		/// <summary>
		/// The devices attached with these ids by folder name; none without the ACOUSTICS_USB folder.
		/// </summary>
		public static List<UsbDevice> GetDevices(int vendorId, int productId)
		{
			List<UsbDevice> devices = new List<UsbDevice>();
			string root = Environment.GetEnvironmentVariable("ACOUSTICS_USB");
			if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
				return devices;

			string[] folders;
			try
			{
				folders = Directory.GetDirectories(root);
			}
			catch (IOException)
			{
				// The folder went away while listing: nothing is attached.
				return devices;
			}
			Array.Sort(folders, StringComparer.Ordinal);

			string prefix = string.Format(CultureInfo.InvariantCulture, "{0:x4}-{1:x4}-", vendorId, productId);
			foreach (string folder in folders)
			{
				string name = Path.GetFileName(folder);
				if (name.Length > prefix.Length && name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
					devices.Add(new UsbDevice(folder, name.Substring(prefix.Length)));
			}
			return devices;
		}
	}

	/// <summary>
	/// One attached device: its folder stands for the device while it exists.
	/// </summary>
	internal sealed class UsbDevice
	{
		private readonly string path;
		private readonly string serial;
		private bool open;

		/// <summary>
		/// The device whose folder is path, with the serial from the folder name.
		/// </summary>
		public UsbDevice(string path, string serial)
		{
			this.path = path;
			this.serial = serial;
		}

		/// <summary>
		/// The device's place on the host (its folder); the same device keeps the same path.
		/// </summary>
		public string GetPath()
		{
			return path;
		}

		/// <summary>
		/// The serial number from the folder name.
		/// </summary>
		public string GetSerial()
		{
			return serial;
		}

		/// <summary>
		/// Opens the device with the configuration; throws when it is no longer attached.
		/// </summary>
		public void Open(int configuration, int timeout)
		{
			Check(false);
			open = true;
		}

		/// <summary>
		/// A control request, logged as one line to commands.log; data may be null.
		/// </summary>
		public void Control(bool input, int request, int value, int index, byte[] data)
		{
			Check(true);
			string line = string.Format(CultureInfo.InvariantCulture, "{0} request={1} value={2} index={3} length={4}",
					input ? "in" : "out", request, value, index, data == null ? 0 : data.Length);
			File.AppendAllText(Path.Combine(path, "commands.log"), line + Environment.NewLine);
		}

		/// <summary>
		/// A bulk transfer to the endpoint, appended to data.bin.
		/// </summary>
		public void Bulk(int endpoint, byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			Check(true);
			using (FileStream stream = new FileStream(Path.Combine(path, "data.bin"), FileMode.Append, FileAccess.Write))
				stream.Write(data, 0, data.Length);
		}

		private void Check(bool mustBeOpen)
		{
			if (!Directory.Exists(path))
				throw new IOException("USB device " + serial + " is not attached.");
			if (mustBeOpen && !open)
				throw new InvalidOperationException("USB device " + serial + " is not open.");
		}
	}
}
