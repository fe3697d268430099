/*
 * Models an on-screen keyboard drawn in a 240-by-102 pixel area. The constructor fills a list of
 * key rectangles, and FindKey(X, Y) maps a tap position to the key under it. Modifier keys (CAPS,
 * Shift, ALT, Control) only toggle flags held in the instance. Any other key becomes a KEYBOARD
 * entry in the ParsedData exposed by Command, with Shift, Control and Alt flags taken from the
 * current state; ALT, Control and Shift are then cleared, while CAPS stays on until tapped again.
 * ResourceSufixSTR is "H" while CAPS or Shift is in force and "" otherwise, and both FindKey
 * overloads clear Command, so callers read it right after FindKey(X, Y).
 */
using System;
using System.Collections;
using Com.Beltetro.RD.TotalInput;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// The layout list and the modifier flags live in the same instance, so views that share one
	/// instance also share CAPS, Shift, ALT and Control state and the contents of Command.
	/// </summary>
	public class ZKeyboard
	{// Class ZKeyboard

		/// <summary>
		/// Chains to the culture constructor with CultureList.EN, so both constructors fill KeyList
		/// through the same FillKeyStruct call.
		/// </summary>
		public ZKeyboard() : this(CultureList.EN)
		{
		}

		//		Private Variables

		private ArrayList KeyList = new ArrayList();
		/// <summary>
		/// Changed only by a CAPS tap in FindKey(X, Y) or by the CapsLock setter; unlike the other
		/// three flags, typing a regular key does not clear it.
		/// </summary>
		private bool IsCAPS = false;
		/// <summary>
		/// One-shot modifier: a regular key found by FindKey(X, Y) copies it into KeyInfo.Shift and
		/// then resets it to false.
		/// </summary>
		private bool IsShift = false;
		/// <summary>
		/// One-shot like IsShift: copied into KeyInfo.Alt for the next regular key, then reset.
		/// </summary>
		private bool IsALT = false;
		/// <summary>
		/// One-shot like IsShift: copied into KeyInfo.Control for the next regular key, then reset.
		/// </summary>
		private bool IsCTRL = false;
		/// <summary>
		/// Holds either "H" or "" in all the code here; "H" marks that CAPS or Shift was in force
		/// when it was last recomputed.
		/// </summary>
		private string LResourceSufixSTR = "";
		/// <summary>
		/// Set by FindKey(X, Y) to whether that call flipped LResourceSufixSTR, e.g. "" to "H"
		/// gives true, while "H" staying "H" gives false.
		/// </summary>
		private bool IsCapsChanged = false;

		//		TotalInput Specific Helpers
		private ParsedData LastCommand = new ParsedData(ParsedDataTypes.XMLMessageType.Parameters);

		/// <summary>
		/// Fills KeyList through FillKeyStruct; the table built is the same for every Culture value
		/// passed in.
		/// </summary>
		public ZKeyboard(CultureList Culture)
		{
			FillKeyStruct();
		}

		/// <summary>
		/// Returns LastCommand, which both FindKey overloads clear at the start of each call, so
		/// its items describe only the most recent call.
		/// </summary>
		public ParsedData Command
		{
			get
			{
				return this.LastCommand;
			}
		}

		/// <summary>
		/// Reading this property rewrites LResourceSufixSTR from the current flags, "H" when CAPS
		/// or Shift is on and "" otherwise, and the result compares the field with the value just
		/// stored in that same branch. Reading it after using the CapsLock or Shift setters brings
		/// the suffix back in line with those flags.
		/// </summary>
		public bool CapsChanged
		{
			get
			{
				if ((IsCAPS) | (IsShift))
				{
					LResourceSufixSTR = "H";
					return (LResourceSufixSTR == "H");
				}
				else
				{
					LResourceSufixSTR = "";
					return (LResourceSufixSTR == "");
				}
			}
		}

		/// <summary>
		/// The CapsLock and Shift setters assign the flag directly and leave LResourceSufixSTR
		/// alone; e.g. setting CapsLock to true keeps the suffix at "" until CapsChanged is read or
		/// FindKey(X, Y) recomputes it.
		/// </summary>
		public bool CapsLock
		{
			get
			{
				return this.IsCAPS;
			}
			set
			{
				IsCAPS = value;
			}
		}

		/// <summary>
		/// Setting Shift to true arms it for the next regular key found by FindKey(X, Y), which
		/// then resets it to false.
		/// </summary>
		public bool Shift
		{
			get
			{
				return this.IsShift;
			}
			set
			{
				IsShift = value;
			}
		}

		/// <summary>
		/// Setting Alt here arms it for the next regular key found by FindKey(X, Y), which then
		/// clears it.
		/// </summary>
		public bool Alt
		{
			get
			{
				return this.IsALT;
			}
			set
			{
				IsALT = value;
			}
		}

		/// <summary>
		/// Setting Control here arms it for the next regular key found by FindKey(X, Y), which then
		/// clears it.
		/// </summary>
		public bool Control
		{
			get
			{
				return this.IsCTRL;
			}
			set
			{
				IsCTRL = value;
			}
		}

		/// <summary>
		/// Exposes the list that FindKey searches, so callers can read each KBDMatrix to draw the
		/// keys; anything added or removed through it changes later hit tests.
		/// </summary>
		public ArrayList KeybdList
		{
			get
			{
				return this.KeyList;
			}
		}

		/// <summary>
		/// Read-only view of the suffix; it changes only inside FindKey(X, Y) and the CapsChanged
		/// getter.
		/// </summary>
		public string ResourceSufixSTR
		{
			get
			{
				return this.LResourceSufixSTR;
			}
		}

		/// <summary>
		/// Hit-tests the point against each key rectangle in list order with inclusive bounds, then
		/// applies the hit key: modifier keys toggle state, any other key adds one KEYBOARD command
		/// to LastCommand.
		/// </summary>
		public KBDMatrix FindKey(int X, int Y)
		{
			int i = 0;
			// Clearing first means that after a modifier tap Command holds no key entry from an
			// earlier call.
			LastCommand.Items.Clear();
			// Stays a freshly made KBDMatrix when no rectangle contains the point.
			KBDMatrix Result = new KBDMatrix();
			try
			{

				// Example: X=30, Y=40 fails Tab (XEnd 23) and then matches q (X 24..41, Y 34..50).
				// Neighbouring keys never share a pixel, e.g. q ends at 41 and w starts at 42, so
				// at most one key contains any point.
				for (i = 0; i <= KeyList.Count; i++)
				{
					if (((KBDMatrix) KeyList[i]).XStart <= X)
					{
						if (((KBDMatrix) KeyList[i]).XEnd >= X)
						{
							if (((KBDMatrix) KeyList[i]).YStart <= Y)
							{
								if (((KBDMatrix) KeyList[i]).YEnd >= Y)
								{
									Result = (KBDMatrix) KeyList[i];
									// Setting i to Count lets the loop's i++ carry it past the
									// bound, so the search stops at the first hit.
									i = KeyList.Count;
								}
							}
						}
					}
				}

				// Branches on the hit key's FunKey; Normal keys and any value not listed fall to
				// the default branch.
				switch (Result.FunKey)
				{
					// Example: CAPS off and suffix "" becomes CAPS on, IsCapsChanged true, suffix
					// "H"; if Shift had already made the suffix "H", IsCapsChanged is false
					// instead.
					case FunctionalKey.Caps_Lock:
						IsCAPS = !(IsCAPS);
						if (!IsCAPS)
						{
							this.IsCapsChanged = LResourceSufixSTR == "H";
							LResourceSufixSTR = "";
						}
						else
						{
							this.IsCapsChanged = LResourceSufixSTR == "";
							LResourceSufixSTR = "H";
						}
						break;
					// ALT and Control taps only flip their own flag and leave the suffix alone, so
					// tapping one twice before a regular key cancels it.
					case FunctionalKey.ALT:
						IsALT = !(IsALT);
						break;
					case FunctionalKey.Control:
						IsCTRL = !(IsCTRL);
						break;
					// Same pattern as the Caps_Lock branch, applied to the Shift flag.
					case FunctionalKey.Shift:
						IsShift = !(IsShift);
						if (!IsShift)
						{
							this.IsCapsChanged = LResourceSufixSTR == "H";
							LResourceSufixSTR = "";
						}
						else
						{
							this.IsCapsChanged = LResourceSufixSTR == "";
							LResourceSufixSTR = "H";
						}
						break;
					// Builds the keystroke from the lowercase label RegLater; capitalisation
					// travels only through the Shift flag, and CapLater is never sent.
					default:
						KeyInfo TempKBD = new KeyInfo();
						TempKBD.Alt = false;
						TempKBD.Char = Result.RegLater;
						// CharInt carries the key's RegCode, the same number FindKey(int) searches
						// on.
						TempKBD.CharInt = Result.RegCode;
						TempKBD.Control = false;
						TempKBD.KeyCode = Result.RegLater;
						TempKBD.Shift = false;

						// CAPS and Shift both map to KeyInfo.Shift, so with both on the key is
						// still sent once with Shift true.
						if (IsCAPS)
						{
							TempKBD.Shift = true;
						}
						if (IsShift)
						{
							TempKBD.Shift = true;
						}
						if (IsCTRL)
						{
							TempKBD.Control = true;
						}
						if (IsALT)
						{
							TempKBD.Alt = true;
						}

						// Adds the single KEYBOARD item for this call to the LastCommand cleared
						// at the top of the method.
						LastCommand.Add("KEYBOARD", TempKBD);

						// The suffix is recomputed before Shift is cleared below, so it reflects
						// the state this key was typed in; e.g. Shift on with suffix "" gives
						// IsCapsChanged true and suffix "H".
						if (IsCAPS | IsShift)
						{
							this.IsCapsChanged = LResourceSufixSTR == "";
							LResourceSufixSTR = "H";
						}
						else
						{
							this.IsCapsChanged = LResourceSufixSTR == "H";
							LResourceSufixSTR = "";
						}
						// ALT, Control and Shift are reset after every regular key, while IsCAPS
						// is kept so CAPS stays in force across keys.
						IsALT = false;
						IsCTRL = false;
						IsShift = false;
						break;
				}
				return Result;
			}
			catch
			{
				// Any exception raised during the search or the switch is swallowed and Result is
				// returned as it stood at that point.
				return Result;
			}
		}

		/// <summary>
		/// Looks a key up by RegCode only, returning the first match in list order; e.g. KeyID 81
		/// returns the q entry. It toggles no modifier and adds no command.
		/// </summary>
		public KBDMatrix FindKey(int KeyID)
		{
			int i = 0;
			// Clearing here means this overload also empties whatever the previous FindKey(X, Y)
			// placed in Command.
			this.LastCommand.Items.Clear();
			KBDMatrix Result = new KBDMatrix();
			try
			{

				for (i = 0; i <= KeyList.Count; i++)
				{
					if (((KBDMatrix) KeyList[i]).RegCode == KeyID)
					{
						Result = (KBDMatrix) KeyList[i];
						i = KeyList.Count;
					}
				}
				return Result;
			}
			catch
			{
				// Any exception during the search is swallowed and Result is returned as it stood
				// at that point.
				return Result;
			}
		}

		/// <summary>
		/// Appends the fixed layout as six rows, each 17 pixels tall starting at Y 0, 17, 34, 51,
		/// 68 and 85, with every row spanning X 0 to 239. The whole fill sits inside one try, so an
		/// exception part-way leaves KeyList holding only the keys added before it.
		/// </summary>
		private void FillKeyStruct()
		{
			try
			{
				// Row at Y 34..50, added first: Tab at X 0..23, then q through ] at 18 pixels
				// each. A single TKeyStroke variable is refilled and passed to Add for every key.
				KBDMatrix TKeyStroke = new KBDMatrix();
				// RegCode is what FindKey(int) matches and what becomes KeyInfo.CharInt; RegLater
				// becomes KeyInfo.Char and KeyInfo.KeyCode.
				TKeyStroke.RegCode = 9;
				TKeyStroke.RegLater = "Tab";
				TKeyStroke.CapLater = "Tab";
				TKeyStroke.XStart = 0;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 23;
				TKeyStroke.YEnd = 50;
				// FunKey selects the branch in FindKey(X, Y); Normal keys such as Tab produce a
				// KEYBOARD command.
				TKeyStroke.FunKey = FunctionalKey.Normal;
				// HasCapitalLetter is true exactly where CapLater differs from RegLater, as for
				// letters and symbol pairs, and false where both labels match.
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 81;
				TKeyStroke.RegLater = "q";
				TKeyStroke.CapLater = "Q";
				TKeyStroke.XStart = 24;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 41;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 87;
				TKeyStroke.RegLater = "w";
				TKeyStroke.CapLater = "W";
				TKeyStroke.XStart = 42;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 59;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 69;
				TKeyStroke.RegLater = "e";
				TKeyStroke.CapLater = "E";
				TKeyStroke.XStart = 60;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 77;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 82;
				TKeyStroke.RegLater = "r";
				TKeyStroke.CapLater = "R";
				TKeyStroke.XStart = 78;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 95;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 84;
				TKeyStroke.RegLater = "t";
				TKeyStroke.CapLater = "T";
				TKeyStroke.XStart = 96;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 113;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 89;
				TKeyStroke.RegLater = "y";
				TKeyStroke.CapLater = "Y";
				TKeyStroke.XStart = 114;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 131;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 85;
				TKeyStroke.RegLater = "u";
				TKeyStroke.CapLater = "U";
				TKeyStroke.XStart = 132;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 149;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 73;
				TKeyStroke.RegLater = "i";
				TKeyStroke.CapLater = "I";
				TKeyStroke.XStart = 150;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 167;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 79;
				TKeyStroke.RegLater = "o";
				TKeyStroke.CapLater = "O";
				TKeyStroke.XStart = 168;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 185;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 80;
				TKeyStroke.RegLater = "p";
				TKeyStroke.CapLater = "P";
				TKeyStroke.XStart = 186;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 203;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 219;
				TKeyStroke.RegLater = "[";
				TKeyStroke.CapLater = "{";
				TKeyStroke.XStart = 204;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 221;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 221;
				TKeyStroke.RegLater = "]";
				TKeyStroke.CapLater = "}";
				TKeyStroke.XStart = 222;
				TKeyStroke.YStart = 34;
				TKeyStroke.XEnd = 239;
				TKeyStroke.YEnd = 50;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				// Row at Y 51..67: CAPS at 0..23, a through ' at 17 pixels each, then Enter
				// widened to 211..239.
				TKeyStroke.RegCode = 20;
				TKeyStroke.RegLater = "CaspLock";
				TKeyStroke.CapLater = "CaspLock";
				TKeyStroke.XStart = 0;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 23;
				TKeyStroke.YEnd = 67;
				// Caps_Lock sends taps on this key to the toggle branch instead of emitting a
				// keystroke.
				TKeyStroke.FunKey = FunctionalKey.Caps_Lock;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 65;
				TKeyStroke.RegLater = "a";
				TKeyStroke.CapLater = "A";
				// Keys here are 17 pixels wide (24..40), one less than the 18 of the row above, so
				// columns do not line up between these two rows.
				TKeyStroke.XStart = 24;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 40;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 83;
				TKeyStroke.RegLater = "s";
				TKeyStroke.CapLater = "S";
				TKeyStroke.XStart = 41;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 57;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 68;
				TKeyStroke.RegLater = "d";
				TKeyStroke.CapLater = "D";
				TKeyStroke.XStart = 58;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 74;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 70;
				TKeyStroke.RegLater = "f";
				TKeyStroke.CapLater = "F";
				TKeyStroke.XStart = 75;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 91;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 71;
				TKeyStroke.RegLater = "g";
				TKeyStroke.CapLater = "G";
				TKeyStroke.XStart = 92;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 108;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 72;
				TKeyStroke.RegLater = "h";
				TKeyStroke.CapLater = "H";
				TKeyStroke.XStart = 109;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 125;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 74;
				TKeyStroke.RegLater = "j";
				TKeyStroke.CapLater = "J";
				TKeyStroke.XStart = 126;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 142;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 75;
				TKeyStroke.RegLater = "k";
				TKeyStroke.CapLater = "K";
				TKeyStroke.XStart = 143;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 159;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 76;
				TKeyStroke.RegLater = "l";
				TKeyStroke.CapLater = "L";
				TKeyStroke.XStart = 160;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 176;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 186;
				TKeyStroke.RegLater = ";";
				TKeyStroke.CapLater = ":";
				TKeyStroke.XStart = 177;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 193;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 222;
				TKeyStroke.RegLater = "'";
				TKeyStroke.CapLater = "\"";
				TKeyStroke.XStart = 194;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 210;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 13;
				TKeyStroke.RegLater = "Enter";
				TKeyStroke.CapLater = "Enter";
				TKeyStroke.XStart = 211;
				TKeyStroke.YStart = 51;
				TKeyStroke.XEnd = 239;
				TKeyStroke.YEnd = 67;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				// Row at Y 68..84: Shift at 0..23, z through /, UP, and \ at the right edge
				// (223..239).
				TKeyStroke.RegCode = 160;
				TKeyStroke.RegLater = "Shift";
				TKeyStroke.CapLater = "Shift";
				TKeyStroke.XStart = 0;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 23;
				TKeyStroke.YEnd = 84;
				// Shift routes taps to the Shift toggle branch, which also updates the suffix.
				TKeyStroke.FunKey = FunctionalKey.Shift;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 90;
				TKeyStroke.RegLater = "z";
				TKeyStroke.CapLater = "Z";
				TKeyStroke.XStart = 24;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 41;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 88;
				TKeyStroke.RegLater = "x";
				TKeyStroke.CapLater = "X";
				TKeyStroke.XStart = 42;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 59;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 67;
				TKeyStroke.RegLater = "c";
				TKeyStroke.CapLater = "C";
				TKeyStroke.XStart = 60;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 78;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 86;
				TKeyStroke.RegLater = "v";
				TKeyStroke.CapLater = "V";
				TKeyStroke.XStart = 79;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 96;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 66;
				TKeyStroke.RegLater = "b";
				TKeyStroke.CapLater = "B";
				TKeyStroke.XStart = 97;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 114;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 78;
				TKeyStroke.RegLater = "n";
				TKeyStroke.CapLater = "N";
				TKeyStroke.XStart = 115;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 132;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 77;
				TKeyStroke.RegLater = "m";
				TKeyStroke.CapLater = "M";
				TKeyStroke.XStart = 133;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 150;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 188;
				TKeyStroke.RegLater = ",";
				TKeyStroke.CapLater = "<";
				TKeyStroke.XStart = 151;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 168;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 190;
				TKeyStroke.RegLater = ".";
				TKeyStroke.CapLater = ">";
				TKeyStroke.XStart = 169;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 186;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 191;
				TKeyStroke.RegLater = "/";
				TKeyStroke.CapLater = "?";
				TKeyStroke.XStart = 187;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 204;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 38;
				TKeyStroke.RegLater = "UP";
				TKeyStroke.CapLater = "UP";
				TKeyStroke.XStart = 205;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 222;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 220;
				TKeyStroke.RegLater = "\\";
				TKeyStroke.CapLater = "|";
				TKeyStroke.XStart = 223;
				TKeyStroke.YStart = 68;
				TKeyStroke.XEnd = 239;
				TKeyStroke.YEnd = 84;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				// Row at Y 85..101: CTRL, LWIN, INS, ALT, a 90-pixel space bar at 79..168, APPS
				// and the Left, Down and Right keys; Left, Down and Right sit directly under /, UP
				// and \ in the row above.
				TKeyStroke.RegCode = 162;
				TKeyStroke.RegLater = "CTRL";
				TKeyStroke.CapLater = "CTRL";
				TKeyStroke.XStart = 0;
				TKeyStroke.YStart = 85;
				TKeyStroke.XEnd = 23;
				TKeyStroke.YEnd = 101;
				// Control routes taps to the one-shot Control toggle.
				TKeyStroke.FunKey = FunctionalKey.Control;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 91;
				TKeyStroke.RegLater = "LWIN";
				TKeyStroke.CapLater = "LWIN";
				TKeyStroke.XStart = 24;
				TKeyStroke.YStart = 85;
				TKeyStroke.XEnd = 41;
				TKeyStroke.YEnd = 101;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 45;
				TKeyStroke.RegLater = "INS";
				TKeyStroke.CapLater = "INS";
				TKeyStroke.XStart = 42;
				TKeyStroke.YStart = 85;
				TKeyStroke.XEnd = 59;
				TKeyStroke.YEnd = 101;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 164;
				TKeyStroke.RegLater = "ALT";
				TKeyStroke.CapLater = "ALT";
				TKeyStroke.XStart = 60;
				TKeyStroke.YStart = 85;
				TKeyStroke.XEnd = 78;
				TKeyStroke.YEnd = 101;
				// ALT routes taps to the one-shot ALT toggle.
				TKeyStroke.FunKey = FunctionalKey.ALT;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 32;
				TKeyStroke.RegLater = " ";
				TKeyStroke.CapLater = " ";
				TKeyStroke.XStart = 79;
				TKeyStroke.YStart = 85;
				TKeyStroke.XEnd = 168;
				TKeyStroke.YEnd = 101;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 93;
				TKeyStroke.RegLater = "APPS";
				TKeyStroke.CapLater = "APPS";
				TKeyStroke.XStart = 169;
				TKeyStroke.YStart = 85;
				TKeyStroke.XEnd = 186;
				TKeyStroke.YEnd = 101;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 37;
				TKeyStroke.RegLater = "Left";
				TKeyStroke.CapLater = "Left";
				TKeyStroke.XStart = 187;
				TKeyStroke.YStart = 85;
				TKeyStroke.XEnd = 204;
				TKeyStroke.YEnd = 101;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 40;
				TKeyStroke.RegLater = "Down";
				TKeyStroke.CapLater = "Down";
				TKeyStroke.XStart = 205;
				TKeyStroke.YStart = 85;
				TKeyStroke.XEnd = 222;
				TKeyStroke.YEnd = 101;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 39;
				TKeyStroke.RegLater = "Right";
				TKeyStroke.CapLater = "Right";
				TKeyStroke.XStart = 223;
				TKeyStroke.YStart = 85;
				TKeyStroke.XEnd = 239;
				TKeyStroke.YEnd = 101;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				// Top row at Y 0..16, appended after the lower rows; since no rectangles overlap,
				// list order does not change which key a point hits. It holds Esc at 0..18, F1 to
				// F12 at 17 pixels each, and Del at 223..239.
				TKeyStroke.RegCode = 27;
				TKeyStroke.RegLater = "Esc";
				TKeyStroke.CapLater = "Esc";
				TKeyStroke.XStart = 0;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 18;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 112;
				TKeyStroke.RegLater = "F1";
				TKeyStroke.CapLater = "F1";
				TKeyStroke.XStart = 19;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 35;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 113;
				TKeyStroke.RegLater = "F2";
				TKeyStroke.CapLater = "F2";
				TKeyStroke.XStart = 36;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 52;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 114;
				TKeyStroke.RegLater = "F3";
				TKeyStroke.CapLater = "F3";
				TKeyStroke.XStart = 53;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 69;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 115;
				TKeyStroke.RegLater = "F4";
				TKeyStroke.CapLater = "F4";
				TKeyStroke.XStart = 70;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 86;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 116;
				TKeyStroke.RegLater = "F5";
				TKeyStroke.CapLater = "F5";
				TKeyStroke.XStart = 87;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 103;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 117;
				TKeyStroke.RegLater = "F6";
				TKeyStroke.CapLater = "F6";
				TKeyStroke.XStart = 104;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 120;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 118;
				TKeyStroke.RegLater = "F7";
				TKeyStroke.CapLater = "F7";
				TKeyStroke.XStart = 121;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 137;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 119;
				TKeyStroke.RegLater = "F8";
				TKeyStroke.CapLater = "F8";
				TKeyStroke.XStart = 138;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 154;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 120;
				TKeyStroke.RegLater = "F9";
				TKeyStroke.CapLater = "F9";
				TKeyStroke.XStart = 155;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 171;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 121;
				TKeyStroke.RegLater = "F10";
				TKeyStroke.CapLater = "F10";
				TKeyStroke.XStart = 172;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 188;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 122;
				TKeyStroke.RegLater = "F11";
				TKeyStroke.CapLater = "F11";
				TKeyStroke.XStart = 189;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 205;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 123;
				TKeyStroke.RegLater = "F12";
				TKeyStroke.CapLater = "F12";
				TKeyStroke.XStart = 206;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 222;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 46;
				TKeyStroke.RegLater = "Del";
				TKeyStroke.CapLater = "Del";
				TKeyStroke.XStart = 223;
				TKeyStroke.YStart = 0;
				TKeyStroke.XEnd = 239;
				TKeyStroke.YEnd = 16;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
				// Row at Y 17..33: ` and the digits 1 to 0 at 17 pixels each, then - and =, then
				// Back over 221..239.
				TKeyStroke.RegCode = 192;
				TKeyStroke.RegLater = "`";
				TKeyStroke.CapLater = "~";
				TKeyStroke.XStart = 0;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 16;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 49;
				TKeyStroke.RegLater = "1";
				TKeyStroke.CapLater = "!";
				TKeyStroke.XStart = 17;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 33;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 50;
				TKeyStroke.RegLater = "2";
				TKeyStroke.CapLater = "@";
				TKeyStroke.XStart = 34;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 50;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 51;
				TKeyStroke.RegLater = "3";
				TKeyStroke.CapLater = "#";
				TKeyStroke.XStart = 51;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 67;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 52;
				TKeyStroke.RegLater = "4";
				TKeyStroke.CapLater = "$";
				TKeyStroke.XStart = 68;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 84;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 53;
				TKeyStroke.RegLater = "5";
				TKeyStroke.CapLater = "%";
				TKeyStroke.XStart = 85;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 101;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 54;
				TKeyStroke.RegLater = "6";
				TKeyStroke.CapLater = "^";
				TKeyStroke.XStart = 102;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 118;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 55;
				TKeyStroke.RegLater = "7";
				TKeyStroke.CapLater = "&";
				TKeyStroke.XStart = 119;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 135;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 56;
				TKeyStroke.RegLater = "8";
				TKeyStroke.CapLater = "*";
				TKeyStroke.XStart = 136;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 152;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 57;
				TKeyStroke.RegLater = "9";
				TKeyStroke.CapLater = "(";
				TKeyStroke.XStart = 153;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 169;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 48;
				TKeyStroke.RegLater = "0";
				TKeyStroke.CapLater = ")";
				TKeyStroke.XStart = 170;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 186;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 189;
				TKeyStroke.RegLater = "-";
				TKeyStroke.CapLater = "_";
				TKeyStroke.XStart = 187;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 203;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				TKeyStroke.RegCode = 187;
				TKeyStroke.RegLater = "=";
				TKeyStroke.CapLater = "+";
				TKeyStroke.XStart = 204;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 220;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = true;
				KeyList.Add(TKeyStroke);
				// Last key added; when no exception occurs KeyList ends with 76 entries, 13 each
				// in the three letter rows, 9 in the bottom row and 14 each in the top and digit
				// rows.
				TKeyStroke.RegCode = 8;
				TKeyStroke.RegLater = "Back";
				TKeyStroke.CapLater = "Back";
				TKeyStroke.XStart = 221;
				TKeyStroke.YStart = 17;
				TKeyStroke.XEnd = 239;
				TKeyStroke.YEnd = 33;
				TKeyStroke.FunKey = FunctionalKey.Normal;
				TKeyStroke.HasCapitalLetter = false;
				KeyList.Add(TKeyStroke);
			}
			catch
			{
			}
		}
	}
}
