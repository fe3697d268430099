using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Com.Beltetro.RD.TotalInputElite;
using Xunit;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// The designer's jobs, driven through TIDesigner's own handlers as its buttons run them, with
	/// its dialogs answered as a user would; each result is read back from the theme file.
	/// </summary>
	public class DesignerJobTests : TestSandbox
	{
		private TIDesigner Designer;

		public DesignerJobTests()
		{
			Designer = new TIDesigner();
			// Shown, with the queued messages run, so the form's load handlers have run before a
			// test drives it.
			Designer.Show();
			Application.DoEvents();
		}

		public override void Dispose()
		{
			Designer.Dispose();
			base.Dispose();
		}

		private T Field<T>(string Name)
		{
			return (T)typeof(TIDesigner).GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Designer);
		}

		private void Run(string Handler)
		{
			// The designer is passed as the sender. DoEvents then runs what the handler queued.
			typeof(TIDesigner).GetMethod(Handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Designer, new object[] { Designer, EventArgs.Empty });
			Application.DoEvents();
		}

		private void Tab(int Index)
		{
			Field<TabControl>("MainTabControl").SelectedIndex = Index;
			Run("MainTabControl_Click");
		}

		/// <summary>
		/// Answers the next dialog of type T (a message box when T is Form) with Answer once it
		/// is shown, then clicks its button named Button.
		/// </summary>
		private void Answer<T>(Action<T> Answer, string Button) where T : Form
		{
			// The timer must be started before the handler that opens the dialog is run. The modal
			// dialog blocks Run, and the timer ticks inside the dialog's own message loop. It
			// stops at the first match, so each call answers one dialog.
			Timer Poll = new Timer();
			Poll.Interval = 50;
			Poll.Tick += delegate
			{
				foreach (Form Open in Application.OpenForms)
				{
					if (Open is T && Open != Designer && Open.Visible)
					{
						Poll.Stop();
						Answer((T)Open);
						foreach (Control Child in Open.Controls)
							if (Child is Button && Child.Text == Button)
								((Button)Child).PerformClick();
						return;
					}
				}
			};
			Poll.Start();
		}

		private static TotalInDBClass Saved
		{
			// A new instance reads the theme file, so the result is what the designer saved, not
			// what it holds.
			get { return new TotalInDBClass(); }
		}

		private Guid NewTheme(string Name)
		{
			Answer<NewTheme>(Dialog => Dialog.edThemeName.Text = Name, "OK");
			Run("btnNewTheme_Click");
			return new Guid(Saved.GetItemTypes().Select("ItemTypeName='" + Name + "'")[0][TotalInDBClass.ROW_ITEMTYPE].ToString());
		}

		private void Draw(int X1, int Y1, int X2, int Y2)
		{
			// One move between press and release, so the box spans from the first point to the
			// second.
			Designer.WorkingArea_MouseDown(Designer.pbWorkingArea, new MouseEventArgs(MouseButtons.Left, 1, X1, Y1, 0));
			Designer.WorkingArea_MouseMove(Designer.pbWorkingArea, new MouseEventArgs(MouseButtons.Left, 0, X2, Y2, 0));
			Designer.WorkingArea_MouseUp(Designer.pbWorkingArea, new MouseEventArgs(MouseButtons.Left, 1, X2, Y2, 0));
		}

		[Fact]
		public void A_theme_is_made_renamed_and_deleted()
		{
			Tab(1);
			// Cancel saves nothing.
			Answer<NewTheme>(Dialog => Dialog.edThemeName.Text = "Ignored", "Cancel");
			Run("btnNewTheme_Click");
			Assert.Equal(0, Saved.GetItemTypes().Rows.Count);
			NewTheme("Games");
			NewTheme("Office");
			Answer<NewTheme>(Dialog => Dialog.edThemeName.Text = "Play", "OK");
			// Edit and delete act on the selected theme, which after the two new themes is still
			// the first one made.
			Run("btnEditTheme_Click");
			Assert.Equal(new[] { "Play", "Office" }, Names(Saved.GetItemTypes()));
			Answer<Form>(Box => { }, "OK");
			Run("btnDeleteTheme_Click");
			Assert.Equal(new[] { "Office" }, Names(Saved.GetItemTypes()));
			// A theme other than the first, with a box, is renamed and another made: the area shows
			// the items of the theme selected.
			Guid Work = NewTheme("Work");
			ComboBox Themes = Field<ComboBox>("cbItemType");
			Themes.SelectedValue = Work.ToString();
			Draw(20, 30, 80, 70);
			Answer<NewTheme>(Dialog => Dialog.edThemeName.Text = "Job", "OK");
			Run("btnEditTheme_Click");
			// The area must hold exactly the items of the theme that is selected now, as counted
			// from the file.
			Assert.Equal(Saved.GetItemsbyItemType(new Guid(Themes.SelectedValue.ToString())).Rows.Count, Designer.pbWorkingArea.Controls.Count);
			Themes.SelectedValue = Work.ToString();
			NewTheme("Spare");
			Assert.Equal(Saved.GetItemsbyItemType(new Guid(Themes.SelectedValue.ToString())).Rows.Count, Designer.pbWorkingArea.Controls.Count);
		}

		private static string[] Names(DataTable Themes)
		{
			string[] Result = new string[Themes.Rows.Count];
			for (int i = 0; i < Result.Length; i++)
				Result[i] = Themes.Rows[i][TotalInDBClass.ROW_ITEMTYPENAME].ToString();
			return Result;
		}

		[Fact]
		public void A_drawn_box_becomes_an_item_that_is_moved_resized_given_a_function_applied_and_deleted()
		{
			Tab(1);
			Guid Theme = NewTheme("Keys");
			Draw(20, 30, 80, 70);
			Designer.MoveRight_Click(null, EventArgs.Empty);
			Designer.MoveDown_Click(null, EventArgs.Empty);
			Run("btnSizeRight_Click");
			Field<TextBox>("edSizeH").Text = "50";
			Field<TextBox>("edItemName").Text = "Shift A";
			Designer.CurrentBox.Image = new Bitmap(4, 4);
			Answer<ItemVirtualKey>(Dialog => Dialog.edVkey.Text = "(16)+(65)", "OK");
			// The click opens the ItemVirtualKey dialog, so Answer was set up just before it.
			Field<RadioButton>("rbKey").PerformClick();
			Field<CheckBox>("cbItemVisible").Checked = false;
			Run("btnApply_Click");
			DataRow Item = Saved.GetItemsbyItemType(Theme).Rows[0];
			Assert.Equal("Shift A", Item[TotalInDBClass.ROW_ITEMNAME]);
			Assert.Equal("(16)+(65)", Item[TotalInDBClass.ROW_FUNCTION]);
			Assert.Equal(new Guid(TotalInDBClass.FUNCTIONTYPE_VIRTUALKEY).ToString(), Item[TotalInDBClass.ROW_FUNCTIONTYPE]);
			Assert.False((bool)Item[TotalInDBClass.ROW_VISIBLE]);
			Assert.NotEqual(DBNull.Value, Item[TotalInDBClass.ROW_PICTURE]);
			// Drawn as 60 × 40 at (20, 30). Each move adds 1 to get (21, 31), and the size button
			// adds 1 to the width, making 61. The height is the 50 typed in.
			Assert.Equal(new object[] { 21, 31, 61, 50 }, new object[] { Item["StartX"], Item["StartY"], Item["Width"], Item["Hight"] });
			Answer<Form>(Box => { }, "OK");
			Run("btnDeleteItem_Click");
			Assert.Equal(0, Saved.GetItemsbyItemType(Theme).Rows.Count);
			// A box dragged past the right edge at once ends at that edge.
			Draw(200, 100, 300, 140);
			Item = Saved.GetItemsbyItemType(Theme).Rows[0];
			// The delete left no item, so this box is row 0. Width 39 puts its right edge at 239.
			Assert.Equal(new object[] { 200, 39 }, new object[] { Item["StartX"], Item["Width"] });
		}

		[Fact]
		public void An_item_switches_to_another_theme_or_starts_a_program()
		{
			Tab(1);
			Guid Other = NewTheme("Other");
			Guid Theme = NewTheme("Main");
			Field<ComboBox>("cbItemType").SelectedValue = Theme.ToString();
			Draw(10, 10, 60, 40);
			Answer<ItemTheme>(Dialog => Dialog.cbItemTheme.SelectedValue = Other.ToString(), "OK");
			Field<RadioButton>("rbTheme").PerformClick();
			Run("btnApply_Click");
			Draw(100, 100, 150, 140);
			Answer<ItemShortcut>(Dialog => Dialog.edShortcut.Text = "/usr/bin/true", "OK");
			Field<RadioButton>("rbShortcut").PerformClick();
			Run("btnApply_Click");
			DataTable Items = Saved.GetItemsbyItemType(Theme);
			Assert.Equal(Other.ToString(), Items.Rows[0][TotalInDBClass.ROW_FUNCTION]);
			Assert.Equal(new Guid(TotalInDBClass.FUNCTIONTYPE_TEMPLATE).ToString(), Items.Rows[0][TotalInDBClass.ROW_FUNCTIONTYPE]);
			Assert.Equal("/usr/bin/true", Items.Rows[1][TotalInDBClass.ROW_FUNCTION]);
			Assert.Equal(new Guid(TotalInDBClass.FUNCTIONTYPE_EXECUTE).ToString(), Items.Rows[1][TotalInDBClass.ROW_FUNCTIONTYPE]);
		}

		[Fact]
		public void A_wallpaper_is_added_from_a_picture_file_shown_and_deleted()
		{
			string Picture = System.IO.Path.Combine(Folder, "sky.png");
			new Bitmap(8, 8).Save(Picture, System.Drawing.Imaging.ImageFormat.Png);
			Tab(2);
			Answer<WallpaperPictureSelect>(Dialog => Dialog.edWallpaper.Text = Picture, "OK");
			Run("btnAddWalpaper_Click");
			// Only the file's name is stored as the wallpaper's name, not its path.
			Assert.Equal("sky.png", Saved.GetSkins().Rows[0][TotalInDBClass.ROW_SKINNAME]);
			Assert.NotNull(Designer.pbWorkingArea.Image);
			Answer<Form>(Box => { }, "OK");
			Run("btnDeleteWallPaper_Click");
			Assert.Equal(0, Saved.GetSkins().Rows.Count);
		}

		[Fact]
		public void At_most_four_themes_and_one_wallpaper_are_checked_active()
		{
			// Written before the designer is made again, so the new one loads the five themes and
			// two wallpapers.
			TotalInDBClass DB = new TotalInDBClass();
			for (int i = 0; i < 5; i++)
				DB.InserItemType("Theme" + i);
			DB.InserSkin("Red", null);
			DB.InserSkin("Blue", null);
			Designer.Dispose();
			Designer = new TIDesigner();
			Designer.Show();
			CheckedListBox Themes = Field<CheckedListBox>("clbThemes"), Wallpapers = Field<CheckedListBox>("clbWallpaper");
			for (int i = 0; i < 5; i++)
			{
				Themes.SelectedIndex = i;
				Themes.SetItemChecked(i, true);
			}
			for (int i = 0; i < 2; i++)
			{
				Wallpapers.SelectedIndex = i;
				Wallpapers.SetItemChecked(i, true);
			}
			// The fifth check is refused and its box left unchecked, and only the first wallpaper
			// checked stays active.
			Assert.Equal(4, Saved.GetItemTypes().Select("Active=1").Length);
			Assert.False(Themes.GetItemChecked(4));
			Assert.Equal("Red", Saved.GetSkins().Select("Active=1")[0][TotalInDBClass.ROW_SKINNAME]);
			Assert.Single(Saved.GetSkins().Select("Active=1"));
			Themes.SelectedIndex = 0;
			Themes.SetItemChecked(0, false);
			// Unchecking a theme makes it inactive in the file at once.
			Assert.Equal(3, Saved.GetItemTypes().Select("Active=1").Length);
		}
	}
}
