using System;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// Asks for the theme an item switches to; TIDesigner fills cbItemTheme with the themes.
	/// </summary>
	public class ItemTheme : ItemFunctionDialog
	{
		public System.Windows.Forms.ComboBox cbItemTheme;

		public ItemTheme() : this(new System.Windows.Forms.ComboBox())
		{
		}

		private ItemTheme(System.Windows.Forms.ComboBox Field) : base("Theme", "Theme", Field)
		{
			cbItemTheme = Field;
			cbItemTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		}
	}
}
