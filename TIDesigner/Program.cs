using System;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// The designer's start: it opens TIDesigner, which edits the theme file in the working folder.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			Application.Run(new TIDesigner());
		}
	}
}
