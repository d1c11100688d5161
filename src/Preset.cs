namespace Acoustics
{
	internal partial class SampleUploader
	{
		/// <summary>
		/// One attached synthesizer. Every call throws on failure.
		/// </summary>
		public class Preset
		{
			private readonly UsbDevice device;

			/// <summary>
			/// The synthesizer on the given USB device.
			/// </summary>
			internal Preset(UsbDevice device)
			{
				this.device = device;
			}

			/// <summary>
			/// The USB device this synthesizer is attached as.
			/// </summary>
			internal UsbDevice GetDevice()
			{
				return device;
			}

			/// <summary>
			/// Opens the device with the configuration and the transfer timeout in milliseconds.
			/// </summary>
			public void Open(int configuration, int timeout)
			{
				device.Open(configuration, timeout);
			}

			/// <summary>
			/// Sends a control request (device to host when input is true); data may be null.
			/// </summary>
			public void SendCommand(bool input, int request, int value, int index, byte[] data)
			{
				device.Control(input, request, value, index, data);
			}

			/// <summary>
			/// Sends data as a bulk transfer to the endpoint.
			/// </summary>
			public void SendData(int endpoint, byte[] data)
			{
				device.Bulk(endpoint, data);
			}

			/// <summary>
			/// The serial number, shown in the device list.
			/// </summary>
			public override string ToString()
			{
				return device.GetSerial();
			}
		}
	}
}
