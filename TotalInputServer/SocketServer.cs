using System;
using System.Net;
using System.Text;
using System.Net.Sockets;

namespace Com.Beltetro.RD.TotalInput 
{
	public class SocketServer
	{
		#region Private Variables

		private IPEndPoint EndPointInfo = null;
		
		private RLog ErrorLog = new RLog("Total Input Server");

		private Socket ServerSocket;

		private ProtocolType CurrentProtocolType = ProtocolType.Tcp;

		private TcpSreamSession TSS = null;


		#endregion

		#region Public Events

		public delegate void ServerSReceivedEvent(object sender, ReceivedEventArgs e);

		public event ServerSReceivedEvent OnServerSReceivedEvent;

		public void ReveiceEventHappend(object sender, ReceivedEventArgs e)
		{
			try
			{
				if (e.EventTp == EventType.SessionShutDown)
					StopServer();
				else
					OnServerSReceivedEvent(this, new ReceivedEventArgs(e.EventTp, e.StringReceived));
			}
			catch (Exception Ex)
			{
				ErrorLog.WriteLog(Ex.Message + Ex.StackTrace, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The type of the connection we want to setup. For the moment only tcp is supported.
		/// </summary>
		public ProtocolType Protocol{
			get{
				return CurrentProtocolType;
			}
			set{
				CurrentProtocolType = value;
			}
		}

		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor, binds to 127.0.0.1 and listens on port 6606
		/// </summary>
		public SocketServer():this(6606, ProtocolType.Tcp)
		{
		}

		/// <summary>
		/// Custom constructor, the first parameter is the port number were the server should bind to
		/// </summary>
		/// <param name="port"></param>
		/// Port number for making the server bind on.
		/// <param name="PrType"></param>
		/// Protocol type for making the connection.
		public SocketServer(int port, ProtocolType PrType):this("127.0.0.1", port, PrType)
		{
		}

		/// <summary>
		/// Custom constructor takes two parameter, first parameter is the IP Address where the listener should bind to, and the second is the port number
		/// </summary>
		/// <param name="HostName"></param>
		/// Host name to bind to.
		/// <param name="port"></param>
		/// Port number to bind to.
		/// <param name="PrType"></param>
		/// Protocol type to be used for the connection.
		public SocketServer(string HostName, int port, ProtocolType PrType)
		{
			try
			{
				CurrentProtocolType = ProtocolType.Tcp;
				EndPointInfo = new IPEndPoint(Dns.Resolve(HostName).AddressList[0], port);
			}
			catch
			{}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Starts the server
		/// </summary>
		public void StartServer()
		{
			try
			{
				// The field takes the socket only once it listens, so a start that fails leaves the
				// listening socket in place; the failure goes to the caller.
				Socket NewSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, CurrentProtocolType);
				NewSocket.Bind(EndPointInfo);
				NewSocket.Listen(8);
				ServerSocket = NewSocket;
				Listener();
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Stops the server, if there is any connection to the server it closes them as well.
		/// </summary>
		public void StopServer()
		{
			try
			{
				try
				{
					if (TSS != null)
						TSS.Stop();

					TSS = null;

					// Check if the Server has been created and is in a listening state.
					if (ServerSocket != null)
					{
						// Close the SOCKET connection and set all objects to null.
						ServerSocket.Close();
						ServerSocket = null;
					}
				}
				catch
				{
				}
			}
			finally
			{
				OnServerSReceivedEvent(this, new ReceivedEventArgs(EventType.Disconnected, "0"));
			}
		}

		/// <summary>
		/// Sends a Message to the attached peer.
		/// </summary>
		/// <param name="MessageText">The string message which should be sent.</param>
		public void SendMessage(string MessageText)
		{
			try
			{
				SendMessage(Encoding.UTF8.GetBytes(MessageText.ToCharArray()));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sends a Message to the attached peer.
		/// </summary>
		/// <param name="MessageText">The byte message which should be sent.</param>
		public void SendMessage(byte[] MessageText)
		{
			try
			{
				TSS.SendMessage(MessageText);
			}
			catch
			{
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Listens for incoming Sessions.
		/// </summary>
		private void Listener()
		{
			// Triggers the event incase there aie connection request and invoked the onClientAccept function.
			ServerSocket.BeginAccept(new AsyncCallback(onClientAccept), ServerSocket);
		}

		/// <summary>
		/// Event that happens when a connection has been accepted.
		/// </summary>
		/// <param name="ar">The async arguments</param>
		private void onClientAccept(IAsyncResult ar)
		{
			try
			{
				//Accept the incoming connection
				Socket client = ((Socket) ar.AsyncState).EndAccept (ar);
					
				// Accept any other incoming connections.
				Listener(); 

				// Create a new connection session and attach the event with it.
				TSS = new TcpSreamSession(client);
				TSS.OnStreamSReceivedEvent += new TcpSreamSession.StreamSReceivedEvent(ReveiceEventHappend);
				TSS.Start();

				// Fire the event to notify the listener that a new connection has been accepted.
				OnServerSReceivedEvent(this, new ReceivedEventArgs(EventType.Connected, "0"));

			}
			catch (ObjectDisposedException)
			{
				// StopServer closed the listener, which ends the pending accept; it stays stopped.
			}
			catch
			{
				StartServer();
			}
		}

		/// <summary>
		/// Private enumartor for the XML types defines in the system.
		/// </summary>
		private enum XMLType
		{
			Connected
		};

		#endregion	
	}
}
