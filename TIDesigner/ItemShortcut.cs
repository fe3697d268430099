using System;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// Asks for the program that the server starts when the item is pressed.
	/// </summary>
	public class ItemShortcut : ItemFunctionDialog
	{
		public System.Windows.Forms.TextBox edShortcut;

		public ItemShortcut() : this(new System.Windows.Forms.TextBox())
		{
		}

		private ItemShortcut(System.Windows.Forms.TextBox Field) : base("Shortcut", "Program", Field)
		{
			edShortcut = Field;
		}
	}
}
