using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Xml;
using Com.Beltetro.RD.TotalInputElite;
using Xunit;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// The server's jobs, over loopback, as a PDA drives them.
	/// </summary>
	public class ServerJobTests : ServerTest
	{
		private Guid Office, Games, ShiftA, ToGames;

		public ServerJobTests()
		{
			TotalInDBClass DB = new TotalInDBClass();
			Office = DB.InserItemType("Office");
			Games = DB.InserItemType("Games");
			DB.InserItemType("Hidden");
			DB.ItemTypeActiveStateUpdate(Office, true);
			ShiftA = DB.InsertItem("Shift A", null, Office, new Guid(TotalInDBClass.FUNCTIONTYPE_VIRTUALKEY), "(16)+(65)", true, 0, 0, 0, 40, 40);
			// A template item's function is the target theme's id. Switching to Games makes it
			// active, so theme init lists it while Hidden stays out.
			ToGames = DB.InsertItem("To games", null, Office, new Guid(TotalInDBClass.FUNCTIONTYPE_TEMPLATE), Games.ToString(), true, 1, 40, 0, 40, 40);
			DB.InsertItem("Solitaire", null, Games, new Guid(TotalInDBClass.FUNCTIONTYPE_EXECUTE), "true", true, 0, 0, 0, 40, 40);
			DB.InserSkin("Old", new Bitmap(2, 2));
			// Old is never activated, so Blue is the only wallpaper served.
			DB.SkinActiveStateUpdate(DB.InserSkin("Blue", new Bitmap(4, 4)), true);
			StartServer();
		}

		private const string XML = "<?xml version=\"1.0\"?>\r\n";

		[Fact]
		public void Theme_init_request_gets_the_active_wallpaper_and_themes()
		{
			using (ProtocolPeer PDA = new ProtocolPeer(Port))
			{
				PDA.Send(XML + "<THEMEINITREQUEST />");
				string Reply = PDA.Receive();
				Assert.StartsWith("<TotalInDS", Reply);
				Assert.Contains("<SkinName>Blue</SkinName>", Reply);
				Assert.DoesNotContain("Old", Reply);
				Assert.Contains("Office", Reply);
				Assert.Contains("Games", Reply);
				Assert.DoesNotContain("Hidden", Reply);
				// Theme init sends themes and the wallpaper but no items; items come with a theme
				// request.
				Assert.DoesNotContain("<Items>", Reply);
			}
		}

		[Fact]
		public void Theme_request_gets_that_themes_items()
		{
			using (ProtocolPeer PDA = new ProtocolPeer(Port))
			{
				PDA.Send(XML + "<THEMEREQUEST>\r\n  <THEMEID>" + Office + "</THEMEID>\r\n</THEMEREQUEST>");
				string Reply = PDA.Receive();
				Assert.Contains("Shift A", Reply);
				Assert.Contains("To games", Reply);
				Assert.DoesNotContain("Solitaire", Reply);
			}
		}

		[Fact]
		public void Theme_switch_item_gets_the_other_themes_items()
		{
			using (ProtocolPeer PDA = new ProtocolPeer(Port))
			{
				PDA.Send(XML + "<THEMEITEM>\r\n  <ITEMID>" + ToGames + "</ITEMID>\r\n</THEMEITEM>");
				string Reply = PDA.Receive();
				Assert.Contains("Solitaire", Reply);
				Assert.DoesNotContain("Shift A", Reply);
			}
		}

		[Fact]
		public void Virtual_key_item_presses_its_keys()
		{
			using (ProtocolPeer PDA = new ProtocolPeer(Port))
			{
				PDA.Send(XML + "<THEMEITEM>\r\n  <ITEMID>" + ShiftA + "</ITEMID>\r\n</THEMEITEM>");
			}
			// Key 16 is sent as 160. With it in the function, both keys go down before either
			// comes up, each in function order.
			Assert.Equal(new string[] { "KeybdEvent(160, 1)", "KeybdEvent(65, 1)", "KeybdEvent(160, 3)", "KeybdEvent(65, 3)" }, Lines(4));
		}

		[Fact]
		public void Mouse_and_keyboard_messages_reach_the_desktop()
		{
			using (ProtocolPeer PDA = new ProtocolPeer(Port))
			{
				// Sent fast, the mouse message needs no acknowledgements. The keyboard messages
				// after it use the chunked send.
				PDA.SendFast(XML + "<MOUSE>\r\n  <MOUSEX>5</MOUSEX>\r\n  <MOUSEY>-3</MOUSEY>\r\n  <LEFTBUTTON>True</LEFTBUTTON>\r\n  <RIGHTBUTTON>False</RIGHTBUTTON>\r\n  <SCROLL>False</SCROLL>\r\n</MOUSE>");
				PDA.Send(XML + "<KEYBOARD>\r\n  <SHIFT>False</SHIFT>\r\n  <ALT>False</ALT>\r\n  <CONTROL>True</CONTROL>\r\n  <KEYCODE>c</KEYCODE>\r\n  <CHARINT>67</CHARINT>\r\n  <CHAR>c</CHAR>\r\n</KEYBOARD>");
				// A character of two bytes: the end marker counts bytes.
				PDA.Send(XML + "<KEYBOARD>\r\n  <SHIFT>False</SHIFT>\r\n  <ALT>False</ALT>\r\n  <CONTROL>False</CONTROL>\r\n  <KEYCODE>E</KEYCODE>\r\n  <CHARINT>69</CHARINT>\r\n  <CHAR>é</CHAR>\r\n</KEYBOARD>");
			}
			// CONTROL adds 162 around the key. The key sent is CHARINT, 67 or 69, whatever CHAR
			// holds. Lines(7) waits until all seven are printed.
			Assert.Equal(new string[] { "MouseEvent(5, -3, True, False, False)", "KeybdEvent(162, 1)", "KeybdEvent(67, 1)", "KeybdEvent(162, 3)", "KeybdEvent(67, 3)", "KeybdEvent(69, 1)", "KeybdEvent(69, 3)" }, Lines(7));
		}

		[Fact]
		public void Active_windows_list_gets_the_desktops_windows()
		{
			// The stand-in's windows are this machine's processes, by id and name, which may start, end or rename meanwhile.
			Func<ILookup<string, string>> Running = () => Process.GetProcesses().ToLookup(Each => Each.Id.ToString(), Each => { try { return Each.ProcessName; } catch (InvalidOperationException) { return null; } });
			// A window counts if its id and title match a process before or after the request.
			ILookup<string, string> Before = Running();
			string Reply;
			using (ProtocolPeer PDA = new ProtocolPeer(Port))
			{
				PDA.Send(XML + "<ACTIVEWINDOWSLIST />");
				Reply = PDA.Receive();
			}
			ILookup<string, string> After = Running();
			XmlDocument Windows = new XmlDocument();
			Windows.LoadXml(Reply);
			XmlNode[] Entries = Windows.SelectNodes("/ACTIVEWINDOWSLIST/WINDOW").Cast<XmlNode>().ToArray();
			Assert.NotEmpty(Entries);
			// More than half, not all, of the windows must match, since processes can change while
			// the list is built.
			Assert.True(Entries.Count(Entry => Before[Entry["WHDL"].InnerText].Concat(After[Entry["WHDL"].InnerText]).Contains(Entry["TITLE"].InnerText)) * 2 > Entries.Length);
		}

		[Fact]
		public void A_new_connection_is_served_after_the_last_closes()
		{
			for (int Connection = 0; Connection < 3; Connection++)
			{
				using (ProtocolPeer PDA = new ProtocolPeer(Port))
				{
					PDA.Send(XML + "<THEMEINITREQUEST />");
					Assert.Contains("Office", PDA.Receive());
				}
				// The pause lets the server finish with the closed connection before the next one
				// connects.
				Thread.Sleep(300);
			}
		}
	}
}
