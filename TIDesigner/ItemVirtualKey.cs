using System;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// Asks for the keys an item sends, as virtual key codes joined by +, e.g. (16)+(65) for Shift+A.
	/// </summary>
	public class ItemVirtualKey : ItemFunctionDialog
	{
		public System.Windows.Forms.TextBox edVkey;

		public ItemVirtualKey() : this(new System.Windows.Forms.TextBox())
		{
		}

		private ItemVirtualKey(System.Windows.Forms.TextBox Field) : base("Virtual Key", "Virtual Keys", Field)
		{
			edVkey = Field;
		}
	}
}
