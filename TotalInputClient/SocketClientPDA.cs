/*
 * Connects to one TCP endpoint and relays a TcpSreamSession's events and sends for the caller.
 * StartClient starts an asynchronous connect and polls every 10 ms until OnClientConnect sets
 * ConnectionWait. That callback builds the session, subscribes to its events, starts receiving and
 * waits for the buffer-size announcement to finish sending. Session events are re-raised through
 * OnReceivedEvent. Sends reach the session only while IsClientConnectedLocal is true, and failures
 * in connect, stop and send are swallowed, so IsClientConnected is what reports them.
 */
namespace Com.Beltetro.RD.TotalInput 
{
    using System;
    using System.Text;
    using System.Net;
    using System.Net.Sockets;

    public class SocketClientPDA
    {
        private Socket ClientSocket; // Client connection
        private IPEndPoint EndPointInfo = null;	// Local IP end point information	
        private TcpSreamSession ClientTSS = null;
        public delegate void ServerSReceivedEvent(object sender, ReceivedEventArgs e); // Event Reveived from server
        public event ServerSReceivedEvent OnReceivedEvent; // Event Reveived from server
        private Boolean IsClientConnectedLocal = false;
        /// <summary>
        /// Copies the type and text into new args and raises them with this client as sender; if no
        /// handler is attached, the call fails and the catch discards it, so the event is lost.
        /// </summary>
        public void ReveiceEventHappend(object sender, ReceivedEventArgs e)
        {
            try
            {
                OnReceivedEvent(this, new ReceivedEventArgs(e.EventTp, e.StringReceived));
             }
            catch
            {}
        }

        /// <summary>
        /// Set on every outcome of OnClientConnect, success or failure, to release the loop in
        /// StartClient.
        /// </summary>
        private Boolean ConnectionWait = false;
        private ProtocolType CurrentProtocolType = ProtocolType.Tcp;
        
        public SocketClientPDA() : this(6606, ProtocolType.Tcp)
        {
        }

        public SocketClientPDA(int port, ProtocolType PrType) : this("127.0.0.1", port, PrType)
        {
        }        

        /// <summary>
        /// Uses the first address DNS returns; if resolution fails, EndPointInfo stays null and
        /// StartClient then ends with IsClientConnected false.
        /// </summary>
        public SocketClientPDA(String HostName, int port, ProtocolType PrType)
        {
            try
            {            
                this.CurrentProtocolType = PrType;
                this.EndPointInfo = new IPEndPoint(Dns.Resolve(HostName).AddressList[0], port);
            }
            catch { }
        }

        public Boolean IsClientConnected
        {
            get  
            {
                return IsClientConnectedLocal;
            }
        }

        /// <summary>
        /// Valid only after a successful connect; ClientTSS is null before that and after
        /// StopClient.
        /// </summary>
        public Boolean IsSending
        {
            get  
            {
                return ClientTSS.IsSocketSending;
            }
        }

        /// <summary>
        /// Blocks the caller until the connect callback has finished, including the buffer-size
        /// handshake.
        /// </summary>
        public void StartClient()
        {
            try
            {
                ConnectionWait = false;
                this.ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                this.ClientSocket.BeginConnect(EndPointInfo, new AsyncCallback(OnClientConnect), this.ClientSocket);

                while(!ConnectionWait)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            catch
            {
                IsClientConnectedLocal = false;
                ConnectionWait = true;                
            }
        }

        private void OnClientConnect(IAsyncResult ar)
        {
            try
            {
                Socket handler = (Socket)ar.AsyncState;
                handler.EndConnect(ar);
                if (handler.Connected)
                {
                    IsClientConnectedLocal = true;
                    ClientTSS = new TcpSreamSession(handler);
                    ClientTSS.OnStreamSReceivedEvent += new TcpSreamSession.StreamSReceivedEvent(ReveiceEventHappend);
                    ClientTSS.Start();

                    // Start lets the receive callback answer each RECEIVEOK with the next step of
                    // the handshake send, so this loop ends when the end marker is written or an
                    // error clears IsSending.
                    while (ClientTSS.IsSocketSending == true)
                    {
                        System.Threading.Thread.Sleep(10);
                    }

                    if (ClientTSS.IsInError)
                    {
                        IsClientConnectedLocal = false;
                    }
                    ConnectionWait = true;
                }
                else
                {
                    IsClientConnectedLocal = false;
                    ConnectionWait = true;
                }
            }
            catch
            {
                IsClientConnectedLocal = false;
                ConnectionWait = true;
            }
        }

        public void StopClient()
        {
            try
            {
                // The session shuts down and closes the same socket object that ClientSocket
                // holds, so the Close below runs second.
                ClientTSS.Stop();
                ClientTSS = null;
                IsClientConnectedLocal = false;
                ClientSocket.Close();
            }
            catch{}
        }

        /// <summary>
        /// Sends on a session the caller supplies, yet still requires this client to be connected;
        /// the text is encoded as UTF-8.
        /// </summary>
        public void SendMessage(TcpSreamSession Session, String MessageText)
        {
            try
            {
                if (IsClientConnectedLocal)
                {
                    SendMessage(Session, UTF8Encoding.UTF8.GetBytes(MessageText.ToCharArray()));
                }
            }
            catch{}
        }

        public void SendMessage(TcpSreamSession Session, byte[] MessageText)
        {
            try
            {
                if (IsClientConnectedLocal)
                {
                    Session.SendMessage(MessageText);
                }
            }
            catch{}
        }

        public void SendMessage(String MessageText)
        {
            try
            {
                if (IsClientConnectedLocal)
                {
                    SendMessage(UTF8Encoding.UTF8.GetBytes(MessageText.ToCharArray()));
                }
            }
            catch{}
        }

        /// <summary>
        /// The session ignores the call while a chunked send is in progress, so the message is
        /// dropped rather than queued.
        /// </summary>
        public void SendMessage(byte[] MessageText)
        {
            try
            {
                if (IsClientConnectedLocal)
                {
                    ClientTSS.SendMessage(MessageText);
                }
            }
            catch{}
        }

        /// <summary>
        /// Sends in a single write with a SENDFAST prefix, skipping chunking, acknowledgements and
        /// the end marker.
        /// </summary>
        public void SendMessageFast(byte[] MessageText)
        {
            try
            {
                if (IsClientConnectedLocal)
                {
                    ClientTSS.SendMessageFast(MessageText);
                }
            }
            catch { }
        }

    }
}
