namespace a
{
	/// <summary>
	/// A note: its number and its name.
	/// </summary>
	public class Envelope
	{
		private readonly byte id;

		private readonly string name;

		public Envelope(byte id, string name)
		{
			this.id = id;
			this.name = name;
		}

		/// <summary>
		/// The note number, 128 for no note.
		/// </summary>
		public byte Id { get { return id; } }

		/// <summary>
		/// The note number, as <see cref="Id"/>.
		/// </summary>
		public byte Note { get { return id; } }

		public string Name { get { return name; } }

		/// <summary>
		/// The name, as list boxes show it.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}
