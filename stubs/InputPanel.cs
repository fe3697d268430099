// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the Pocket PC's soft input panel, a device
// this machine lacks. It is not the panel: it only keeps the Enabled that frmSetup sets, and shows
// nothing.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private bool FEnabled = false;

		public bool Enabled
		{
			get { return FEnabled; }
			set { FEnabled = value; }
		}
	}
}
