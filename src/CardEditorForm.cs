/*
 * Edits a bank of instruments in a Windows Forms window, loads and saves it as card files,
 * previews the selected instrument's sound and sends the written bank to a USB device. The form
 * keeps one Bank for its whole life. The instruments BindingList wraps the bank's instrument list
 * and feeds the list box, and the selected instrument feeds the field controls and both
 * PatchEditor tabs. Handlers that change data call MarkDirty, while the gathering and reordering
 * flags mute those handlers whenever the form itself fills controls or reshuffles the list. A
 * locked bank turns editing and saving off, and New, Open and closing all pass through SafeOpen
 * first.
 */
namespace Acoustics
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Media;
	using System.Windows.Forms;
	using App.Localization;

	/// <summary>Main window</summary>
	public class CardEditorForm : Form
	{
		#region Values

		// Internal use only
		/// <summary>Title of the form</summary>
		private readonly string title;
		/// <summary>Active file path, or null</summary>
		private string filePath;
		/// <summary>True if the card has been modified since last saved</summary>
		private bool dirty;
		/// <summary>True if the form is gathering control values</summary>
		private bool gathering;
		/// <summary>True if we are updating list order</summary>
		private bool reordering;
		/// <summary>The card being edited</summary>
		private readonly Bank bank;
		/// <summary>The collection of instruments</summary>
		private readonly BindingList<Instrument> instruments;
		/// <summary>The selected instrument</summary>
		private Instrument selected;
		/// <summary>Handles access to USB devices</summary>
		private readonly SampleUploader uploader;
		/// <summary>Records time of send</summary>
		private DateTime sendTime;
		/// <summary>Sound player used for preview</summary>
		private readonly SoundPlayer player;

		// Designer use only
		private IContainer components;
		private GroupBox gbUsb;
		private Label lbTimer;
		private Label lbDevices;
		private ComboBox cbDevices;
		/// <summary>
		/// Receives each ProgressPercentage that the uploader reports while a send runs.
		/// </summary>
		private ProgressBar pbSend;
		private Button bnSend;
		private Button bnNew;
		private Button bnSave;
		private Button bnOpen;
		private Button bnSaveAs;
		private GroupBox gbPlaylist;
		private ListBox lbCards;
		private Button bnRemove;
		private Button bnAdd;
		private GroupBox gbFields;
		/// <summary>
		/// Shows the byte total that UpdateStats computes.
		/// </summary>
		private Label lbUsed;
		private Label lbRemains;
		private Label lbNotes;
		private TextBox tbNotes;
		private Button bnMoveDown;
		private Button bnMoveUp;
		private CheckBox cbDetune;
		private Button bnClearSample1;
		private Button bnLoadSample1;
		private Label lbClass;
		private ComboBox cbClass;
		private Label lbName;
		private TextBox tbName;
		private Label lbPlayMode;
		/// <summary>
		/// Holds nine fixed entries, and the chosen index is stored as is through SetVoices. The
		/// same nine entries fill cbStartType, whose index goes to SetCutoff.
		/// </summary>
		private ComboBox cbPlayMode;
		/// <summary>
		/// Enabled in InitializeComponent with a 250 ms interval, so TimerTick_ polls the device
		/// list from the moment the form is built.
		/// </summary>
		private Timer tmTimer;
		private ComboBox cbStartType;
		private Label lbStartType;
		/// <summary>
		/// Set up in InitializeComponent with a range of 0 to 127, the same as knReverb.
		/// </summary>
		private KnobControl knChorus;
		private Button bnPreview;

		private TabControl tcSamples;
		private TabPage tpSample1;
		private PatchEditor gfSample1;
		private TabPage tpSample2;
		private PatchEditor gfSample2;
		private CheckBox cbUseSample2;
		/// <summary>
		/// Visible only while the bank is locked (see UpdateUi).
		/// </summary>
		private Label lbImportant;
		private KnobControl knReverb;
		private Label lbSlotNum;
		/// <summary>
		/// Limited to 1 to 255 in InitializeComponent, so a slot number outside that range coming
		/// from the bank makes NumericUpDown throw in UpdateList.
		/// </summary>
		private NumericUpDown udSlotNum;
		#endregion

		#region Construction

		/// <summary>Initializes a new instance of the <see cref="CardEditorForm"/> class</summary>
		public CardEditorForm()
		{
			// Must run first, because every later step here reads or binds the designer controls.
			this.InitializeComponent();
			this.Icon = Icons.LoadIcon;
			this.title = Application.ProductName + StringResources.GetText20() + Application.ProductVersion;

			// filePath is still null here, so the title shows the fallback name for an unsaved
			// card.
			this.UpdateTitle();

			// prepare usb
			this.uploader = new SampleUploader();
			// Both uploader events update controls from their handlers.
			this.uploader.ProgressChanged += this.ThreadProgress;
			this.uploader.Finished += this.ThreadCompleted;

			// update status label
			this.lbTimer.Text = string.Empty;

			// gather device connection state
			this.cbDevices.DataSource = this.uploader.Presets;
			// Runs the handler once by hand so the uploader's preset and bnSend.Enabled match
			// whatever the combo box selected when its DataSource was set.
			this.DevicesIndexChanged_(this.cbDevices, EventArgs.Empty);

			// voice modes
			this.cbClass.DataSource = Enum.GetValues(typeof(VoiceMode));

			// no file loaded
			this.bank = new Bank();
			// Wraps the bank's own list rather than a copy, so adding, removing and moving in the
			// list box change the bank directly.
			this.instruments = new BindingList<Instrument>(this.bank.GetInstruments());
			this.lbCards.DataSource = this.instruments;
			this.lbCards.DisplayMember = StringResources.GetText21();

			// finish initialization
			this.UpdateList();
			// Loads the fields for whatever UpdateList left selected. With an empty bank the
			// selection is null and the fields are blanked.
			this.UpdateCard();

			// sound player for preview
			this.player = new SoundPlayer();
		}

		#endregion

		#region Event handling

		/// <summary>Handles this.FormClosing</summary>
		private void FormClosing_(object sender, FormClosingEventArgs e)
		{
			// Closing goes ahead only when nothing is unsaved, the user discards, or the save
			// succeeds. Cancel or a failed save keeps the window open.
			e.Cancel = !this.SafeOpen();
		}

		/// <summary>Selects the device chosen in this.cbDevices</summary>
		private void DevicesIndexChanged_(object sender, EventArgs e)
		{
			SampleUploader.Preset preset = this.cbDevices.SelectedItem as SampleUploader.Preset;
			this.uploader.SelectPreset(preset);
			// Sending stays disabled until a preset is selected.
			this.bnSend.Enabled = preset != null;
		}

		/// <summary>Handles this.tmTimer.Tick</summary>
		private void TimerTick_(object sender, EventArgs e)
		{
			// Compares preset references before and after the refresh. The handler is re-run only
			// when the refresh changed the selected object, and not on every tick.
			object previous = this.cbDevices.SelectedItem as SampleUploader.Preset;
			this.uploader.RefreshPresets();
			if (previous != this.cbDevices.SelectedItem as SampleUploader.Preset)
			{
				this.DevicesIndexChanged_(this.cbDevices, new EventArgs());
			}
		}

		/// <summary>Handles progress reports of this.uploader</summary>
		private void ThreadProgress(object sender, ProgressChangedEventArgs e)
		{
			// The percentage goes straight into the bar, so the uploader must report values inside
			// the bar's range.
			this.pbSend.Value = e.ProgressPercentage;
		}

		/// <summary>Handles completion of this.uploader</summary>
		private void ThreadCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.bnSend.Enabled = true;
			this.cbDevices.Enabled = true;
			// The result is cast directly to bool, so the uploader must finish with a boolean
			// result. True shows the elapsed time since sendTime, and false shows a failure text.
			if ((bool)e.Result)
			{
				TimeSpan ts = DateTime.Now - this.sendTime;
				this.lbTimer.Text = StringResources.GetText22() + ts.TotalSeconds.ToString(StringResources.GetText23()) + StringResources.GetText24();
			}
			else
			{
				this.lbTimer.Text = StringResources.GetText25();
			}
		}

		/// <summary>Handles this.bnSend.Click</summary>
		private void SendClick_(object sender, EventArgs e)
		{
			// An empty bank is refused before any buffer is written.
			if (this.instruments.Count < 1)
			{
				MessageBox.Show(StringResources.GetText26(), this.title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// prepare data to send
			byte[] cardData = new byte[524288];
			// The bank is written into a fixed 524288-byte buffer. If it does not fit or cannot be
			// written, the send stops here with a message.
			if (!BankWriter.WriteBank(this.bank, cardData, true))
			{
				MessageBox.Show(StringResources.GetText27(), this.title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// send it
			this.bnSend.Enabled = false;
			// Sending and device selection stay disabled until ThreadCompleted turns them back on.
			this.cbDevices.Enabled = false;
			this.lbTimer.Text = string.Empty;
			this.uploader.SendSample(cardData);
			this.sendTime = DateTime.Now;
		}

		/// <summary>Reverts modifications since last save</summary>
		/// <returns>True if ok to replace modifications</returns>
		private bool SafeOpen()
		{
			// A clean bank, or a locked one that cannot be saved, may be replaced without asking.
			if (!this.dirty || this.bank.IsLocked())
			{
				return true;
			}

			// Yes returns the outcome of the save, so a cancelled Save As dialog or a failed write
			// also stops the pending action. No discards, and Cancel or closing the box aborts.
			switch (MessageBox.Show(StringResources.GetText28(), this.title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes:
					return this.CardSave();
				case DialogResult.No:
					return true;
				default:
					return false;
			}
		}

		/// <summary>Handles this.bnNew.Click</summary>
		private void NewClick_(object sender, EventArgs e)
		{
			if (!this.SafeOpen())
			{
				return;
			}
			// Clears the bank in place. The instruments BindingList keeps wrapping the same list,
			// and UpdateList then refreshes the bindings and the fields.
			this.bank.Clear();
			this.filePath = null;
			this.dirty = false;
			this.UpdateTitle();
			this.UpdateList();
		}

		/// <summary>Handles this.bnOpen.Click</summary>
		private void OpenClick_(object sender, EventArgs e)
		{
			if (!this.SafeOpen())
			{
				return;
			}

			OpenFileDialog dialog;
			string message = null;
			using (dialog = new OpenFileDialog())
			{
				dialog.Filter = StringResources.GetText29();
				dialog.InitialDirectory = AppSettings.Default.LastCardPath;
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				// The chosen folder is remembered even when the load later fails.
				AppSettings.Default.LastCardPath = Path.GetDirectoryName(dialog.FileName);
				AppSettings.Default.Save();

				try
				{
					// The bank is emptied before loading so nothing from the previous card is left
					// mixed with the new one.
					this.bank.Clear();
					switch (CardFile.Load(this.bank, dialog.FileName))
					{
						case CardFile.CardLoadResult.Success:
							this.filePath = dialog.FileName;
							break;
						case CardFile.CardLoadResult.BadEncoding:
							message = StringResources.GetText30();
							break;
						case CardFile.CardLoadResult.UnknownFormat:
							message = StringResources.GetText31();
							break;
						case CardFile.CardLoadResult.TooBig:
							message = StringResources.GetText32();
							break;
					}
				}
				catch (Exception)
				{
					message = StringResources.GetText33();
				}
			}
			// Any load error or exception leaves an empty, unnamed card rather than a partly
			// loaded one. A result not handled in the switch leaves the message null, and the path
			// unchanged.
			if (message != null)
			{
				this.bank.Clear();
				this.filePath = null;
				MessageBox.Show(string.Format(StringResources.GetText34(), message), this.title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			// Reset on both success and failure, because the bank now matches either the file or
			// an empty card.
			this.dirty = false;
			this.UpdateTitle();
			this.UpdateList();
		}

		/// <summary>Writes modifications to disk</summary>
		/// <param name="path">Path of file to save to</param>
		/// <returns>True if glorious success</returns>
		private bool PathSave(string path)
		{
			// Path.GetRandomFileName is appended to the full target path, so the temporary file
			// sits in the same folder as the target.
			string tempPath = path + Path.GetRandomFileName();

			// write file to temporary path
			try
			{
				CardFile.Save(this.bank, tempPath);

				// great, now move it over
				if (File.Exists(path))
				{
					// File.Replace needs an existing destination, and File.Move fails if one
					// exists, so the branch picks the call that fits.
					File.Replace(tempPath, path, null);
				}
				else
				{
					File.Move(tempPath, path);
				}

				// it's safe now, no exceptions thrown or anything
				this.filePath = path;
				this.dirty = false;
				this.UpdateTitle();
				return true;
			}
			catch (Exception)
			{
				// Removes the partial temporary file before reporting the error. The method then
				// returns false to SafeOpen or CardSave.
				File.Delete(tempPath);
				MessageBox.Show(StringResources.GetText35(), this.title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return false;
		}

		/// <summary>Writes modifications to disk</summary>
		/// <returns>false if something went wrong</returns>
		private bool CardSave()
		{
			if (this.filePath == null)
			{
				// An unsaved card has no path yet, so saving falls through to the Save As dialog.
				// Cancelling that dialog returns false.
				return this.CardSaveAs();
			}

			// we have a path
			return this.PathSave(this.filePath);
		}

		/// <summary>Saves modifications as the specified file</summary>
		/// <returns>false if something went wrong</returns>
		private bool CardSaveAs()
		{
			SaveFileDialog dialog;
			using (dialog = new SaveFileDialog())
			{
				dialog.Filter = StringResources.GetText29();
				dialog.InitialDirectory = AppSettings.Default.LastCardPath;
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return false;
				}
				AppSettings.Default.LastCardPath = Path.GetDirectoryName(dialog.FileName);
				AppSettings.Default.Save();
				// The chosen folder is stored before the write, so it is remembered even if
				// PathSave fails.
				return this.PathSave(dialog.FileName);
			}
		}

		/// <summary>Handles this.bnSave.Click</summary>
		private void SaveClick_(object sender, EventArgs e)
		{
			// Guards against saving a locked bank even if the button was left enabled.
			if (this.bank.IsLocked())
			{
				return;
			}
			this.CardSave();
		}

		/// <summary>Handles this.bnSaveAs.Click</summary>
		private void SaveAsClick_(object sender, EventArgs e)
		{
			if (this.bank.IsLocked())
			{
				return;
			}
			this.CardSaveAs();
		}

		/// <summary>Handles this.bnClearSample1.Click</summary>
		private void ClearSampleClick_(object sender, EventArgs e)
		{
		}

		/// <summary>Handles this.bnLoadSample1.Click</summary>
		private void LoadSampleClick_(object sender, EventArgs e)
		{
		}

		/// <summary>Fully updates the title bar</summary>
		private void UpdateTitle()
		{
			// Path.GetFileName returns null for a null path, so an unsaved card takes the fallback
			// text.
			string fileTitle = Path.GetFileName(this.filePath) ?? StringResources.GetText36();
			string dirtyMark = this.dirty ? StringResources.GetText37() : string.Empty;
			this.Text = string.Format(StringResources.GetText38(), this.title, fileTitle, dirtyMark);
		}

		/// <summary>Marks the card dirty</summary>
		private void MarkDirty()
		{
			// Returns early so repeated edits do not rebuild the title on every keystroke.
			if (this.dirty)
			{
				return;
			}
			this.dirty = true;
			this.UpdateTitle();
		}

		/// <summary>Fully updates the data in the instrument list from the card</summary>
		private void UpdateList()
		{
			// An empty BindingList is filled item by item from the bank. Otherwise each existing
			// position is overwritten by the bank entry at the same index.
			if (this.instruments == null || this.instruments.Count == 0)
			{
				for (int index = 0; index < this.bank.GetInstruments().Count; ++index)
				{
					this.instruments.Add(this.bank.GetInstruments()[index]);
				}
			}
			else
			{
				for (int index = 0; index < this.bank.GetInstruments().Count; ++index)
				{
					this.instruments[index] = this.bank.GetInstruments()[index];
				}
			}
			// Forces the list box to re-read every item, including display names that changed
			// without a list event.
			this.instruments.ResetBindings();
			// gathering stops NotesChanged_ and SlotNumChanged_ from writing these values back and
			// marking the card dirty.
			this.gathering = true;
			this.tbNotes.Text = this.bank.GetName();
			this.udSlotNum.Value = this.bank.GetSlotNumber();
			this.gathering = false;

			// The fields are reloaded only when the list box selection no longer matches the
			// cached selected instrument.
			if (this.selected != this.lbCards.SelectedItem)
			{
				this.ListIndexChanged_(this.lbCards, EventArgs.Empty);
			}
			// The controls follow the card's lock even when the selection stays the same.
			this.UpdateUi();

			foreach (Instrument instrument in this.instruments)
			{
				// Every zone entry is refilled from its source sample in the bank at a fixed rate
				// of 44100 before the stats are recomputed.
				int sampleRate = 44100;
				for (int slot = 0; slot < instrument.GetPrimaryZone().GetSamples().Count; ++slot)
				{
					Sample sample = this.bank.GetSourceSample(instrument.GetPrimaryZone().GetSamples()[slot]);
					instrument.GetPrimaryZone().GetSamples()[slot].CopyAndScale(sampleRate, sample);
				}
				for (int slot = 0; slot < instrument.GetSecondaryZone().GetSamples().Count; ++slot)
				{
					Sample sample = this.bank.GetSourceSample(instrument.GetSecondaryZone().GetSamples()[slot]);
					instrument.GetSecondaryZone().GetSamples()[slot].CopyAndScale(sampleRate, sample);
				}
			}

			this.UpdateStats();
		}

		/// <summary>Fully updates the data fields from the selected instrument</summary>
		private void UpdateCard()
		{
			// Held for the whole refresh, so none of the control assignments below reach the
			// change handlers as user edits.
			this.gathering = true;
			this.gfSample1.SetSource(this.bank);
			this.gfSample1.SetPatch(this.selected);
			this.gfSample2.SetSource(this.bank);
			this.gfSample2.SetPatch(this.selected);
			if (this.selected != null)
			{
				this.tbName.Text = this.selected.Name;
				this.cbClass.SelectedItem = this.selected.GetGroup();
				this.knChorus.SetValue(this.selected.GetChorus());
				this.knReverb.SetValue(this.selected.GetReverb());
				// The stored voice and cutoff numbers are used directly as combo indexes, so they
				// must lie between -1 and 8. Other values make the ComboBox throw.
				this.cbPlayMode.SelectedIndex = this.selected.GetVoices();
				this.cbStartType.SelectedIndex = this.selected.GetCutoff();
			}
			else
			{
				this.tbName.Text = string.Empty;
				// The knobs keep their last values when nothing is selected. UpdateUi disables
				// them in that case.
				this.cbClass.SelectedIndex = -1;
				this.cbPlayMode.SelectedIndex = -1;
				this.cbStartType.SelectedIndex = -1;
			}
			this.UpdateUi();
			this.UpdateStats();
			this.gathering = false;
		}

		/// <summary>Enables the second zone according to the voice mode of the selected instrument</summary>
		private void UpdateZones()
		{
			this.gathering = true;
			// The secondary zone is on for every voice mode except the default enum value and
			// detune. It is reached only from ClassChanged_, after that handler has checked that
			// an instrument is selected.
			this.selected.GetSecondaryZone().SetEnabled(
				(this.selected.GetGroup() == default(VoiceMode) || this.selected.GetGroup() == VoiceMode.detune) ? false : true);
			// Both editors reload so the secondary tab reflects the zone's new enabled state.
			this.gfSample1.ReloadPatch();
			this.gfSample2.ReloadPatch();
			this.UpdateStats();
			this.gathering = false;
		}

		/// <summary>Enables and disables UI parts</summary>
		private void UpdateUi()
		{
			bool hasSelection = false;
			bool editable = !this.bank.IsLocked();
			if (this.selected != null)
			{
				hasSelection = true;
			}
			this.lbImportant.Visible = !editable;
			this.bnSave.Enabled = editable;
			this.bnSaveAs.Enabled = editable;
			this.tbNotes.Enabled = editable;
			this.udSlotNum.Enabled = editable;
			// Per-instrument controls need both an editable bank and a selected instrument.
			// Bank-wide fields need only an editable bank.
			this.tbName.Enabled = editable & hasSelection;
			this.cbClass.Enabled = editable & hasSelection;
			this.knChorus.Enabled = editable & hasSelection;
			this.knReverb.Enabled = editable & hasSelection;
			this.cbPlayMode.Enabled = editable & hasSelection;
			this.cbStartType.Enabled = editable & hasSelection;
			// 128 is the same cap that AddWaveClick_ enforces.
			this.bnAdd.Enabled = editable && this.instruments.Count < 128;
			this.bnRemove.Enabled = editable && this.instruments.Count > 0;
			this.bnMoveUp.Enabled = editable && this.instruments.Count > 1 && this.lbCards.SelectedIndex > 0;
			// Down needs a selection before the last row. For example, with 3 items it is enabled
			// for index 0 or 1 and disabled for index 2.
			this.bnMoveDown.Enabled = editable && this.instruments.Count > 1 && this.lbCards.SelectedIndex != -1 && this.lbCards.SelectedIndex < this.instruments.Count - 1;
		}

		/// <summary>Updates the display of the memory used by the sample data</summary>
		private void UpdateStats()
		{
			// figure out how much sample data we're sending
			long totalBytes = 12288;
			// The total starts from a fixed 12288. Each non-null sample array adds its length, but
			// only for entries whose loopPoint index is -1. Entries that point at another list
			// position add nothing.
			foreach (Instrument instrument in this.instruments)
			{
				for (int slot = 0; slot < instrument.GetPrimaryZone().GetSamples().Count; ++slot)
				{
					if (instrument.GetPrimaryZone().GetSamples()[slot].GetSamples() != null && instrument.GetPrimaryZone().GetSamples()[slot].loopPoint.GetIndex() == -1)
					{
						totalBytes += instrument.GetPrimaryZone().GetSamples()[slot].GetSamples().Length;
					}
				}
				for (int slot = 0; slot < instrument.GetSecondaryZone().GetSamples().Count; ++slot)
				{
					if (instrument.GetSecondaryZone().GetSamples()[slot].GetSamples() != null && instrument.GetSecondaryZone().GetSamples()[slot].loopPoint.GetIndex() == -1)
					{
						totalBytes += instrument.GetSecondaryZone().GetSamples()[slot].GetSamples().Length;
					}
				}
			}
			// With no instruments the label shows 12288.
			this.lbUsed.Text = totalBytes.ToString();
		}

		/// <summary>Handles this.bnAdd.Click</summary>
		private void AddWaveClick_(object sender, EventArgs e)
		{
			// Repeats the UpdateUi limits in case the handler runs while the button should be off.
			if (this.instruments.Count >= 128 || this.bank.IsLocked())
			{
				return;
			}
			Instrument instrument = new Instrument();
			this.instruments.Add(instrument);
			// Selecting the new item normally loads it through ListIndexChanged_.
			this.lbCards.SelectedItem = instrument;
			if (this.instruments.Count == 1)
			{
				// When it is the first item, the handler is also called directly so selected and
				// the fields follow it.
				this.ListIndexChanged_(this.lbCards, EventArgs.Empty);
			}
			this.MarkDirty();
		}

		/// <summary>Deletes the selected element</summary>
		private void RemoveWaveClick_(object sender, EventArgs e)
		{
			if (this.instruments.Count < 1 || this.bank.IsLocked())
			{
				return;
			}
			// Nothing happens when items exist but none is selected.
			int index = this.lbCards.SelectedIndex;
			if (index < 0)
			{
				return;
			}
			// loopPoint indexes refer to list positions, so every one past the removed row shifts
			// down. For example, removing index 2 turns 2 into -1 and 5 into 4, and leaves 1
			// unchanged.
			this.instruments.RemoveAt(index);
			foreach (Instrument instrument in this.instruments)
			{
				foreach (Sample sample in instrument.GetPrimaryZone().GetSamples())
				{
					if (sample.loopPoint.GetIndex() == index)
					{
						sample.loopPoint.SetIndex(-1);
					}
					else if (sample.loopPoint.GetIndex() > index)
					{
						sample.loopPoint.SetIndex(sample.loopPoint.GetIndex() - 1);
					}
				}
				foreach (Sample sample in instrument.GetSecondaryZone().GetSamples())
				{
					if (sample.loopPoint.GetIndex() == index)
					{
						sample.loopPoint.SetIndex(-1);
					}
					else if (sample.loopPoint.GetIndex() > index)
					{
						sample.loopPoint.SetIndex(sample.loopPoint.GetIndex() - 1);
					}
				}
			}
			// Called directly so selected follows whatever row the list box picked after the
			// removal.
			this.ListIndexChanged_(this.lbCards, EventArgs.Empty);
			this.MarkDirty();
		}

		/// <summary>Moves an element to another position in the collection</summary>
		private void MoveWave(int selectedIndex, int targetIndex)
		{
			// reordering keeps ListIndexChanged_ from reloading the fields during the remove,
			// insert and reselect steps.
			this.reordering = true;
			Instrument instrument = this.instruments[selectedIndex];
			this.instruments.RemoveAt(selectedIndex);
			this.instruments.Insert(targetIndex, instrument);
			this.lbCards.SelectedIndex = targetIndex;
			this.reordering = false;
			// Swaps the two positions in every loopPoint reference. This matches the one-step
			// moves made by MoveUpClick_ and MoveDownClick_. For example, moving 3 to 2 turns
			// references to 3 into 2 and references to 2 into 3.
			foreach (Instrument other in this.instruments)
			{
				foreach (Sample sample in other.GetPrimaryZone().GetSamples())
				{
					if (sample.loopPoint.GetIndex() == selectedIndex)
					{
						sample.loopPoint.SetIndex(targetIndex);
					}
					else if (sample.loopPoint.GetIndex() == targetIndex)
					{
						sample.loopPoint.SetIndex(selectedIndex);
					}
				}
				foreach (Sample sample in other.GetSecondaryZone().GetSamples())
				{
					if (sample.loopPoint.GetIndex() == selectedIndex)
					{
						sample.loopPoint.SetIndex(targetIndex);
					}
					else if (sample.loopPoint.GetIndex() == targetIndex)
					{
						sample.loopPoint.SetIndex(selectedIndex);
					}
				}
			}
			// Runs once after the move, with reordering already off, so the fields load the moved
			// instrument.
			this.ListIndexChanged_(this.lbCards, EventArgs.Empty);
			this.MarkDirty();
		}

		/// <summary>Handles this.bnMoveUp.Click</summary>
		private void MoveUpClick_(object sender, EventArgs e)
		{
			// Needs at least two items and a selection below the top row.
			if (this.instruments.Count < 2 || this.lbCards.SelectedIndex < 1 || this.bank.IsLocked())
			{
				return;
			}
			int selectedIndex = this.lbCards.SelectedIndex;
			int targetIndex = selectedIndex - 1;
			this.MoveWave(selectedIndex, targetIndex);
		}

		/// <summary>Handles this.bnMoveDown.Click</summary>
		private void MoveDownClick_(object sender, EventArgs e)
		{
			// Needs a selection above the bottom row. -1 is excluded explicitly, because -1 is
			// also below Count - 1.
			if (this.instruments.Count < 2 || this.lbCards.SelectedIndex == -1 || this.lbCards.SelectedIndex >= this.instruments.Count - 1 || this.bank.IsLocked())
			{
				return;
			}
			int selectedIndex = this.lbCards.SelectedIndex;
			int targetIndex = selectedIndex + 1;
			this.MoveWave(selectedIndex, targetIndex);
		}

		/// <summary>Lets the user pick a sample file and loads it into a zone</summary>
		/// <param name="zone">Zone receiving the sample</param>
		/// <param name="entry">Entry of the zone to load into</param>
		private void LoadSample(Zone zone, Sample entry)
		{
			if (this.selected == null)
			{
				return;
			}
			string path = null;
			// Dialog settings are applied before the using block, and the using block disposes the
			// dialog once the path has been read.
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Multiselect = false;
			dialog.Filter = StringResources.GetText39();
			dialog.InitialDirectory = AppSettings.Default.LastSamplePath;
			using (dialog)
			{
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				path = dialog.FileName;
			}
			AppSettings.Default.LastSamplePath = Path.GetDirectoryName(path);
			AppSettings.Default.Save();
			// On success, the editor for the zone that was loaded refreshes its selected entry:
			// gfSample1 for the primary zone, gfSample2 for the secondary one. A zone that is
			// neither refreshes both.
			if (zone.TryLoadSample(path, entry))
			{
				if (zone != this.selected.GetPrimaryZone())
				{
					this.gfSample2.RefreshSelectedEntry();
				}
				if (zone != this.selected.GetSecondaryZone())
				{
					this.gfSample1.RefreshSelectedEntry();
				}
				this.UpdateStats();
				this.MarkDirty();
				return;
			}
			// Reached only when TryLoadSample returns false. A cancelled dialog returns earlier
			// without a message.
			MessageBox.Show(StringResources.GetText40(), this.title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>Handles the patch editors' Activated events</summary>
		private void FileLoadClick_(object sender, EventArgs e)
		{
			if (!this.bank.IsLocked())
			{
				PatchEditor editor = sender as PatchEditor;
				// The sender is cast without a null check, so only PatchEditor instances may be
				// wired to this handler.
				this.LoadSample(editor.GetZone(), editor.GetSelectedEntry());
			}
		}

		/// <summary>Handles this.lbCards.SelectedIndexChanged</summary>
		private void ListIndexChanged_(object sender, EventArgs e)
		{
			// Skips the intermediate selection changes made while MoveWave or NameChanged_ has
			// reordering set.
			if (this.reordering)
			{
				return;
			}
			ListBox list = sender as ListBox;
			if (list == null)
			{
				return;
			}
			// A null or non-Instrument item gives a null selection, which UpdateCard turns into
			// blank, disabled fields.
			this.selected = list.SelectedItem as Instrument;
			this.UpdateCard();
		}

		/// <summary>Handles this.cbClass.SelectedIndexChanged</summary>
		private void ClassChanged_(object sender, EventArgs e)
		{
			// gathering is set while UpdateCard fills the combo box, which keeps its assignment
			// from counting as a user change.
			if (this.selected == null || this.gathering)
			{
				return;
			}
			ComboBox box = sender as ComboBox;
			if (box == null)
			{
				return;
			}
			// The selected item is unboxed straight to VoiceMode, which works because the combo
			// box is bound to Enum.GetValues(typeof(VoiceMode)).
			this.selected.SetGroup((VoiceMode)box.SelectedItem);
			this.UpdateZones();
			this.MarkDirty();
		}

		/// <summary>Handles this.cbPlayMode.SelectedIndexChanged and this.cbStartType.SelectedIndexChanged</summary>
		private void CompoBoxChanged_(object sender, EventArgs e)
		{
			if (this.selected == null || this.gathering)
			{
				return;
			}
			ComboBox box = sender as ComboBox;
			if (box == null)
			{
				return;
			}
			// One handler serves both combo boxes, and the sender decides which instrument value
			// is written.
			if (box == this.cbPlayMode)
			{
				this.selected.SetVoices(box.SelectedIndex);
			}
			else if (box == this.cbStartType)
			{
				this.selected.SetCutoff(box.SelectedIndex);
			}
			this.MarkDirty();
		}

		/// <summary>Handles the value changes of the knobs</summary>
		private void KnobChanged_(object sender, EventArgs e)
		{
			if (this.selected == null || this.gathering)
			{
				return;
			}
			KnobControl knob = sender as KnobControl;
			// Also ignored while the bank is locked.
			if (knob == null || this.bank.IsLocked())
			{
				return;
			}
			if (knob == this.knChorus)
			{
				this.selected.SetChorus(knob.GetValue());
			}
			else if (knob == this.knReverb)
			{
				this.selected.SetReverb(knob.GetValue());
			}
			this.MarkDirty();
		}

		/// <summary>Handles this.cbUseSample2.CheckedChanged</summary>
		private void UseSample2Changed_(object sender, EventArgs e)
		{
		}

		/// <summary>Handles the patch editors' Changed events</summary>
		private void StaffChanged_(object sender, EventArgs e)
		{
			this.MarkDirty();
		}

		/// <summary>Handles the patch editors' SettingsChanged events</summary>
		private void SettingsChanged_(object sender, EventArgs e)
		{
			// Settings changes only refresh the byte total and do not mark the card dirty. Data
			// edits arrive through StaffChanged_.
			this.UpdateStats();
		}

		/// <summary>Handles this.tbNotes.TextChanged</summary>
		private void NotesChanged_(object sender, EventArgs e)
		{
			if (this.gathering)
			{
				return;
			}
			TextBox box = sender as TextBox;
			if (box == null || this.bank.IsLocked())
			{
				return;
			}
			// The text box allows 10 characters, so the bank never receives a longer name from
			// here.
			this.bank.SetName(box.Text);
			this.MarkDirty();
		}

		/// <summary>Handles this.udSlotNum.ValueChanged</summary>
		private void SlotNumChanged_(object sender, EventArgs e)
		{
			if (this.gathering)
			{
				return;
			}
			NumericUpDown box = sender as NumericUpDown;
			if (box == null || this.bank.IsLocked())
			{
				return;
			}
			// The value cannot have a fraction or leave the 1 to 255 range, so the cast to int
			// loses nothing.
			this.bank.SetSlotNumber((int)box.Value);
			this.MarkDirty();
		}

		/// <summary>Handles this.tbName.TextChanged</summary>
		private void NameChanged_(object sender, EventArgs e)
		{
			if (this.selected == null || this.gathering)
			{
				return;
			}
			TextBox box = sender as TextBox;
			if (box == null || this.bank.IsLocked())
			{
				return;
			}
			// Setting the name may make the list box refresh its rows, and reordering keeps that
			// from reloading the fields while the user types.
			this.reordering = true;
			this.selected.Name = box.Text;
			this.reordering = false;
			this.MarkDirty();
		}

		/// <summary>Handles this.bnPreview.Click</summary>
		private void PreviewClick_(object sender, EventArgs e)
		{
			// No preview happens without a selected instrument with an enabled primary zone.
			if (this.selected == null || !this.selected.GetPrimaryZone().GetEnabled())
			{
				return;
			}
			// The current playback stops before the new sound is rendered.
			this.player.Stop();
			this.gfSample1.RecalculateSound();
			this.gfSample2.RecalculateSound();

			float[] first = this.gfSample1.GetRenderBuffer();
			float[] mix;
			int sampleRate;
			if (this.selected.GetSecondaryZone().GetEnabled())
			{
				float[] second = this.gfSample2.GetRenderBuffer();
				float peak = 0f;
				// The two rendered buffers are summed sample by sample, each clamped to -1 to 1,
				// and the tail of the longer one is copied alone. Every value is written 300
				// positions in. For example, lengths 1000 and 600 give a 7000-entry mix, filled at
				// positions 300 to 1299.
				int shorter = Math.Min(first.Length, second.Length);
				int longer = Math.Max(first.Length, second.Length);
				mix = new float[longer * 2 + 5000];
				for (int index = 0; index < shorter; ++index)
				{
					mix[index + 300] = BinaryUtil.Clamp(first[index], -1f, 1f) + BinaryUtil.Clamp(second[index], -1f, 1f);
					peak = Math.Max(Math.Abs(mix[index + 300]), peak);
				}
				for (int index = shorter; index < longer; ++index)
				{
					if (index < first.Length)
					{
						mix[index + 300] = BinaryUtil.Clamp(first[index], -1f, 1f);
					}
					if (index < second.Length)
					{
						mix[index + 300] += BinaryUtil.Clamp(second[index], -1f, 1f);
					}
					peak = Math.Max(Math.Abs(mix[index + 300]), peak);
				}
				// Normalize runs only when the summed peak reaches 1. A peak below 1 leaves the
				// mix as summed.
				if (peak >= 1f)
				{
					global::a.SampleMath.Normalize(mix, peak, -0.1f);
				}
			}
			else
			{
				// A single zone uses the same padding and the same 300-position offset, but it is
				// only clamped, never normalized.
				mix = new float[first.Length * 2 + 5000];
				for (int index = 0; index < first.Length; ++index)
				{
					mix[index + 300] = BinaryUtil.Clamp(first[index], -1f, 1f);
				}
			}

			sampleRate = 44100;
			// The mix is resampled from 44100 to 48000, and a null result cancels playback.
			mix = Resampler.Resample(mix, sampleRate, 48000);
			if (mix == null)
			{
				return;
			}
			this.player.Stream = null;
			// The 48000 here must match the target rate passed to Resample above.
			this.player.Stream = new WaveStream(mix, 48000, 16, 1);
			this.player.Play();
		}
		#endregion

		#region Form initialization

		/// <summary>Clean up any resources being used</summary>
		/// <param name="disposing">True if managed resources should be disposed;
		/// otherwise false.</param>
		protected override void Dispose(bool disposing)
		{
			// components holds tmTimer, so disposing it also stops the polling timer.
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>Required method for Designer support - do not modify the contents of
		/// this method with the code editor.</summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.gbUsb = new System.Windows.Forms.GroupBox();
			this.lbTimer = new System.Windows.Forms.Label();
			this.lbDevices = new System.Windows.Forms.Label();
			this.cbDevices = new System.Windows.Forms.ComboBox();
			this.pbSend = new System.Windows.Forms.ProgressBar();
			this.bnSend = new System.Windows.Forms.Button();
			this.bnNew = new System.Windows.Forms.Button();
			this.bnSave = new System.Windows.Forms.Button();
			this.bnOpen = new System.Windows.Forms.Button();
			this.bnSaveAs = new System.Windows.Forms.Button();
			this.gbPlaylist = new System.Windows.Forms.GroupBox();
			this.bnMoveDown = new System.Windows.Forms.Button();
			this.bnMoveUp = new System.Windows.Forms.Button();
			this.bnRemove = new System.Windows.Forms.Button();
			this.lbCards = new System.Windows.Forms.ListBox();
			this.bnAdd = new System.Windows.Forms.Button();
			this.gbFields = new System.Windows.Forms.GroupBox();
			this.lbUsed = new System.Windows.Forms.Label();
			this.lbRemains = new System.Windows.Forms.Label();
			this.lbNotes = new System.Windows.Forms.Label();
			this.tbNotes = new System.Windows.Forms.TextBox();
			this.cbDetune = new System.Windows.Forms.CheckBox();
			this.bnClearSample1 = new System.Windows.Forms.Button();
			this.bnLoadSample1 = new System.Windows.Forms.Button();
			this.lbClass = new System.Windows.Forms.Label();
			this.cbClass = new System.Windows.Forms.ComboBox();
			this.lbName = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.lbPlayMode = new System.Windows.Forms.Label();
			this.cbPlayMode = new System.Windows.Forms.ComboBox();
			this.tmTimer = new System.Windows.Forms.Timer(this.components);
			this.cbStartType = new System.Windows.Forms.ComboBox();
			this.lbStartType = new System.Windows.Forms.Label();
			this.bnPreview = new System.Windows.Forms.Button();
			this.tcSamples = new System.Windows.Forms.TabControl();
			this.tpSample1 = new System.Windows.Forms.TabPage();
			this.gfSample1 = new Acoustics.PatchEditor();
			this.tpSample2 = new System.Windows.Forms.TabPage();
			this.gfSample2 = new Acoustics.PatchEditor();
			this.cbUseSample2 = new System.Windows.Forms.CheckBox();
			this.lbImportant = new System.Windows.Forms.Label();
			this.knChorus = new Acoustics.KnobControl();
			this.knReverb = new Acoustics.KnobControl();
			this.lbSlotNum = new System.Windows.Forms.Label();
			this.udSlotNum = new System.Windows.Forms.NumericUpDown();
			this.gbUsb.SuspendLayout();
			this.gbPlaylist.SuspendLayout();
			this.gbFields.SuspendLayout();
			this.tcSamples.SuspendLayout();
			this.tpSample1.SuspendLayout();
			this.tpSample2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udSlotNum)).BeginInit();
			this.SuspendLayout();
			// 
			// gbUsb
			// 
			this.gbUsb.Controls.Add(this.lbTimer);
			this.gbUsb.Controls.Add(this.lbDevices);
			this.gbUsb.Controls.Add(this.cbDevices);
			this.gbUsb.Controls.Add(this.pbSend);
			this.gbUsb.Controls.Add(this.bnSend);
			this.gbUsb.Location = new System.Drawing.Point(12, 507);
			this.gbUsb.Name = StringResources.GetText41();
			this.gbUsb.Size = new System.Drawing.Size(198, 117);
			this.gbUsb.TabIndex = 72;
			this.gbUsb.TabStop = false;
			this.gbUsb.Text = StringResources.GetText42();
			// 
			// lbTimer
			// 
			this.lbTimer.AutoSize = true;
			this.lbTimer.Location = new System.Drawing.Point(6, 72);
			this.lbTimer.Name = StringResources.GetText43();
			this.lbTimer.Size = new System.Drawing.Size(81, 13);
			this.lbTimer.TabIndex = 35;
			this.lbTimer.Text = StringResources.GetText43();
			// 
			// lbDevices
			// 
			this.lbDevices.AutoSize = true;
			this.lbDevices.Location = new System.Drawing.Point(6, 22);
			this.lbDevices.Name = StringResources.GetText44();
			this.lbDevices.Size = new System.Drawing.Size(44, 13);
			this.lbDevices.TabIndex = 34;
			this.lbDevices.Text = StringResources.GetText45();
			// 
			// cbDevices
			// 
			this.cbDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDevices.FormattingEnabled = true;
			this.cbDevices.Location = new System.Drawing.Point(56, 19);
			this.cbDevices.Name = StringResources.GetText46();
			this.cbDevices.Size = new System.Drawing.Size(136, 21);
			this.cbDevices.TabIndex = 32;
			this.cbDevices.SelectedIndexChanged += new System.EventHandler(this.DevicesIndexChanged_);
			// 
			// pbSend
			// 
			this.pbSend.Location = new System.Drawing.Point(6, 88);
			this.pbSend.Name = StringResources.GetText47();
			this.pbSend.Size = new System.Drawing.Size(186, 23);
			this.pbSend.TabIndex = 31;
			// 
			// bnSend
			// 
			this.bnSend.Location = new System.Drawing.Point(6, 46);
			this.bnSend.Name = StringResources.GetText48();
			this.bnSend.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.bnSend.Size = new System.Drawing.Size(186, 23);
			this.bnSend.TabIndex = 12;
			this.bnSend.Text = StringResources.GetText49();
			this.bnSend.Click += new System.EventHandler(this.SendClick_);
			// 
			// bnNew
			// 
			this.bnNew.Location = new System.Drawing.Point(12, 12);
			this.bnNew.Name = StringResources.GetText50();
			this.bnNew.Size = new System.Drawing.Size(96, 32);
			this.bnNew.TabIndex = 75;
			this.bnNew.Text = StringResources.GetText51();
			this.bnNew.Click += new System.EventHandler(this.NewClick_);
			// 
			// bnSave
			// 
			this.bnSave.Location = new System.Drawing.Point(12, 50);
			this.bnSave.Name = StringResources.GetText52();
			this.bnSave.Size = new System.Drawing.Size(96, 32);
			this.bnSave.TabIndex = 73;
			this.bnSave.Text = StringResources.GetText53();
			this.bnSave.Click += new System.EventHandler(this.SaveClick_);
			// 
			// bnOpen
			// 
			this.bnOpen.Location = new System.Drawing.Point(114, 12);
			this.bnOpen.Name = StringResources.GetText54();
			this.bnOpen.Size = new System.Drawing.Size(96, 32);
			this.bnOpen.TabIndex = 74;
			this.bnOpen.Text = StringResources.GetText55();
			this.bnOpen.Click += new System.EventHandler(this.OpenClick_);
			// 
			// bnSaveAs
			// 
			this.bnSaveAs.Location = new System.Drawing.Point(114, 50);
			this.bnSaveAs.Name = StringResources.GetText56();
			this.bnSaveAs.Size = new System.Drawing.Size(96, 32);
			this.bnSaveAs.TabIndex = 130;
			this.bnSaveAs.Text = StringResources.GetText57();
			this.bnSaveAs.Click += new System.EventHandler(this.SaveAsClick_);
			// 
			// gbPlaylist
			// 
			this.gbPlaylist.Controls.Add(this.bnMoveDown);
			this.gbPlaylist.Controls.Add(this.bnMoveUp);
			this.gbPlaylist.Controls.Add(this.bnRemove);
			this.gbPlaylist.Controls.Add(this.lbCards);
			this.gbPlaylist.Controls.Add(this.bnAdd);
			this.gbPlaylist.Location = new System.Drawing.Point(216, 12);
			this.gbPlaylist.Name = StringResources.GetText58();
			this.gbPlaylist.Size = new System.Drawing.Size(148, 612);
			this.gbPlaylist.TabIndex = 131;
			this.gbPlaylist.TabStop = false;
			this.gbPlaylist.Text = StringResources.GetText59();
			// 
			// bnMoveDown
			// 
			this.bnMoveDown.Image = Icons.LoadSecondaryBitmap;
			this.bnMoveDown.Location = new System.Drawing.Point(117, 284);
			this.bnMoveDown.Name = StringResources.GetText60();
			this.bnMoveDown.Size = new System.Drawing.Size(24, 64);
			this.bnMoveDown.TabIndex = 135;
			this.bnMoveDown.Click += new System.EventHandler(this.MoveDownClick_);
			// 
			// bnMoveUp
			// 
			this.bnMoveUp.Image = Icons.LoadTertiaryBitmap;
			this.bnMoveUp.Location = new System.Drawing.Point(117, 214);
			this.bnMoveUp.Name = StringResources.GetText61();
			this.bnMoveUp.Size = new System.Drawing.Size(24, 64);
			this.bnMoveUp.TabIndex = 134;
			this.bnMoveUp.Click += new System.EventHandler(this.MoveUpClick_);
			// 
			// bnRemove
			// 
			this.bnRemove.Image = Icons.LoadQuaternaryBitmap;
			this.bnRemove.Location = new System.Drawing.Point(85, 574);
			this.bnRemove.Name = StringResources.GetText62();
			this.bnRemove.Size = new System.Drawing.Size(24, 24);
			this.bnRemove.TabIndex = 39;
			this.bnRemove.Click += new System.EventHandler(this.RemoveWaveClick_);
			// 
			// lbCards
			// 
			this.lbCards.FormattingEnabled = true;
			this.lbCards.Location = new System.Drawing.Point(7, 20);
			this.lbCards.Name = StringResources.GetText63();
			this.lbCards.Size = new System.Drawing.Size(104, 550);
			this.lbCards.TabIndex = 0;
			this.lbCards.SelectedIndexChanged += new System.EventHandler(this.ListIndexChanged_);
			// 
			// bnAdd
			// 
			this.bnAdd.Image = Icons.LoadPrimaryBitmap;
			this.bnAdd.Location = new System.Drawing.Point(55, 574);
			this.bnAdd.Name = StringResources.GetText64();
			this.bnAdd.Size = new System.Drawing.Size(24, 24);
			this.bnAdd.TabIndex = 38;
			this.bnAdd.Click += new System.EventHandler(this.AddWaveClick_);
			// 
			// gbFields
			// 
			this.gbFields.Controls.Add(this.lbUsed);
			this.gbFields.Controls.Add(this.lbRemains);
			this.gbFields.Location = new System.Drawing.Point(12, 459);
			this.gbFields.Name = StringResources.GetText65();
			this.gbFields.Size = new System.Drawing.Size(198, 42);
			this.gbFields.TabIndex = 132;
			this.gbFields.TabStop = false;
			this.gbFields.Text = StringResources.GetText66();
			// 
			// lbUsed
			// 
			this.lbUsed.AutoSize = true;
			this.lbUsed.Location = new System.Drawing.Point(104, 16);
			this.lbUsed.Name = StringResources.GetText67();
			this.lbUsed.Size = new System.Drawing.Size(13, 13);
			this.lbUsed.TabIndex = 1;
			this.lbUsed.Text = StringResources.GetText68();
			// 
			// lbRemains
			// 
			this.lbRemains.AutoSize = true;
			this.lbRemains.Location = new System.Drawing.Point(6, 16);
			this.lbRemains.Name = StringResources.GetText69();
			this.lbRemains.Size = new System.Drawing.Size(92, 13);
			this.lbRemains.TabIndex = 0;
			this.lbRemains.Text = StringResources.GetText70();
			// 
			// lbNotes
			// 
			this.lbNotes.AutoSize = true;
			this.lbNotes.Location = new System.Drawing.Point(48, 97);
			this.lbNotes.Name = StringResources.GetText71();
			this.lbNotes.Size = new System.Drawing.Size(60, 13);
			this.lbNotes.TabIndex = 134;
			this.lbNotes.Text = StringResources.GetText72();
			// 
			// tbNotes
			// 
			this.tbNotes.AcceptsReturn = true;
			this.tbNotes.Location = new System.Drawing.Point(114, 94);
			this.tbNotes.MaxLength = 10;
			this.tbNotes.Name = StringResources.GetText73();
			this.tbNotes.Size = new System.Drawing.Size(96, 20);
			this.tbNotes.TabIndex = 133;
			this.tbNotes.TextChanged += new System.EventHandler(this.NotesChanged_);
			// 
			// cbDetune
			// 
			this.cbDetune.AutoSize = true;
			this.cbDetune.Location = new System.Drawing.Point(12, 366);
			this.cbDetune.Name = StringResources.GetText74();
			this.cbDetune.Size = new System.Drawing.Size(101, 17);
			this.cbDetune.TabIndex = 135;
			this.cbDetune.Text = StringResources.GetText75();
			this.cbDetune.Visible = false;
			// 
			// bnClearSample1
			// 
			this.bnClearSample1.Location = new System.Drawing.Point(11, 285);
			this.bnClearSample1.Name = StringResources.GetText76();
			this.bnClearSample1.Size = new System.Drawing.Size(75, 23);
			this.bnClearSample1.TabIndex = 137;
			this.bnClearSample1.Text = StringResources.GetText77();
			this.bnClearSample1.Visible = false;
			this.bnClearSample1.Click += new System.EventHandler(this.ClearSampleClick_);
			// 
			// bnLoadSample1
			// 
			this.bnLoadSample1.Location = new System.Drawing.Point(11, 314);
			this.bnLoadSample1.Name = StringResources.GetText78();
			this.bnLoadSample1.Size = new System.Drawing.Size(75, 23);
			this.bnLoadSample1.TabIndex = 136;
			this.bnLoadSample1.Text = StringResources.GetText79();
			this.bnLoadSample1.Visible = false;
			this.bnLoadSample1.Click += new System.EventHandler(this.LoadSampleClick_);
			// 
			// lbClass
			// 
			this.lbClass.AutoSize = true;
			this.lbClass.Location = new System.Drawing.Point(49, 175);
			this.lbClass.Name = StringResources.GetText80();
			this.lbClass.Size = new System.Drawing.Size(59, 13);
			this.lbClass.TabIndex = 137;
			this.lbClass.Text = StringResources.GetText81();
			// 
			// cbClass
			// 
			this.cbClass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbClass.FormattingEnabled = true;
			this.cbClass.Location = new System.Drawing.Point(114, 172);
			this.cbClass.Name = StringResources.GetText82();
			this.cbClass.Size = new System.Drawing.Size(96, 21);
			this.cbClass.TabIndex = 136;
			this.cbClass.SelectedIndexChanged += new System.EventHandler(this.ClassChanged_);
			// 
			// lbName
			// 
			this.lbName.AutoSize = true;
			this.lbName.Location = new System.Drawing.Point(45, 149);
			this.lbName.Name = StringResources.GetText83();
			this.lbName.Size = new System.Drawing.Size(63, 13);
			this.lbName.TabIndex = 140;
			this.lbName.Text = StringResources.GetText84();
			// 
			// tbName
			// 
			this.tbName.AcceptsReturn = true;
			this.tbName.Location = new System.Drawing.Point(114, 146);
			this.tbName.MaxLength = 10;
			this.tbName.Name = StringResources.GetText85();
			this.tbName.Size = new System.Drawing.Size(96, 20);
			this.tbName.TabIndex = 139;
			this.tbName.TextChanged += new System.EventHandler(this.NameChanged_);
			// 
			// lbPlayMode
			// 
			this.lbPlayMode.AutoSize = true;
			this.lbPlayMode.Location = new System.Drawing.Point(16, 202);
			this.lbPlayMode.Name = StringResources.GetText86();
			this.lbPlayMode.Size = new System.Drawing.Size(92, 13);
			this.lbPlayMode.TabIndex = 142;
			this.lbPlayMode.Text = StringResources.GetText87();
			// 
			// cbPlayMode
			// 
			this.cbPlayMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPlayMode.FormattingEnabled = true;
			this.cbPlayMode.Items.AddRange(new object[] {
            StringResources.GetText68(),
            StringResources.GetText88(),
            StringResources.GetText89(),
            StringResources.GetText90(),
            StringResources.GetText91(),
            StringResources.GetText92(),
            StringResources.GetText93(),
            StringResources.GetText94(),
            StringResources.GetText95()});
			this.cbPlayMode.Location = new System.Drawing.Point(114, 199);
			this.cbPlayMode.Name = StringResources.GetText96();
			this.cbPlayMode.Size = new System.Drawing.Size(96, 21);
			this.cbPlayMode.TabIndex = 141;
			this.cbPlayMode.SelectedIndexChanged += new System.EventHandler(this.CompoBoxChanged_);
			// 
			// tmTimer
			// 
			this.tmTimer.Enabled = true;
			this.tmTimer.Interval = 250;
			this.tmTimer.Tick += new System.EventHandler(this.TimerTick_);
			// 
			// cbStartType
			// 
			this.cbStartType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStartType.FormattingEnabled = true;
			this.cbStartType.Items.AddRange(new object[] {
            StringResources.GetText68(),
            StringResources.GetText88(),
            StringResources.GetText89(),
            StringResources.GetText90(),
            StringResources.GetText91(),
            StringResources.GetText92(),
            StringResources.GetText93(),
            StringResources.GetText94(),
            StringResources.GetText95()});
			this.cbStartType.Location = new System.Drawing.Point(114, 226);
			this.cbStartType.Name = StringResources.GetText97();
			this.cbStartType.Size = new System.Drawing.Size(96, 21);
			this.cbStartType.TabIndex = 145;
			this.cbStartType.SelectedIndexChanged += new System.EventHandler(this.CompoBoxChanged_);
			// 
			// lbStartType
			// 
			this.lbStartType.AutoSize = true;
			this.lbStartType.Location = new System.Drawing.Point(16, 229);
			this.lbStartType.Name = StringResources.GetText98();
			this.lbStartType.Size = new System.Drawing.Size(92, 13);
			this.lbStartType.TabIndex = 146;
			this.lbStartType.Text = StringResources.GetText99();
			// 
			// bnPreview
			// 
			this.bnPreview.Location = new System.Drawing.Point(130, 373);
			this.bnPreview.Name = StringResources.GetText100();
			this.bnPreview.Size = new System.Drawing.Size(80, 80);
			this.bnPreview.TabIndex = 148;
			this.bnPreview.Text = StringResources.GetText101();
			this.bnPreview.Click += new System.EventHandler(this.PreviewClick_);
			// 
			// tcSamples
			// 
			this.tcSamples.Controls.Add(this.tpSample1);
			this.tcSamples.Controls.Add(this.tpSample2);
			this.tcSamples.Location = new System.Drawing.Point(370, 12);
			this.tcSamples.Name = StringResources.GetText102();
			this.tcSamples.SelectedIndex = 0;
			this.tcSamples.Size = new System.Drawing.Size(512, 612);
			this.tcSamples.TabIndex = 149;
			// 
			// tpSample1
			// 
			this.tpSample1.Controls.Add(this.gfSample1);
			this.tpSample1.Location = new System.Drawing.Point(4, 22);
			this.tpSample1.Name = StringResources.GetText103();
			this.tpSample1.Size = new System.Drawing.Size(504, 586);
			this.tpSample1.TabIndex = 0;
			this.tpSample1.Text = StringResources.GetText104();
			// 
			// gfSample1
			// 
			this.gfSample1.SetSource((Bank)null);
			this.gfSample1.Location = new System.Drawing.Point(3, 3);
			this.gfSample1.Name = StringResources.GetText105();
			this.gfSample1.SetSelectedEntry((Sample)null);
			this.gfSample1.Size = new System.Drawing.Size(498, 587);
			this.gfSample1.TabIndex = 0;
			this.gfSample1.SetPatch((Instrument)null);
			this.gfSample1.SetMode(Polarity.Primary);
			this.gfSample1.AddChanged(new System.EventHandler(this.StaffChanged_));
			this.gfSample1.AddSettingsChanged(new System.EventHandler(this.SettingsChanged_));
			this.gfSample1.AddActivated(new System.EventHandler(this.FileLoadClick_));
			// 
			// tpSample2
			// 
			this.tpSample2.Controls.Add(this.gfSample2);
			this.tpSample2.Location = new System.Drawing.Point(4, 22);
			this.tpSample2.Name = StringResources.GetText106();
			this.tpSample2.Size = new System.Drawing.Size(504, 586);
			this.tpSample2.TabIndex = 1;
			this.tpSample2.Text = StringResources.GetText107();
			// 
			// gfSample2
			// 
			this.gfSample2.SetSource((Bank)null);
			this.gfSample2.Location = new System.Drawing.Point(3, 3);
			this.gfSample2.Name = StringResources.GetText108();
			this.gfSample2.SetSelectedEntry((Sample)null);
			this.gfSample2.Size = new System.Drawing.Size(498, 581);
			this.gfSample2.TabIndex = 0;
			this.gfSample2.SetPatch((Instrument)null);
			this.gfSample2.SetMode(Polarity.Secondary);
			this.gfSample2.AddChanged(new System.EventHandler(this.StaffChanged_));
			this.gfSample2.AddSettingsChanged(new System.EventHandler(this.SettingsChanged_));
			this.gfSample2.AddActivated(new System.EventHandler(this.FileLoadClick_));
			// 
			// cbUseSample2
			// 
			this.cbUseSample2.AutoSize = true;
			this.cbUseSample2.Location = new System.Drawing.Point(12, 343);
			this.cbUseSample2.Name = StringResources.GetText109();
			this.cbUseSample2.Size = new System.Drawing.Size(76, 17);
			this.cbUseSample2.TabIndex = 150;
			this.cbUseSample2.Text = StringResources.GetText110();
			this.cbUseSample2.Visible = false;
			this.cbUseSample2.CheckedChanged += new System.EventHandler(this.UseSample2Changed_);
			// 
			// lbImportant
			// 
			this.lbImportant.AutoSize = true;
			this.lbImportant.Font = new System.Drawing.Font(StringResources.GetText111(), 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbImportant.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(145)))), ((int)(((byte)(0)))));
			this.lbImportant.Location = new System.Drawing.Point(24, 346);
			this.lbImportant.Name = StringResources.GetText112();
			this.lbImportant.Size = new System.Drawing.Size(180, 25);
			this.lbImportant.TabIndex = 151;
			this.lbImportant.Text = StringResources.GetText113();
			this.lbImportant.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbImportant.Visible = false;
			// 
			// knChorus
			// 
			this.knChorus.SetTitle(StringResources.GetText114());
			this.knChorus.SetLargeStep(10);
			this.knChorus.Location = new System.Drawing.Point(104, 252);
			this.knChorus.SetMaximum(127);
			this.knChorus.SetMinimum(0);
			this.knChorus.Name = StringResources.GetText115();
			this.knChorus.SetBipolar(false);
			this.knChorus.SetReadOnly(false);
			this.knChorus.Size = new System.Drawing.Size(50, 90);
			this.knChorus.SetStep(1);
			this.knChorus.TabIndex = 147;
			this.knChorus.Text = StringResources.GetText114();
			this.knChorus.SetUnit(null);
			this.knChorus.SetValue(0);
			this.knChorus.AddValueChanged(new System.EventHandler(this.KnobChanged_));
			// 
			// knReverb
			// 
			this.knReverb.SetTitle(StringResources.GetText116());
			this.knReverb.SetLargeStep(10);
			this.knReverb.Location = new System.Drawing.Point(160, 252);
			this.knReverb.SetMaximum(127);
			this.knReverb.SetMinimum(0);
			this.knReverb.Name = StringResources.GetText117();
			this.knReverb.SetBipolar(false);
			this.knReverb.SetReadOnly(false);
			this.knReverb.Size = new System.Drawing.Size(50, 90);
			this.knReverb.SetStep(1);
			this.knReverb.TabIndex = 152;
			this.knReverb.Text = StringResources.GetText117();
			this.knReverb.SetUnit(null);
			this.knReverb.SetValue(0);
			this.knReverb.AddValueChanged(new System.EventHandler(this.KnobChanged_));
			// 
			// lbSlotNum
			// 
			this.lbSlotNum.AutoSize = true;
			this.lbSlotNum.Location = new System.Drawing.Point(39, 122);
			this.lbSlotNum.Name = StringResources.GetText118();
			this.lbSlotNum.Size = new System.Drawing.Size(69, 13);
			this.lbSlotNum.TabIndex = 153;
			this.lbSlotNum.Text = StringResources.GetText119();
			// 
			// udSlotNum
			// 
			this.udSlotNum.Location = new System.Drawing.Point(114, 120);
			this.udSlotNum.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.udSlotNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.udSlotNum.Name = StringResources.GetText120();
			this.udSlotNum.Size = new System.Drawing.Size(96, 20);
			this.udSlotNum.TabIndex = 154;
			this.udSlotNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.udSlotNum.ValueChanged += new System.EventHandler(this.SlotNumChanged_);
			// 
			// CardEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(894, 636);
			this.Controls.Add(this.udSlotNum);
			this.Controls.Add(this.lbSlotNum);
			this.Controls.Add(this.knReverb);
			this.Controls.Add(this.cbUseSample2);
			this.Controls.Add(this.tcSamples);
			this.Controls.Add(this.bnPreview);
			this.Controls.Add(this.knChorus);
			this.Controls.Add(this.lbStartType);
			this.Controls.Add(this.cbStartType);
			this.Controls.Add(this.lbPlayMode);
			this.Controls.Add(this.cbPlayMode);
			this.Controls.Add(this.lbName);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.lbClass);
			this.Controls.Add(this.cbClass);
			this.Controls.Add(this.bnClearSample1);
			this.Controls.Add(this.bnLoadSample1);
			this.Controls.Add(this.cbDetune);
			this.Controls.Add(this.lbNotes);
			this.Controls.Add(this.tbNotes);
			this.Controls.Add(this.gbFields);
			this.Controls.Add(this.gbPlaylist);
			this.Controls.Add(this.bnSaveAs);
			this.Controls.Add(this.bnNew);
			this.Controls.Add(this.bnSave);
			this.Controls.Add(this.bnOpen);
			this.Controls.Add(this.gbUsb);
			this.Controls.Add(this.lbImportant);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = StringResources.GetText121();
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormClosing_);
			this.gbUsb.ResumeLayout(false);
			this.gbUsb.PerformLayout();
			this.gbPlaylist.ResumeLayout(false);
			this.gbFields.ResumeLayout(false);
			this.gbFields.PerformLayout();
			this.tcSamples.ResumeLayout(false);
			this.tpSample1.ResumeLayout(false);
			this.tpSample2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.udSlotNum)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
