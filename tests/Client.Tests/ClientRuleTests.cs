extern alias client;
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Xml;
using Xunit;
using ClientX250Intelect = client::Com.Beltetro.RD.TotalInput.ClientX250Intelect;
using ActionType = Com.Beltetro.RD.TotalInput.ActionLocalResult.ActionType;
using XMLMessageType = Com.Beltetro.RD.TotalInput.ParsedDataTypes.XMLMessageType;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// ActionResult's rules for what MainForm sends and for received transactions, and
	/// ZKeyboard's modifier rules and the pictures of its keys.
	/// </summary>
	public class ClientRuleTests
	{
		private static ParsedData Request(XMLMessageType Type, string Name, object Value)
		{
			ParsedData Data = new ParsedData(Type);
			Data.Add(Name, Value);
			return Data;
		}

		/// <summary>
		/// Each request comes after a longer one of its kind, as the second item of one message.
		/// </summary>
		public static TheoryData<XMLMessageType, string, object, object, string> Requests = new TheoryData<XMLMessageType, string, object, object, string>
		{
			{ XMLMessageType.MouseMove, "MOUSE", new MouseInfo { AX = 300, AY = -200 }, new MouseInfo { AX = 3, AY = -2 }, "<MOUSEX>3</MOUSEX>" },
			{ XMLMessageType.HardKeyboard, "KEYBOARD", new KeyInfo { KeyCode = "F12", CharInt = 123 }, new KeyInfo { KeyCode = "Y", CharInt = 89, Shift = true }, "<CHARINT>89</CHARINT>" },
			{ XMLMessageType.Parameters, "KEYBOARD", new KeyInfo { KeyCode = "F12", CharInt = 123 }, new KeyInfo { KeyCode = "q", CharInt = 81 }, "<KEYCODE>q</KEYCODE>" },
			{ XMLMessageType.ItemClick, "ITEMID", "17", "7", "<ITEMID>7</ITEMID>" },
			{ XMLMessageType.ThemeChange, "THEMEID", "18", "8", "<THEMEID>8</THEMEID>" },
		};

		[Theory]
		[MemberData(nameof(Requests))]
		public void A_request_is_wrapped_for_sending_only_while_connected(XMLMessageType Type, string Name, object Longer, object Value, string Expected)
		{
			ClientX250Intelect Client = new ClientX250Intelect();
			ParsedData Data = Request(Type, Name, Longer);
			Data.Add(Name, Value);
			// While not connected, nothing is sent and the message keeps its type.
			Assert.Equal(ActionType.NoAction, Client.ActionResult(ref Data));
			Assert.Equal(Type, Data.Type);

			Client.IsClientConnected = true;
			Assert.Equal(ActionType.Execute, Client.ActionResult(ref Data));
			// Each item is a message of its own, one document with nothing of the item before it.
			string Message = Encoding.UTF8.GetString(Data.GetItem(1).ValueBYTEA);
			// LoadXml throws if anything of the longer first item is left in this message.
			new XmlDocument().LoadXml(Message);
			Assert.Contains(Expected, Message);

			// An empty message is not sent, even while connected.
			ParsedData Empty = new ParsedData(Type);
			Assert.Equal(ActionType.NoAction, Client.ActionResult(ref Empty));
		}

		private static ActionType Received(ClientX250Intelect Client, string XML)
		{
			// LocalParser fills the data itself, so it starts from null.
			ParsedData Data = null;
			Client.LocalParser(XML, ref Data);
			return Client.ActionResult(ref Data);
		}

		[Fact]
		public void A_received_theme_is_executed_and_transactions_open_and_close_by_their_id()
		{
			ClientX250Intelect Client = new ClientX250Intelect();
			string One = "<TRANSACTIONID>" + Guid.NewGuid() + "</TRANSACTIONID>";
			string Two = "<TRANSACTIONID>" + Guid.NewGuid() + "</TRANSACTIONID>";
			// Each step depends on the transaction that the step before left open, so the order of
			// the steps cannot change.
			Assert.Equal(ActionType.ExecuteTheme, Received(Client, "<TotalInDS><Items /></TotalInDS>"));
			Assert.Equal(ActionType.ErrorEndTransactionReceiving, Received(Client, "<ENDTRANSACTION>" + One + "</ENDTRANSACTION>"));
			Assert.Equal(ActionType.ErrorStartTransactionIDExist, Received(Client, "<STARTTRANSACTION />"));
			Assert.Equal(ActionType.NoAction, Received(Client, "<STARTTRANSACTION>" + One + "</STARTTRANSACTION>"));
			Assert.Equal(ActionType.ErrorStartTransactionReceiving, Received(Client, "<STARTTRANSACTION>" + Two + "</STARTTRANSACTION>"));
			Assert.Equal(ActionType.ErrorStartTransactionIDExist, Received(Client, "<ENDTRANSACTION />"));
			Assert.Equal(ActionType.NoAction, Received(Client, "<ENDTRANSACTION>" + One + "</ENDTRANSACTION>"));
			Assert.Equal(ActionType.NoAction, Received(Client, "<STARTTRANSACTION>" + One + "</STARTTRANSACTION>"));
			// A wrong id is reported and still ends the transaction.
			Assert.Equal(ActionType.ErrorEndTransactionBlock, Received(Client, "<ENDTRANSACTION>" + Two + "</ENDTRANSACTION>"));
			Assert.Equal(ActionType.ErrorEndTransactionReceiving, Received(Client, "<ENDTRANSACTION>" + One + "</ENDTRANSACTION>"));
		}

		/// <summary>
		/// A tap that gives no command, as a modifier does, yields an empty KeyInfo whose KeyCode
		/// is null.
		/// </summary>
		private static KeyInfo Tap(ZKeyboard Keyboard, int X, int Y)
		{
			Keyboard.FindKey(X, Y);
			return Keyboard.Command.Count == 0 ? new KeyInfo() : Keyboard.Command.GetItem(0).ValueKEYI;
		}

		[Fact]
		public void Shift_Ctrl_and_Alt_hold_for_one_key_and_Caps_Lock_until_tapped_again()
		{
			ZKeyboard Keyboard = new ZKeyboard();
			Assert.Null(Tap(Keyboard, 10, 75).KeyCode);
			// While Shift is held, keys are drawn with the pictures named with the "H" suffix.
			Assert.Equal("H", Keyboard.ResourceSufixSTR);
			Tap(Keyboard, 20, 92);
			Tap(Keyboard, 70, 92);
			KeyInfo A = Tap(Keyboard, 35, 60);
			Assert.Equal(new object[] { "a", 65, true, true, true }, new object[] { A.KeyCode, A.CharInt, A.Shift, A.Control, A.Alt });
			KeyInfo Plain = Tap(Keyboard, 35, 60);
			Assert.False(Plain.Shift || Plain.Control || Plain.Alt);

			// After Caps Lock, Shift stays on for every key, including the one at (5, 8), until
			// Caps Lock is tapped again.
			Tap(Keyboard, 10, 55);
			Assert.True(Tap(Keyboard, 35, 60).Shift);
			Assert.True(Tap(Keyboard, 35, 60).Shift);
			Assert.True(Tap(Keyboard, 5, 8).Shift);
			Tap(Keyboard, 10, 55);
			Assert.False(Tap(Keyboard, 35, 60).Shift);
			Assert.Equal("", Keyboard.ResourceSufixSTR);
		}

		[Fact]
		public void Every_key_of_the_layout_has_the_pictures_MainForm_draws_it_with()
		{
			ZKeyboard Keyboard = new ZKeyboard();
			ResourceManager Pictures = new ResourceManager("ResourceLib.NetKeyboard", Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ResourceLib.dll")));
			// Every x is tried on six rows, 17 px apart, from 0 to 85, across the 240 px width.
			for (int Y = 0; Y < 102; Y += 17)
				for (int X = 0; X < 240; X++)
				{
					KBDMatrix Key = Keyboard.FindKey(X, Y);
					Assert.NotNull(Pictures.GetObject(Key.RegLater));
					if (Key.HasCapitalLetter)
						Assert.NotNull(Pictures.GetObject(Key.RegLater + "H"));
				}
		}
	}
}
