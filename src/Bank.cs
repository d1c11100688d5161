using System.Collections.Generic;

namespace Acoustics
{
	/// <summary>
	/// A card: up to 128 instruments, the notes and slot number shown with them, and the texts and
	/// flags a card file carries.
	/// </summary>
	public class Bank
	{
		private readonly List<Instrument> instruments = new List<Instrument>();

		private string name = string.Empty;

		private int slotNumber = 1;

		private string version = string.Empty;

		private string signature = string.Empty;

		private bool locked;

		private bool storedLayout;

		private bool detached;

		/// <summary>
		/// A short stretch of silence, looped, that BankWriter lays out after the samples.
		/// </summary>
		private readonly Sample silence = CreateSilence();

		private static Sample CreateSilence()
		{
			Sample sample = new Sample();
			sample.SetOriginalSamples(new float[64]);
			sample.SetSamples(new float[64]);
			sample.SetLoopSettings(new Sample.LoopSettings(0, 60, 64));
			return sample;
		}

		/// <summary>
		/// The instruments; the same list for the bank's life.
		/// </summary>
		public List<Instrument> GetInstruments(){return instruments;}

		public int GetInstrumentCount(){return instruments.Count;}

		public string GetName(){return name;}

		public void SetName(string value)
		{
			name = value;
		}

		/// <summary>
		/// The slot number, 1 to 255.
		/// </summary>
		public int GetSlotNumber(){return slotNumber;}

		public void SetSlotNumber(int value)
		{
			slotNumber = value;
		}

		public string GetVersion(){return version;}

		public void SetVersion(string value)
		{
			version = value;
		}

		public string GetSignature(){return signature;}

		public void SetSignature(string value)
		{
			signature = value;
		}

		/// <summary>
		/// A locked card is read only.
		/// </summary>
		public bool IsLocked(){return locked;}

		public void SetLocked(bool value)
		{
			locked = value;
		}

		/// <summary>
		/// True when BankWriter takes each sample's loop settings as its addresses instead of
		/// computing a layout.
		/// </summary>
		public bool UsesStoredLayout(){return storedLayout;}

		public void SetStoredLayout(bool value)
		{
			storedLayout = value;
		}

		/// <summary>
		/// True when the samples' data is not held, so the loop boxes keep their full range.
		/// </summary>
		public bool IsDetached(){return detached;}

		public void SetDetached(bool value)
		{
			detached = value;
		}

		/// <summary>
		/// The bank's one silent sample.
		/// </summary>
		public Sample GetSilence(){return silence;}

		/// <summary>
		/// Empties the card in place: no instruments, and the values of a new card.
		/// </summary>
		public void Clear()
		{
			instruments.Clear();
			name = string.Empty;
			slotNumber = 1;
			version = string.Empty;
			signature = string.Empty;
			locked = false;
			storedLayout = false;
			detached = false;
		}

		/// <summary>
		/// The sample whose data the entry shares through its loop point: the sample at the loop
		/// point's index in the entry's own zone; null while the index is -1.
		/// </summary>
		public Sample GetSourceSample(Sample entry)
		{
			int index = entry.loopPoint.GetIndex();
			if (index == -1)
			{
				return null;
			}
			foreach (Instrument instrument in instruments)
			{
				foreach (Zone zone in new Zone[] { instrument.GetPrimaryZone(), instrument.GetSecondaryZone() })
				{
					if (zone.GetSamples().Contains(entry) && index < zone.GetSamples().Count)
					{
						return zone.GetSamples()[index];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The sample whose data the entry shares, as <see cref="GetSourceSample"/>.
		/// </summary>
		public Sample FindOriginal(Sample entry)
		{
			return GetSourceSample(entry);
		}
	}
}
