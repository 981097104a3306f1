using System;
using System.Windows.Forms;

namespace ProjectPRIRATIX
/* The entry point of this app. */
{
	static class Program
	{
		/// <summary>
		/// Windows Forms and its file dialogs need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}
	}
}
