/*
 * Runs a chunked, acknowledged text protocol over one connected socket. A send keeps the whole
 * byte array and writes its first chunk of CurrentBufferSize bytes. Each later chunk is written
 * when the peer's RECEIVEOK arrives in the receive callback, and after the last one an
 * ENDTRANSMISSION element carrying the total byte count is written and IsSending is cleared.
 * Received data chunks are appended to PacketsContent and acknowledged. When the peer's
 * ENDTRANSMISSION arrives, the gathered text is raised as a Received event only if its UTF-8 byte
 * count matches the announced count.
 */
namespace Com.Beltetro.RD.TotalInput 
{
    using System;
    using System.Xml;
    using System.Text;
    using System.Net.Sockets;

    public class TcpSreamSession   
    {
        /// <summary>
        /// Element names as the reader returns them, compared after ToUpper, so the tag case on the
        /// wire does not matter.
        /// </summary>
        const String TAG_END_TRANSMISSION = "ENDTRANSMISSION";
        const String TAG_BUFFER_SIZE = "BUFFERSIZE";
        const String TAG_RESEND_COMMAND = "RESENDCOMMAND";
        const String TAG_RECEIVE_OK = "RECEIVEOK";

        /// <summary>
        /// Literal prefixes: a read starting with RECEIVEOK, ENDTRANSMISSION, BUFFERSIZE or
        /// RESENDCOMMAND is treated as control and anything else as data; SENDFAST is only written
        /// here, never matched.
        /// </summary>
        const String XML_END_TRANSMISSION = "<ENDTRANSMISSION>";
        const String XML_END_TRANSMISSION_END = "</ENDTRANSMISSION>";
        const String XML_BUFFER_SIZE = "<BUFFERSIZE>";
        const String XML_BUFFER_SIZE_END = "</BUFFERSIZE>";
        const String XML_RESEND_COMMAND = "<RESENDCOMMAND/>";
        const String XML_RECEIVE_OK = "<RECEIVEOK/>";
        const String XML_SENDFAST = "<SENDFAST/>";

        Socket socket = null;
        /// <summary>
        /// A single receive reads at most one chunk, CurrentBufferSize bytes, which the constructor
        /// sizes it to. A control element longer than that, or two elements in one read, can be
        /// split or merged, and the prefix tests below rely on each read starting with one element.
        /// </summary>
        byte[] ReceiveBuffer = new byte[512]; 
        // Keeps the bytes of a character that a read splits until the next read completes it.
        Decoder ReceiveDecoder = UTF8Encoding.UTF8.GetDecoder();
        /// <summary>
        /// Data chunks gathered since the last end marker; cleared on delivery, on a count mismatch
        /// and on any error.
        /// </summary>
        StringBuilder PacketsContent = new StringBuilder("");
        /// <summary>
        /// Byte count taken from the peer's last ENDTRANSMISSION element.
        /// </summary>
        int LastReceivedLength = 0;
        /// <summary>
        /// Chunk size for both directions: each write is at most this many bytes, and a BUFFERSIZE
        /// from the peer replaces it along with the receive buffer.
        /// </summary>
        int CurrentBufferSize = 512;
        /// <summary>
        /// True from the first chunk of a send until its end marker is written or an error occurs;
        /// any send started meanwhile is ignored.
        /// </summary>
        Boolean IsSending = false;
        /// <summary>
        /// The message being sent; RESENDCOMMAND passes it back to SendMessage, which restarts it
        /// from the first chunk only when no send is in progress.
        /// </summary>
        byte[] SendString;
        /// <summary>
        /// Offset of the next chunk; advanced by CurrentBufferSize after each write and reset to 0
        /// when the end marker is sent.
        /// </summary>
        int SendPosition = 0;
        /// <summary>
        /// Set by every failure path and cleared only at construction; SocketClientPDA reads it
        /// once after the handshake.
        /// </summary>
        private Boolean FIsInError = false;
        public delegate void StreamSReceivedEvent(object sender, ReceivedEventArgs e);
        public event StreamSReceivedEvent OnStreamSReceivedEvent;

        public Boolean IsSocketSending
        {
            get 
            {
                return IsSending;
            }
        }

        public Boolean IsInError
        {
            get 
            {
                return FIsInError;
            }
        }

