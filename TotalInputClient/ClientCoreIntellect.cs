/*
 * Turns local input events (mouse, keyboard, theme item and theme requests) into small XML
 * documents for sending. It also recognizes and parses the XML messages that come back, and keeps
 * the connection and transaction flags those messages change. An outgoing event goes through
 * ActionResult, which picks a wrapper, swaps the caller's ParsedData for one holding a MESSAGETEXT
 * byte array per input item, and answers Execute. Incoming text goes through LocalParser, which
 * calls GetXMLType to fix the message type and then gathers that type's fields; ActionResult
 * afterwards pairs transaction starts with ends. ConnectionStatus is shared: GetXMLType sets it
 * from CONNECTED, DISCONNECTED and SERVERSHUTDOWN, and ActionResult refuses to wrap input while it
 * is false. Settings are kept in an XML-formatted Config.ini at the root path, and short WAV clips
 * play on background threads through the native PlaySoundW call.
 */
using System;
using System.Xml;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
namespace Com.Beltetro.RD.TotalInput
{
    /// <summary>
    /// Secondary client class
    /// </summary>
    public class ClientX250Intelect :GlobalVariables
    {
        //PlaySound sound thread
        private System.Threading.Thread PlayThread;
        //INI file VARSs
        private const string INI_PROTOCOL="PROTOCOL";
        /// <summary>
        /// These constants are the element names in Config.ini. ReadIniFile compares them with the
        /// upper-cased tag name, so they must stay upper case to match; WriteIni writes them as
        /// they are.
        /// </summary>
        private const string INI_SERVERNAME="SERVERNAME";
        private const string INI_SERVERPORT="SERVERPORT";
        private const string INI_SOUND="SOUND";
        private const string INI_ANIMATION="ANIMATION";
        private const string INI_SHOWPROTOCOL="SHOWPROTOCOL";
        private const string INI_BUFFERSIZE="BUFFERSIZE";
        //Configuration variables
        private bool ConnectionStatus = false;
        /// <summary>
        /// Tracks a transaction announced by the other side. ActionResult opens it on a received
        /// STARTTRANSACTION with that id, closes it on ENDTRANSACTION, and refuses a second start
        /// while one is open.
        /// </summary>
        private GlobalVariables.TransactionInfo TransactionStatusIN = new TransactionInfo();
        /// <summary>
        /// Tracks the transaction this client announces. Only TransactionXMLWraper changes it, and
        /// its id is what the outgoing STARTTRANSACTION and ENDTRANSACTION documents carry.
        /// </summary>
        private GlobalVariables.TransactionInfo TransactionStatusOUT = new TransactionInfo();
        /// <summary>
        /// Default protocol until ReadIniFile or a caller sets ServerProtocol. In Config.ini it is
        /// stored as the index from GetProtocolIndex, 11 for Tcp.
        /// </summary>
        private System.Net.Sockets.ProtocolType FServerProtocol = ProtocolType.Tcp;
        /// <summary>
        /// Port kept when Config.ini is missing or has no SERVERPORT element.
        /// </summary>
        private int FServerPort = 6606;
        private string FServerName = "";
        private bool FIsSound = true;
        private bool FIsAnimation = true;
        private bool FShowProtocol = false;
        /// <summary>
        /// Neither this size nor the scroll delay below is used by any logic in this class; they
        /// are only held here. BufferSize round-trips through Config.ini, while ScrollDelay is
        /// never saved.
        /// </summary>
        private int FBufferSize = 512;
        private int FScrollDelay = 200;
        //Sound resource for the sound thread
        private SoundResource CurrentSoundResource = SoundResource.Unknown;
        /// <summary>
        /// Constructor method overload
        /// </summary>
        public ClientX250Intelect()
        {
            // Both flags start cleared, so the first STARTTRANSACTION received is accepted by
            // ActionResult rather than answered with ErrorStartTransactionReceiving.
            TransactionStatusIN.IsInTransaction = false;
            TransactionStatusOUT.IsInTransaction = false;
        }
        #region Public Class Interface Methods
        /// <summary>
        /// Is client connected read/write interface
        /// </summary>
        public bool IsClientConnected
        {
            // GetXMLType also changes this flag when it recognizes a CONNECTED, DISCONNECTED or
            // SERVERSHUTDOWN message, so a value set here can be overridden by the next parsed
            // message.
            get { return ConnectionStatus;}
            set { ConnectionStatus = value; }
        }
        /// <summary>
        /// Buffer Size read/write interface
        /// </summary>
        public int BufferSize
        {
            // No range check is made: zero or a negative value is stored as given, including one
            // read from Config.ini.
            get { return FBufferSize;}
            set { FBufferSize = value; }
        }
        /// <summary>
        /// ServerProtocol read/write interface
        /// </summary>
        public System.Net.Sockets.ProtocolType ServerProtocol
        {
            // Any ProtocolType can be set here, but only the thirteen types in GetProtocol survive
            // a save and reload. Any other type is written as 11 and comes back as Tcp.
            get { return FServerProtocol;}
            set { FServerProtocol = value; }
        }
        /// <summary>
        /// ServerPort read/write interface
        /// </summary>
        public int ServerPort
        {
            // Written to Config.ini as decimal text and read back with Convert.ToInt32.
            // Non-numeric text in the file stops ReadIniFile at that element.
            get { return FServerPort;}
            set { FServerPort = value; }
        }
        /// <summary>
        /// ServerName read/write interface
        /// </summary>
        public string ServerName
        {
            // Read from the SERVERNAME element of Config.ini as plain text; it is empty until set.
            get { return FServerName;}
            set { FServerName = value; }
        }
        /// <summary>
        /// IsSound read/write interface
        /// </summary>
        public bool IsSound
        {
            // SoundUP, Sound and SoundDown check this flag before starting a playback thread.
            // Turning it off does not stop a clip that is already playing.
            get { return FIsSound;}
            set { FIsSound = value; }
        }
        /// <summary>
        /// IsAnimation read/write interface
        /// </summary>
        public bool IsAnimation
        {
            // Like ShowProtocol below, this flag is only stored here and saved to Config.ini; no
            // method in this class branches on it.
            get { return FIsAnimation;}
            set { FIsAnimation = value; }
        }
        /// <summary>
        /// ShowProtocol read/write interface
        /// </summary>
        public bool ShowProtocol
        {
            get { return FShowProtocol;}
            set { FShowProtocol = value; }
        }
        /// <summary>
        /// ScrollDelay read/write interface
        /// </summary>
        public int ScrollDelay
        {
            // WriteIni does not write this value and ReadIniFile does not read it, so each new
            // client starts at 200 unless a caller sets it.
            get { return FScrollDelay;}
            set { FScrollDelay = value; }
        }
        #endregion
        #region XML Parser Methods
        /// <summary>
        /// Outputs ParsedData into xml form of type MOUSE
        /// </summary>
        /// <param name="Data">ParsedValueArray class</param>
        /// <returns>XML MOUSE form</returns>
        public ParsedData MouseXMLWraper(ParsedData Data)
        {
            // There are two levels of catch. The outer one covers creating the stream and writer,
            // and the inner one any failure while writing an item; both answer null, which
            // ActionResult treats as nothing to send.
            try
            {
                // One stream and one writer are shared by every item. The 128-byte capacity is
                // only a starting size, and the stream grows if a document is longer.
                MemoryStream TmpStream = new MemoryStream(128);
                XmlTextWriter XmlWriter = new XmlTextWriter(TmpStream,null);
                try
                {
                    MouseInfo MouseStatus;

                    try
                    {
                        // The result carries the mouse message type and one MESSAGETEXT entry per
                        // input item, in input order. An empty input gives an empty result.
                        ParsedData XMLData = new ParsedData(XMLMessageType.xmlMouseMessage);
                        ParsedValue Value = null;
                        // Process ParsedData
                        for(int i=0;i<Data.Count;i++)
                        {
                            //Get value from list and load
                            Value = Data.GetItem(i);
                            // Inside the loop, every item goes through the same writer and stream,
                            // and each one writes a new XML declaration. The stream is emptied
                            // once an item has its bytes, so each item holds its own document.
                            MouseStatus = Value.ValueMOUSEI;
                            //Generate XML
                            XmlWriter.Formatting = Formatting.Indented;
                            XmlWriter.WriteStartDocument();
                            XmlWriter.WriteStartElement("MOUSE");
                            //Write Next Element Text
                            XmlWriter.WriteElementString("MOUSEX",MouseStatus.AX.ToString());
                            XmlWriter.WriteElementString("MOUSEY",MouseStatus.AY.ToString());
                            // Button states and the scroll value are written with ToString, so
                            // their text is whatever those types print, and a receiver has to
                            // parse the same form.
                            XmlWriter.WriteElementString("LEFTBUTTON",MouseStatus.LeftButton.ToString());
                            XmlWriter.WriteElementString("RIGHTBUTTON",MouseStatus.RightButton.ToString());
                            //Write last element
                            XmlWriter.WriteElementString("SCROLL",MouseStatus.Scroll.ToString());
                            //End Element Message Type
                            XmlWriter.WriteEndElement();
                            XmlWriter.WriteEndDocument();
                            // Flush must come before the stream is read. Without it, part of the
                            // document could still sit in the writer's own buffer and the copied
                            // bytes would be cut short.
                            XmlWriter.Flush();

                            if (TmpStream!=null)
                            {
                                // ToArray copies the whole stream whatever Position is, and
                                // SetLength(0) then empties it. The next item therefore starts
                                // from an empty stream instead of appending to this document.
                                TmpStream.Position = 0;
                                XMLData.Add("MESSAGETEXT",TmpStream.ToArray());
                                TmpStream.SetLength(0);
                            }
                        }

                        return XMLData;

                    }
                    catch
                    {
                        return null;
                    }

                }
                finally
                {
                    // This runs on every path, including the returns inside the try. The arrays
                    // already added to XMLData are separate copies made by ToArray, so closing the
                    // stream leaves them intact.
                    XmlWriter.Close();
                    TmpStream.Close();
                }


            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Outputs xml form of type THEMEINITREQUEST
        /// </summary>
        /// <returns>XML THEMEINITREQUEST form</returns>
        public byte[] ThemeInitRequestXMLWraper()
        {
            // Builds one empty THEMEINITREQUEST document from no input. Unlike the other wrappers
            // it answers an empty array, not null, on failure, so callers must test the length.
            try
            {
                MemoryStream TmpStream = new MemoryStream();
                XmlTextWriter XmlWriter = new XmlTextWriter(TmpStream,null);
                try
                {
                    //Generate XML
                    XmlWriter.Formatting = Formatting.Indented;
                    XmlWriter.WriteStartDocument();
                    XmlWriter.WriteStartElement("THEMEINITREQUEST");
                    //End Element Message Type
                    XmlWriter.WriteEndElement();
                    XmlWriter.WriteEndDocument();
                    XmlWriter.Flush();

                    // The return value is computed before the finally block closes the stream, so
                    // the bytes survive the Close calls.
                    return TmpStream.ToArray();

                }
                finally
                {
                    XmlWriter.Close();
                    TmpStream.Close();
                }
            }
            catch
            {
                return new byte[0];
            }
        }
        /// <summary>
        /// Outputs ParsedData into xml form of type THEMEITEM
        /// </summary>
        /// <param name="Data">ParsedValueArray class</param>
        /// <returns>XML THEMEITEM form</returns>
        public ParsedData ItemRequestXMLWraper(ParsedData Data)
        {
            // Uses the same per-item pattern as MouseXMLWraper: one THEMEITEM document per input
            // item, each with that item's ValueSTR as ITEMID. For example, an item whose text is 7
            // gives an ITEMID element containing 7.
            try
            {
                MemoryStream TmpStream = new MemoryStream();
                XmlTextWriter XmlWriter = new XmlTextWriter(TmpStream,null);
                try
                {
                    // The result is tagged xmlThemeInitRequestMessage. ActionResult reads only the
                    // count and the entries of a wrapper's result, not its type.
                    ParsedData XMLData = new ParsedData(XMLMessageType.xmlThemeInitRequestMessage);
                    ParsedValue Value = null;
                    // Process ParsedData
                    for(int i=0;i<Data.Count;i++)
                    {
                        //Get value from list and load
                        Value = Data.GetItem(i);
                        //Generate XML
                        XmlWriter.Formatting = Formatting.Indented;
                        XmlWriter.WriteStartDocument();
                        XmlWriter.WriteStartElement("THEMEITEM");
                        XmlWriter.WriteElementString("ITEMID",Value.ValueSTR);
                        //End Element Message Type
                        XmlWriter.WriteEndElement();
                        XmlWriter.WriteEndDocument();
                        XmlWriter.Flush();

                        if (TmpStream!=null)
                        {
                            // The same copy-then-empty step as in MouseXMLWraper, so each entry
                            // holds exactly one THEMEITEM document.
                            TmpStream.Position = 0;
                            XMLData.Add("MESSAGETEXT",TmpStream.ToArray());
                            TmpStream.SetLength(0);
                        }
                    }

                    return XMLData;
                }
                finally
                {
                    XmlWriter.Close();
                    TmpStream.Close();
                }
            }
            catch
            {
                // A failure on any item throws away every entry built so far and answers null.
                return null;
            }
        }
        /// <summary>
        /// Outputs ParsedData into xml form of type THEMEREQUEST
        /// </summary>
        /// <param name="Data">ParsedValueArray class</param>
        /// <returns>XML THEMEREQUEST form</returns>
        public ParsedData ThemeRequestXMLWraper(ParsedData Data)
        {
            // Same as ItemRequestXMLWraper except for the element names: each item's ValueSTR goes
            // into THEMEID inside a THEMEREQUEST document.
            try
            {
                MemoryStream TmpStream = new MemoryStream();
                XmlTextWriter XmlWriter = new XmlTextWriter(TmpStream,null);
                try
                {
                    ParsedData XMLData = new ParsedData(XMLMessageType.xmlThemeInitRequestMessage);
                    ParsedValue Value = null;
                    // Process ParsedData
                    for(int i=0;i<Data.Count;i++)
                    {
                        //Get value from list and load
                        Value = Data.GetItem(i);
                        //Generate XML
                        XmlWriter.Formatting = Formatting.Indented;
                        XmlWriter.WriteStartDocument();
                        XmlWriter.WriteStartElement("THEMEREQUEST");
                        XmlWriter.WriteElementString("THEMEID",Value.ValueSTR);
                        //End Element Message Type
                        XmlWriter.WriteEndElement();
                        XmlWriter.WriteEndDocument();
                        XmlWriter.Flush();

                        if (TmpStream!=null)
                        {
                            TmpStream.Position = 0;
                            XMLData.Add("MESSAGETEXT",TmpStream.ToArray());
                            TmpStream.SetLength(0);
                        }
                    }

                    return XMLData;
                }
                finally
                {
                    XmlWriter.Close();
                    TmpStream.Close();
                }
            }
            catch
            {
                // As with the item wrapper, no partial list is returned when an item fails.
                return null;
            }
        }
        /// <summary>
        /// Outputs ParsedData into xml form of type KEYBOARD
        /// </summary>
        /// <param name="Data">ParsedValueArray class</param>
        /// <returns>XML KEYBOARD form</returns>
        public ParsedData KeyXMLWraper(ParsedData Data)
        {
            // ActionResult uses this wrapper for both HardKeyboard and Parameters input. Each
            // item's ValueKEYI becomes one KEYBOARD document.
            try
            {
                MemoryStream TmpStream = new MemoryStream(128);
                XmlTextWriter XmlWriter = new XmlTextWriter(TmpStream,null);
                try
                {
                    KeyInfo KeyStatus;

                    ParsedData XMLData = new ParsedData(XMLMessageType.xmlKeyMessage);
                    ParsedValue Value = null;
                    // Process ParsedData
                    for(int i=0;i<Data.Count;i++)
                    {
                        //Get value from list and load
                        Value = Data.GetItem(i);
                        KeyStatus = Value.ValueKEYI;
                        //Generate XML
                        XmlWriter.Formatting = Formatting.Indented;
                        XmlWriter.WriteStartDocument();
                        XmlWriter.WriteStartElement("KEYBOARD");
                        //Write Next Element Text
                        XmlWriter.WriteElementString("SHIFT",KeyStatus.Shift.ToString());
                        // The modifier flags go out as ToString text and CHARINT as a number in
                        // text. LocalParser reads the same element names back and converts CHARINT
                        // with Convert.ToInt64.
                        XmlWriter.WriteElementString("ALT",KeyStatus.Alt.ToString());
                        XmlWriter.WriteElementString("CONTROL",KeyStatus.Control.ToString());
                        // KeyCode and Char are written as given. WriteElementString escapes markup
                        // characters, so a Char of < is written as &lt; and the document stays
                        // well formed.
                        XmlWriter.WriteElementString("KEYCODE",KeyStatus.KeyCode);
                        XmlWriter.WriteElementString("CHARINT",KeyStatus.CharInt.ToString());
                        //Write last element
                        XmlWriter.WriteElementString("CHAR",KeyStatus.Char);
                        //End Element Message Type
                        XmlWriter.WriteEndElement();
                        XmlWriter.WriteEndDocument();
                        XmlWriter.Flush();

                        if (TmpStream!=null)
                        {
                            TmpStream.Position = 0;
                            XMLData.Add("MESSAGETEXT",TmpStream.ToArray());
                            TmpStream.SetLength(0);
                        }
                    }
                    return XMLData;
                }
                finally
                {
                    XmlWriter.Close();
                    TmpStream.Close();
                }
            }
            catch
            {
                // As in the other wrappers, a failure on any item answers null.
                return null;
            }
        }
        /// <summary>
        /// Outputs xml form of type START/END TRANSACTION
        /// </summary>
        /// <param name="Data">Transaction message type</param>
        /// <returns>XML TRANSACTION form</returns>
        public byte[] TransactionXMLWraper(XMLMessageType Data)
        {
            // These are declared outside the try so the inner finally block can close them. Both
            // are assigned before that block is entered.
            MemoryStream TmpStream;
            XmlTextWriter XmlWriter;

            try
            {
                TmpStream = new MemoryStream(128);
                XmlWriter = new XmlTextWriter(TmpStream,null);
                string MsgString ="";
                //Check to see data type
                switch (Data)
                {
                    // Starting sets the outgoing state before any XML is written. The flag and id
                    // change even if writing fails afterwards and null is returned.
                    case XMLMessageType.xmlStartTransactionMessage:
                        TransactionStatusOUT.IsInTransaction = true;
                        TransactionStatusOUT.TransactionID = System.Guid.Empty;
                        MsgString = "STARTTRANSACTION";
                        break;
                    // Ending clears the flag but keeps the id, so ENDTRANSACTION carries the id
                    // last set by a start.
                    case XMLMessageType.xmlEndTransactionMessage:
                        TransactionStatusOUT.IsInTransaction = false;
                        MsgString = "ENDTRANSACTION";
                        break;
                }
                // Any other message type leaves TransactionStatusOUT untouched and MsgString empty
                // before writing begins.
                try
                {
                    //Generate XML
                    XmlWriter.Formatting = Formatting.Indented;
                    XmlWriter.WriteStartDocument();
                    XmlWriter.WriteStartElement(MsgString);
                    // The id is written in Guid.ToString form, which new Guid(string) in
                    // ActionResult accepts when checking a start and end pair.
                    XmlWriter.WriteElementString("TRANSACTIONID",TransactionStatusOUT.TransactionID.ToString());
                    XmlWriter.WriteEndElement();
                    XmlWriter.WriteEndDocument();
                    XmlWriter.Flush();
                    if (TmpStream!=null)
                    {
                        // ToArray is evaluated before the finally block closes the stream, so the
                        // returned array holds the whole document.
                        return TmpStream.ToArray();
                    }
                    else
                    {
                        return null;
                    }
                }
                finally
                {
                    XmlWriter.Close();
                    TmpStream.Close();
                }
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns message type in xml form from runtime
        /// </summary>
        /// <param name="XMLString">Source XML string</param>
        /// <returns></returns>
        public XMLMessageType GetXMLType(string XMLString)
        {
            // Scans elements in document order and answers the type of the first element whose
            // upper-cased name is one of nine known names. Normally that is the root; if the root
            // is unknown, the scan goes on into its children. For example, a root named connected
            // answers xmlConnectedMessage and sets ConnectionStatus.
            try
            {
                XmlParserContext XmlReaderContext = new XmlParserContext(null,null,null,XmlSpace.None);
                // The string itself is the XML text, not a file name or URL.
                XmlTextReader XmlReader = new XmlTextReader(XMLString,XmlNodeType.Document,XmlReaderContext);

                while (!XmlReader.EOF)
                {
                    // MoveToContent skips declarations, comments and whitespace to the next
                    // content node. Only elements are compared here; the Read at the end of the
                    // loop steps over everything else.
                    if (XmlReader.MoveToContent()==XmlNodeType.Element)
                    {
                        if(XmlReader.Name.ToUpper()=="ACTIVEWINDOWSLIST")
                        {
                            return XMLMessageType.xmlActiveWindowIndicatorMessage;
                        }
                        if(XmlReader.Name.ToUpper()=="KEYBOARD")
                        {
                            return XMLMessageType.xmlKeyMessage;
                        }
                        // Three names change ConnectionStatus as a side effect. Recognizing a
                        // message here, which LocalParser also does, is what marks the client
                        // connected or disconnected.
                        if(XmlReader.Name.ToUpper()=="CONNECTED")
                        {
                            ConnectionStatus=true;
                            return XMLMessageType.xmlConnectedMessage;
                        }
                        if(XmlReader.Name.ToUpper()=="DISCONNECTED")
                        {
                            ConnectionStatus=false;
                            return XMLMessageType.xmlDisconnectedMessage;
                        }
                        if(XmlReader.Name.ToUpper()=="ENDTRANSACTION")
                        {
                            return XMLMessageType.xmlEndTransactionMessage;
                        }
                        if(XmlReader.Name.ToUpper()=="ERRORMESSAGE")
                        {
                            return XMLMessageType.xmlErrorMessage;
                        }
                        if(XmlReader.Name.ToUpper()=="SERVERSHUTDOWN")
                        {
                            ConnectionStatus=false;
                            return XMLMessageType.xmlServerShutdownMessage;
                        }
                        if(XmlReader.Name.ToUpper()=="STARTTRANSACTION")
                        {
                            return XMLMessageType.xmlStartTransactionMessage;
                        }
                        if(XmlReader.Name.ToUpper()=="TOTALINDS")
                        {
                            return XMLMessageType.xmlTotalINDSMessage;
                        }
                    }
                    // Read moves into the children of an unmatched element, which is how a known
                    // name nested under an unknown root is still found.
                    XmlReader.Read();
                }
                // A document with no known element answers xmlNoMessage, the same answer that
                // malformed XML gets from the catch below.
                return XMLMessageType.xmlNoMessage;
            }
            catch
            {
                return XMLMessageType.xmlNoMessage;
            }
        }
        /// <summary>
        /// Parses and returns ParsedData from xml message input string
        /// </summary>
        /// <param name="XMLString">Source XML string</param>
        /// <param name="ParsedDataClass">Destination Parsed Data class</param>
        public void LocalParser(string XMLString, ref ParsedData ParsedDataClass)
        {
            // Holds the last TITLE text so the WHDL after it can be stored under that title. The
            // value carries over from element to element for the whole document.
            string ObjectString="";
            try
            {
                // The caller's object is replaced at once. If an exception occurs, the caller
                // keeps this new object with whatever items were added before the failure.
                ParsedDataClass = new ParsedData(GetXMLType(XMLString));

                XmlParserContext XmlReaderContext = new XmlParserContext(null,null,null,XmlSpace.None);
                XmlTextReader XmlReader = new XmlTextReader(XMLString,XmlNodeType.Document,XmlReaderContext);

                //Read until the end of the xml doc and process result for each xml node
                while (!XmlReader.EOF)
                {
                    if (XmlReader.MoveToContent()==XmlNodeType.Element)
                    {
                        // The type chosen by GetXMLType stays fixed for the whole walk. Each case
                        // collects only the child elements that belong to its message and steps
                        // over the rest.
                        switch(ParsedDataClass.Type)
                        {
                            case XMLMessageType.xmlActiveWindowIndicatorMessage:
                                if(XmlReader.Name.ToUpper() =="TITLE")
                                {
                                    // ReadElementString consumes the whole element, end tag
                                    // included, so no extra Read follows. An element that has
                                    // child elements makes it throw, which ends the parse.
                                    ObjectString = XmlReader.ReadElementString();
                                }
                                else if (XmlReader.Name.ToUpper() =="WHDL")
                                {
                                    // Each window becomes one item named by its title, with the
                                    // WHDL number as its value. For example, TITLE Notes followed
                                    // by WHDL 1234 adds Notes=1234, and two WHDL elements after
                                    // one TITLE both use that title.
                                    ParsedDataClass.Add(ObjectString,Convert.ToInt64(XmlReader.ReadElementString()));
                                }
                                else
                                {
                                    // A Read is required whenever the element is not consumed.
                                    // Without it, MoveToContent would return the same element
                                    // forever.
                                    XmlReader.Read();
                                }
                                break;
                            case XMLMessageType.xmlKeyMessage:
                                if(XmlReader.Name.ToUpper() =="SHIFT")
                                {
                                    ParsedDataClass.Add("SHIFT",XmlReader.ReadElementString());
                                }
                                else if (XmlReader.Name.ToUpper() =="ALT")
                                {
                                    ParsedDataClass.Add("ALT",XmlReader.ReadElementString());
                                }
                                else if (XmlReader.Name.ToUpper() =="CONTROL")
                                {
                                    ParsedDataClass.Add("CONTROL",XmlReader.ReadElementString());
                                }
                                else if (XmlReader.Name.ToUpper() =="KEYCODE")
                                {
                                    ParsedDataClass.Add("KEYCODE",XmlReader.ReadElementString());
                                }
                                else if (XmlReader.Name.ToUpper() =="CHARINT")
                                {
                                    // CHARINT is converted to a 64-bit number. Text that is not a
                                    // decimal integer throws and ends the parse, keeping the key
                                    // fields read so far.
                                    ParsedDataClass.Add("CHARINT",Convert.ToInt64(XmlReader.ReadElementString()));
                                }
                                else if (XmlReader.Name.ToUpper() =="CHAR")
                                {
                                    ParsedDataClass.Add("CHAR",XmlReader.ReadElementString());
                                }
                                else
                                {
                                    XmlReader.Read();
                                }
                                break;
                            case XMLMessageType.xmlEndTransactionMessage:
                                // Both transaction types keep only TRANSACTIONID, as text;
                                // ActionResult turns it into a Guid later.
                                if(XmlReader.Name.ToUpper() =="TRANSACTIONID")
                                {
                                    ParsedDataClass.Add("TRANSACTIONID",XmlReader.ReadElementString());
                                }
                                else
                                {
                                    XmlReader.Read();
                                }
                                break;
                            case XMLMessageType.xmlStartTransactionMessage:
                                // Same handling as the end message, so start and end items look
                                // alike apart from the message type.
                                if(XmlReader.Name.ToUpper() =="TRANSACTIONID")
                                {
                                    ParsedDataClass.Add("TRANSACTIONID",XmlReader.ReadElementString());
                                }
                                else
                                {
                                    XmlReader.Read();
                                }
                                break;
                            case XMLMessageType.xmlErrorMessage:
                                if(XmlReader.Name.ToUpper() =="MESSAGETEXT")
                                {
                                    // The error text is kept as it is under MESSAGETEXT.
                                    ParsedDataClass.Add("MESSAGETEXT",XmlReader.ReadElementString());
                                }
                                else
                                {
                                    XmlReader.Read();
                                }
                                break;
                            case XMLMessageType.xmlTotalINDSMessage:
                                if(XmlReader.Name.ToUpper() =="TOTALINDS")
                                {
                                    // The whole original XML string is stored as one item instead
                                    // of separate fields. The Read is needed because the element
                                    // was not consumed.
                                    ParsedDataClass.Add("TOTALINDS",XMLString);
                                    XmlReader.Read();
                                }
                                else
                                {
                                    XmlReader.Read();
                                }
                                break;
                            // Connected, disconnected, shutdown and unrecognized messages collect
                            // nothing. The walk just steps to the end and leaves an empty item
                            // list tagged with the right type.
                            default:
                                XmlReader.Read();
                                break;
                        }
                    }
                    else
                    {
                        XmlReader.Read();
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Decides what the caller does with a message. An outgoing request is replaced by its
        /// wrapped XML, whose MESSAGETEXT bytes the caller sends, and answers Execute only while
        /// connected and with something to send; otherwise NoAction, so no socket is touched. A
        /// received theme answers ExecuteTheme, and received transaction markers open and close
        /// TransactionStatusIN or answer the error that the caller shows.
        /// </summary>
        /// <param name="Data">Message to act on; an outgoing request is replaced by its XML</param>
        /// <returns>What the caller should do</returns>
        public ActionLocalResult.ActionType ActionResult(ref ParsedData Data)
        {
            try
            {
                ParsedData XMLData = null;
                string TransactionID = "";
                switch (Data.Type)
                {
                    // All five kinds of local input pass one gate: nothing is wrapped while
                    // disconnected or when there are no items.
                    case XMLMessageType.MouseMove:
                    case XMLMessageType.HardKeyboard:
                    case XMLMessageType.Parameters:
                    case XMLMessageType.ItemClick:
                    case XMLMessageType.ThemeChange:
                        if (!ConnectionStatus || Data.Count==0)
                        {
                            return ActionLocalResult.ActionType.NoAction;
                        }
                        // HardKeyboard and Parameters both fall through to KeyXMLWraper, so their
                        // items must carry key data in ValueKEYI.
                        if (Data.Type==XMLMessageType.MouseMove)
                        {
                            XMLData = MouseXMLWraper(Data);
                        }
                        else if (Data.Type==XMLMessageType.ItemClick)
                        {
                            XMLData = ItemRequestXMLWraper(Data);
                        }
                        else if (Data.Type==XMLMessageType.ThemeChange)
                        {
                            XMLData = ThemeRequestXMLWraper(Data);
                        }
                        else
                        {
                            XMLData = KeyXMLWraper(Data);
                        }
                        // When a wrapper answers null or an empty list, Data is left unchanged, so
                        // the caller still holds the original input after NoAction.
                        if (XMLData==null || XMLData.Count==0)
                        {
                            return ActionLocalResult.ActionType.NoAction;
                        }
                        // Only on success is the caller's reference swapped for the wrapped data
                        // with its MESSAGETEXT entries.
                        Data = XMLData;
                        return ActionLocalResult.ActionType.Execute;
                    // A theme message is passed on without checking ConnectionStatus or the
                    // transaction state.
                    case XMLMessageType.xmlTotalINDSMessage:
                        return ActionLocalResult.ActionType.ExecuteTheme;
                    case XMLMessageType.xmlStartTransactionMessage:
                    case XMLMessageType.xmlEndTransactionMessage:
                        // If several TRANSACTIONID items are present, the last one wins.
                        for (int i=0;i<Data.Count;i++)
                        {
                            if (Data.GetItem(i).Name=="TRANSACTIONID")
                            {
                                TransactionID = Data.GetItem(i).ValueSTR;
                            }
                        }
                        if (Data.Type==XMLMessageType.xmlStartTransactionMessage)
                        {
                            // A start that arrives while one is already open is refused, and the
                            // open transaction keeps its id.
                            if (TransactionStatusIN.IsInTransaction)
                            {
                                return ActionLocalResult.ActionType.ErrorStartTransactionReceiving;
                            }
                            if (TransactionID=="")
                            {
                                return ActionLocalResult.ActionType.ErrorStartTransactionIDExist;
                            }
                            // new Guid throws on text that is not a valid Guid. The catch then
                            // answers NoAction and the transaction stays closed, because the flag
                            // is set only after the parse succeeds.
                            TransactionStatusIN.TransactionID = new Guid(TransactionID);
                            TransactionStatusIN.IsInTransaction = true;
                            return ActionLocalResult.ActionType.NoAction;
                        }
                        if (!TransactionStatusIN.IsInTransaction)
                        {
                            return ActionLocalResult.ActionType.ErrorEndTransactionReceiving;
                        }
                        // An end with no id gets the same answer as a start with no id and leaves
                        // the transaction open.
                        if (TransactionID=="")
                        {
                            return ActionLocalResult.ActionType.ErrorStartTransactionIDExist;
                        }
                        // A wrong id still ends the open transaction, as the caller's message says.
                        TransactionStatusIN.IsInTransaction = false;
                        // By this point the flag is already cleared, so a malformed id also ends
                        // the transaction. new Guid throws, the catch answers NoAction, and no
                        // mismatch error is reported.
                        if (new Guid(TransactionID)!=TransactionStatusIN.TransactionID)
                        {
                            return ActionLocalResult.ActionType.ErrorEndTransactionBlock;
                        }
                        return ActionLocalResult.ActionType.NoAction;
                    // Any other received type, such as a keyboard or error message, needs no local
                    // action from this method.
                    default:
                        return ActionLocalResult.ActionType.NoAction;
                }
            }
            catch
            {
                // A null Data also ends up here, through the Data.Type access.
                return ActionLocalResult.ActionType.NoAction;
            }
        }
        #endregion
        #region Sound methods
        /// <summary>
        /// Play UP sound
        /// </summary>
        /// <param name="Resource"></param>
        public void SoundUP(SoundResource Resource)
        {
            // IsSound is checked when the call is made. The clip itself is chosen later, on the
            // new thread, from CurrentSoundResource.
            try
            {
                //Start Sound
                if (IsSound)
                {
                    // The thread reads this field when it runs, not when it is started. Two calls
                    // in quick succession can therefore both play the second resource.
                    CurrentSoundResource = Resource;
                    PlayThread = new Thread(new ThreadStart(PlayUp));
                    // Each call starts a new thread and overwrites PlayThread. Earlier threads are
                    // not joined or stopped and keep playing until their clip ends.
                    PlayThread.Start();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Play sound
        /// </summary>
        /// <param name="Resource">Sound reource to play</param>
        public void Sound(SoundResource Resource)
        {
            try
            {
                if (IsSound)
                {
                    CurrentSoundResource = Resource;
                    // ThreadStart binds to the parameterless Sound overload below, not to this
                    // method, because the delegate takes no argument.
                    PlayThread = new Thread(new ThreadStart(Sound));
                    PlayThread.Start();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sound thread
        /// </summary>
        private void Sound()
        {
            try
            {
                // Only KeyboardButton, MouseButtonClick, Start and Connect have a clip here; any
                // other resource plays nothing.
                switch (CurrentSoundResource)
                {
                    case SoundResource.KeyboardButton:
                        Play("SoundButton.wav");
                        break;
                    case SoundResource.MouseButtonClick:
                        Play("SoundButton.wav");
                        break;
                    case SoundResource.Start:
                        Play("SoundStart.wav");
                        break;
                    case SoundResource.Connect:
                        Play("SoundConnect.wav");
                        break;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Play UP sound thread
        /// </summary>
        private void PlayUp()
        {
            try
            {
                // CustomMenu and Keyboard share the up clip, and MouseButton plays the same servo
                // clip in both directions. Other resources play nothing.
                switch (CurrentSoundResource)
                {
                    case SoundResource.CustomMenu:
                        Play("SoundUp.wav");
                        break;
                    case SoundResource.MouseButton:
                        Play("SoundServo.wav");
                        break;
                    case SoundResource.Keyboard:
                        Play("SoundUp.wav");
                        break;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Play Down sound
        /// </summary>
        /// <param name="Resource"></param>
        public void SoundDown(SoundResource Resource)
        {
            try
            {
                //Start Sound
                if (IsSound)
                {
                    CurrentSoundResource = Resource;
                    // Same threading pattern as SoundUP, with PlayDown choosing the clip.
                    PlayThread = new Thread(new ThreadStart(PlayDown));
                    PlayThread.Start();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Play Down sound thread
        /// </summary>
        private void PlayDown()
        {
            try
            {
                switch (CurrentSoundResource)
                {
                    case SoundResource.CustomMenu:
                        Play("SoundDown.wav");
                        break;
                    case SoundResource.MouseButton:
                        Play("SoundServo.wav");
                        break;
                    case SoundResource.Keyboard:
                        Play("SoundDown.wav");
                        break;
                }
            }
            catch
            {
            }
        }

        #endregion
        #region Ini file methods
        /// <summary>
        /// Reads and parses the values in the Config.ini file
        /// </summary>
        public void ReadIniFile()
        {
            try
            {
                //Setup ini data file
                FileStream TFile = null;
                // The file name is rooted, so it is looked up at the root of the current drive or
                // device, not beside the program. A missing file leaves every setting at its
                // current value.
                if (File.Exists(@"\Config.ini"))
                {
                    TFile = new FileStream(@"\Config.ini", FileMode.Open);
                    //Read file
                    StreamReader tr = new StreamReader(TFile);
                    // Closing the reader also closes the FileStream under it.
                    string tbuff = tr.ReadToEnd();
                    tr.Close();
                    //Process file tags
                    XmlParserContext XmlReaderContext = new XmlParserContext(null,null,null,XmlSpace.None);
                    // Despite the .ini name, the content is XML, as WriteIni produces. The text is
                    // parsed from memory after the file is closed.
                    XmlTextReader XmlReader = new XmlTextReader(tbuff,XmlNodeType.Document,XmlReaderContext);
                    //Read until the end of the xml doc and process result for each xml node
                    while (!XmlReader.EOF)
                    {
                        if (XmlReader.MoveToContent()==XmlNodeType.Element)
                        {
                            // Tag names are upper-cased before comparing, so serverport also
                            // matches. The NetInfo root and unknown tags fall to the Read in the
                            // else branch, which steps into them.
                            if(XmlReader.Name.ToUpper() ==INI_SERVERPORT)
                            {
                                ServerPort = Convert.ToInt32(XmlReader.ReadElementString());
                            }
                            else if (XmlReader.Name.ToUpper() ==INI_SERVERNAME)
                            {
                                ServerName = XmlReader.ReadElementString();
                            }
                            else if (XmlReader.Name.ToUpper() ==INI_PROTOCOL)
                            {
                                // The file holds a protocol index, not a name. GetProtocol maps
                                // it, and an index outside 0 to 12 gives Tcp.
                                ServerProtocol = GetProtocol(Convert.ToInt32(XmlReader.ReadElementString()));
                            }
                            else if (XmlReader.Name.ToUpper() ==INI_SOUND)
                            {
                                // Convert.ToBoolean accepts True or False in any case, matching
                                // what WriteIni writes. Other text throws, and reading stops with
                                // the settings read so far already applied.
                                IsSound = Convert.ToBoolean(XmlReader.ReadElementString());
                            }
                            else if (XmlReader.Name.ToUpper() ==INI_ANIMATION)
                            {
                                IsAnimation = Convert.ToBoolean(XmlReader.ReadElementString());
                            }
                            else if (XmlReader.Name.ToUpper() ==INI_SHOWPROTOCOL)
                            {
                                ShowProtocol = Convert.ToBoolean(XmlReader.ReadElementString());
                            }
                            else if (XmlReader.Name.ToUpper() ==INI_BUFFERSIZE)
                            {
                                BufferSize = Convert.ToInt32(XmlReader.ReadElementString());
                            }
                            else
                                {
                                    XmlReader.Read();
                                }
                        }
                        else
                        {
                            XmlReader.Read();
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Write configuration paramaters to INI file
        /// </summary>
        public void WriteIni()
        {
            //Start XML file write
            try
            {
                // Overwrites the rooted Config.ini with the current settings, using the system's
                // default encoding. ScrollDelay is not included.
                XmlTextWriter IniFile = new XmlTextWriter(@"\Config.ini", System.Text.Encoding.Default);
                //Generate XML
                IniFile.Formatting = Formatting.Indented;
                IniFile.WriteStartDocument();
                // ReadIniFile ignores this root name and does not depend on the order of the
                // elements below.
                IniFile.WriteStartElement("NetInfo");
                IniFile.WriteElementString(INI_SERVERPORT, this.ServerPort.ToString());
                IniFile.WriteElementString(INI_SERVERNAME, this.ServerName);
                // The protocol is stored as its index from GetProtocolIndex, for example Udp as
                // 12, so ReadIniFile can map it back with GetProtocol.
                IniFile.WriteElementString(INI_PROTOCOL, this.GetProtocolIndex(this.ServerProtocol).ToString());
                IniFile.WriteElementString(INI_SHOWPROTOCOL, this.ShowProtocol.ToString());
                IniFile.WriteElementString(INI_SOUND, this.IsSound.ToString());
                IniFile.WriteElementString(INI_ANIMATION, this.IsAnimation.ToString());
                IniFile.WriteElementString(INI_BUFFERSIZE, this.BufferSize.ToString());
                IniFile.WriteEndElement();
                IniFile.WriteEndDocument();
                IniFile.Flush();
                IniFile.Close();
            }
            catch
            {
            }
        }
        #endregion
        /// <summary>
        /// Play a sound clip
        /// </summary>
        /// <param name="FileName">Sound clip file name</param>
        public static void Play(string FileName)
        {
            try
            {
                // Zero flags and no module ask PlaySoundW for synchronous playback, so this call
                // blocks its thread until the clip ends; that is why the sound methods call it on
                // separate threads. The returned status is not checked.
                PlaySoundW(FileName, 0, 0);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Get ProtocolType from an index value
        /// </summary>
        /// <param name="ProtocolIndex">Protocol index to be parsed</param>
        /// <returns>ProtoclType</returns>
        public System.Net.Sockets.ProtocolType GetProtocol(int ProtocolIndex)
        {
            // Maps the indexes 0 to 12 to thirteen protocol types, and any other index, such as 13
            // or -1, keeps the Tcp default. GetProtocolIndex holds the inverse table, so changing
            // one table without the other changes what stored Config.ini values mean.
            try
            {
                System.Net.Sockets.ProtocolType ReturnProtocolType = System.Net.Sockets.ProtocolType.Tcp;
                switch (ProtocolIndex)
                {
                    case 0:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Ggp;
                        break;
                    case 1:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Icmp;
                        break;
                    case 2:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Idp;
                        break;
                    case 3:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Igmp;
                        break;
                    case 4:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.IP;
                        break;
                    case 5:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Ipx;
                        break;
                    case 6:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.ND;
                        break;
                    case 7:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Pup;
                        break;
                    case 8:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Raw;
                        break;
                    case 9:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Spx;
                        break;
                    case 10:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.SpxII;
                        break;
                    case 11:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Tcp;
                        break;
                    case 12:
                        ReturnProtocolType = System.Net.Sockets.ProtocolType.Udp;
                        break;
                }
                return ReturnProtocolType;
            }
            catch
            {
                return System.Net.Sockets.ProtocolType.Tcp;
            }
        }
        /// <summary>
        /// Get the protocol index for a given protocol type
        /// </summary>
        /// <param name="SetProtocolType">Protocol Type</param>
        /// <returns></returns>
        public int GetProtocolIndex(System.Net.Sockets.ProtocolType SetProtocolType)
        {
            // Inverse of GetProtocol. A type not in this table answers 11, which GetProtocol turns
            // back into Tcp. ProtocolType members that share IP's underlying value, such as
            // Unspecified, compare equal to IP and answer 4.
            try
            {
                if (SetProtocolType == System.Net.Sockets.ProtocolType.Ggp)
                {
                    return 0;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.Icmp)
                {
                    return 1;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.Idp)
                {
                    return 2;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.Igmp)
                {
                    return 3;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.IP)
                {
                    return 4;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.Ipx)
                {
                    return 5;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.ND)
                {
                    return 6;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.Pup)
                {
                    return 7;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.Raw)
                {
                    return 8;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.Spx)
                {
                    return 9;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.SpxII)
                {
                    return 10;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.Tcp)
                {
                    return 11;
                }
                else if (SetProtocolType == System.Net.Sockets.ProtocolType.Udp)
                {
                    return 12;
                }
                else
                {
                    return 11;
                }
            }
            catch
            {
                return 11;
            }
        }
        #region UNMANAGED Segments
        /// <summary>
        /// Plays the sound clip
        /// </summary>
        /// <param name="lpszName">Name of clip</param>
        /// <param name="hModule">Module id = 0</param>
        /// <param name="dwFlags">Sound flags</param>
        /// <returns></returns>
        [DllImport("coredll.dll", EntryPoint = "PlaySoundW")]
        private static extern int PlaySoundW(string lpszName, int hModule, int dwFlags);
        #endregion
    }
    /// <summary>
    /// Sound resources
    /// </summary>
    public enum SoundResource : int
    {
        /// <summary>
        /// The switches in Sound, PlayUp and PlayDown decide which clip each value plays. Unknown,
        /// About, Options and Error appear in none of them, so passing one plays nothing. Unknown
        /// is the starting value of CurrentSoundResource.
        /// </summary>
        Keyboard = 0,
        CustomMenu = 1,
        MouseButton = 2,
        Unknown = 3,
        KeyboardButton = 4,
        About = 5,
        Options = 6,
        Error = 7,
        Start = 8,
        MouseButtonClick = 9,
        Connect = 10,
    }
}
