using System;
using System.Data;
using System.IO;
using Com.Beltetro.RD.TotalInputElite;
using Xunit;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// TotalInputElite's rules behind the designer's Export and Import of the active configuration, and its
	/// reading of the theme file.
	/// </summary>
	public class ThemeFileRuleTests : TestSandbox
	{
		private static readonly Guid KEY = new Guid(TotalInDBClass.FUNCTIONTYPE_VIRTUALKEY);

		[Fact]
		public void Export_holds_the_active_themes_with_their_items_and_the_first_active_wallpaper_and_import_reads_it_back()
		{
			TotalInDBClass DB = new TotalInDBClass();
			Guid Active = DB.InserItemType("Active"), Idle = DB.InserItemType("Idle");
			DB.ItemTypeActiveStateUpdate(Active, true);
			DB.InsertItem("A", null, Active, KEY, "(65)", true, 0, 1, 2, 30, 40);
			DB.InsertItem("B", null, Idle, KEY, "(66)", true, 0, 1, 2, 30, 40);
			Guid Red = DB.InserSkin("Red", null), Blue = DB.InserSkin("Blue", null);
			DB.SkinActiveStateUpdate(Red, true);
			DB.SkinActiveStateUpdate(Blue, true);
			// Two wallpapers are active here, but the export is expected to hold only Red, the
			// first one, and only the active theme with its item A. Idle and B stay out.
			Assert.True(DB.ThemesExport("export.xml"));

			// With the theme file gone, the new instance starts empty. The import then meets no
			// themes already there, which the last test shows would make it fail.
			File.Delete("TotalInputDB.xml");
			DB = new TotalInDBClass();
			Assert.True(DB.ImportThemesAndSkin("export.xml"));
			// The checks below read a fresh instance, so they see what SaveDB wrote to the file,
			// not the importing instance's memory.
			Assert.True(DB.SaveDB());
			TotalInDBClass Saved = new TotalInDBClass();
			DataTable Themes = Saved.GetItemTypes(), Items = Saved.GetItems(), Skins = Saved.GetSkins();
			Assert.Equal("Active", Assert.Single(Themes.Select(""))[TotalInDBClass.ROW_ITEMTYPENAME]);
			// Imported themes come in inactive, though they were active when exported.
			Assert.False((bool)Themes.Rows[0][TotalInDBClass.ROW_ACTIVE]);
			Assert.Equal("A", Assert.Single(Items.Select(""))[TotalInDBClass.ROW_ITEMNAME]);
			Assert.Equal(30, Items.Rows[0][TotalInDBClass.ROW_WIDTH]);
			Assert.Equal("Red", Assert.Single(Skins.Select(""))[TotalInDBClass.ROW_SKINNAME]);
			// The imported wallpaper is inactive too.
			Assert.False((bool)Skins.Rows[0][TotalInDBClass.ROW_ACTIVE]);
			// The function-type table holds three rows after the import.
			Assert.Equal(3, Saved.GetItemTypes().DataSet.Tables[TotalInDBClass.TB_FunctionType].Rows.Count);
		}

		[Fact]
		public void A_theme_file_read_only_in_part_is_not_saved_over()
		{
			new TotalInDBClass().InserItemType("Kept");
			string Text = File.ReadAllText("TotalInputDB.xml");
			// Dropping the last 30 characters leaves XML that can be read only in part.
			File.WriteAllText("TotalInputDB.xml", Text.Substring(0, Text.Length - 30));
			byte[] Cut = File.ReadAllBytes("TotalInputDB.xml");
			// The insert then returns Guid.Empty, and the file must stay byte for byte as it was
			// cut.
			Assert.Equal(Guid.Empty, new TotalInDBClass().InserItemType("New"));
			Assert.Equal(Cut, File.ReadAllBytes("TotalInputDB.xml"));
		}

		[Fact]
		public void Importing_themes_already_there_fails()
		{
			TotalInDBClass DB = new TotalInDBClass();
			DB.ItemTypeActiveStateUpdate(DB.InserItemType("Active"), true);
			DB.ThemesExport("export.xml");
			// The exported theme is already present, so the import is refused and adds nothing.
			Assert.False(DB.ImportThemesAndSkin("export.xml"));
			Assert.Single(DB.GetItemTypes().Select(""));
		}
	}
}
