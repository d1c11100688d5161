/*
 * Keeps one instrument's settings: a display name that raises PropertyChanged, plain integer and
 * VoiceMode values, and two Zone objects. The constructor builds both zones the same way apart
 * from their flags. The primary is enabled with Polarity.Primary and the secondary is disabled
 * with Polarity.Secondary. Each gets a ProfileBuilder with all four levels at 127 and all four
 * rates at 0. Only Name notifies listeners; every other setter stores its value as given, with no
 * range check and no event.
 */
using System.ComponentModel;
using App.Localization;

namespace Acoustics
{
	public class Instrument : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private string name = StringResources.GetText139();
		private int program;
		private VoiceMode group;
		private int sustain;
		/// <summary>
		/// Reverb and chorus start at 64 and voices at 2; program, sustain, cutoff and group keep
		/// their zero defaults until set.
		/// </summary>
		private int reverb = 64;
		private int chorus = 64;
		private int voices = 2;
		private int cutoff;
		private Zone primaryZone;
		private Zone secondaryZone;

		public Instrument()
		{
			Zone primary = new Zone();
			primary.SetEnabled(true);
			primary.SetTrigger(Polarity.Primary);
			ProfileBuilder primaryRange = new ProfileBuilder();
			primaryRange.Level1 = 127;
			primaryRange.Rate1 = 0;
			primaryRange.Level2 = 127;
			primaryRange.Rate2 = 0;
			primaryRange.Level3 = 127;
			primaryRange.Rate3 = 0;
			primaryRange.Level4 = 127;
			primaryRange.Rate4 = 0;
			// The two zone ranges are built identically except for Curve, which is -1 for the primary
			// and 0 for the secondary.
			primaryRange.Curve = -1;
			primary.SetKeyRange(primaryRange);
			// Zones are held by reference, so edits made through GetPrimaryZone or
			// GetSecondaryZone change this instrument's zones directly.
			this.SetPrimaryZone(primary);
			Zone secondary = new Zone();
			secondary.SetEnabled(false);
			secondary.SetTrigger(Polarity.Secondary);
			ProfileBuilder secondaryRange = new ProfileBuilder();
			secondaryRange.Level1 = 127;
			secondaryRange.Rate1 = 0;
			secondaryRange.Level2 = 127;
			secondaryRange.Rate2 = 0;
			secondaryRange.Level3 = 127;
			secondaryRange.Rate3 = 0;
			secondaryRange.Level4 = 127;
			secondaryRange.Rate4 = 0;
			secondaryRange.Curve = 0;
			secondary.SetKeyRange(secondaryRange);
			this.SetSecondaryZone(secondary);
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				// Names go through BinaryUtil.Truncate with 10, a different value from the 16 used for
				// sample names, before comparing.
				string text = BinaryUtil.Truncate(value, 10);
				// Comparing the processed text means that assigning a name which processes to the
				// current value raises no event.
				if (this.name != text)
				{
					this.name = text;
					if (this.PropertyChanged != null)
					{
						this.PropertyChanged(this, new PropertyChangedEventArgs(StringResources.GetText21()));
					}
				}
			}
		}

		public void SetProgram(int value)
		{
			this.program = value;
		}

		public int GetProgram()
		{
			return this.program;
		}

		public void SetGroup(VoiceMode value)
		{
			this.group = value;
		}

		public VoiceMode GetGroup()
		{
			return this.group;
		}

		public int GetSustain()
		{
			return this.sustain;
		}

		public void SetSustain(int value)
		{
			this.sustain = value;
		}

		public int GetReverb()
		{
			return this.reverb;
		}

		public void SetReverb(int value)
		{
			this.reverb = value;
		}

		public int GetChorus()
		{
			return this.chorus;
		}

		public void SetChorus(int value)
		{
			this.chorus = value;
		}

		public int GetVoices()
		{
			return this.voices;
		}

		public void SetVoices(int value)
		{
			this.voices = value;
		}

		public int GetCutoff()
		{
			return this.cutoff;
		}

		public void SetCutoff(int value)
		{
			this.cutoff = value;
		}

		public Zone GetPrimaryZone()
		{
			return this.primaryZone;
		}

		/// <summary>
		/// A null zone is accepted here and is later returned by the getter as is.
		/// </summary>
		public void SetPrimaryZone(Zone value)
		{
			this.primaryZone = value;
		}

		public Zone GetSecondaryZone()
		{
			return this.secondaryZone;
		}

		public void SetSecondaryZone(Zone value)
		{
			this.secondaryZone = value;
		}
	}
}