        public Socket SessionSocket
        {
            get
            {
                return this.socket;
            }
            set
            {
                this.socket = value;
            }
        }

        /// <summary>
        /// Takes the chunk size from ClientX250Intelect after ReadIniFile, sizes the receive buffer
        /// to it and sends the first chunk of the BUFFERSIZE announcement. Receiving has not
        /// started yet, so the peer's RECEIVEOK for it is read only after Start. Failures are
        /// rethrown to the caller.
        /// </summary>
        public TcpSreamSession(Socket socket)
        {
            try
            {
                FIsInError = false;
                this.socket = socket;
                ClientX250Intelect ClientIU = new ClientX250Intelect();
                ClientIU.ReadIniFile(); 
                this.CurrentBufferSize = ClientIU.BufferSize;
                this.ReceiveBuffer = new byte[this.CurrentBufferSize];
                String SendString = XML_BUFFER_SIZE + this.CurrentBufferSize.ToString() + XML_BUFFER_SIZE_END;
                SendMessage(UTF8Encoding.UTF8.GetBytes(SendString.ToCharArray()));
            }
            catch(Exception ex)
            {
                SendPosition = 0;
                IsSending = false;
                FIsInError = true;
                throw ex;
            }
        }

        /// <summary>
        /// Arms one asynchronous receive into the current ReceiveBuffer; OnMessageIn calls this
        /// again after each read, so one receive is outstanding at a time, and a buffer swapped in
        /// by BUFFERSIZE takes effect at the next call.
        /// </summary>
        public void Start()
        {
            try
            {
                this.socket.BeginReceive(ReceiveBuffer, 0, ReceiveBuffer.Length, SocketFlags.None, new AsyncCallback(OnMessageIn), socket);
            }
            catch
            {
                FIsInError = true;
                SendPosition = 0;
                IsSending = false;
                PacketsContent.Remove(0, PacketsContent.Length);
            }
        }

        /// <summary>
        /// Receive callback. Any text that does not begin with a known control tag is treated as a
        /// data chunk and acknowledged. The finally block re-arms the receive after data or an
        /// error, but not once the peer has closed the connection.
        /// </summary>
        private void OnMessageIn(IAsyncResult ar)
        {
            Boolean IsShutDown = false;
            try
            {
                try
                {
                    Socket handler = (Socket)ar.AsyncState;
                    if (handler.Connected)
                    {
                        Int32 readBytes = handler.EndReceive(ar);
                        if (readBytes > 0)
                        {
                            char[] ReceivedChars = new char[ReceiveDecoder.GetCharCount(ReceiveBuffer, 0, readBytes)];
                            ReceiveDecoder.GetChars(ReceiveBuffer, 0, readBytes, ReceivedChars, 0);
                            String ReceivedInString = new String(ReceivedChars);
                            // Reads with a control prefix go to ParseXML, which handles
                            // BUFFERSIZE, RESENDCOMMAND and RECEIVEOK itself; only an
                            // ENDTRANSMISSION result leads to delivery here.
                            if ((ReceivedInString.StartsWith(XML_RECEIVE_OK))||
                                (ReceivedInString.StartsWith(XML_END_TRANSMISSION))||
                                (ReceivedInString.StartsWith(XML_BUFFER_SIZE))||
                                (ReceivedInString.StartsWith(XML_RESEND_COMMAND)))
                            {
                                if (ParseXML(ReceivedInString) == XMLType.EndTrannsmission)
                                {
                                    // LastReceivedLength is the sender's byte count, so it is
                                    // compared with the byte count of the gathered text: "é" is
                                    // 2 bytes but 1 char.
                                    if ((LastReceivedLength == UTF8Encoding.UTF8.GetByteCount(PacketsContent.ToString())) && (PacketsContent.ToString() != ""))
                                    {
                                        // The handler runs on this receive thread, before the
                                        // buffer is cleared and before the next receive is armed.
                                        OnStreamSReceivedEvent(this, new ReceivedEventArgs(EventType.Received, PacketsContent.ToString()));
                                        PacketsContent.Remove(0, PacketsContent.Length);
                                    }
                                    else
                                    {
                                        PacketsContent.Remove(0, PacketsContent.Length);                                        
                                        // The exception goes to the catch below, which only sets
                                        // the error state; its text is not passed on.
                                        throw new Exception("Communication Error.\n\rFor technical support please go to www.vendor.example\n\ror write to support@vendor.example.");
                                    }
                                }
                            }
                            else
                            {
                                // Example with 512-byte chunks: a 1300-byte message arrives as
                                // reads of 512, 512 and 276 bytes, each appended and answered with
                                // RECEIVEOK, which makes a sender using SocketSend write its next
                                // chunk.
                                PacketsContent.Append(ReceivedInString);
                                socket.Send(UTF8Encoding.UTF8.GetBytes(XML_RECEIVE_OK.ToCharArray()));
                            }
                        }
                        else
                        {
                            IsShutDown = true;
                            // The shutdown event carries an empty string, decoded from zero bytes.
                            OnStreamSReceivedEvent(this, new ReceivedEventArgs(EventType.SessionShutDown, UTF8Encoding.UTF8.GetString(ReceiveBuffer, 0, 0)));
                        }
                    }
                }
                catch(Exception eex)
                {
                    // Any failure, including a missing event handler or a malformed count, marks
                    // the session in error and drops the partial message.
                    FIsInError = true;
                    SendPosition = 0;
                    IsSending = false;
                    PacketsContent.Remove(0, PacketsContent.Length);
                }
            }
            finally
            {
                // The receive is restarted after an error too, but not after a zero-byte read,
                // which would complete again at once.
                if (!IsShutDown)
                    this.Start();
            }
        }

