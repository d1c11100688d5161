using System;
using System.Windows.Forms;

namespace Acoustics
{
	internal static class Program
	{
		/// <summary>
		/// Starts the card editor.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Application.Run(new CardEditorForm());
		}
	}
}
