using System.Collections.Generic;
using System.ComponentModel;

namespace Acoustics
{
	/// <summary>
	/// The synthesizers attached, kept in one list that Scan updates in place.
	/// T is SampleUploader.Preset itself, which Scan creates for new devices.
	/// </summary>
	internal class Catalog<T> where T : SampleUploader.Preset
	{
		private readonly BindingList<T> items = new BindingList<T>();

		/// <summary>
		/// The attached synthesizers; the same list for the catalog's life.
		/// </summary>
		public BindingList<T> GetItems()
		{
			return items;
		}

		/// <summary>
		/// Brings the list in step with the devices attached with these ids: removes items for
		/// devices gone, adds items for new devices and keeps the items of the others. The list
		/// is not touched when nothing changed.
		/// </summary>
		public void Scan(int vendorId, int productId)
		{
			List<UsbDevice> devices = UsbHost.GetDevices(vendorId, productId);
			HashSet<string> attached = new HashSet<string>();
			foreach (UsbDevice device in devices)
				attached.Add(device.GetPath());

			HashSet<string> known = new HashSet<string>();
			for (int i = items.Count - 1; i >= 0; i--)
			{
				string path = items[i].GetDevice().GetPath();
				if (attached.Contains(path))
					known.Add(path);
				else
					items.RemoveAt(i);
			}

			foreach (UsbDevice device in devices)
			{
				if (!known.Contains(device.GetPath()))
					items.Add((T)new SampleUploader.Preset(device));
			}
		}
	}
}