        enum XMLType
        {
            None,
            EndTrannsmission,
            ResendCommand,
            BufferSize
        }

        /// <summary>
        /// Parses the received text as an XML document and acts on each element it meets, returning
        /// the type of the last ENDTRANSMISSION, BUFFERSIZE or RESENDCOMMAND seen; RECEIVEOK drives
        /// the send but leaves the result None. If the text is not well formed, the reader throws
        /// partway, elements already handled keep their effects, and the catch sets the error
        /// state, clears gathered data and returns the type found so far.
        /// </summary>
        private TcpSreamSession.XMLType  ParseXML(String XMLString)
        {
            TcpSreamSession.XMLType XMLT = TcpSreamSession.XMLType.None;
            try
            {
                XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
                XmlTextReader reader = new XmlTextReader(XMLString, XmlNodeType.Document, context);
                // With no resolver set, the reader fetches no external resources.
                reader.XmlResolver = null;
                while (!reader.EOF)
                {
                    if (reader.MoveToContent() == XmlNodeType.Element)
                    {
                        if (reader.Name.ToUpper() == TAG_END_TRANSMISSION)
                        {
                            XMLT = TcpSreamSession.XMLType.EndTrannsmission;
                            // Example: <ENDTRANSMISSION>1300</ENDTRANSMISSION> sets
                            // LastReceivedLength to 1300; ReadElementString consumes the element,
                            // and a non-numeric value throws into the catch.
                            LastReceivedLength = Convert.ToInt32(reader.ReadElementString());
                        }
                        else if (reader.Name.ToUpper() == TAG_BUFFER_SIZE)
                        {
                            // The peer's chunk size. The announcement is gathered like data, so
                            // the end marker that closes it matches, and it is acknowledged.
                            XMLT = TcpSreamSession.XMLType.BufferSize;
                            CurrentBufferSize = Convert.ToInt32(reader.ReadElementString());
                            ReceiveBuffer = new byte[CurrentBufferSize];
                            PacketsContent.Append(XMLString);
                            socket.Send(UTF8Encoding.UTF8.GetBytes(XML_RECEIVE_OK.ToCharArray()));
                        }
                        else if (reader.Name.ToUpper() == TAG_RESEND_COMMAND)
                        {
                            // Read steps past the empty element; the resend does nothing if a send
                            // is still in progress.
                            reader.Read();
                            XMLT = TcpSreamSession.XMLType.ResendCommand;
                            SendMessage(SendString);
                        }
                        else if (reader.Name.ToUpper() == TAG_RECEIVE_OK)
                        {
                            reader.Read();
                            // An acknowledgement that comes while nothing is being sent is dropped.
                            if (IsSending)
                                SocketSend();
                        }
                        else
                        {
                            // Unknown elements are skipped.
                            reader.Read();
                        }
                    }
                    else
                    {
                        reader.Read();
                    }
                }
                return XMLT;
            }
            catch
            {
                SendPosition = 0;
                IsSending = false;
                FIsInError = true;
                PacketsContent.Remove(0, PacketsContent.Length);
                return XMLT;
            }
        }

