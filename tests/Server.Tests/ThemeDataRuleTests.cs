using System;
using System.Data;
using Com.Beltetro.RD.TotalInputElite;
using Xunit;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// TotalInputElite's rules for which themes are active, and what a delete takes with it.
	/// </summary>
	public class ThemeDataRuleTests : TestSandbox
	{
		private TotalInDBClass DB;
		private static readonly Guid TEMPLATE = new Guid(TotalInDBClass.FUNCTIONTYPE_TEMPLATE);

		public ThemeDataRuleTests()
		{
			DB = new TotalInDBClass();
		}

		private bool IsActive(Guid Theme)
		{
			// Read back from the file, as the server reads it.
			return (bool)new TotalInDBClass().GetItemTypes(Theme).Rows[0][TotalInDBClass.ROW_ACTIVE];
		}

		private Guid Switch(Guid From, Guid To)
		{
			// A template item's function is the target theme's id as text.
			return DB.InsertItem("To", null, From, TEMPLATE, To.ToString(), true, 0, 0, 0, 10, 10);
		}

		[Fact]
		public void A_theme_stays_active_while_another_active_theme_switches_to_it()
		{
			Guid A = DB.InserItemType("A"), B = DB.InserItemType("B"), C = DB.InserItemType("C");
			// A new theme is inactive until an item switches to it.
			Assert.False(IsActive(C));
			Guid AtoC = Switch(A, C);
			Assert.True(IsActive(C));
			DB.ItemTypeActiveStateUpdate(A, true);
			DB.ItemTypeActiveStateUpdate(B, true);
			Guid BtoC = Switch(B, C);
			// C stays active while the switch from B remains. It goes inactive only when the last
			// switch is deleted.
			Assert.True(DB.DeleteItem(AtoC));
			Assert.True(IsActive(C));
			Assert.True(DB.DeleteItem(BtoC));
			Assert.False(IsActive(C));
		}

		[Fact]
		public void Deleting_a_theme_deletes_its_items_and_releases_the_theme_they_switch_to()
		{
			Guid A = DB.InserItemType("A"), C = DB.InserItemType("C");
			Switch(A, C);
			DB.InsertItem("Key", null, A, new Guid(TotalInDBClass.FUNCTIONTYPE_VIRTUALKEY), "(65)", true, 1);
			// Deleting A deletes its items, its switch to C among them, which is why C ends
			// inactive.
			Assert.True(DB.DeleteItemType(A));
			TotalInDBClass Saved = new TotalInDBClass();
			Assert.Equal(0, Saved.GetItemsbyItemType(A).Rows.Count);
			Assert.Equal(0, Saved.GetItemTypes(A).Rows.Count);
			Assert.False(IsActive(C));
		}

		[Fact]
		public void Only_the_first_active_wallpaper_is_served_and_unknown_ids_change_nothing()
		{
			Guid Red = DB.InserSkin("Red", null), Blue = DB.InserSkin("Blue", null);
			// Blue is activated first, yet Red is served. "First" follows the order of insertion,
			// not of activation.
			DB.SkinActiveStateUpdate(Blue, true);
			DB.SkinActiveStateUpdate(Red, true);
			// Unknown ids still report success and change nothing.
			Assert.True(DB.SkinActiveStateUpdate(Guid.NewGuid(), true));
			Assert.True(DB.DeleteSkin(Guid.NewGuid()));
			DataSet Served = new DataSet();
			Served.ReadXml(new System.IO.StringReader(new TotalInDBClass().GetThemeInitialize()));
			Assert.Equal(1, Served.Tables[TotalInDBClass.TB_SKIN].Rows.Count);
			Assert.Equal("Red", Served.Tables[TotalInDBClass.TB_SKIN].Rows[0][TotalInDBClass.ROW_SKINNAME]);
			Assert.True(DB.DeleteSkin(Red));
			// Deleting Red leaves only Blue.
			Assert.Equal(1, new TotalInDBClass().GetSkins().Rows.Count);
		}
	}
}
