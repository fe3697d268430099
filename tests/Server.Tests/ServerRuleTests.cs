using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Com.Beltetro.RD.TotalInputElite;
using Xunit;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// The rules that the server's jobs rest on: message splitting, the virtual-key function, the
	/// chunked send, listening and the event log.
	/// </summary>
	public class ServerRuleTests : ServerTest
	{
		private const string XML = "<?xml version=\"1.0\"?>\r\n";
		private const string MOUSE = XML + "<MOUSE>\r\n  <MOUSEX>{0}</MOUSEX>\r\n  <MOUSEY>2</MOUSEY>\r\n  <LEFTBUTTON>False</LEFTBUTTON>\r\n  <RIGHTBUTTON>True</RIGHTBUTTON>\r\n  <SCROLL>False</SCROLL>\r\n</MOUSE>";

		[Theory]
		[InlineData(XML + "<THEMEINITREQUEST />", ParsedDataTypes.XMLMessageType.xmlThemeInitRequestMessage, 1, 0)]
		[InlineData(MOUSE, ParsedDataTypes.XMLMessageType.xmlMouseMessage, 1, 5)]
		// Two mouse messages sent fast can arrive in one read.
		[InlineData(MOUSE + MOUSE, ParsedDataTypes.XMLMessageType.xmlMouseMessage, 2, 5)]
		[InlineData(XML + "<THEMEREQUEST>\r\n  <THEMEID>x</THEMEID>\r\n</THEMEREQUEST>", ParsedDataTypes.XMLMessageType.ThemeRequest, 1, 1)]
		[InlineData("<UNKNOWN />", ParsedDataTypes.XMLMessageType.xmlNoMessage, 1, 0)]
		public void Received_text_is_cut_into_messages(string Received, ParsedDataTypes.XMLMessageType Type, int Messages, int Values)
		{
			// {0} is filled with 7 by Replace. Inputs without it are left unchanged, and both
			// copies are filled in the doubled case.
			System.Collections.ArrayList Parsed = new Intelect().LocalParser(Received.Replace("{0}", "7"));
			Assert.Equal(Messages, Parsed.Count);
			foreach (ParsedData Message in Parsed)
			{
				Assert.Equal(Type, Message.Type);
				// Values counts a message's items: five for a mouse message, one for a theme
				// request, none for init.
				Assert.Equal(Values, Message.Count);
			}
			if (Type == ParsedDataTypes.XMLMessageType.xmlMouseMessage)
			{
				// Reading the last message checks that the second of two mouse messages is parsed
				// too. Item 0 is MOUSEX and item 3 is RIGHTBUTTON.
				Assert.Equal(7, ((ParsedData)Parsed[Messages - 1]).GetItem(0).ValueINT);
				Assert.True(((ParsedData)Parsed[0]).GetItem(3).ValueBOOL);
			}
		}

		[Theory]
		[InlineData("(65)", "65 1|65 3")]
		[InlineData("(65)+(66)", "65 1|65 3|66 1|66 3")]
		[InlineData("(17)+(18)+(46)", "162 1|164 1|46 1|162 3|164 3|46 3")]
		// Caps Lock is pressed for the keys after it and pressed again at the end.
		[InlineData("(20)+(65)", "20 1|20 3|65 1|65 3|20 1|20 3")]
		public void Virtual_key_function_is_parsed_into_key_presses(string Function, string Presses)
		{
			TotalInDBClass DB = new TotalInDBClass();
			Guid Item = DB.InsertItem("Keys", null, DB.InserItemType("Theme"), new Guid(TotalInDBClass.FUNCTIONTYPE_VIRTUALKEY), Function, true, 0);
			CaptureOutput();
			SocketServer Server = new SocketServer();
			// No connection is made; the text is handed straight to OnReceive.
			new Intelect().OnReceive(new ReceivedEventArgs(EventType.Received, XML + "<THEMEITEM>\r\n  <ITEMID>" + Item + "</ITEMID>\r\n</THEMEITEM>"), ref Server);
			// Lines() does not wait here, so the presses must be printed by the time OnReceive
			// returns.
			Assert.Equal(Presses.Split('|').Select(P => "KeybdEvent(" + P.Replace(" ", ", ") + ")"), Lines());
		}

		[Fact]
		public void A_message_of_whole_chunks_is_ended_and_the_next_is_sent()
		{
			TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
			Listener.Start();
			int ListenerPort = ((IPEndPoint)Listener.LocalEndpoint).Port;
			System.Threading.Tasks.Task<Socket> Accepted = Listener.AcceptSocketAsync();
			using (ProtocolPeer PDA = new ProtocolPeer(ListenerPort, false))
			{
				TcpSreamSession Session = new TcpSreamSession(Accepted.Result);
				Session.OnStreamSReceivedEvent += delegate { };
				Session.Start();
				// 1024 bytes fill exactly two chunks, leaving no short last chunk to end the
				// message, yet the end marker must still follow.
				Session.SendMessage(Encoding.UTF8.GetBytes(new string('a', 1024)));
				Assert.Equal(1024, PDA.Receive().Length);
				System.Threading.Thread.Sleep(100);
				Session.SendMessage(Encoding.UTF8.GetBytes("next"));
				Assert.Equal("next", PDA.Receive());
			}
			Listener.Stop();
		}

		[Fact]
		public void A_port_in_use_fails_the_start_and_a_stopped_server_listens_no_more()
		{
			StartServer();
			// A second server on the same settings finds the port taken.
			Assert.ThrowsAny<SocketException>(() => new TotalInputServer(new Intelect()).Start());
			int StoppedPort = FreePort();
			SocketServer Stopped = new SocketServer("127.0.0.1", StoppedPort, ProtocolType.Tcp);
			Stopped.OnServerSReceivedEvent += delegate { };
			Stopped.StartServer();
			Stopped.StopServer();
			// The pause gives the stopped listener time to close before the connect is tried.
			System.Threading.Thread.Sleep(300);
			Assert.ThrowsAny<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, StoppedPort));
		}

		[Fact]
		public void Log_entries_are_written_under_the_application_as_source()
		{
			new RLog("Total Input Test").WriteLog("disk full", EventLogEntryType.Warning, 4242);
			// The newest Application entry is taken as this one, so nothing else may log in
			// between.
			EventLogEntry Entry = new EventLog("Application").Entries.Cast<EventLogEntry>().Last();
			Assert.Equal("Total Input Test", Entry.Source);
			Assert.Equal("disk full", Entry.Message);
			// InstanceId is the 4242 passed to WriteLog.
			Assert.Equal(4242, Entry.InstanceId);
			Assert.Equal(EventLogEntryType.Warning, Entry.EntryType);
		}
	}
}
