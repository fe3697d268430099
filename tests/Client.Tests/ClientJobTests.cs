extern alias client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ClientX250Intelect = client::Com.Beltetro.RD.TotalInput.ClientX250Intelect;
using SocketClientPDA = client::Com.Beltetro.RD.TotalInput.SocketClientPDA;
using MainForm = client::Com.Beltetro.RD.TotalInput.MainForm;
using frmSetup = client::Com.Beltetro.RD.TotalInput.frmSetup;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// Each job of the client, through MainForm's own handlers where it has them, against the real
	/// server over loopback.
	/// </summary>
	public class ClientJobTests : ClientServerTest
	{
		private MainForm Form;
		private Timer ErrorWatch = new Timer();

		private void ConnectForm()
		{
			// The wallpaper StartServer stores is 240 wide, so a 240-wide image on the pad shows
			// it came over the socket. The other thread may still be busy after the image, so the
			// flag is waited for too.
			StartServer();
			Form = new MainForm();
			Call(Form, "ConnectDisConnect_Click", null, EventArgs.Empty);
			Assert.True(WaitFor(() => Form.PanelMain.Image != null && Form.PanelMain.Image.Width == 240 && !(bool)Field(Form, "IsThemeInitRequest")));
		}

		/// <summary>
		/// Only the theme boxes have a Text: it is the item's id, which is how the Copy box is
		/// found by CtrlC.
		/// </summary>
		private PictureBox[] Boxes()
		{
			return Form.Controls.OfType<PictureBox>().Where(Box => Box.Text != "").ToArray();
		}

		/// <summary>
		/// Taps 30 px inside the slot's left edge. The refresh timer's handler is then run
		/// directly, once the theme's XML has arrived, rather than waiting for the timer.
		/// </summary>
		private void TapThemeSlot(string Name)
		{
			Array Slots = (Array)Field(Form, "CustomMenuInfo");
			object Slot = Slots.Cast<object>().Single(S => (string)Field(S, "MenuName") == Name);
			Call(Form, "CustomMenu_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, (int)Field(Slot, "StartX") + 30, 10, 0));
			Assert.True(WaitFor(() => Form.GlobalXML != ""));
			Call(Form, "ThemeRefresh_Tick", null, EventArgs.Empty);
		}

		/// <summary>
		/// The title of every other window that the form shows from here on, such as its error
		/// message, each closed at once so the test goes on.
		/// </summary>
		private List<string> WatchErrors()
		{
			List<string> Shown = new List<string>();
			ErrorWatch.Interval = 50;
			ErrorWatch.Tick += delegate
			{
				// ToArray takes a copy first, since closing a form removes it from
				// Application.OpenForms during the loop. A closed form is gone from OpenForms, so
				// each title is recorded once.
				foreach (Form Open in Application.OpenForms.Cast<Form>().Where(Open => Open != Form && Open.Visible).ToArray())
				{
					Shown.Add(Open.Text);
					Open.Close();
				}
			};
			ErrorWatch.Start();
			return Shown;
		}

		private void Mouse(string Handler, MouseButtons Button, int X, int Y)
		{
			Call(Form, Handler, null, new MouseEventArgs(Button, 1, X, Y, 0));
		}

		[Fact]
		public void Options_saves_the_server_and_refuses_a_port_that_is_not_a_number()
		{
			frmSetup Setup = new frmSetup(null);
			Setup.Show();
			Setup.EdServerName.Text = "localhost";
			Setup.EdServerPort.Text = "66x";
			Assert.False(((Button)Field(Setup, "Ok")).Enabled);
			Assert.True(((Label)Field(Setup, "PortError")).Visible);
			Setup.EdServerPort.Text = "6711";
			Assert.True(((Button)Field(Setup, "Ok")).Enabled);
			Call(Setup, "Ok_Click", null, EventArgs.Empty);

			// A fresh instance read from the settings file shows that Ok_Click wrote the file, not
			// only fields of the form.
			ClientX250Intelect Saved = new ClientX250Intelect();
			Saved.ReadIniFile();
			Assert.Equal("localhost", Saved.ServerName);
			Assert.Equal(6711, Saved.ServerPort);
		}

		[Fact]
		public void Connect_to_a_port_where_no_server_listens_is_refused()
		{
			StartServer();
			SocketClientPDA Socket = new SocketClientPDA("127.0.0.1", Port + 1, System.Net.Sockets.ProtocolType.Tcp);
			Socket.StartClient();
			// StartClient returns, rather than throwing, with the client left unconnected.
			Assert.False(Socket.IsClientConnected);
		}

		[Fact]
		public void Connect_fills_the_theme_strip_with_the_active_themes_and_the_pad_with_the_wallpaper()
		{
			ConnectForm();
			Array Slots = (Array)Field(Form, "CustomMenuInfo");
			// There are always four slots: the two active themes of StartServer in the order they
			// were inserted, and the rest named Empty.
			Assert.Equal(new string[] { "Office Tools", "Browser", "Empty", "Empty" }, Slots.Cast<object>().Select(S => (string)Field(S, "MenuName")).ToArray());
		}

		[Fact]
		public void A_theme_slot_builds_its_boxes_and_a_box_runs_its_function_on_the_server()
		{
			ConnectForm();
			TapThemeSlot("Office Tools");
			Assert.Equal(2, Boxes().Length);
			Form.DynamicBox_Click(Boxes().Single(Box => Box.Text == CtrlC.ToString()), EventArgs.Empty);
			// Each key of the combination gets flag 1 in order, then each gets flag 3 in the same
			// order.
			Assert.True(Printed("KeybdEvent(162, 1)", "KeybdEvent(67, 1)", "KeybdEvent(162, 3)", "KeybdEvent(67, 3)"));
		}

		[Fact]
		public void Disconnect_removes_the_boxes_and_Connect_works_again()
		{
			ConnectForm();
			TapThemeSlot("Office Tools");
			Call(Form, "ConnectDisConnect_Click", null, EventArgs.Empty);
			Assert.Empty(Boxes());
			// Cleared so that the wait below can only be met by the image of the new session.
			Form.PanelMain.Image = null;
			// The server serves one PDA at a time: it listens anew once it has seen the session end.
			System.Threading.Thread.Sleep(500);
			Call(Form, "ConnectDisConnect_Click", null, EventArgs.Empty);
			Assert.True(WaitFor(() => Form.PanelMain.Image != null));
		}

		[Fact]
		public void Dragging_on_the_pad_moves_the_mouse_and_only_a_tap_clicks()
		{
			ConnectForm();
			Mouse("PanelMain_MouseDown", MouseButtons.Left, 100, 50);
			Mouse("PanelMain_MouseMove", MouseButtons.Left, 103, 52);
			// A drag from (100, 50) to (103, 52) sends the move relative to the press, (3, 2), not
			// the point.
			Assert.True(Printed("MouseEvent(3, 2, False, False, False)"));
			Mouse("PanelMain_MouseUp", MouseButtons.Left, 103, 52);
			Mouse("PanelMain_MouseDown", MouseButtons.Left, 103, 52);
			Mouse("PanelMain_MouseUp", MouseButtons.Left, 103, 52);
			// A right release clicks the right button alone, and the next tap the left alone.
			Mouse("PanelMain_MouseDown", MouseButtons.Right, 103, 52);
			Mouse("PanelMain_MouseUp", MouseButtons.Right, 103, 52);
			Mouse("PanelMain_MouseDown", MouseButtons.Left, 103, 52);
			Mouse("PanelMain_MouseUp", MouseButtons.Left, 103, 52);
			// Printed matches consecutive lines. So the release after the drag must send nothing
			// between the move and the tap's click.
			Assert.True(Printed("MouseEvent(3, 2, False, False, False)", "MouseEvent(0, 0, True, False, False)",
				"MouseEvent(0, 0, False, True, False)", "MouseEvent(0, 0, True, False, False)"));
		}

		[Fact]
		public void The_top_bar_hides_and_shows_the_theme_boxes_and_moves_the_mouse_buttons_away_and_back()
		{
			ConnectForm();
			// A control's Visible reads false while its form is hidden, so the form is shown
			// before Visible is checked.
			Form.Show();
			TapThemeSlot("Office Tools");
			Control LeftButton = (Control)Field(Form, "LeftButton");
			Assert.True(Boxes().All(Box => Box.Visible));
			// A tap at x 30 toggles the theme boxes, and one at x 100 moves the mouse buttons
			// between Top 239 and 275.
			Mouse("TIMenu_MouseUp", MouseButtons.Left, 30, 10);
			Assert.True(Boxes().All(Box => !Box.Visible));
			Mouse("TIMenu_MouseUp", MouseButtons.Left, 30, 10);
			Assert.True(Boxes().All(Box => Box.Visible));
			Mouse("TIMenu_MouseUp", MouseButtons.Left, 100, 10);
			Assert.Equal(275, LeftButton.Top);
			Mouse("TIMenu_MouseUp", MouseButtons.Left, 100, 10);
			Assert.Equal(239, LeftButton.Top);
		}

		[Fact]
		public void The_left_right_and_scroll_buttons_click_and_scroll()
		{
			ConnectForm();
			Call(Form, "LeftButton_Click", null, EventArgs.Empty);
			Assert.True(Printed("MouseEvent(0, 0, True, False, False)"));
			Call(Form, "RightButton_Click", null, EventArgs.Empty);
			Assert.True(Printed("MouseEvent(0, 0, False, True, False)"));
			Mouse("ButtonUp_MouseDown", MouseButtons.Left, 5, 5);
			Mouse("ButtonUp_MouseUp", MouseButtons.Left, 5, 5);
			Assert.True(Printed("MouseEvent(1, 0, False, False, True)"));
			Mouse("ButtonDown_MouseDown", MouseButtons.Left, 5, 5);
			Mouse("ButtonDown_MouseUp", MouseButtons.Left, 5, 5);
			Assert.True(Printed("MouseEvent(-1, 0, False, False, True)"));
		}

		[Fact]
		public void A_hardware_key_with_Shift_is_pressed_on_the_server()
		{
			ConnectForm();
			Call(Form, "PanelMain_KeyUp", null, new KeyEventArgs(Keys.Y | Keys.Shift));
			Assert.True(Printed("KeybdEvent(160, 1)", "KeybdEvent(89, 1)", "KeybdEvent(160, 3)", "KeybdEvent(89, 3)"));
		}

		[Fact]
		public void On_screen_keys_with_Shift_Ctrl_and_Alt_are_pressed_on_the_server()
		{
			ConnectForm();
			Form.Show();
			List<string> Errors = WatchErrors();
			// Shift, z, then CTRL, ALT, F4, then the space bar, tapped on the keyboard picture.
			foreach (int[] Tap in new int[][] { new int[] { 10, 76 }, new int[] { 30, 76 }, new int[] { 10, 93 }, new int[] { 70, 93 }, new int[] { 75, 8 }, new int[] { 120, 93 } })
			{
				Mouse("Keyboard_MouseDown", MouseButtons.Left, Tap[0], Tap[1]);
				Mouse("Keyboard_MouseUp", MouseButtons.Left, Tap[0], Tap[1]);
				// Each tap waits until the previous send has finished, so that the keys reach the
				// server in the order they were tapped.
				Assert.True(WaitFor(() => !((SocketClientPDA)Field(Form, "MySocket")).IsSending));
			}
			// CTRL and ALT stay held until F4 is tapped, then all three are released in the order
			// they were pressed.
			Assert.True(Printed("KeybdEvent(160, 1)", "KeybdEvent(90, 1)", "KeybdEvent(160, 3)", "KeybdEvent(90, 3)",
				"KeybdEvent(162, 1)", "KeybdEvent(164, 1)", "KeybdEvent(115, 1)", "KeybdEvent(162, 3)", "KeybdEvent(164, 3)", "KeybdEvent(115, 3)",
				"KeybdEvent(32, 1)", "KeybdEvent(32, 3)"));
			Assert.Empty(Errors);
		}

		public override void Dispose()
		{
			ErrorWatch.Dispose();
			// Form is null in the tests that never connect the form.
			if (Form != null)
				Form.Dispose();
			base.Dispose();
		}
	}
}
