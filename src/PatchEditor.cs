/*
 * Edits one zone of an instrument in a Windows Forms panel: a list of up to twelve samples, the
 * selected sample's loop points, root key, sample start and block size, and a zone-wide envelope
 * held in the zone's key range. SetPatch or ReloadPatch runs SelectZone, which picks the zone by
 * the mode and calls UpdateZoneControls. That method fills the list and envelope knobs and ends in
 * UpdateSampleControls, which fills the sample controls, renders through Recalculate and updates
 * which controls are enabled. Control handlers write edits straight into the sample or key range
 * and raise the changed event, while the updating flag keeps them from writing back while controls
 * are filled from the model. Set the mode before SetPatch, since only SelectZone reads it, and set
 * the source before a patch with a zone, since the enable check and sample loading call into it.
 */
namespace Acoustics
{
    using a;
    using App.Localization;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Each event lives in a delegate field raised only from this class's handlers; subscribers
    /// attach through the Add and Remove method pairs rather than through event syntax.
    /// </summary>
    public class PatchEditor : UserControl
    {
        /// <summary>
        /// Supplies FindOriginal, IsLocked and IsDetached; it must be set before any zone or sample
        /// is shown, since those paths call it directly.
        /// </summary>
        private Bank source;
        private EventHandler changed;
        private EventHandler settingsChanged;
        private EventHandler activated;
        /// <summary>
        /// The zone being edited, chosen from the patch by mode; null when there is no patch, which
        /// disables every control.
        /// </summary>
        private Zone zone;
        private Instrument patch;
        /// <summary>
        /// Sample whose loop, key, start and block size controls are shown; null when the list has
        /// no selection, and every per-sample handler then returns without writing.
        /// </summary>
        private Sample selectedEntry;
        /// <summary>
        /// Read only in SelectZone, so a change takes effect at the next SetPatch or ReloadPatch.
        /// </summary>
        private Polarity mode;
        /// <summary>
        /// True while code fills controls from the model; the change handlers check it and return,
        /// so programmatic value changes are not written back into the sample or raised as edits.
        /// </summary>
        private bool updating;
        /// <summary>
        /// Output of the selected sample's ExportSamples at 44100 Hz, passed by reference so the
        /// sample may replace the array; an empty array when nothing is selected.
        /// </summary>
        private float[] renderBuffer;
        /// <summary>
        /// Render of the whole zone, made on each refreshing Recalculate and shown as the waveform
        /// overlay while playback is Playing.
        /// </summary>
        private float[] previewBuffer;
        /// <summary>
        /// Starts as Stopped; OnPlayStart is the only code here that assigns it, setting Playing.
        /// </summary>
        private PlaybackState playbackState;
        private IContainer components;
        private GroupBox samplesGroupBox;
        private Button removeButton;
        private Button addButton;
        private ListBox sampleListBox;
        private WaveformView waveView;
        private GroupBox loopGroupBox;
        private CheckBox snapCheckBox;
        private CheckBox loopCheckBox;
        private Label fadeLabel;
        private Label endLabel;
        private Label startLabel;
        private GroupBox keyGroupBox;
        private Button detectKeyButton;
        private ComboBox rootKeyComboBox;
        private Label rootKeyLabel;
        private Button moveDownButton;
        private Button moveUpButton;
        private NumericUpDown fadeUpDown;
        private NumericUpDown endUpDown;
        private NumericUpDown startUpDown;
        private KnobControl blockSizeKnob;
        private KnobControl sampleStartKnob;
        private ComboBox loopDirectionComboBox;
        private CheckBox linkCheckBox;
        private GroupBox envelopeGroupBox;
        private KnobControl level4Knob;
        private KnobControl level3Knob;
        private KnobControl delayKnob;
        private KnobControl rate4Knob;
        private KnobControl rate3Knob;
        private KnobControl rate2Knob;
        private KnobControl level2Knob;
        private KnobControl level1Knob;
        private KnobControl rate1Knob;
        /// <summary>
        /// Wraps the list GetSamples returns, since the BindingList constructor taking a list keeps
        /// that list as its store, so add, remove and move here reach that list.
        /// </summary>
        private BindingList<Sample> samples = new BindingList<Sample>();
        /// <summary>
        /// IsSupportedFile compares each entry with a lowercased extension that includes its
        /// leading dot, so entries must be written that way to match.
        /// </summary>
        private static readonly string[] SupportedExtensions = new string[] { StringResources.GetText207() };
        /// <summary>
        /// Caps the add button, OnAddClick and drag-and-drop; a drop stops taking files once the
        /// list holds this many.
        /// </summary>
        private static readonly int MaxSamples = 12;

        /// <summary>
        /// Controls are built before the note names are bound; with no patch yet, SelectZone clears
        /// the zone and leaves every control disabled with default values, a path that needs no
        /// source.
        /// </summary>
        public PatchEditor()
        {
            this.InitializeComponent();
            // UpdateSampleControls selects by the object NoteConverter.GetNote returns, so a note
            // is shown only when it equals one of these items; binding may fire OnRootKeyChanged,
            // which returns while no sample is selected.
            rootKeyComboBox.DataSource = NoteConverter.GetNoteNames().Clone();
            this.SelectZone();
        }

        public Polarity GetMode()
        {
            return this.mode;
        }

        /// <summary>
        /// Only stores the mode; nothing is reloaded until SelectZone runs.
        /// </summary>
        public void SetMode(Polarity value)
        {
            this.mode = value;
        }

        public Zone GetZone()
        {
            return this.zone;
        }

        public Instrument GetPatch()
        {
            return this.patch;
        }

        /// <summary>
        /// Reselects the zone and reloads every control, so a non-null patch needs the source set
        /// first.
        /// </summary>
        public void SetPatch(Instrument value)
        {
            this.patch = value;
            this.SelectZone();
        }

        public Bank GetSource()
        {
            return this.source;
        }

        /// <summary>
        /// Stored without refreshing; the next reload or edit reads it.
        /// </summary>
        public void SetSource(Bank value)
        {
            this.source = value;
        }

        /// <summary>
        /// Reloads the controls from the current selectedEntry, rerenders with the view refreshed
        /// and raises settingsChanged; use it after SetSelectedEntry.
        /// </summary>
        public void RefreshSelectedEntry()
        {
            this.UpdateSampleControls();
        }

        /// <summary>
        /// Runs both render steps for the selected sample without touching the waveform view or the
        /// preview buffer.
        /// </summary>
        public void RecalculateSound()
        {
            this.Recalculate(RenderScope.Both, false);
        }

        public void ReloadPatch()
        {
            this.SelectZone();
        }

        /// <summary>
        /// Returns the live array, which the next Recalculate may replace with a new one.
        /// </summary>
        public float[] GetRenderBuffer()
        {
            return this.renderBuffer;
        }

        /// <summary>
        /// Adds a handler without a lock: it combines against the value last read and swaps the
        /// result in only if the field still holds that value, retrying when another thread changed
        /// it in between.
        /// </summary>
        public void AddChanged(EventHandler value)
        {
            EventHandler current = this.changed;
            EventHandler expected;
            do
            {
                expected = current;
                EventHandler updated = (EventHandler) Delegate.Combine(expected, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.changed, updated, expected);
            }
            while (current != expected);
        }

        /// <summary>
        /// Same retry loop with Delegate.Remove; removing a handler that is not attached leaves the
        /// list as it was.
        /// </summary>
        public void RemoveChanged(EventHandler value)
        {
            EventHandler current = this.changed;
            EventHandler expected;
            do
            {
                expected = current;
                EventHandler updated = (EventHandler) Delegate.Remove(expected, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.changed, updated, expected);
            }
            while (current != expected);
        }

        /// <summary>
        /// Raised after the sample controls reload and after a loop point edit, each time once the
        /// new render is done.
        /// </summary>
        public void AddSettingsChanged(EventHandler value)
        {
            EventHandler current = this.settingsChanged;
            EventHandler expected;
            do
            {
                expected = current;
                EventHandler updated = (EventHandler) Delegate.Combine(expected, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.settingsChanged, updated, expected);
            }
            while (current != expected);
        }

