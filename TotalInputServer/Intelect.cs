using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Com.Beltetro.RD.TotalInput
{
	public class Intelect : GlobalVariables
	{
		private const string RegKey = @"SOFTWARE\BELTETRO";
		private const string RUN_REG_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
		private const string AUTORUN_KEY = "AutoRun";
		private const string AUTORUN_KEY_BELTETRO = "TotalInput";
		private const string PORT_KEY = "Port";
		private const string PROTOCOL_KEY = "Protocol";
		private const string COMPUTER_NAME_KEY = "ComputerName";

		public const string FUNCTIONTYPE_EXECUTE = "BB65E173-AA57-4383-A0A6-909A7F991602";
		public const string FUNCTIONTYPE_VIRTUALKEY = "4A49BE54-9A40-409b-9E84-2DD3F5066C45";
		public const string FUNCTIONTYPE_TEMPLATE = "3E5A5831-77BB-4f88-B04B-1D4502A1C26F";

		public const string ROW_FUNCTIONTYPE = "FunctionTypeID";
		public const string ROW_FUNCTION = "Function";

		private enum ProtocolEnum
		{
			TCP = 0,
			IP = 1,
			UDP = 2,
			SPX = 3,
			SPX2 = 4,
			IPX = 5,
		}

		private System.Collections.ArrayList AllProcessesList;
		private int StreamLength = 0;
		private Win32Window ProcessingWin32 = null;
		private Win32Window TempWin = new Win32Window(new IntPtr(0));
		private RLog ErrorLog = new RLog("Total Input Server");

		public Intelect()
		{
		}

		public string GetWindowsStringList()
		{
			try
			{
				return System.Text.Encoding.UTF8.GetString(this.GetWindowsBytesList(), 0, StreamLength);
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return String.Empty;
			}
		}

		public byte[] GetWindowsBytesList()
		{
			// Create the memory stream to which
			// the XML output is written.
			System.IO.MemoryStream Stream = new System.IO.MemoryStream(128);

			// Create the writer.
			XmlTextWriter writer = new XmlTextWriter(Stream, null);

			try
			{
				AllProcessesList = TempWin.TopLevelWindows;

				writer.Formatting = Formatting.Indented;

				// Write the XML decleration.
				writer.WriteStartDocument();

				// Write our root element.
				writer.WriteStartElement(XML_ACTIVE_WINDOWS_LIST);

				for (int i = 0; i < AllProcessesList.Count; i++)
				{
					ProcessingWin32 = (Win32Window)AllProcessesList[i];
					if ((ProcessingWin32.IsParent(ProcessingWin32.Window)) && (ProcessingWin32.IsWindowVisible2(ProcessingWin32.Window)) && (ProcessingWin32.Text != ""))
					{
						// Write the window
						writer.WriteStartElement(XML_WINDOW);
						writer.WriteElementString(XML_TITLE, ProcessingWin32.Text);
						writer.WriteElementString(XML_WHDL, ProcessingWin32.Window.ToString());
						writer.WriteEndElement();
					}
				}

				// Terminate the document.
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();

				if (Stream != null)
				{
					Stream.Position = 0;
					StreamLength = (int)Stream.Length;
					return Stream.ToArray();
				}
				else
				{
					return new byte[0];
				}
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return new byte[0];
			}
			finally
			{
				writer.Close();
				Stream.Close();
			}
		}

		public byte[] KeyXMLWraper(KeyEventArgs ex)
		{
			// Create the memory stream to which
			// the XML output is written.
			System.IO.MemoryStream Stream = new System.IO.MemoryStream(128);

			// Create the writer.
			XmlTextWriter writer = new XmlTextWriter(Stream, null);

			try
			{
				writer.Formatting = Formatting.Indented;

				// Write the XML decleration.
				writer.WriteStartDocument();

				// Write our root element.
				writer.WriteStartElement(XML_KEYBOARD);

				writer.WriteElementString(XML_SHIFT, ex.Shift.ToString());

				writer.WriteElementString(XML_CHARINT, ex.KeyValue.ToString());
				writer.WriteElementString(XML_CHAR, ex.KeyData.ToString());

				// Terminate the document.
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();

				if (Stream != null)
				{
					Stream.Position = 0;
					return Stream.ToArray();
				}
				else
				{
					return new byte[0];
				}
			}
			catch (Exception exc)
			{
				ErrorLog.WriteLog(exc.Message, System.Diagnostics.EventLogEntryType.Error);
				return new byte[0];
			}
			finally
			{
				writer.Close();
				Stream.Close();
			}
		}

		public XMLMessageType GetXMLType(string XMLString)
		{
			try
			{
				XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
				XmlTextReader reader = new XmlTextReader(XMLString, XmlNodeType.Document, context);
				reader.XmlResolver = null;

				while (!reader.EOF)
				{
					if (reader.MoveToContent() == XmlNodeType.Element)
					{
						if (reader.Name.ToUpper() == Intelect.XML_ACTIVE_WINDOWS_LIST)
							return XMLMessageType.xmlActiveWindowIndicatorMessage;
						else if (reader.Name.ToUpper() == Intelect.XML_KEYBOARD)
							return XMLMessageType.xmlKeyMessage;
						else if (reader.Name.ToUpper() == Intelect.XML_MOUSE)
							return XMLMessageType.xmlMouseMessage;
						else if (reader.Name.ToUpper() == Intelect.XML_THEMEITEM)
							return XMLMessageType.ThemeItem;
						else if (reader.Name.ToUpper() == Intelect.XML_THEMEREQUEST)
							return XMLMessageType.ThemeRequest;
						else if (reader.Name.ToUpper() == Intelect.XML_THEMEINITREQUEST)
							return XMLMessageType.xmlThemeInitRequestMessage;
						else
							reader.Read();
					}
					else
						reader.Read();
				}
			}
			catch (Exception ex)
			{
				this.ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
			return XMLMessageType.xmlNoMessage;
		}

		private System.Collections.ArrayList CutXML(string XMLString)
		{
			try
			{
				System.Collections.ArrayList Result = new System.Collections.ArrayList();

				int i = 0;
				string TempXML = "";
				string EndString = "";
				int EndStringLen = 0;

				switch (GetXMLType(XMLString))
				{
					case XMLMessageType.xmlKeyMessage:
						EndString = XML_KEYBOARD_END;
						EndStringLen = XML_KEYBOARD_END.Length;
						break;
					case XMLMessageType.xmlMouseMessage:
						EndString = XML_MOUSE_END;
						EndStringLen = XML_MOUSE_END.Length;
						break;
					case XMLMessageType.ThemeItem:
						EndString = XML_THEMEITEM_END;
						EndStringLen = XML_THEMEITEM_END.Length;
						break;
					case XMLMessageType.ThemeRequest:
						EndString = XML_THEMEREQUEST_END;
						EndStringLen = XML_THEMEREQUEST_END.Length;
						break;
					case XMLMessageType.xmlThemeInitRequestMessage:
						EndString = XML_THEMEINITREQUEST_END;
						EndStringLen = XML_THEMEINITREQUEST_END.Length;
						break;
				}

				while (XMLString.IndexOf(EndString) > 0)
				{
					i = XMLString.IndexOf(EndString);
					TempXML = XMLString.Substring(0, i + EndStringLen);
					Result.Add(TempXML);
					XMLString = XMLString.Remove(0, i + EndStringLen);
					TempXML = "";
				}
				if (Result.Count == 0)
				{
					Result.Add(XMLString);
				}

				return Result;
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return null;
			}
		}

		public System.Collections.ArrayList LocalParser(string XMLString)
		{
			string FirstValue = "";
			string temp = "";

			try
			{
				System.Collections.ArrayList Result = new System.Collections.ArrayList();

				System.Collections.ArrayList CutXMLStrings = this.CutXML(XMLString);
				foreach (string strCutXML in CutXMLStrings)
				{
					temp = strCutXML;

					ParsedData PD = new ParsedData(this.GetXMLType(strCutXML));

					XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
					XmlTextReader reader = new XmlTextReader(strCutXML, XmlNodeType.Document, context);
					reader.XmlResolver = null;

					while (!reader.EOF)
					{
						if (reader.MoveToContent() == XmlNodeType.Element)
						{
							switch (PD.Type)
							{
								case XMLMessageType.xmlActiveWindowIndicatorMessage:
									if (reader.Name.ToUpper() == Intelect.XML_TITLE)
										FirstValue = reader.ReadElementString();
									else if (reader.Name.ToUpper() == Intelect.XML_WHDL)
										PD.Add(FirstValue, Convert.ToInt64(reader.ReadElementString()));
									else
										reader.Read();
									break;
								case XMLMessageType.xmlKeyMessage:
									if (reader.Name.ToUpper() == Intelect.XML_SHIFT)
										PD.Add(Intelect.XML_SHIFT, Convert.ToBoolean(reader.ReadElementString()));
									else if (reader.Name.ToUpper() == Intelect.XML_ALT)
										PD.Add(Intelect.XML_ALT, Convert.ToBoolean(reader.ReadElementString()));
									else if (reader.Name.ToUpper() == Intelect.XML_CHARINT)
										PD.Add(Intelect.XML_CHARINT, Convert.ToInt32(reader.ReadElementString()));
									else if (reader.Name.ToUpper() == Intelect.XML_CONTROL)
										PD.Add(Intelect.XML_CONTROL, Convert.ToBoolean(reader.ReadElementString()));
									else
										reader.Read();
									break;
								case XMLMessageType.xmlMouseMessage:
									if (reader.Name.ToUpper() == Intelect.XML_MOUSE_X)
										PD.Add(Intelect.XML_MOUSE_X, Convert.ToInt32(reader.ReadElementString()));
									else if (reader.Name.ToUpper() == Intelect.XML_MOUSE_Y)
										PD.Add(Intelect.XML_MOUSE_Y, Convert.ToInt32(reader.ReadElementString()));
									else if (reader.Name.ToUpper() == Intelect.XML_MOUSE_LEFT_BUTTON)
										PD.Add(Intelect.XML_MOUSE_LEFT_BUTTON, Convert.ToBoolean(reader.ReadElementString()));
									else if (reader.Name.ToUpper() == Intelect.XML_MOUSE_RIGHT_BUTTON)
										PD.Add(Intelect.XML_MOUSE_RIGHT_BUTTON, Convert.ToBoolean(reader.ReadElementString()));
									else if (reader.Name.ToUpper() == Intelect.XML_MOUSE_SCROLL)
										PD.Add(Intelect.XML_MOUSE_SCROLL, Convert.ToBoolean(reader.ReadElementString()));
									else
										reader.Read();
									break;
								case XMLMessageType.ThemeItem:
									if (reader.Name.ToUpper() == Intelect.XML_ITEM_ID)
										PD.Add(Intelect.XML_ITEM_ID, reader.ReadElementString());
									else
										reader.Read();
									break;
								case XMLMessageType.ThemeRequest:
									if (reader.Name.ToUpper() == Intelect.XML_THEME_ID)
										PD.Add(Intelect.XML_THEME_ID, reader.ReadElementString());
									else
										reader.Read();
									break;
								case XMLMessageType.xmlThemeInitRequestMessage:
									reader.Read();
									break;
								default: //if not recognized
									reader.Read();
									break;
							}
						}
						else
							reader.Read();
					}

					Result.Add(PD);
				}

				return Result;
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message + temp, System.Diagnostics.EventLogEntryType.Error);
				return null;
			}
		}

		public void SendVKey(int CharInt, bool IsShift, bool IsAlt, bool IsControl)
		{
			try
			{
				if (IsShift)
				{
					TempWin.KeybdEvent(System.Convert.ToByte(Keys.LShiftKey), 1);
				}
				if (IsControl)
				{
					TempWin.KeybdEvent(System.Convert.ToByte(Keys.LControlKey), 1);
				}
				if (IsAlt)
				{
					TempWin.KeybdEvent(System.Convert.ToByte(Keys.LMenu), 1);
				}
				TempWin.KeybdEvent(System.Convert.ToByte(CharInt), 1);

				if (IsShift)
				{
					TempWin.KeybdEvent(System.Convert.ToByte(Keys.LShiftKey), 3);
				}
				if (IsControl)
				{
					TempWin.KeybdEvent(System.Convert.ToByte(Keys.LControlKey), 3);
				}
				if (IsAlt)
				{
					TempWin.KeybdEvent(System.Convert.ToByte(Keys.LMenu), 3);
				}
				TempWin.KeybdEvent(System.Convert.ToByte(CharInt), 3);
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		public void SendMouseEvent(int X, int Y, bool LeftButton, bool RightButton, bool Scroll)
		{
			try
			{
				TempWin.MouseEvent(X, Y, LeftButton, RightButton, Scroll);
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		private int ReadRegPort()
		{
			RegistryKey rk = null;
			int iReturn = 6606;

			try
			{
				rk = Registry.LocalMachine.OpenSubKey(Intelect.RegKey);
				if (rk != null)
				{
					iReturn = (int)rk.GetValue(Intelect.PORT_KEY, 6606);
				}
				else
				{
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.PORT_KEY, 6606);
				}
				rk.Close();
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
			return iReturn;
		}

		private int ReadRegProtocol()
		{
			RegistryKey rk = null;
			int iReturn = 0;

			try
			{
				rk = Registry.LocalMachine.OpenSubKey(Intelect.RegKey);
				if (rk != null)
				{
					iReturn = (int)rk.GetValue(Intelect.PROTOCOL_KEY, 0);
				}
				else
				{
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.PROTOCOL_KEY, 0);
				}
				rk.Close();
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
			return iReturn;
		}

		private string ReadRegComputerName()
		{
			RegistryKey rk = null;
			string iReturn = SystemInformation.ComputerName;

			try
			{
				rk = Registry.LocalMachine.OpenSubKey(Intelect.RegKey);
				if (rk != null)
				{
					iReturn = (string)rk.GetValue(Intelect.COMPUTER_NAME_KEY, SystemInformation.ComputerName);
				}
				else
				{
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.COMPUTER_NAME_KEY, SystemInformation.ComputerName);
				}
				rk.Close();
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
			return iReturn;
		}

		private bool ReadRegAutoRun()
		{
			RegistryKey rk = null;
			bool iReturn = true;

			try
			{
				rk = Registry.LocalMachine.OpenSubKey(Intelect.RegKey);
				if (rk != null)
				{
					iReturn = Convert.ToBoolean(rk.GetValue(Intelect.AUTORUN_KEY, Convert.ToInt32(true)));
				}
				else
				{
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.AUTORUN_KEY, Convert.ToInt32(true));
				}
				rk.Close();
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
			return iReturn;
		}

		private void SetRegPort(int PortNumber)
		{
			RegistryKey rk = null;

			try
			{
				rk = Registry.LocalMachine.OpenSubKey(Intelect.RegKey);
				if (rk != null)
				{
					rk.Close();
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.PORT_KEY, PortNumber);
				}
				else
				{
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.PORT_KEY, PortNumber);
				}
				rk.Close();
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		private void SetProtocol(int ProtocolID)
		{
			RegistryKey rk = null;

			try
			{
				rk = Registry.LocalMachine.OpenSubKey(Intelect.RegKey);
				if (rk != null)
				{
					rk.Close();
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.PROTOCOL_KEY, ProtocolID);
				}
				else
				{
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.PROTOCOL_KEY, ProtocolID);
				}
				rk.Close();
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		private void SetRegComputerName(string ComputerName)
		{
			RegistryKey rk = null;

			try
			{
				rk = Registry.LocalMachine.OpenSubKey(Intelect.RegKey);
				if (rk != null)
				{
					rk.Close();
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.COMPUTER_NAME_KEY, ComputerName);
				}
				else
				{
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
					rk.SetValue(Intelect.COMPUTER_NAME_KEY, ComputerName);
				}
				rk.Close();
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		private void SetRegAutoRun(bool AutoRun)
		{
			RegistryKey rk = null;

			try
			{
				//mark that autolog is set and if it false
				//delete key from the run list

				rk = Registry.LocalMachine.OpenSubKey(Intelect.RegKey, true);
				if (rk == null)
				{
					rk = Registry.LocalMachine.CreateSubKey(Intelect.RegKey);
				}
				rk.SetValue(Intelect.AUTORUN_KEY, AutoRun);
				rk.Close();

				if (AutoRun)
				{
					rk = Registry.LocalMachine.OpenSubKey(Intelect.RUN_REG_KEY, true);
					if (rk == null)
					{
						rk = Registry.LocalMachine.CreateSubKey(Intelect.RUN_REG_KEY);
						rk.SetValue(Intelect.AUTORUN_KEY_BELTETRO, Application.ExecutablePath);
					}
					else
					{
						rk.SetValue(Intelect.AUTORUN_KEY_BELTETRO, Application.ExecutablePath);
					}
				}
				else
				{
					rk = Registry.LocalMachine.OpenSubKey(Intelect.RUN_REG_KEY, true);
					if (rk != null)
					{
						rk.DeleteValue(Intelect.AUTORUN_KEY_BELTETRO, false);
					}
				}
				rk.Close();
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		public bool IsAutoRun
		{
			get
			{
				return ReadRegAutoRun();
			}
			set
			{
				SetRegAutoRun(value);
			}
		}

		public string ComputerName
		{
			get
			{
				return ReadRegComputerName();
			}
			set
			{
				SetRegComputerName(value);
			}
		}

		public int PortNumber
		{
			get
			{
				return ReadRegPort();
			}
			set
			{
				SetRegPort(value);
			}
		}

		public int Protocol
		{
			get
			{
				return ReadRegProtocol();
			}
			set
			{
				SetProtocol(value);
			}
		}

		public ProtocolType GetPtotocolType(int ProtocolID)
		{
			switch (ProtocolID)
			{
				case (int)ProtocolEnum.IP:
					return ProtocolType.IP;
				case (int)ProtocolEnum.IPX:
					return ProtocolType.Ipx;
				case (int)ProtocolEnum.SPX:
					return ProtocolType.Spx;
				case (int)ProtocolEnum.SPX2:
					return ProtocolType.SpxII;
				case (int)ProtocolEnum.TCP:
					return ProtocolType.Tcp;
				case (int)ProtocolEnum.UDP:
					return ProtocolType.Udp;
				default:
					return ProtocolType.Tcp;
			}
		}

		public void OnReceive(ReceivedEventArgs e, ref SocketServer Server)
		{
			try
			{
				if (e.EventTp == EventType.Received)
				{
					System.Collections.ArrayList ParsedDataResult = LocalParser(e.StringReceived);

					foreach (ParsedData PD in ParsedDataResult)
					{
						switch (PD.Type)
						{
							case XMLMessageType.xmlActiveWindowIndicatorMessage:
								Server.SendMessage(GetWindowsBytesList());
								break;
							case XMLMessageType.xmlKeyMessage:
								int Key = 0;
								bool Shift = false;
								bool Alt = false;
								bool Control = false;

								foreach (ParsedValue PV in PD.Items)
								{
									if (PV.Name == XML_CHARINT)
										Key = (int)PV.ValueINT;
									else if (PV.Name == XML_SHIFT)
										Shift = PV.ValueBOOL;
									else if (PV.Name == XML_ALT)
										Alt = PV.ValueBOOL;
									else if (PV.Name == XML_CONTROL)
										Control = PV.ValueBOOL;
								}
								SendVKey(Key, Shift, Alt, Control);
								break;
							case XMLMessageType.xmlMouseMessage:
								int X = 0;
								int Y = 0;
								bool LeftButton = false;
								bool RightButton = false;
								bool ScrollUP = false;

								foreach (ParsedValue PV in PD.Items)
								{
									if (PV.Name == XML_MOUSE_X)
										X = (int)PV.ValueINT;
									else if (PV.Name == XML_MOUSE_Y)
										Y = (int)PV.ValueINT;
									else if (PV.Name == XML_MOUSE_LEFT_BUTTON)
										LeftButton = PV.ValueBOOL;
									else if (PV.Name == XML_MOUSE_RIGHT_BUTTON)
										RightButton = PV.ValueBOOL;
									else if (PV.Name == XML_MOUSE_SCROLL)
										ScrollUP = PV.ValueBOOL;
								}
								SendMouseEvent(X, Y, LeftButton, RightButton, ScrollUP);
								break;
							case XMLMessageType.ThemeItem:
								Guid ItemID = Guid.Empty;

								foreach (ParsedValue PV in PD.Items)
								{
									if (PV.Name == XML_ITEM_ID)
										ItemID = new Guid(PV.ValueSTR);
								}
								SendThemeEvent(ItemID, ref Server);
								break;
							case XMLMessageType.ThemeRequest:
								Guid ThemeID = Guid.Empty;
								foreach (ParsedValue PV in PD.Items)
								{
									if (PV.Name == XML_THEME_ID)
										ThemeID = new Guid(PV.ValueSTR);
								}
								if (ThemeID != Guid.Empty)
								{
									TotalInputElite.TotalInDBClass TDBC = new TotalInputElite.TotalInDBClass();
									Server.SendMessage(TDBC.GetThemeItems(ThemeID));
								}
								break;
							case XMLMessageType.xmlThemeInitRequestMessage:
								TotalInputElite.TotalInDBClass TDBC2 = new TotalInputElite.TotalInDBClass();
								Server.SendMessage(TDBC2.GetThemeInitialize());
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		private void SendThemeEvent(Guid ItemID, ref SocketServer Server)
		{
			TotalInputElite.TotalInDBClass TDBC = new TotalInputElite.TotalInDBClass();

			string FunctionString = "";

			System.Data.DataTable Items = TDBC.GetItems(ItemID);

			if (Items.Rows.Count > 0)
			{
				FunctionString = Items.Rows[0][ROW_FUNCTION].ToString();

				// Run Program in shell
				if (new Guid(Items.Rows[0][ROW_FUNCTIONTYPE].ToString()) == new Guid(FUNCTIONTYPE_EXECUTE))
				{
					System.Diagnostics.Process p = new System.Diagnostics.Process();
					p.StartInfo.FileName = FunctionString;
					p.Start();
					p.Dispose();
				}
				// Send Keystrokes
				else if (new Guid(Items.Rows[0][ROW_FUNCTIONTYPE].ToString()) == new Guid(FUNCTIONTYPE_VIRTUALKEY))
				{
					int Key = 0;
					bool Shift = false;
					bool Alt = false;
					bool Control = false;
					bool CapsLock = false;

					int[] VKeys = ParseVKeyFunction(FunctionString);

					ZKeyboard zk = new ZKeyboard();

					foreach (int VKey in VKeys)
					{
						if (VKey > 0)
						{
							switch (VKey)
							{
								case (int)Keys.ControlKey:
									Key = (int)Keys.LControlKey;
									break;
								case (int)Keys.Menu:
									Key = (int)Keys.LMenu;
                                    break;
								case (int)Keys.ShiftKey:
									Key = (int)Keys.LShiftKey;
									break;
								default:
									Key = VKey;
									break;
							}
							KBDMatrix KBD = zk.FindKey(Key);

							switch (KBD.FunKey)
							{
								case FunctionalKey.Caps_Lock:
									CapsLock = !CapsLock;
									SendVKey((int)Keys.CapsLock, false, false, false);
									break;
								case FunctionalKey.Control:
									Control = true;
									break;
								case FunctionalKey.ALT:
									Alt = true;
									break;
								case FunctionalKey.Shift:
									Shift = true;
									break;
								case FunctionalKey.Normal:
									SendVKey(Key, Shift, Alt, Control);
									Shift = false;
									Alt = false;
									Control = false;
									break;
							}
						}
					}
					if (CapsLock)
					{
						CapsLock = false;
						SendVKey((int)Keys.CapsLock, false, false, false);
					}
				}
				else if (new Guid(Items.Rows[0][ROW_FUNCTIONTYPE].ToString()) == new Guid(FUNCTIONTYPE_TEMPLATE))
				{
					//Send theme
					//if theme id not null or empty
					if (FunctionString.Length > 0)
					{
						TotalInputElite.TotalInDBClass TDBC2 = new TotalInputElite.TotalInDBClass();
						Server.SendMessage(TDBC2.GetThemeItems(new Guid(FunctionString)));
					}
				}
			}
		}

		private int[] ParseVKeyFunction(string FunctionString)
		{
			if (FunctionString.LastIndexOf("+") < 0)
				FunctionString = FunctionString + "+";
			string[] StrValues = FunctionString.Split('+');
			int[] Values = new int[StrValues.Length];
			for (int i = 0; i < StrValues.Length; i++)
			{
				if (StrValues[i] != "")
				{
					string ValueInString = StrValues[i].Substring(StrValues[i].IndexOf("(") + 1, StrValues[i].IndexOf(")") - StrValues[i].IndexOf("(") - 1);
					Values[i] = System.Convert.ToInt32(ValueInString);
				}
			}
			return Values;
		}
		
	}

	public struct Rect
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
		public int Width { get { return right - left; } }
		public int Height { get { return bottom - top; } }
	}
}
