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
			Application.Run(new MainForm());
		}
	}
}
