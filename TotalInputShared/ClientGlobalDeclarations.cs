using System;
using System.Collections;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// Holds the message types that the client and the server exchange.
	/// </summary>
	public class ParsedDataTypes
	{
		public enum XMLMessageType
		{
			xmlNoMessage,
			xmlMouseMessage,
			xmlKeyMessage,
			xmlThemeInitRequestMessage,
			xmlStartTransactionMessage,
			xmlEndTransactionMessage,
			xmlActiveWindowIndicatorMessage,
			xmlConnectedMessage,
			xmlDisconnectedMessage,
			xmlErrorMessage,
			xmlServerShutdownMessage,
			xmlTotalINDSMessage,
			// Requests that the client sends out.
			MouseMove,
			HardKeyboard,
			ItemClick,
			ThemeChange,
			// A command made by the on-screen keyboard.
			Parameters,
			// Requests that the server receives.
			ThemeItem,
			ThemeRequest
		}
	}

	/// <summary>
	/// The element names of the messages, in upper case as the server compares them, and the
	/// transaction state of the client.
	/// </summary>
	public class GlobalVariables : ParsedDataTypes
	{
		public const string XML_KEYBOARD = "KEYBOARD";
		public const string XML_KEYBOARD_END = "</KEYBOARD>";
		public const string XML_SHIFT = "SHIFT";
		public const string XML_ALT = "ALT";
		public const string XML_CONTROL = "CONTROL";
		public const string XML_CHARINT = "CHARINT";
		public const string XML_CHAR = "CHAR";
		public const string XML_MOUSE = "MOUSE";
		public const string XML_MOUSE_END = "</MOUSE>";
		public const string XML_MOUSE_X = "MOUSEX";
		public const string XML_MOUSE_Y = "MOUSEY";
		public const string XML_MOUSE_LEFT_BUTTON = "LEFTBUTTON";
		public const string XML_MOUSE_RIGHT_BUTTON = "RIGHTBUTTON";
		public const string XML_MOUSE_SCROLL = "SCROLL";
		public const string XML_THEMEITEM = "THEMEITEM";
		public const string XML_THEMEITEM_END = "</THEMEITEM>";
		public const string XML_ITEM_ID = "ITEMID";
		public const string XML_THEMEREQUEST = "THEMEREQUEST";
		public const string XML_THEMEREQUEST_END = "</THEMEREQUEST>";
		public const string XML_THEME_ID = "THEMEID";
		public const string XML_THEMEINITREQUEST = "THEMEINITREQUEST";
		// The request has no content, so the client writes it as an empty element.
		public const string XML_THEMEINITREQUEST_END = "<THEMEINITREQUEST />";
		public const string XML_ACTIVE_WINDOWS_LIST = "ACTIVEWINDOWSLIST";
		public const string XML_WINDOW = "WINDOW";
		public const string XML_TITLE = "TITLE";
		public const string XML_WHDL = "WHDL";

		public class TransactionInfo
		{
			public bool IsInTransaction = false;
			public Guid TransactionID = Guid.Empty;
		}
	}

	/// <summary>
	/// One named value of a message.
	/// </summary>
	public class ParsedValue
	{
		private string FName;
		private object FValue;

		public ParsedValue(string Name, object Value)
		{
			FName = Name;
			FValue = Value;
		}

		public string Name
		{
			get { return FName; }
		}

		public string ValueSTR
		{
			get { return Convert.ToString(FValue); }
		}

		public long ValueINT
		{
			get { return Convert.ToInt64(FValue); }
		}

		public bool ValueBOOL
		{
			get { return Convert.ToBoolean(FValue); }
		}

		public byte[] ValueBYTEA
		{
			get { return (byte[])FValue; }
		}

		public MouseInfo ValueMOUSEI
		{
			get { return (MouseInfo)FValue; }
		}

		public KeyInfo ValueKEYI
		{
			get { return (KeyInfo)FValue; }
		}
	}

	/// <summary>
	/// A message of one type with its values in the order they were added.
	/// </summary>
	public class ParsedData
	{
		private ParsedDataTypes.XMLMessageType FType;
		private ArrayList FItems = new ArrayList();

		public ParsedData(ParsedDataTypes.XMLMessageType Type)
		{
			FType = Type;
		}

		public ParsedDataTypes.XMLMessageType Type
		{
			get { return FType; }
		}

		public ArrayList Items
		{
			get { return FItems; }
		}

		public int Count
		{
			get { return FItems.Count; }
		}

		public ParsedValue GetItem(int Index)
		{
			return (ParsedValue)FItems[Index];
		}

		public void Add(string Name, object Value)
		{
			FItems.Add(new ParsedValue(Name, Value));
		}
	}

	public struct MouseInfo
	{
		public int AX;
		public int AY;
		public bool LeftButton;
		public bool RightButton;
		public bool Scroll;
	}

	public struct KeyInfo
	{
		public bool Shift;
		public bool Alt;
		public bool Control;
		public string KeyCode;
		public int CharInt;
		public string Char;
	}

	/// <summary>
	/// One key of the on-screen keyboard: its codes, labels and rectangle, both edges inclusive.
	/// </summary>
	public struct KBDMatrix
	{
		public int RegCode;
		public string RegLater;
		public string CapLater;
		public int XStart;
		public int YStart;
		public int XEnd;
		public int YEnd;
		public FunctionalKey FunKey;
		public bool HasCapitalLetter;
	}

	public enum FunctionalKey
	{
		Normal,
		Caps_Lock,
		Shift,
		ALT,
		Control
	}

	public enum CultureList
	{
		EN
	}

	public class ActionLocalResult
	{
		public enum ActionType
		{
			Execute,
			ExecuteTheme,
			ErrorStartTransactionReceiving,
			ErrorStartTransactionIDExist,
			ErrorEndTransactionReceiving,
			ErrorEndTransactionBlock,
			// Nothing to send or to do.
			NoAction
		}
	}
}