        /// <summary>
        /// The socket is set to null afterwards, so a later send or Start on this session fails
        /// into its catch and sets the error state.
        /// </summary>
        public void Stop()
        {
            try
            {
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
                socket = null;
            }
            catch
            {
                SendPosition = 0;
                IsSending = false;
                FIsInError = true;
            }
        }

        /// <summary>
        /// The array is kept by reference, so changing it before the end marker changes what is
        /// sent.
        /// </summary>
        public void SendMessage(byte[] MessageText)
        {
            try
            {
                if (!IsSending)
                {
                    SendString = MessageText ;
                    IsSending = true;
                    SocketSend();
                }
            }
            catch
            {
                SendPosition = 0;
                IsSending = false;
                FIsInError = true;
            }
        }

        // The first chunk is sent from the caller's thread and the rest from the receive thread
        // on RECEIVEOK, so a fast RECEIVEOK must wait until SendPosition has moved on.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void SocketSend()
        {
            try
            {
                //Send String
                if (SendString.Length > SendPosition)
                {
                    // Example with CurrentBufferSize 512 and 1300 bytes: writes cover 0 to 511,
                    // 512 to 1023, then 276 bytes from 1024; SendPosition becomes 1536, past the
                    // end, so the next RECEIVEOK sends <ENDTRANSMISSION>1300</ENDTRANSMISSION>.
                    if ((SendString.Length - SendPosition) >= CurrentBufferSize)
                    {
                        socket.Send(SendString, SendPosition, CurrentBufferSize, SocketFlags.None);
                    }
                    else if (SendPosition == 0)
                    {
                        // Reached only when the whole message is shorter than one chunk, so it
                        // goes out in a single write and the next RECEIVEOK sends the end marker.
                        socket.Send(SendString, SendPosition, SendString.Length , SocketFlags.None);
                    }
                    else
                        socket.Send(SendString, SendPosition, SendString.Length - SendPosition, SocketFlags.None);
                        
                    // Advances by a full chunk even after a short final write, so the position can
                    // pass the end; the length test above then chooses the end marker.
                    SendPosition = SendPosition + CurrentBufferSize;
                }
                else
                {
                    // The count is in bytes, matching the receiver's UTF-8 byte-count check.
                    String SendString = XML_END_TRANSMISSION + this.SendString.Length.ToString() + XML_END_TRANSMISSION_END;
                    Byte[] SendByteArray = UTF8Encoding.UTF8.GetBytes(SendString.ToCharArray());
                    //Send End Transmistion/This indicates the end of the data stream    
                    socket.Send(SendByteArray);
                    SendPosition = 0;
                    IsSending = false;
                }
                System.Threading.Thread.Sleep(2);
            }
            catch
            {
                FIsInError = true;
                SendPosition = 0;
                IsSending = false;
            }
        }

        private void SendSizeMessage(byte[] MessageText)
        {
            try
            {
                socket.Send(MessageText, 0, MessageText.Length, SocketFlags.None);
            }
            catch
            {
                FIsInError = true;
                SendPosition = 0;
                IsSending = false;
            }
        }

        /// <summary>
        /// Does nothing while a chunked send is in progress; bytes that are not valid UTF-8 are
        /// replaced during the decode and re-encode before the single write.
        /// </summary>
        public void SendMessageFast(byte[] MessageText)
        {
            try
            {
                if (!IsSending)
                {
                    IsSending = true;
                    String SendingString = XML_SENDFAST + UTF8Encoding.UTF8.GetString(MessageText, 0, MessageText.Length);
                    Byte[] SendByteArray = UTF8Encoding.UTF8.GetBytes(SendingString.ToCharArray());
                    socket.Send(SendByteArray, 0, SendByteArray.Length, SocketFlags.None);
                    IsSending = false;
                }
            }
            catch 
            {
                SendPosition = 0;
                IsSending = false;
                FIsInError = true;
            }
        }
    }
}
