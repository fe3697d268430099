using System;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace Com.Beltetro.RD.TotalInput 
{
	/// <summary>
	/// The Heart of the TCP Communicator. This class manages the Communication Session.
	/// </summary>
	public class TcpSreamSession
	{
		#region Constant Declarations

		/// <summary>
		/// XML End Transmission Tag.
		/// </summary>
		const string TAG_END_TRANSMISSION = "ENDTRANSMISSION";

		/// <summary>
		/// XML Buffer Size Tag.
		/// </summary>
		const string TAG_BUFFER_SIZE = "BUFFERSIZE";

		/// <summary>
		/// Tag for the resend Command.
		/// </summary>
		const string TAG_RESEND_COMMAND = "RESENDCOMMAND";

		/// <summary>
		/// Tag for the Receive OK.
		/// </summary>
		const string TAG_RECEIVE_OK = "RECEIVEOK";

		/// <summary>
		/// XmL String of End of Sending Command.
		/// </summary>
		const string XML_END_TRANSMISSION = "<ENDTRANSMISSION>";

		/// <summary>
		/// XML String of End of the sending Command.
		/// </summary>
		const string XML_END_TRANSMISSION_END = "</ENDTRANSMISSION>";

		/// <summary>
		/// XML String of the buffer size command.
		/// </summary>
		const string XML_BUFFER_SIZE = "<BUFFERSIZE>";

		/// <summary>
		/// XML String of the end of the Buffer Size Command.
		/// </summary>
		const string XML_BUFFER_SIZE_END = "</BUFFERSIZE>";

		/// <summary>
		/// XML String of the resend Command.
		/// </summary>
		const string XML_RESEND_COMMAND = "<RESENDCOMMAND/>";
		
		/// <summary>
		/// Xml String of the Receive OK Command.
		/// </summary>
		const string XML_RECEIVE_OK = "<RECEIVEOK/>";

		/// <summary>
		/// This XML packege will be sent in the mouse completly, and does not abide by the other commands for sending.
		/// </summary>
		const string XML_SENDFAST = "<SENDFAST/>";

		/// <summary>
		/// This command is to parse for the End Tag of the mouse string to determine if you should break or not.
		/// </summary>
		public const string XML_MOUSE = "</MOUSE>";

		#endregion

		#region Private Variables
		//Holds Data to be sent to the other party
		private byte[] SendString;

		//Will hold the Reference of the Paraent Socket
		private Socket socket =null;

		//Buffer For Incoming Data
		private byte[] ReceiveBuffer =new byte[512];

		//Keeps the bytes of a character that a read splits until the next read completes it.
		private Decoder ReceiveDecoder = Encoding.UTF8.GetDecoder();

		//Holds the Packets....
		private StringBuilder PacketsContent=new StringBuilder("");

		//Holds the last received length
		private int LastReceivedLength = 0;

		//Holds the current buffer size
		private int CurrentBufferSize = 512;

		//To check wheter the connection class is sending or not.
		private bool IsSending = false;

		//Stores the current position of the sent message.
		private int SendPosition = 0;

		// Global Fast String
		string GlobalFastString = "";

		#endregion

		#region Public Event

		public delegate void StreamSReceivedEvent(object sender, ReceivedEventArgs e);

		public event StreamSReceivedEvent OnStreamSReceivedEvent;

		#endregion

		public Socket SessionSocket{
			set{socket = value;}
			get{return socket;}
		}

		#region Constructors
		public TcpSreamSession(Socket socket)
		{
			try
			{
				this.socket = socket;
			}
			catch
			{
				SendPosition = 0;
				IsSending = false;
				PacketsContent.Remove(0, PacketsContent.Length);
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Starts the connection
		/// </summary>
		public void Start()
		{
			try
			{
				socket.BeginReceive(ReceiveBuffer, 0, ReceiveBuffer.Length, SocketFlags.None, new AsyncCallback(OnMessageIn), socket);
			}
			catch
			{
				SendPosition = 0;
				IsSending = false;
				PacketsContent.Remove(0, PacketsContent.Length);
			}
		}

		/// <summary>
		/// Stops the connection, closes the SOCKET and sets all the objects' values to null.
		/// </summary>
		public void Stop()
		{
			try
			{
				// Close the Connection
				socket.Shutdown(SocketShutdown.Both);
				socket.Close();
				socket = null;
			}
			catch
			{
				SendPosition = 0;
				IsSending = false;
				PacketsContent.Remove(0, PacketsContent.Length);
			}
		}

		/// <summary>
		/// Sends the message the HOST party. This function is called from the TCP SOcket Interface.
		/// </summary>
		/// <param name="MessageText"></param>
		public void SendMessage(byte[] MessageText)
		{
			try
			{
				if (IsSending == false)
				{
					SendString = MessageText;
					IsSending = true;
					SocketSend();
				}
			}
			catch
			{
				SendPosition = 0;
				IsSending = false;
				PacketsContent.Remove(0, PacketsContent.Length);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Event that happens when large amount of data has been sucessfully received.
		/// </summary>
		/// <param name="ar"></param>
		private void OnMessageIn(IAsyncResult ar)
		{
			try
			{
				try
				{
					Socket client = (Socket) ar.AsyncState;
					if (client.Connected)
					{
						//Count determines how many bytes have sucessully been received.
						int Count = client.EndReceive(ar);
						if (Count > 0)
						{
							//Gets the String from the Received BYte Array
							char[] ReceiveChars = new char[ReceiveDecoder.GetCharCount(ReceiveBuffer, 0, Count)];
							ReceiveDecoder.GetChars(ReceiveBuffer, 0, Count, ReceiveChars, 0);
							string ReceiveString = new string(ReceiveChars);

							//Checks for XML Received Codes, to see whether the data is Control Xml Message to handle the buffer size change.
							if (ReceiveString.StartsWith(XML_RECEIVE_OK) || ReceiveString.StartsWith(XML_END_TRANSMISSION) || ReceiveString.StartsWith(XML_BUFFER_SIZE) || ReceiveString.StartsWith(XML_RESEND_COMMAND))
							{
								if (ParseXML(ReceiveString) == XMLType.EndTrannsmission)
								{
									//Compares the announced byte count with the bytes received for the validity check.
									if (LastReceivedLength == Encoding.UTF8.GetByteCount(PacketsContent.ToString()) && PacketsContent.ToString() != "")
									{
										OnStreamSReceivedEvent(this, new ReceivedEventArgs(EventType.Received, PacketsContent.ToString()));
										//Makes the StringBuilder free for the further clarity.
										PacketsContent.Remove(0, PacketsContent.Length);
									}
									else
										throw new Exception("Communication Error.\n\rFor technical support please go to www.vendor.example\n\ror write to support@vendor.example.");
								}
							}
							// If the Bufer Size length and the index of the string SENDFAST is greater than 0.
							else if (ReceiveString.IndexOf(XML_SENDFAST) > 0  || ReceiveString.IndexOf(XML_MOUSE) > 0)
							{
								//Keeps echandling the string in the Server.
								if (ReceiveString.Length != CurrentBufferSize)
								{
									GlobalFastString += ReceiveString;
									OnStreamSReceivedEvent(this, new ReceivedEventArgs(EventType.Received, GlobalFastString.Replace(XML_SENDFAST, "")));
									GlobalFastString = "";
								}
								else
									GlobalFastString += ReceiveString;
							}
							else
							{
								PacketsContent.Append(ReceiveString);
								socket.Send(Encoding.UTF8.GetBytes(XML_RECEIVE_OK.ToCharArray()));
							}
						}
						else
						{
							OnStreamSReceivedEvent(this, new ReceivedEventArgs(EventType.SessionShutDown, Encoding.UTF8.GetString(ReceiveBuffer, 0, 0)));
						}
					}
				}
				catch
				{
					GlobalFastString = "";
					SendPosition = 0;
					IsSending = false;
					PacketsContent.Remove(0, PacketsContent.Length);
				}
			}
			finally
			{
				Start();
			}
		}

		/// <summary>
		/// Parses the XML to determine the type of the communication.
		/// </summary>
		/// <param name="XMLString"></param>
		/// <returns></returns>
		private XMLType ParseXML(string XMLString)
		{
			XMLType XMLTp = XMLType.None;
			try
			{
				//New XMLReader to read the incoming XMl String
				XmlParserContext xmlContext = new XmlParserContext(null, null, null, XmlSpace.None);
				XmlTextReader xmlReader = new XmlTextReader(XMLString, XmlNodeType.Document, xmlContext);
				xmlReader.DtdProcessing = DtdProcessing.Prohibit;
				xmlReader.XmlResolver = null;
				while (!xmlReader.EOF)
				{
					if (xmlReader.MoveToContent() == XmlNodeType.Element)
					{
						//If this is a Command to tell the other end that this is the end of transmission
						if (xmlReader.Name.ToUpper() == TAG_END_TRANSMISSION)
						{
							XMLTp = XMLType.EndTrannsmission;
							LastReceivedLength = Convert.ToInt32(xmlReader.ReadElementString());
						}
							//This is if the server wants to Control the buffer size.
						else if (xmlReader.Name.ToUpper() == TAG_BUFFER_SIZE)
						{
							XMLTp = XMLType.BufferSize;
							CurrentBufferSize = Convert.ToInt32(xmlReader.ReadElementString());
							ReceiveBuffer = new byte[CurrentBufferSize];
							PacketsContent.Append(XMLString);
							socket.Send(Encoding.UTF8.GetBytes(XML_RECEIVE_OK.ToCharArray()));
						}
							//This is for the letting the client know that it should resend the command
						else if (xmlReader.Name.ToUpper() == TAG_RESEND_COMMAND)
						{
							xmlReader.Read();
							XMLTp = XMLType.ResendCommand;
							ResendLastCommand();
						}
							//This is the command incase we hit a Receive OK.
						else if (xmlReader.Name.ToUpper() == TAG_RECEIVE_OK)
						{
							xmlReader.Read();
							//One that comes while nothing is being sent is dropped.
							if (IsSending)
								SocketSend();
						}
						else
							xmlReader.Read();
					}
					else
						xmlReader.Read();
				}
				return XMLTp;
			}
			catch
			{
				SendPosition = 0;
				IsSending = false;
				PacketsContent.Remove(0, PacketsContent.Length);
				return XMLTp;
			}
		}

		/// <summary>
		/// Sends Server the message from the buffered stream.
		/// </summary>
		private void SocketSend()
		{
			try
			{
				if (SendString.Length > SendPosition)
				{
					if (SendString.Length - SendPosition >= CurrentBufferSize)
					{
						socket.Send(SendString, SendPosition, CurrentBufferSize, SocketFlags.None);
					}
					else if (SendPosition == 0)
					{
						socket.Send(SendString, SendPosition, SendString.Length, SocketFlags.None);
					}
					else
					{
						socket.Send(SendString, SendPosition, SendString.Length - SendPosition, SocketFlags.None);
					}
					SendPosition += CurrentBufferSize;
				}
				else
				{
					
					string XML_Temp_End = XML_END_TRANSMISSION + SendString.Length.ToString() + XML_END_TRANSMISSION_END;
					byte[] SendByteArray = Encoding.UTF8.GetBytes(XML_Temp_End.ToCharArray());
					socket.Send(SendByteArray);
					SendPosition = 0;
					IsSending = false;
				}
			}
			catch
			{
				SendPosition = 0;
				IsSending = false;
				PacketsContent.Remove(0, PacketsContent.Length);
			}
		}

		/// <summary>
		/// Socket send when it sets a size message data.
		/// </summary>
		/// <param name="MessageText"></param>
		private void SendSizeMessage(byte[] MessageText)
		{
			try
			{
				socket.Send(MessageText, 0, MessageText.Length, SocketFlags.None);
			}
			catch
			{
				SendPosition = 0;
				IsSending = false;
			}
		}

		/// <summary>
		/// Resends the Last Sent Command.
		/// </summary>
		private void ResendLastCommand()
		{
			try
			{
				SendMessage(SendString);
			}
			catch
			{
				SendPosition = 0;
				IsSending = false;
				PacketsContent.Remove(0, PacketsContent.Length);
			}
		}

		#endregion

		#region Enums
		private enum XMLType
		{
			None,
			EndTrannsmission,
			ResendCommand,
			BufferSize
		}
		#endregion
	}
}
