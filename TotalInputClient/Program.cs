using System;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// The client's start. MainForm loads ResourceLib.dll, TotalInDB.xsd and the settings file by
	/// relative path, so the client runs from its own folder.
	/// </summary>
	public class TotalInputClient
	{
		[STAThread]
		public static void Main()
		{
			MainForm Form = new MainForm();
			// The Pocket PC shows the form over its whole working area, 240 x 269 below the title
			// bar, where the keyboard (top 167, 102 high) and the buttons (top 239, 30 high) end.
			Form.ClientSize = new System.Drawing.Size(240, 269);
			Application.Run(Form);
		}
	}
}