        public void RemoveSettingsChanged(EventHandler value)
        {
            EventHandler current = this.settingsChanged;
            EventHandler expected;
            do
            {
                expected = current;
                EventHandler updated = (EventHandler) Delegate.Remove(expected, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.settingsChanged, updated, expected);
            }
            while (current != expected);
        }

        /// <summary>
        /// Raised on a waveform double-click when a sample is selected, and on a list double-click
        /// when a row is selected and the source is unlocked.
        /// </summary>
        public void AddActivated(EventHandler value)
        {
            EventHandler current = this.activated;
            EventHandler expected;
            do
            {
                expected = current;
                EventHandler updated = (EventHandler) Delegate.Combine(expected, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.activated, updated, expected);
            }
            while (current != expected);
        }

        public void RemoveActivated(EventHandler value)
        {
            EventHandler current = this.activated;
            EventHandler expected;
            do
            {
                expected = current;
                EventHandler updated = (EventHandler) Delegate.Remove(expected, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.activated, updated, expected);
            }
            while (current != expected);
        }

        /// <summary>
        /// Fills the sample controls under the updating flag, then rerenders with the view
        /// refreshed, recomputes enabled states and raises settingsChanged. With no selection the
        /// controls take defaults: first loop direction, the note for 0, loop values 0, loop off,
        /// block size 64 and sample start 0.
        /// </summary>
        private void UpdateSampleControls()
        {
            this.updating = true;
            if (this.selectedEntry != null)
            {
                // The direction value is used as the index into a two-item combo, so only 0 and 1
                // select an entry.
                this.loopDirectionComboBox.SelectedIndex = (int)this.selectedEntry.GetLoopDirection();
                // The note value is capped at 128 before lookup; for example 200 becomes 128.
                this.rootKeyComboBox.SelectedItem = NoteConverter.GetNote(Math.Min((int)this.selectedEntry.GetAmpEnvelope().Note, 0x80));
                // Default bound of 524288, the same as the designer maximum; it is kept when the
                // source is detached or no sample data is found.
                int maximum = 0x80000;
                // When attached, the bound is the length of the original sample's data, or failing
                // that of the selected sample's own data.
                if (!this.GetSource().IsDetached())
                {
                    Sample original = this.GetSource().FindOriginal(this.selectedEntry);
                    if ((original != null) && (original.GetOriginalSamples() != null))
                    {
                        maximum = original.GetOriginalSamples().Length;
                    }
                    else if (this.selectedEntry.GetOriginalSamples() != null)
                    {
                        maximum = this.selectedEntry.GetOriginalSamples().Length;
                    }
                }
                // Maximum is set before Value because NumericUpDown rejects a Value above its
                // Maximum, so the loop start, end and fade must lie within this bound; lowering
                // Maximum below the current Value clamps it, and the change handler returns
                // because updating is set.
                this.startUpDown.Maximum = maximum;
                this.endUpDown.Maximum = maximum;
                this.fadeUpDown.Maximum = maximum;
                this.startUpDown.Value = this.selectedEntry.GetLoopSettings().GetStart();
                this.endUpDown.Value = this.selectedEntry.GetLoopSettings().GetEnd();
                this.fadeUpDown.Value = this.selectedEntry.GetLoopSettings().GetFadeLength();
                this.loopCheckBox.Checked = this.selectedEntry.IsLoopEnabled();
                this.blockSizeKnob.SetValue(this.selectedEntry.GetBlockSize());
                this.sampleStartKnob.SetValue(this.selectedEntry.GetSampleStart());
            }
            else
            {
                this.loopDirectionComboBox.SelectedIndex = 0;
                this.rootKeyComboBox.SelectedItem = NoteConverter.GetNote(0);
                this.startUpDown.Value = 0M;
                this.endUpDown.Value = 0M;
                this.fadeUpDown.Value = 0M;
                this.loopCheckBox.Checked = false;
                this.blockSizeKnob.SetValue(0x40);
                this.sampleStartKnob.SetValue(0);
            }
            // Cleared before rendering and raising the event so edits made by listeners are
            // handled normally.
            this.updating = false;
            this.Recalculate(RenderScope.Both, true);
            this.UpdateEnabledState();
            if (this.settingsChanged != null)
            {
                this.settingsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// When the zone exists and is enabled, rebinds the list to its samples and loads the
        /// envelope knobs from its key range; otherwise binds an empty list, clears the selection
        /// and sets levels to 127 and rates and the delay knob to 0. Either way it ends in
        /// UpdateSampleControls.
        /// </summary>
        private void UpdateZoneControls()
        {
            this.updating = true;
            if ((this.zone != null) && this.zone.GetEnabled())
            {
                this.samples = new BindingList<Sample>(this.zone.GetSamples());
                this.sampleListBox.DataSource = this.samples;
                this.sampleListBox.DisplayMember = StringResources.GetText21();
                // Rebinding may fire the selection handler, which returns while updating is set.
                this.sampleListBox.ResetBindings();
                this.level1Knob.SetValue(this.zone.GetKeyRange().Level1);
                this.rate1Knob.SetValue(this.zone.GetKeyRange().Rate1);
                this.level2Knob.SetValue(this.zone.GetKeyRange().Level2);
                this.rate2Knob.SetValue(this.zone.GetKeyRange().Rate2);
                this.level3Knob.SetValue(this.zone.GetKeyRange().Level3);
                this.rate3Knob.SetValue(this.zone.GetKeyRange().Rate3);
                this.level4Knob.SetValue(this.zone.GetKeyRange().Level4);
                this.rate4Knob.SetValue(this.zone.GetKeyRange().Rate4);
                this.delayKnob.SetValue(this.zone.GetKeyRange().Curve);
            }
            else
            {
                this.samples = new BindingList<Sample>();
                this.sampleListBox.DataSource = this.samples;
                this.sampleListBox.DisplayMember = StringResources.GetText21();
                this.sampleListBox.ResetBindings();
                this.selectedEntry = null;
                this.level1Knob.SetValue(0x7f);
                this.rate1Knob.SetValue(0);
                this.level2Knob.SetValue(0x7f);
                this.rate2Knob.SetValue(0);
                this.level3Knob.SetValue(0x7f);
                this.rate3Knob.SetValue(0);
                this.level4Knob.SetValue(0x7f);
                this.rate4Knob.SetValue(0);
                this.delayKnob.SetValue(0);
            }
            this.updating = false;
            // When the list now selects a different sample than selectedEntry, the selection
            // handler picks it up; otherwise selectedEntry is taken from the list directly, null
            // if nothing is selected. Both paths reload the sample controls.
            if ((this.samples.Count > 0) && (this.selectedEntry != this.sampleListBox.SelectedItem))
            {
                this.OnSampleSelectionChanged(this.sampleListBox, EventArgs.Empty);
            }
            else
            {
                this.selectedEntry = this.sampleListBox.SelectedItem as Sample;
                this.UpdateSampleControls();
            }
        }

        /// <summary>
        /// A null patch clears the zone; a mode that is neither Primary nor Secondary keeps the
        /// zone already chosen.
        /// </summary>
        private void SelectZone()
        {
            if (this.patch != null)
            {
                if (this.mode == Polarity.Primary)
                {
                    this.zone = this.patch.GetPrimaryZone();
                }
                else if (this.mode == Polarity.Secondary)
                {
                    this.zone = this.patch.GetSecondaryZone();
                }
            }
            else
            {
                this.zone = null;
            }
            this.UpdateZoneControls();
        }

        /// <summary>
        /// Controls are enabled only when a zone exists, the source is unlocked and the zone is
        /// enabled. The list buttons add limits: add below twelve samples, remove with at least
        /// one, move up when a row past the first is selected, move down when a row other than the
        /// last is selected. For example, three samples with row 2 selected enable move up and
        /// disable move down.
        /// </summary>
        private void UpdateEnabledState()
        {
            bool enabled = false;
            if (this.zone != null)
            {
                enabled = !this.GetSource().IsLocked() && this.zone.GetEnabled();
            }
            this.waveView.Enabled = enabled;
            this.sampleListBox.Enabled = enabled;
            this.startUpDown.Enabled = enabled;
            this.endUpDown.Enabled = enabled;
            this.fadeUpDown.Enabled = enabled;
            this.linkCheckBox.Enabled = enabled;
            this.snapCheckBox.Enabled = enabled;
            this.loopCheckBox.Enabled = enabled;
            this.loopDirectionComboBox.Enabled = enabled;
            this.rootKeyComboBox.Enabled = enabled;
            this.detectKeyButton.Enabled = enabled;
            this.delayKnob.Enabled = enabled;
            this.sampleStartKnob.Enabled = enabled;
            this.blockSizeKnob.Enabled = enabled;
            this.rate1Knob.Enabled = enabled;
            this.level1Knob.Enabled = enabled;
            this.rate2Knob.Enabled = enabled;
            this.level2Knob.Enabled = enabled;
            this.rate3Knob.Enabled = enabled;
            this.level3Knob.Enabled = enabled;
            this.rate4Knob.Enabled = enabled;
            this.level4Knob.Enabled = enabled;
            this.addButton.Enabled = (enabled && (this.samples.Count < MaxSamples)) ? true : false;
            this.removeButton.Enabled = (enabled && (this.samples.Count > 0)) ? true : false;
            this.moveUpButton.Enabled = ((enabled && (this.samples.Count > 1)) && (this.sampleListBox.SelectedIndex > 0)) ? true : false;
            this.moveDownButton.Enabled = (((enabled && (this.samples.Count > 1)) && (this.sampleListBox.SelectedIndex != -1)) && (this.sampleListBox.SelectedIndex < (this.samples.Count - 1))) ? true : false;
        }

        /// <summary>
        /// Envelope scope runs CopyAndScale from the original sample, Render scope exports into
        /// renderBuffer, and Both runs them in that order. With refreshView the zone render and
        /// waveform are redrawn, and the overlay is shown when Playing, cleared when Stopped and
        /// left as it is when Paused.
        /// </summary>
        private void Recalculate(RenderScope scope, bool refreshView)
        {
            // With nothing to render, an empty buffer replaces the last one, which may be a
            // sample's own data, so holders of GetRenderBuffer see silence.
            if (((this.patch == null) || (this.zone == null)) || (this.selectedEntry == null))
            {
                this.waveView.ClearWaveform();
                this.renderBuffer = new float[0];
            }
            else
            {
                // 0xac44 is 44100, the rate also used by drag-and-drop and by the knob time
                // labels.
                int sampleRate = 0xac44;
                // Scopes are tested by equality, not as bits, even though Both equals Envelope
                // plus Render.
                if ((scope == RenderScope.Envelope) || (scope == RenderScope.Both))
                {
                    Sample original = this.GetSource().FindOriginal(this.selectedEntry);
                    this.selectedEntry.CopyAndScale(sampleRate, original);
                }
                if ((scope == RenderScope.Render) || (scope == RenderScope.Both))
                {
                    this.selectedEntry.ExportSamples(sampleRate, ref this.renderBuffer);
                }
                if (refreshView)
                {
                    this.previewBuffer = this.zone.RenderSamples(sampleRate);
                    this.waveView.SetWaveform(this.renderBuffer);
                    if (this.playbackState != PlaybackState.Paused)
                    {
                        if (this.playbackState == PlaybackState.Playing)
                        {
                            this.waveView.SetEnvelope(this.previewBuffer);
                        }
                        else
                        {
                            this.waveView.ClearEnvelope();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waveform double-click handler; raises activated only with a selected sample.
        /// </summary>
        private void OnActivate(object sender, EventArgs e)
        {
            if (this.selectedEntry != null)
            {
                if (this.activated != null)
                {
                    this.activated(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Stores the note for the chosen index on the selected sample and raises changed; no
        /// rerender happens here.
        /// </summary>
        private void OnRootKeyChanged(object sender, EventArgs e)
        {
            ComboBox box;
            if ((this.selectedEntry == null) || this.updating || ((box = sender as ComboBox) == null))
            {
                return;
            }
            if (box == this.rootKeyComboBox)
            {
                this.selectedEntry.SetAmpEnvelope(NoteConverter.GetNote(box.SelectedIndex));
            }
            if (this.changed != null)
            {
                this.changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stores the combo index as the loop direction and raises changed without rerendering.
        /// </summary>
        private void OnLoopDirectionChanged(object sender, EventArgs e)
        {
            ComboBox box;
            if ((this.selectedEntry == null) || this.updating || ((box = sender as ComboBox) == null))
            {
                return;
            }
            this.selectedEntry.SetLoopDirection((Sample.LoopDirection)box.SelectedIndex);
            if (this.changed != null)
            {
                this.changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles all three loop boxes. A new value that differs from the shown text is passed to
        /// the sample as a step up or down, with snap, and the box is then set to where the sample
        /// put the point; an equal value is stored as is. Afterward it rerenders with the view
        /// refreshed and raises settingsChanged, then changed.
        /// </summary>
        private void OnLoopValueChanged(object sender, EventArgs e)
        {
            NumericUpDown down;
            if (((this.selectedEntry != null) && !this.updating) && ((down = sender as NumericUpDown) != null))
            {
                bool snap = this.snapCheckBox.Checked;
                // The up-down's Text is its edit text, still the number shown before this change.
                // increasing is true when the new Value is above that number, and unchanged is true
                // when the two are equal. This text is read with int.Parse and must hold a plain
                // integer.
                bool increasing = down.Value > int.Parse(down.Text);
                bool unchanged = down.Value == int.Parse(down.Text);
                // Set so that writing results back into the boxes does not re-enter this handler.
                this.updating = true;
                if (down == this.startUpDown)
                {
                    if (!unchanged)
                    {
                        this.selectedEntry.AdjustLoopStart(snap, increasing);
                        // The box shows the sample's result, which may differ from the value
                        // entered.
                        this.startUpDown.Value = this.selectedEntry.GetLoopSettings().GetStart();
                    }
                    else
                    {
                        this.selectedEntry.GetLoopSettings().SetStart(Convert.ToInt32(down.Value));
                    }
                }
                else
                {
                    int distance;
                    if (down == this.endUpDown)
                    {
                        // -1 is passed when the fade is not linked. When linked, distance is the
                        // current fade-minus-end distance, kept constant while the end moves. For
                        // example, end 1000 and fade 1012 give distance 12, and moving the end to
                        // 1100 sets the fade to 1112.
                        distance = -1;
                        if (this.linkCheckBox.Checked)
                        {
                            distance = this.selectedEntry.GetLoopSettings().GetFadeLength() - this.selectedEntry.GetLoopSettings().GetEnd();
                        }
                        if (!unchanged)
                        {
                            this.selectedEntry.AdjustLoopEnd(snap, increasing, distance);
                            this.endUpDown.Value = this.selectedEntry.GetLoopSettings().GetEnd();
                        }
                        else
                        {
                            this.selectedEntry.GetLoopSettings().SetEnd(Convert.ToInt32(down.Value));
                        }
                        if (this.linkCheckBox.Checked)
                        {
                            this.selectedEntry.GetLoopSettings().SetFadeLength(this.selectedEntry.GetLoopSettings().GetEnd() + distance);
                            this.fadeUpDown.Value = this.selectedEntry.GetLoopSettings().GetFadeLength();
                        }
                        // The end box is green when fade minus end is a multiple of 4 and red
                        // otherwise; for example end 1000 and fade 1012 give 12, green, while fade
                        // 1010 gives 10, red. The C# remainder keeps the sign, so -8 gives green
                        // and -6 gives red.
                        if (((this.selectedEntry.GetLoopSettings().GetFadeLength() - this.selectedEntry.GetLoopSettings().GetEnd()) % 4) == 0)
                        {
                            this.endUpDown.ForeColor = Color.Green;
                        }
                        else
                        {
                            this.endUpDown.ForeColor = Color.Red;
                        }
                    }
                    else if (down == this.fadeUpDown)
                    {
                        // Mirror of the end case: with link on, the end follows the fade at the
                        // same distance. For example, distance 12 and fade 2000 put the end at 1988.
                        distance = -1;
                        if (this.linkCheckBox.Checked)
                        {
                            distance =  this.selectedEntry.GetLoopSettings().GetFadeLength() - this.selectedEntry.GetLoopSettings().GetEnd();
                        }
                        if (!unchanged)
                        {
                            this.selectedEntry.AdjustFadeLength(snap, increasing, distance);
                            this.fadeUpDown.Value =  this.selectedEntry.GetLoopSettings().GetFadeLength();
                        }
                        else
                        {
                            this.selectedEntry.GetLoopSettings().SetFadeLength(Convert.ToInt32(down.Value));
                        }
                        if (this.linkCheckBox.Checked)
                        {
                            this.selectedEntry.GetLoopSettings().SetEnd( this.selectedEntry.GetLoopSettings().GetFadeLength() - distance);
                            this.endUpDown.Value =  this.selectedEntry.GetLoopSettings().GetEnd();
                        }
                        // Same check as the end case; the end box, not the fade box, takes the
                        // color.
                        if (((this.selectedEntry.GetLoopSettings().GetFadeLength() - this.selectedEntry.GetLoopSettings().GetEnd()) % 4) == 0)
                        {
                            this.endUpDown.ForeColor = Color.Green;
                        }
                        else
                        {
                            this.endUpDown.ForeColor = Color.Red;
                        }
                    }
                }
                // Cleared before rendering and raising events so edits made by listeners are
                // handled normally.
                this.updating = false;
                this.Recalculate(RenderScope.Both, true);
                if (this.settingsChanged != null)
                {
                    this.settingsChanged(this, EventArgs.Empty);
                }
                if (this.changed != null)
                {
                    this.changed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Envelope knobs write into the zone's key range, shared by every sample of the zone,
        /// while the sample start and block size knobs write into the selected sample. Each matched
        /// knob sets scope Both, so it rerenders with the view refreshed; changed is raised even
        /// when no knob matched. Needs both a zone and a selected sample.
        /// </summary>
        private void OnKnobValueChanged(object sender, EventArgs e)
        {
            KnobControl knob;
            if ((((this.zone != null) && (this.selectedEntry != null)) && !this.updating) && ((knob = sender as KnobControl) != null))
            {
                RenderScope type = RenderScope.None;
                if (knob == this.rate1Knob)
                {
                    this.zone.GetKeyRange().Rate1 = knob.GetValue();
                    type = RenderScope.Both;
                }
                else if (knob == this.level1Knob)
                {
                    this.zone.GetKeyRange().Level1 = knob.GetValue();
                    type = RenderScope.Both;
                }
                else if (knob == this.rate2Knob)
                {
                    this.zone.GetKeyRange().Rate2 = knob.GetValue();
                    type = RenderScope.Both;
                }
                else if (knob == this.level2Knob)
                {
                    this.zone.GetKeyRange().Level2 = knob.GetValue();
                    type = RenderScope.Both;
                }
                else if (knob == this.rate3Knob)
                {
                    this.zone.GetKeyRange().Rate3 = knob.GetValue();
                    type = RenderScope.Both;
                }
                else if (knob == this.level3Knob)
                {
                    this.zone.GetKeyRange().Level3 = knob.GetValue();
                    type = RenderScope.Both;
                }
                else if (knob == this.rate4Knob)
                {
                    this.zone.GetKeyRange().Rate4 = knob.GetValue();
                    type = RenderScope.Both;
                }
                else if (knob == this.level4Knob)
                {
                    this.zone.GetKeyRange().Level4 = knob.GetValue();
                    type = RenderScope.Both;
                }
                else if (knob == this.delayKnob)
                {
                    this.zone.GetKeyRange().Curve = knob.GetValue();
                    type = RenderScope.Both;
                }
                else if (knob == this.sampleStartKnob)
                {
                    this.selectedEntry.SetSampleStart(knob.GetValue());
                    type = RenderScope.Both;
                }
                else if (knob == this.blockSizeKnob)
                {
                    this.selectedEntry.SetBlockSize(knob.GetValue());
                    type = RenderScope.Both;
                }
                if (type != RenderScope.None)
                {
                    this.Recalculate(type, true);
                }
                if (this.changed != null)
                {
                    this.changed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Ignored while updating; otherwise takes the list's selection, null when none, and
        /// reloads the sample controls. Other methods call it directly with the list box as sender
        /// to force that reload.
        /// </summary>
        private void OnSampleSelectionChanged(object sender, EventArgs e)
        {
            ListBox box;
            if (!this.updating && ((box = sender as ListBox) != null))
            {
                this.selectedEntry = box.SelectedItem as Sample;
                this.UpdateSampleControls();
            }
        }

        /// <summary>
        /// The knob value times 0.007874016, about 1/127, maps 0 to 0 and 127 to 1.0 before the
        /// decibel conversion.
        /// </summary>
        private void FormatLevel(object sender, KnobControl.FormatEventArgs e)
        {
            e.SetText(string.Format(StringResources.GetText141(), SampleMath.ToDecibels(e.GetValue() * 0.007874016f)));
        }

        /// <summary>
        /// Looks up the knob value in the zone's RateTable and divides by 44100 to show seconds; 0
        /// shows 0 without a lookup.
        /// </summary>
        private void FormatRate(object sender, KnobControl.FormatEventArgs e)
        {
            float length = (e.GetValue() == 0) ? 0.0F : (float)this.zone.GetKeyRange().RateTable[e.GetValue()];
            e.SetText(string.Format(StringResources.GetText142(), length / 44100f));
        }

        /// <summary>
        /// The length in samples is 1161.5 times e to the power 0.0859 times the value, rounded,
        /// below 95, and a fixed 3937682 from 95 up; 0 shows 0. For example, value 10 gives 2742
        /// samples, about 0.062 seconds at 44100 Hz.
        /// </summary>
        private void FormatAttackTime(object sender, KnobControl.FormatEventArgs e)
        {
            float length = (e.GetValue() < 0x5f) ? (float) Math.Round(1161.5f * (float) Math.Exp(0.0859f * e.GetValue())) : 3.937682E+06f;
            float shown = (e.GetValue() == 0) ? 0f : length;
            e.SetText(string.Format(StringResources.GetText142(), shown / 44100f));
        }

        /// <summary>
        /// The length is 1763.5 times e to the power 0.0837 times the value, rounded, then shown in
        /// seconds; for example value 20 gives 9406 samples, about 0.213 seconds. 0 shows 0.
        /// </summary>
        private void FormatDecayTime(object sender, KnobControl.FormatEventArgs e)
        {
            float length = (e.GetValue() == 0) ? 0f : (float) Math.Round(1763.5f * (float) Math.Exp(0.0837f * e.GetValue()));
            e.SetText(string.Format(StringResources.GetText142(), length / 44100f));
        }

        /// <summary>
        /// Same curve as the decay label; it formats the fourth rate knob, whose maximum is 121.
        /// </summary>
        private void FormatReleaseTime(object sender, KnobControl.FormatEventArgs e)
        {
            float length = (e.GetValue() == 0) ? 0.0F : (float) Math.Round(1763.5f * (float) Math.Exp(0.0837f * e.GetValue()));
            e.SetText(string.Format(StringResources.GetText142(), length / 44100f));
        }

        /// <summary>
        /// Mouse down on the waveform shows the zone render as overlay when not already Playing,
        /// then turns the fill on.
        /// </summary>
        private void OnPlayStart(object sender, EventArgs e)
        {
            if (this.playbackState != PlaybackState.Playing)
            {
                this.waveView.SetEnvelope(this.previewBuffer);
                this.playbackState = PlaybackState.Playing;
            }
            this.waveView.FillEnabled = true;
        }

        /// <summary>
        /// Mouse up only turns the fill off; the state stays Playing, so later refreshes keep
        /// drawing the overlay.
        /// </summary>
        private void OnPlayStop(object sender, EventArgs e)
        {
            this.waveView.FillEnabled = false;
        }

        /// <summary>
        /// Stores the sample without touching the list selection or controls; RefreshSelectedEntry
        /// loads them.
        /// </summary>
        public void SetSelectedEntry(Sample value)
        {
            this.selectedEntry = value;
        }

        public Sample GetSelectedEntry()
        {
            return this.selectedEntry;
        }

        /// <summary>
        /// Appends an empty sample to the wrapped list, selects it and reloads the controls. For
        /// the first item the selection handler is also called directly so selectedEntry follows
        /// the list before the reload.
        /// </summary>
        private void OnAddClick(object sender, EventArgs e)
        {
            if (this.samples.Count < MaxSamples)
            {
                Sample sample = new Sample();
                this.samples.Add(sample);
                this.sampleListBox.SelectedItem = sample;
                if (this.samples.Count == 1)
                {
                    this.OnSampleSelectionChanged(this.sampleListBox, EventArgs.Empty);
                }
                this.UpdateSampleControls();
                if (this.changed != null)
                {
                    this.changed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Removes the selected row and renumbers loopPoint references in the rest: a reference to
        /// the removed index becomes -1 and higher ones drop by one. For example, removing row 1
        /// turns a reference to 1 into -1 and 3 into 2, while 0 stays. Does nothing when no row is
        /// selected.
        /// </summary>
        private void OnRemoveClick(object sender, EventArgs e)
        {
            if (this.samples.Count >= 1)
            {
                int selectedIndex = this.sampleListBox.SelectedIndex;
                if (selectedIndex >= 0)
                {
                    this.samples.RemoveAt(selectedIndex);
                    foreach (Sample other in this.samples)
                    {
                        if (other.loopPoint.GetIndex() == selectedIndex)
                        {
                            other.loopPoint.SetIndex(-1);
                        }
                        else if (other.loopPoint.GetIndex() > selectedIndex)
                        {
                            other.loopPoint.SetIndex(other.loopPoint.GetIndex() - 1);
                        }
                    }
                    this.OnSampleSelectionChanged(this.sampleListBox, EventArgs.Empty);
                    if (this.changed != null)
                    {
                        this.changed(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The remove and insert run under updating so the list's selection changes do not reload
        /// the controls midway. Loop point references to the two indexes are then swapped, which is
        /// exact for the one-step moves the callers make; for example moving 2 to 1 turns
        /// references to 2 into 1 and references to 1 into 2.
        /// </summary>
        private void MoveSample(int from, int to)
        {
            this.updating = true;
            Sample sample = this.samples[from];
            this.samples.RemoveAt(from);
            this.samples.Insert(to, sample);
            this.sampleListBox.SelectedIndex = to;
            this.updating = false;
            foreach (Sample other in this.samples)
            {
                if (other.loopPoint.GetIndex() == from)
                {
                    other.loopPoint.SetIndex(to);
                }
                else if (other.loopPoint.GetIndex() == to)
                {
                    other.loopPoint.SetIndex(from);
                }
            }
            // The selection handler reloads the controls for the moved sample and
            // UpdateSampleControls reloads them again before changed is raised.
            this.OnSampleSelectionChanged(this.sampleListBox, EventArgs.Empty);
            this.UpdateSampleControls();
            if (this.changed != null)
            {
                this.changed(this, EventArgs.Empty);
            }
     
        }

        /// <summary>
        /// Same limits as the move up button's enabled state.
        /// </summary>
        private void OnMoveUpClick(object sender, EventArgs e)
        {
            if ((this.samples.Count >= 2) && (this.sampleListBox.SelectedIndex >= 1))
            {
                int selectedIndex = this.sampleListBox.SelectedIndex;
                int target = selectedIndex - 1;
                this.MoveSample(selectedIndex, target);
            }
        }

        /// <summary>
        /// Moves only when a row other than the last is selected.
        /// </summary>
        private void OnMoveDownClick(object sender, EventArgs e)
        {
            int selectedIndex = this.sampleListBox.SelectedIndex;
            if ((this.samples.Count >= 2) && ( selectedIndex!= -1))
            {
               if(selectedIndex < (this.samples.Count - 1))
               {
                    int target = selectedIndex + 1;
                    this.MoveSample(selectedIndex, target);
               }
            }
        }

        /// <summary>
        /// Raises activated when a row is selected and the source is unlocked, then reloads the
        /// sample controls; nothing happens without a selected sample.
        /// </summary>
        private void OnSampleDoubleClick(object sender, EventArgs e)
        {
            if (this.selectedEntry != null)
            {
                ListBox box = sender as ListBox;
                if ((box.SelectedIndex > -1) && !this.GetSource().IsLocked())
                {
                    if (this.activated != null)
                    {
                        this.activated(this, EventArgs.Empty);
                    }
                }
                this.UpdateSampleControls();
            }
        }
    
        private static bool IsSupportedFile(string path)
        {
            string extension = Path.GetExtension(path).ToLower();
            foreach (string supported in SupportedExtensions)
            {
                if (extension == supported)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Offers a copy only when the source is unlocked and at least one dropped path is
        /// supported; the sample count is not checked here.
        /// </summary>
        private void OnSampleDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            string[] data = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            if ((data != null) && !this.GetSource().IsLocked())
            {
                foreach (string file in data)
                {
                    if (IsSupportedFile(file))
                    {
                        e.Effect = DragDropEffects.Copy;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds supported files in drop order until the list reaches the cap; unsupported files are
        /// skipped silently, and a file the zone refuses sets a flag that shows one error box after
        /// the rest are processed, the controls reloaded and changed raised.
        /// </summary>
        private void OnSampleDragDrop(object sender, DragEventArgs e)
        {
            string[] data = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            if ((data != null) && !this.GetSource().IsLocked())
            {
                bool failed = false;
                foreach (string file in data)
                {
                    if (IsSupportedFile(file))
                    {
                        if (this.samples.Count >= MaxSamples)
                        {
                            break;
                        }
                        if (!this.zone.TryAddSample(file))
                        {
                            failed = true;
                        }
                        else
                        {
                            // Rendered at 44100 Hz from its source as UpdateList renders every entry,
                            // so the memory count and the card image hold its data.
                            Sample added = this.zone.GetSamples()[this.zone.GetSamples().Count - 1];
                            added.CopyAndScale(0xac44, this.GetSource().FindOriginal(added));
                        }
                    }
                }
                // UpdateZoneControls rebinds the list and already reloads the sample controls; the
                // next line reloads them once more.
                this.UpdateZoneControls();
                this.UpdateSampleControls();
                if (this.changed != null)
                {
                    this.changed(this, EventArgs.Empty);
                }
                if (failed)
                {
                    MessageBox.Show(StringResources.GetText143(), StringResources.GetText144(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Setting the combo by the note detected from the sample's name fires OnRootKeyChanged
        /// when the selection moves, which stores the note and raises changed, so changed may be
        /// raised twice.
        /// </summary>
        private void OnDetectKeyClick(object sender, EventArgs e)
        {
            if (this.selectedEntry == null)
            {
                return;
            }
            this.rootKeyComboBox.SelectedItem = NoteConverter.DetectNote(this.selectedEntry.Name);
            if (this.changed != null)
            {
                this.changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stores the checkbox state as the sample's loop flag and raises changed without
        /// rerendering.
        /// </summary>
        private void OnLoopCheckedChanged(object sender, EventArgs e)
        {
            CheckBox box;
            if (this.updating || ((box = sender as CheckBox) == null) || (this.selectedEntry == null))
            {
                return;
            }
            this.selectedEntry.SetLoopEnabled(box.Checked);
            if (this.changed != null)
            {
                this.changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires every handler. Ranges set here: level knobs 0 to 127 with
        /// the second level's minimum 3, the fourth rate knob up to 121, sample start -64 to 64,
        /// block size 0 to 127, and loop boxes up to 524288. The fourth level knob is hidden, and
        /// the delay, sample start and block size knobs get no format handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.loopGroupBox = new GroupBox();
            this.linkCheckBox = new CheckBox();
            this.loopDirectionComboBox = new ComboBox();
            this.loopCheckBox = new CheckBox();
            this.fadeUpDown = new NumericUpDown();
            this.endUpDown = new NumericUpDown();
            this.startUpDown = new NumericUpDown();
            this.snapCheckBox = new CheckBox();
            this.fadeLabel = new Label();
            this.endLabel = new Label();
            this.startLabel = new Label();
            this.keyGroupBox = new GroupBox();
            this.detectKeyButton = new Button();
            this.rootKeyComboBox = new ComboBox();
            this.rootKeyLabel = new Label();
            this.samplesGroupBox = new GroupBox();
            this.moveDownButton = new Button();
            this.moveUpButton = new Button();
            this.removeButton = new Button();
            this.addButton = new Button();
            this.sampleListBox = new ListBox();
            this.envelopeGroupBox = new GroupBox();
            this.level4Knob = new KnobControl();
            this.level3Knob = new KnobControl();
            this.delayKnob = new KnobControl();
            this.rate4Knob = new KnobControl();
            this.rate3Knob = new KnobControl();
            this.rate2Knob = new KnobControl();
            this.level2Knob = new KnobControl();
            this.level1Knob = new KnobControl();
            this.rate1Knob = new KnobControl();
            this.sampleStartKnob = new KnobControl();
            this.blockSizeKnob = new KnobControl();
            this.waveView = new WaveformView();
            this.loopGroupBox.SuspendLayout();
            ((ISupportInitialize)this.fadeUpDown).BeginInit();
            ((ISupportInitialize)this.endUpDown).BeginInit();
            ((ISupportInitialize)this.startUpDown).BeginInit();
            this.keyGroupBox.SuspendLayout();
            this.samplesGroupBox.SuspendLayout();
            this.envelopeGroupBox.SuspendLayout();
            this.SuspendLayout();
            // loopGroupBox
            this.loopGroupBox.Controls.Add(this.linkCheckBox);
            this.loopGroupBox.Controls.Add(this.loopDirectionComboBox);
            this.loopGroupBox.Controls.Add(this.loopCheckBox);
            this.loopGroupBox.Controls.Add(this.fadeUpDown);
            this.loopGroupBox.Controls.Add(this.endUpDown);
            this.loopGroupBox.Controls.Add(this.startUpDown);
            this.loopGroupBox.Controls.Add(this.snapCheckBox);
            this.loopGroupBox.Controls.Add(this.fadeLabel);
            this.loopGroupBox.Controls.Add(this.endLabel);
            this.loopGroupBox.Controls.Add(this.startLabel);
            this.loopGroupBox.Location = new Point(155, 219);
            this.loopGroupBox.Name = StringResources.GetText145();
            this.loopGroupBox.Size = new Size(343, 115);
            this.loopGroupBox.TabIndex = 11;
            this.loopGroupBox.TabStop = false;
            this.loopGroupBox.Text = StringResources.GetText146();
            // linkCheckBox
            this.linkCheckBox.AutoSize = true;
            this.linkCheckBox.Location = new Point(116, 60);
            this.linkCheckBox.Name = StringResources.GetText147();
            this.linkCheckBox.Size = new Size(73, 17);
            this.linkCheckBox.TabIndex = 38;
            this.linkCheckBox.Text = StringResources.GetText148();
            // loopDirectionComboBox
            this.loopDirectionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.loopDirectionComboBox.Items.AddRange(new object[] { StringResources.GetText149(), StringResources.GetText150() });
            this.loopDirectionComboBox.Location = new Point(225, 83);
            this.loopDirectionComboBox.MaxDropDownItems = 10;
            this.loopDirectionComboBox.Name = StringResources.GetText151();
            this.loopDirectionComboBox.Size = new Size(89, 21);
            this.loopDirectionComboBox.TabIndex = 37;
            this.loopDirectionComboBox.SelectedIndexChanged += new EventHandler(this.OnLoopDirectionChanged);
            // loopCheckBox
            this.loopCheckBox.AutoSize = true;
            this.loopCheckBox.Location = new Point(225, 60);
            this.loopCheckBox.Name = StringResources.GetText152();
            this.loopCheckBox.Size = new Size(82, 17);
            this.loopCheckBox.TabIndex = 35;
            this.loopCheckBox.Text = StringResources.GetText153();
            this.loopCheckBox.CheckedChanged += new EventHandler(this.OnLoopCheckedChanged);
            // fadeUpDown
            this.fadeUpDown.Location = new Point(254, 20);
            this.fadeUpDown.Maximum = new decimal(new int[] { 524288, 0, 0, 0 });
            this.fadeUpDown.Name = StringResources.GetText154();
            this.fadeUpDown.Size = new Size(60, 20);
            this.fadeUpDown.TabIndex = 34;
            this.fadeUpDown.ValueChanged += new EventHandler(this.OnLoopValueChanged);
            // endUpDown
            this.endUpDown.Location = new Point(150, 20);
            this.endUpDown.Maximum = new decimal(new int[] { 524288, 0, 0, 0 });
            this.endUpDown.Name = StringResources.GetText155();
            this.endUpDown.Size = new Size(60, 20);
            this.endUpDown.TabIndex = 33;
            this.endUpDown.ValueChanged += new EventHandler(this.OnLoopValueChanged);
            // startUpDown
            this.startUpDown.Location = new Point(45, 20);
            this.startUpDown.Maximum = new decimal(new int[] { 524288, 0, 0, 0 });
            this.startUpDown.Name = StringResources.GetText156();
            this.startUpDown.Size = new Size(60, 20);
            this.startUpDown.TabIndex = 32;
            this.startUpDown.ValueChanged += new EventHandler(this.OnLoopValueChanged);
            // snapCheckBox
            this.snapCheckBox.AutoSize = true;
            this.snapCheckBox.Location = new Point(116, 85);
            this.snapCheckBox.Name = StringResources.GetText157();
            this.snapCheckBox.Size = new Size(91, 17);
            this.snapCheckBox.TabIndex = 22;
            this.snapCheckBox.Text = StringResources.GetText158();
            // fadeLabel
            this.fadeLabel.AutoSize = true;
            this.fadeLabel.Location = new Point(222, 22);
            this.fadeLabel.Name = StringResources.GetText159();
            this.fadeLabel.Size = new Size(26, 13);
            this.fadeLabel.TabIndex = 0;
            this.fadeLabel.Text = StringResources.GetText160();
            // endLabel
            this.endLabel.AutoSize = true;
            this.endLabel.Location = new Point(113, 22);
            this.endLabel.Name = StringResources.GetText161();
            this.endLabel.Size = new Size(31, 13);
            this.endLabel.TabIndex = 0;
            this.endLabel.Text = StringResources.GetText162();
            // startLabel
            this.startLabel.AutoSize = true;
            this.startLabel.Location = new Point(10, 22);
            this.startLabel.Name = StringResources.GetText163();
            this.startLabel.Size = new Size(29, 13);
            this.startLabel.TabIndex = 0;
            this.startLabel.Text = StringResources.GetText164();
            // keyGroupBox
            this.keyGroupBox.Controls.Add(this.sampleStartKnob);
            this.keyGroupBox.Controls.Add(this.blockSizeKnob);
            this.keyGroupBox.Controls.Add(this.detectKeyButton);
            this.keyGroupBox.Controls.Add(this.rootKeyComboBox);
            this.keyGroupBox.Controls.Add(this.rootKeyLabel);
            this.keyGroupBox.Location = new Point(155, 340);
            this.keyGroupBox.Name = StringResources.GetText165();
            this.keyGroupBox.Size = new Size(343, 117);
            this.keyGroupBox.TabIndex = 12;
            this.keyGroupBox.TabStop = false;
            this.keyGroupBox.Text = StringResources.GetText166();
            // detectKeyButton
            this.detectKeyButton.Location = new Point(68, 59);
            this.detectKeyButton.Name = StringResources.GetText167();
            this.detectKeyButton.Size = new Size(121, 23);
            this.detectKeyButton.TabIndex = 16;
            this.detectKeyButton.Text = StringResources.GetText168();
            this.detectKeyButton.Click += new EventHandler(this.OnDetectKeyClick);
            // rootKeyComboBox
            this.rootKeyComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.rootKeyComboBox.Location = new Point(126, 32);
            this.rootKeyComboBox.MaxDropDownItems = 10;
            this.rootKeyComboBox.Name = StringResources.GetText169();
            this.rootKeyComboBox.Size = new Size(63, 21);
            this.rootKeyComboBox.TabIndex = 8;
            this.rootKeyComboBox.SelectedIndexChanged += new EventHandler(this.OnRootKeyChanged);
            // rootKeyLabel
            this.rootKeyLabel.AutoSize = true;
            this.rootKeyLabel.Location = new Point(56, 35);
            this.rootKeyLabel.Name = StringResources.GetText170();
            this.rootKeyLabel.Size = new Size(56, 13);
            this.rootKeyLabel.TabIndex = 6;
            this.rootKeyLabel.Text = StringResources.GetText171();
            // samplesGroupBox
            this.samplesGroupBox.Controls.Add(this.moveDownButton);
            this.samplesGroupBox.Controls.Add(this.moveUpButton);
            this.samplesGroupBox.Controls.Add(this.removeButton);
            this.samplesGroupBox.Controls.Add(this.addButton);
            this.samplesGroupBox.Controls.Add(this.sampleListBox);
            this.samplesGroupBox.Location = new Point(0, 219);
            this.samplesGroupBox.Name = StringResources.GetText172();
            this.samplesGroupBox.Size = new Size(147, 238);
            this.samplesGroupBox.TabIndex = 1;
            this.samplesGroupBox.TabStop = false;
            this.samplesGroupBox.Text = StringResources.GetText173();
            // moveDownButton
            this.moveDownButton.Image = Icons.LoadSecondaryBitmap;
            this.moveDownButton.Location = new Point(117, 121);
            this.moveDownButton.Name = StringResources.GetText174();
            this.moveDownButton.Size = new Size(24, 64);
            this.moveDownButton.TabIndex = 137;
            this.moveDownButton.UseVisualStyleBackColor = true;
            this.moveDownButton.Click += new EventHandler(this.OnMoveDownClick);
            // moveUpButton
            this.moveUpButton.Image = Icons.LoadTertiaryBitmap;
            this.moveUpButton.Location = new Point(117, 51);
            this.moveUpButton.Name = StringResources.GetText175();
            this.moveUpButton.Size = new Size(24, 64);
            this.moveUpButton.TabIndex = 136;
            this.moveUpButton.UseVisualStyleBackColor = true;
            this.moveUpButton.Click += new EventHandler(this.OnMoveUpClick);
            // removeButton
            this.removeButton.Image = Icons.LoadQuaternaryBitmap;
            this.removeButton.Location = new Point(86, 207);
            this.removeButton.Name = StringResources.GetText176();
            this.removeButton.Size = new Size(24, 24);
            this.removeButton.TabIndex = 41;
            this.removeButton.Click += new EventHandler(this.OnRemoveClick);
            // addButton
            this.addButton.Image = Icons.LoadPrimaryBitmap;
            this.addButton.Location = new Point(56, 207);
            this.addButton.Name = StringResources.GetText177();
            this.addButton.Size = new Size(24, 24);
            this.addButton.TabIndex = 40;
            this.addButton.Click += new EventHandler(this.OnAddClick);
            // sampleListBox
            this.sampleListBox.AllowDrop = true;
            this.sampleListBox.BorderStyle = BorderStyle.None;
            this.sampleListBox.FormattingEnabled = true;
            this.sampleListBox.Location = new Point(6, 19);
            this.sampleListBox.Name = StringResources.GetText178();
            this.sampleListBox.Size = new Size(104, 182);
            this.sampleListBox.TabIndex = 4;
            this.sampleListBox.SelectedIndexChanged += new EventHandler(this.OnSampleSelectionChanged);
            this.sampleListBox.DragDrop += new DragEventHandler(this.OnSampleDragDrop);
            this.sampleListBox.DragEnter += new DragEventHandler(this.OnSampleDragEnter);
            this.sampleListBox.DoubleClick += new EventHandler(this.OnSampleDoubleClick);
            // envelopeGroupBox
            this.envelopeGroupBox.Controls.Add(this.level4Knob);
            this.envelopeGroupBox.Controls.Add(this.level3Knob);
            this.envelopeGroupBox.Controls.Add(this.delayKnob);
            this.envelopeGroupBox.Controls.Add(this.rate4Knob);
            this.envelopeGroupBox.Controls.Add(this.rate3Knob);
            this.envelopeGroupBox.Controls.Add(this.rate2Knob);
            this.envelopeGroupBox.Controls.Add(this.level2Knob);
            this.envelopeGroupBox.Controls.Add(this.level1Knob);
            this.envelopeGroupBox.Controls.Add(this.rate1Knob);
            this.envelopeGroupBox.Location = new Point(0, 463);
            this.envelopeGroupBox.Name = StringResources.GetText179();
            this.envelopeGroupBox.Size = new Size(498, 118);
            this.envelopeGroupBox.TabIndex = 13;
            this.envelopeGroupBox.TabStop = false;
            this.envelopeGroupBox.Text = StringResources.GetText180();
            // level4Knob
            this.level4Knob.SetTitle(StringResources.GetText181());
            this.level4Knob.SetLabelSize(10);
            this.level4Knob.Location = new Point(474, 19);
            this.level4Knob.SetMaximum(127);
            this.level4Knob.SetMinimum(0);
            this.level4Knob.Name = StringResources.GetText182();
            this.level4Knob.SetShowScale(false);
            this.level4Knob.SetShowValue(false);
            this.level4Knob.Size = new Size(50, 90);
            this.level4Knob.SetStep(1);
            this.level4Knob.TabIndex = 19;
            this.level4Knob.Text = StringResources.GetText182();
            this.level4Knob.SetUnit(null);
            this.level4Knob.SetValue(0);
            this.level4Knob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            this.level4Knob.AddFormatValue(new EventHandler<KnobControl.FormatEventArgs>(this.FormatLevel));
            this.level4Knob.Visible = false;
            // level3Knob
            this.level3Knob.SetTitle(StringResources.GetText183());
            this.level3Knob.SetLabelSize(10);
            this.level3Knob.Location = new Point(362, 19);
            this.level3Knob.SetMaximum(127);
            this.level3Knob.SetMinimum(0);
            this.level3Knob.Name = StringResources.GetText184();
            this.level3Knob.SetShowScale(false);
            this.level3Knob.SetShowValue(false);
            this.level3Knob.Size = new Size(50, 90);
            this.level3Knob.SetStep(1);
            this.level3Knob.TabIndex = 18;
            this.level3Knob.Text = StringResources.GetText184();
            this.level3Knob.SetUnit(null);
            this.level3Knob.SetValue(0);
            this.level3Knob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            this.level3Knob.AddFormatValue(new EventHandler<KnobControl.FormatEventArgs>(this.FormatLevel));
            // delayKnob
            this.delayKnob.SetTitle(StringResources.GetText185());
            this.delayKnob.SetLabelSize(10);
            this.delayKnob.Location = new Point(306, 19);
            this.delayKnob.SetMaximum(127);
            this.delayKnob.SetMinimum(0);
            this.delayKnob.Name = StringResources.GetText186();
            this.delayKnob.SetShowScale(false);
            this.delayKnob.SetShowValue(false);
            this.delayKnob.Size = new Size(50, 90);
            this.delayKnob.SetStep(1);
            this.delayKnob.TabIndex = 17;
            this.delayKnob.Text = StringResources.GetText186();
            this.delayKnob.SetUnit(null);
            this.delayKnob.SetValue(0);
            this.delayKnob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            // rate4Knob
            this.rate4Knob.SetTitle(StringResources.GetText187());
            this.rate4Knob.SetLabelSize(10);
            this.rate4Knob.Location = new Point(418, 19);
            this.rate4Knob.SetMaximum(121);
            this.rate4Knob.SetMinimum(0);
            this.rate4Knob.Name = StringResources.GetText188();
            this.rate4Knob.SetShowScale(false);
            this.rate4Knob.SetShowValue(false);
            this.rate4Knob.Size = new Size(50, 90);
            this.rate4Knob.SetStep(1);
            this.rate4Knob.TabIndex = 16;
            this.rate4Knob.Text = StringResources.GetText188();
            this.rate4Knob.SetUnit(null);
            this.rate4Knob.SetValue(0);
            this.rate4Knob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            this.rate4Knob.AddFormatValue(new EventHandler<KnobControl.FormatEventArgs>(this.FormatReleaseTime));
            // rate3Knob
            this.rate3Knob.SetTitle(StringResources.GetText189());
            this.rate3Knob.SetLabelSize(10);
            this.rate3Knob.Location = new Point(250, 19);
            this.rate3Knob.SetMaximum(127);
            this.rate3Knob.SetMinimum(0);
            this.rate3Knob.Name = StringResources.GetText190();
            this.rate3Knob.SetShowScale(false);
            this.rate3Knob.SetShowValue(false);
            this.rate3Knob.Size = new Size(50, 90);
            this.rate3Knob.SetStep(1);
            this.rate3Knob.TabIndex = 15;
            this.rate3Knob.Text = StringResources.GetText190();
            this.rate3Knob.SetUnit(null);
            this.rate3Knob.SetValue(0);
            this.rate3Knob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            this.rate3Knob.AddFormatValue(new EventHandler<KnobControl.FormatEventArgs>(this.FormatDecayTime));
            // rate2Knob
            this.rate2Knob.SetTitle(StringResources.GetText191());
            this.rate2Knob.SetLabelSize(10);
            this.rate2Knob.Location = new Point(138, 19);
            this.rate2Knob.SetMaximum(127);
            this.rate2Knob.SetMinimum(0);
            this.rate2Knob.Name = StringResources.GetText192();
            this.rate2Knob.SetShowScale(false);
            this.rate2Knob.SetShowValue(false);
            this.rate2Knob.Size = new Size(50, 90);
            this.rate2Knob.SetStep(1);
            this.rate2Knob.TabIndex = 14;
            this.rate2Knob.Text = StringResources.GetText192();
            this.rate2Knob.SetUnit(null);
            this.rate2Knob.SetValue(0);
            this.rate2Knob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            this.rate2Knob.AddFormatValue(new EventHandler<KnobControl.FormatEventArgs>(this.FormatAttackTime));
            // level2Knob
            this.level2Knob.SetTitle(StringResources.GetText193());
            this.level2Knob.SetLabelSize(10);
            this.level2Knob.Location = new Point(194, 19);
            this.level2Knob.SetMaximum(127);
            this.level2Knob.SetMinimum(3);
            this.level2Knob.Name = StringResources.GetText194();
            this.level2Knob.SetShowScale(false);
            this.level2Knob.SetShowValue(false);
            this.level2Knob.Size = new Size(50, 90);
            this.level2Knob.SetStep(1);
            this.level2Knob.TabIndex = 13;
            this.level2Knob.Text = StringResources.GetText194();
            this.level2Knob.SetUnit(null);
            this.level2Knob.SetValue(3);
            this.level2Knob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            this.level2Knob.AddFormatValue(new EventHandler<KnobControl.FormatEventArgs>(this.FormatLevel));
            // level1Knob
            this.level1Knob.SetTitle(StringResources.GetText195());
            this.level1Knob.SetLabelSize(10);
            this.level1Knob.Location = new Point(82, 19);
            this.level1Knob.SetMaximum(127);
            this.level1Knob.SetMinimum(0);
            this.level1Knob.Name = StringResources.GetText196();
            this.level1Knob.SetShowScale(false);
            this.level1Knob.SetShowValue(false);
            this.level1Knob.Size = new Size(50, 90);
            this.level1Knob.SetStep(1);
            this.level1Knob.TabIndex = 11;
            this.level1Knob.Text = StringResources.GetText196();
            this.level1Knob.SetUnit(null);
            this.level1Knob.SetValue(0);
            this.level1Knob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            this.level1Knob.AddFormatValue(new EventHandler<KnobControl.FormatEventArgs>(this.FormatLevel));
            // rate1Knob
            this.rate1Knob.SetTitle(StringResources.GetText197());
            this.rate1Knob.SetLabelSize(10);
            this.rate1Knob.Location = new Point(26, 19);
            this.rate1Knob.SetMaximum(127);
            this.rate1Knob.SetMinimum(0);
            this.rate1Knob.Name = StringResources.GetText198();
            this.rate1Knob.SetShowScale(false);
            this.rate1Knob.SetShowValue(false);
            this.rate1Knob.Size = new Size(50, 90);
            this.rate1Knob.SetStep(1);
            this.rate1Knob.TabIndex = 12;
            this.rate1Knob.Text = StringResources.GetText198();
            this.rate1Knob.SetUnit(null);
            this.rate1Knob.SetValue(0);
            this.rate1Knob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            this.rate1Knob.AddFormatValue(new EventHandler<KnobControl.FormatEventArgs>(this.FormatRate));
            // sampleStartKnob
            this.sampleStartKnob.SetTitle(StringResources.GetText199());
            this.sampleStartKnob.SetLabelSize(10);
            this.sampleStartKnob.Location = new Point(263, 20);
            this.sampleStartKnob.SetMaximum(64);
            this.sampleStartKnob.SetMinimum(-64);
            this.sampleStartKnob.Name = StringResources.GetText200();
            this.sampleStartKnob.SetShowScale(false);
            this.sampleStartKnob.SetShowValue(false);
            this.sampleStartKnob.Size = new Size(50, 90);
            this.sampleStartKnob.SetStep(1);
            this.sampleStartKnob.TabIndex = 36;
            this.sampleStartKnob.Text = StringResources.GetText201();
            this.sampleStartKnob.SetUnit(null);
            this.sampleStartKnob.SetValue(0);
            this.sampleStartKnob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            // blockSizeKnob
            this.blockSizeKnob.SetTitle(StringResources.GetText202());
            this.blockSizeKnob.SetLabelSize(10);
            this.blockSizeKnob.Location = new Point(207, 19);
            this.blockSizeKnob.SetMaximum(127);
            this.blockSizeKnob.SetMinimum(0);
            this.blockSizeKnob.Name = StringResources.GetText203();
            this.blockSizeKnob.SetShowScale(false);
            this.blockSizeKnob.SetShowValue(false);
            this.blockSizeKnob.Size = new Size(50, 90);
            this.blockSizeKnob.SetStep(1);
            this.blockSizeKnob.TabIndex = 13;
            this.blockSizeKnob.Text = StringResources.GetText204();
            this.blockSizeKnob.SetUnit(null);
            this.blockSizeKnob.SetValue(0);
            this.blockSizeKnob.AddValueChanged(new EventHandler(this.OnKnobValueChanged));
            // waveView
            this.waveView.GridColor = Color.DimGray;
            this.waveView.FillColor = Color.FromArgb(160, 70, 130, 180);
            this.waveView.Location = new Point(0, 0);
            this.waveView.Name = StringResources.GetText205();
            this.waveView.FillEnabled = false;
            this.waveView.Size = new Size(498, 213);
            this.waveView.TabIndex = 0;
            this.waveView.Text = StringResources.GetText205();
            this.waveView.LineColor = Color.FromArgb(180, 25, 130);
            this.waveView.MouseDown += new MouseEventHandler(this.OnPlayStart);
            this.waveView.MouseUp += new MouseEventHandler(this.OnPlayStop);
            this.waveView.DoubleClick += new EventHandler(this.OnActivate);
            // PatchEditor
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.envelopeGroupBox);
            this.Controls.Add(this.keyGroupBox);
            this.Controls.Add(this.loopGroupBox);
            this.Controls.Add(this.waveView);
            this.Controls.Add(this.samplesGroupBox);
            this.Name = StringResources.GetText206();
            this.Size = new Size(498, 585);
            this.loopGroupBox.ResumeLayout(false);
            this.loopGroupBox.PerformLayout();
            ((ISupportInitialize)this.fadeUpDown).EndInit();
            ((ISupportInitialize)this.endUpDown).EndInit();
            ((ISupportInitialize)this.startUpDown).EndInit();
            this.keyGroupBox.ResumeLayout(false);
            this.keyGroupBox.PerformLayout();
            this.samplesGroupBox.ResumeLayout(false);
            this.envelopeGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Steps Recalculate runs; None means the knob handler skips it.
        /// </summary>
        private enum RenderScope
        {
            None = 0,
            Envelope = 1,
            Render = 2,
            Both = 3,
        }

        /// <summary>
        /// How Recalculate treats the overlay: Playing shows the zone render, Stopped clears it and
        /// Paused leaves it.
        /// </summary>
        private enum PlaybackState
        {
            Stopped = 0,
            Paused = 1,
            Playing = 2,
        }
    }
}
