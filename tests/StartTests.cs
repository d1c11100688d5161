/*
 * Opens the main window and checks its icon, button image, data sources, two zone tabs and title,
 * and that every zone editor's controls fit inside the editor and inside its tab. It also
 * round-trips the two remembered folders through AppSettings. Finally it checks the dialog filter
 * strings and which dropped file names the drag handler accepts.
 */
using System.IO;
using System.Windows.Forms;
using App.Localization;
using Xunit;

namespace Acoustics.Tests
{
	/// <summary>
	/// The main window as the program starts it, and the texts the program works
	/// with exactly.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void MainWindowOpensWithItsParts()
		{
			CardEditorForm form = Harness.Start();
			try
			{
				Assert.NotNull(form.Icon);
				Assert.NotNull(Harness.Get<Button>(form, "bnAdd").Image);
				Assert.NotNull(Harness.Get<ComboBox>(form, "cbDevices").DataSource);
				Assert.NotNull(Harness.Get<ListBox>(form, "lbCards").DataSource);
				Assert.Equal(2, Harness.Get<TabControl>(form, "tcSamples").TabPages.Count);
				// The title is GetText38 filled with the name and version joined by GetText20,
				// then GetText36 and an empty string.
				Assert.Equal(string.Format(StringResources.GetText38(), "Acoustics" + StringResources.GetText20() + "1.0.0", StringResources.GetText36(), string.Empty), form.Text);
				// Each zone editor is scaled as a whole with the window, so its tab shows all its parts.
				foreach (PatchEditor zone in new[] { Harness.Get<PatchEditor>(form, "gfSample1"), Harness.Get<PatchEditor>(form, "gfSample2") })
				{
					foreach (Control part in zone.Controls)
					{
						System.Drawing.Rectangle shown = part.Bounds;
						Assert.True(zone.ClientRectangle.Contains(shown), part.Name);
						// Offsetting by the editor's Location turns the part's bounds into the
						// parent's client coordinates.
						shown.Offset(zone.Location);
						Assert.True(zone.Parent.ClientRectangle.Contains(shown), part.Name);
					}
				}
			}
			finally
			{
				Harness.Close(form);
			}
		}

		[Fact]
		public void SettingsRememberTheLastFolders()
		{
			AppSettings.Default.LastCardPath = "/cards";
			AppSettings.Default.LastSamplePath = "/samples";
			AppSettings.Default.Save();
			// The path is changed after Save, so only Reload can bring "/cards" back.
			AppSettings.Default.LastCardPath = string.Empty;
			AppSettings.Default.Reload();

			Assert.Equal("/cards", AppSettings.Default.LastCardPath);
			Assert.Equal("/samples", AppSettings.Default.LastSamplePath);
		}

		[Fact]
		public void DialogFiltersAndDroppedWavFilesAreAccepted()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				// Assigning Filter throws ArgumentException for a malformed string, so these lines
				// check both texts.
				dialog.Filter = StringResources.GetText29();
				dialog.Filter = StringResources.GetText39();
			}
			Assert.EndsWith("|*" + CardFile.Extension, StringResources.GetText29());
			PatchEditor editor = new PatchEditor();
			editor.SetSource(new Bank());
			foreach (string file in new[] { "a.WAV", "b.txt" })
			{
				DragEventArgs args = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
				Harness.Call(editor, "OnSampleDragEnter", editor, args);
				// Only the .WAV file, with its extension in capitals, gets Copy; the text file
				// stays at None.
				Assert.Equal(Path.GetExtension(file) == ".WAV" ? DragDropEffects.Copy : DragDropEffects.None, args.Effect);
			}
		}
	}
}
