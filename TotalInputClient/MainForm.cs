/*
 * Turns a small 240-pixel-wide touch screen into a remote mouse, keyboard and theme panel for a
 * server reached through SocketClientPDA. Touches on the main panel, the four button pictures, the
 * drawn keyboard, the theme strip and the server-defined picture boxes become ParsedData items.
 * Each item is passed to IntelectClass.ActionResult, and its byte arrays are sent over MySocket
 * only when the result is Execute. Incoming data enters through OnReceive: the first theme payload
 * after a connect is applied at once, and later ones wait in GlobalXML until the ThemeRefresh
 * timer rebuilds them. The IsInprocess flag lets only one slide animation run at a time.
 * Server-built boxes are told apart from the fixed controls by a non-empty Text.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.Collections;
using System.Drawing;
using System.Data;
using System.IO;
using System.Media;
using System.Reflection;
using Com.Beltetro.RD.TotalInput;

namespace Com.Beltetro.RD.TotalInput
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Reused by PanelMain_MouseUp for tap clicks; every field is overwritten before each send,
		/// so no earlier value carries over.
		/// </summary>
		private MouseInfo GlobalMouseInfoStruct;
		private System.Windows.Forms.Timer ClickTimer;
		private System.Windows.Forms.PictureBox LeftButton;
		private System.Windows.Forms.PictureBox RightButton;
		public System.Windows.Forms.PictureBox PanelMain;
		private System.Windows.Forms.PictureBox ButtonUp;
		private System.Windows.Forms.PictureBox ButtonDown;
		private System.Resources.ResourceManager ResourceMan;
		private System.Windows.Forms.PictureBox Keyboard;
		private System.Windows.Forms.MenuItem ConnectDisConnect;
		private System.Windows.Forms.MainMenu MainMenu;
		private System.Windows.Forms.MenuItem KeyboardMenu;

		public string GlobalXML = "";
		private System.Windows.Forms.PictureBox CurrentBox;
		private System.Windows.Forms.PictureBox CustomMenu;
		private System.Windows.Forms.MenuItem miCustomMenu;
		private System.Windows.Forms.PictureBox pbLoading;
		private System.Windows.Forms.PictureBox TIMenu;
		private System.Windows.Forms.Timer ThemeRefresh;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.Timer TIMenutimer;

		/// <summary>
		/// Created on Connect and set back to null on Disconnect or after a failed connect; every
		/// send in this form goes through it.
		/// </summary>
		private SocketClientPDA MySocket = null;

		private frmSetup SetUpForm = null;
		private MouseStatus CurrentMouseStatus = new MouseStatus();

		private ClientX250Intelect IntelectClass = new ClientX250Intelect();

		/// <summary>
		/// Flags for the three sliding panels. Each Hide* method reads one to choose the direction
		/// of its toggle and flips it when done.
		/// </summary>
		private bool IsButtonsVisible = false;
		private bool IsKeyboardVisible = false;
		private bool IsCustomMenuVisible = false;

		private ZKeyboard ZKeyboardObj = new ZKeyboard();
		private KBDMatrix LastButtonPressed = new KBDMatrix();
		private KBDPressedStatus KBDPressed = KBDPressedStatus.None;

		/// <summary>
		/// Overlays for the modifier keys that Keyboard_Paint draws at fixed spots over the
		/// keyboard image while a modifier is active.
		/// </summary>
		private System.Drawing.Bitmap CapsBMP=null;
		private System.Drawing.Bitmap ShiftBMP=null;
		private System.Drawing.Bitmap ALTBMP=null;
		private System.Drawing.Bitmap CTRLBMP=null;

		private System.Collections.ArrayList PendingMouseMove=new ArrayList();

		/// <summary>
		/// Set when the user hides the top menu (a HideTIMenu call with sound), and cleared when
		/// the user shows it again; while set, TIMenutimer does not bring the menu back.
		/// </summary>
		private bool IsTIMenuLocked = false;
		/// <summary>
		/// Guard shared by every slide animation. The animations call DoEvents, so other handlers
		/// can run mid-slide; while this is set, a new toggle request is dropped rather than
		/// queued.
		/// </summary>
		private bool IsInprocess = false;
		/// <summary>
		/// Four theme slots, each 60 px wide across the 240 px CustomMenu strip. CustomMenu_Paint
		/// draws their names, and CustomMenu_MouseUp hit-tests StartX/EndX to pick the THEMEID to
		/// send.
		/// </summary>
		private CustomMenuItem[] CustomMenuInfo=new CustomMenuItem[4];
		
		/// <summary>
		/// Starts true because TIMenu sits at the top of the form with no offset when the form
		/// opens.
		/// </summary>
		private bool IsTIMenuVisible=true;
		/// <summary>
		/// Set just before the theme request goes out on connect, so the first ExecuteTheme reply
		/// goes to InitThemeMenuAndWallpaper and not to the deferred GlobalXML path.
		/// </summary>
		private bool IsThemeInitRequest=false;
		
		private enum ButtonPressed 
		{ 
			None, 
			Left, 
			Right,
			ScrollUp,
			ScrollDown
		}

		private ButtonPressed ButtonsStatus = ButtonPressed.None;

		private enum KBDPressedStatus 
		{ 
			None, 
			Down, 
			Up
		}

		private enum CurrentAction 
		{ 
			Connected,
			Disconnected,
			InError
		}

		private enum ActionsList 
		{ 
			Connect,
			Disconnect,
			MessageIn,
			MessageOut,
			Error
		}

		private enum MessageInType 
		{ 
			StartTransaction,
			EndTransaction,
			ApplicationNotFound,
			Message,
			ErrorMessage,
			ServerShutdown,
			Empty
		}

		private enum PictureList 
		{ 
			ButtonL,
			ButtonR,
			ButtonUp,
			ButtonDown,
			ButtonLOver,
			ButtonROver,
			ButtonUpOver,
			ButtonDownOver,
			KBDLow,
			KBDHigh,
			KBDLowInvert
		}

		enum SIPStatus 
		{
			SIPF_OFF,
			SIPF_ON
		}

		/// <summary>
		/// Pointer state for PanelMain. X/Y hold the last position so each move can be sent as a
		/// delta. LastX/LastY hold that delta, and MouseUp uses them to tell a tap from a drag.
		/// </summary>
		private struct MouseStatus 
		{
			public int X;
			public int Y;
			public bool StopMoving;
			public bool Moved;
			public int LastX;
			public int LastY;
			public string Button;
		}
		/// <summary>
		/// One theme slot: the label drawn on the strip, the id sent when it is tapped, and its
		/// horizontal hit range in pixels.
		/// </summary>
		private struct CustomMenuItem 
		{
			public string MenuName;
			public string ItemID;
			public int StartX;
			public int EndX;
		}

		const string START_TRANSACTION = "StartTransaction";
		const string END_TRANSACTION = "EndTransaction";
		const string APPLICATION_NOT_FOUND  = "ApplicationNotFound";
		const string MESSAGE = "Message";
		const string ERROR_MESSAGE = "ErrorMessage";
		const string SERVER_SHUTDOWN = "ServerShutDown";


		/// <summary>
		/// Table and column names looked up in the DataSet built from a theme payload using the
		/// TotalInDB.xsd schema. Items rows become picture boxes, ItemType rows fill the four menu
		/// slots, and the first Skin row supplies the wallpaper.
		/// </summary>
		public const string TB_Items = "Items";
		public const string TB_ItemType = "ItemType";
		public const string TB_FunctionType = "FunctionType";
		public const string TB_SKIN = "Skin";

		public const string ROW_SKINID = "SkinID";
		public const string ROW_ACTIVE = "Active";
		public const string ROW_SKINNAME = "SkinName";

		public const string ROW_ITEMID = "ItemID";
		public const string ROW_ITEMNAME = "ItemName";
		public const string ROW_ITEMTYPE = "ItemTypeID";
		public const string ROW_FUNCTIONTYPE = "FunctionTypeID";
		public const string ROW_PICTURE = "Picture";
		public const string ROW_FUNCTION = "Function";
		public const string ROW_STARTX = "StartX";
		public const string ROW_STARTY = "StartY";
		public const string ROW_WIDTH = "Width";
		public const string ROW_HIGTHT = "Hight";
		public const string ROW_VISIBLE = "Visible";
		public const string ROW_ORDER = "Order";
		public const string ROW_ITEMTYPENAME = "ItemTypeName";
		public const string ROW_FUNCTIONTYPENAME = "FunctionTypeName";
		/// <summary>
		/// Loads the ini settings, builds the controls, takes every image from ResourceLib.dll, and
		/// sets the four menu slots to placeholders. Any failure is reported through ErrorHandler,
		/// so the form is still created, possibly with some images missing.
		/// </summary>
		public MainForm()
		{
			try
			{
				IntelectClass.ReadIniFile();
				InitializeComponent();
			
				CurrentMouseStatus.StopMoving = false;
			
				// Loads the resource assembly by a relative file name, so ResourceLib.dll must be
				// found next to where the process resolves relative paths.
				ResourceMan = new System.Resources.ResourceManager("ResourceLib.NetKeyboard", System.Reflection.Assembly.LoadFrom("ResourceLib.dll"));
				
				//Loading Keyboard mask pictures
				CapsBMP=(System.Drawing.Bitmap)ResourceMan.GetObject("CaspLock");
				ShiftBMP=(System.Drawing.Bitmap)ResourceMan.GetObject("Shift");
				ALTBMP=(System.Drawing.Bitmap)ResourceMan.GetObject("ALT");
				CTRLBMP=(System.Drawing.Bitmap)ResourceMan.GetObject("CTRL");
				
				PanelMain.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("MainPanel");
				LeftButton.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonL");
				RightButton.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonR");
				ButtonUp.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonUp");
				ButtonDown.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonDown");
				Keyboard.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("KBDLow");
				CustomMenu.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("CustomMenu");
				pbLoading.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("Loading");
				TIMenu.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("TIMenu");
				
				IsButtonsVisible=true;
				ButtonsStatus=ButtonPressed.None;
							
				// Placeholder labels shown until a theme supplies names. These bounds must match
				// the ones InitThemeMenuAndWallpaper writes, or taps would map to the wrong slot.
				CustomMenuInfo[0].MenuName="Empty";
				CustomMenuInfo[0].ItemID="";
				CustomMenuInfo[0].StartX=0; 
				CustomMenuInfo[0].EndX=59;

				CustomMenuInfo[1].MenuName="Empty";
				CustomMenuInfo[1].ItemID="";
				CustomMenuInfo[1].StartX=60; 
				CustomMenuInfo[1].EndX=119;

				CustomMenuInfo[2].MenuName="Empty";
				CustomMenuInfo[2].ItemID="";
				CustomMenuInfo[2].StartX=120; 
				CustomMenuInfo[2].EndX=179;

				CustomMenuInfo[3].MenuName="Empty";
				CustomMenuInfo[3].ItemID="";
				CustomMenuInfo[3].StartX=180; 
				CustomMenuInfo[3].EndX=239;
				IntelectClass.Sound(SoundResource.Start);
				// Starts the 2000 ms poll that rebuilds any theme payload left in GlobalXML.
				ThemeRefresh.Enabled=true;
				this.PanelMain.Focus();			
			}
			catch (Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the fixed controls. CustomMenu starts at y=-30, above the view. The keyboard
		/// starts at y=269, below the 251 px client area. The mouse buttons sit at y=239.
		/// PanelMain's KeyDown is wired to PanelMain_KeyUp, so hardware keys are sent as they go
		/// down.
		/// </summary>
		private void InitializeComponent()
		{
			this.MainMenu = new System.Windows.Forms.MainMenu();
			this.ConnectDisConnect = new System.Windows.Forms.MenuItem();
			this.KeyboardMenu = new System.Windows.Forms.MenuItem();
			this.miCustomMenu = new System.Windows.Forms.MenuItem();
			this.ClickTimer = new System.Windows.Forms.Timer();
			this.PanelMain = new System.Windows.Forms.PictureBox();
			this.LeftButton = new System.Windows.Forms.PictureBox();
			this.RightButton = new System.Windows.Forms.PictureBox();
			this.ButtonUp = new System.Windows.Forms.PictureBox();
			this.ButtonDown = new System.Windows.Forms.PictureBox();
			this.Keyboard = new System.Windows.Forms.PictureBox();
			this.CustomMenu = new System.Windows.Forms.PictureBox();
			this.pbLoading = new System.Windows.Forms.PictureBox();
			this.TIMenu = new System.Windows.Forms.PictureBox();
			this.ThemeRefresh = new System.Windows.Forms.Timer();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.TIMenutimer = new System.Windows.Forms.Timer();
			// MainMenu
			this.MainMenu.MenuItems.Add(this.ConnectDisConnect);
			this.MainMenu.MenuItems.Add(this.KeyboardMenu);
			this.MainMenu.MenuItems.Add(this.miCustomMenu);
			this.MainMenu.MenuItems.Add(this.menuItem1);
			// ConnectDisConnect
			this.ConnectDisConnect.Text = "Connect";
			this.ConnectDisConnect.Click += new System.EventHandler(this.ConnectDisConnect_Click);
			// KeyboardMenu
			this.KeyboardMenu.Text = "Keyboard";
			this.KeyboardMenu.Click += new System.EventHandler(this.KeyboardMenu_Click);
			// miCustomMenu
			this.miCustomMenu.Text = "Theme";
			this.miCustomMenu.Click += new System.EventHandler(this.miCustomMenu_Click);
			// ClickTimer
			this.ClickTimer.Interval = 800;
			this.ClickTimer.Tick += new System.EventHandler(this.ClickTimer_Tick);
			// PanelMain
			this.PanelMain.Size = new System.Drawing.Size(240, 272);
			this.PanelMain.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.PanelMain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PanelMain_KeyUp);
			this.PanelMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PanelMain_MouseUp);
			this.PanelMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PanelMain_MouseMove);
			this.PanelMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PanelMain_MouseDown);
			// LeftButton
			this.LeftButton.Location = new System.Drawing.Point(0, 239);
			this.LeftButton.Size = new System.Drawing.Size(82, 30);
			this.LeftButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.LeftButton.Click += new System.EventHandler(this.LeftButton_Click);
			this.LeftButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.LeftButton_MouseUp);
			this.LeftButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LeftButton_MouseDown);
			// RightButton
			this.RightButton.Location = new System.Drawing.Point(159, 239);
			this.RightButton.Size = new System.Drawing.Size(81, 30);
			this.RightButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.RightButton.Click += new System.EventHandler(this.RightButton_Click);
			this.RightButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RightButton_MouseUp);
			this.RightButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RightButton_MouseDown);
			// ButtonUp
			this.ButtonUp.Location = new System.Drawing.Point(80, 239);
			this.ButtonUp.Size = new System.Drawing.Size(41, 30);
			this.ButtonUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.ButtonUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ButtonUp_MouseUp);
			this.ButtonUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ButtonUp_MouseDown);
			// ButtonDown
			this.ButtonDown.Location = new System.Drawing.Point(119, 239);
			this.ButtonDown.Size = new System.Drawing.Size(40, 30);
			this.ButtonDown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.ButtonDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ButtonDown_MouseUp);
			this.ButtonDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ButtonDown_MouseDown);
			// Keyboard
			this.Keyboard.Location = new System.Drawing.Point(0, 269);
			this.Keyboard.Size = new System.Drawing.Size(240, 102);
			this.Keyboard.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.Keyboard.Paint += new System.Windows.Forms.PaintEventHandler(this.Keyboard_Paint);
			this.Keyboard.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Keyboard_MouseUp);
			this.Keyboard.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Keyboard_MouseDown);
			// CustomMenu
			this.CustomMenu.Location = new System.Drawing.Point(0, -30);
			this.CustomMenu.Size = new System.Drawing.Size(240, 30);
			this.CustomMenu.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.CustomMenu.Paint += new System.Windows.Forms.PaintEventHandler(this.CustomMenu_Paint);
			this.CustomMenu.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CustomMenu_MouseUp);
			// pbLoading
			this.pbLoading.Location = new System.Drawing.Point(25, 110);
			this.pbLoading.Size = new System.Drawing.Size(190, 40);
			this.pbLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbLoading.Visible = false;
			// TIMenu
			this.TIMenu.Size = new System.Drawing.Size(240, 30);
			this.TIMenu.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TIMenu_MouseUp);
			// ThemeRefresh
			this.ThemeRefresh.Interval = 2000;
			this.ThemeRefresh.Tick += new System.EventHandler(this.ThemeRefresh_Tick);
			// menuItem1
			this.menuItem1.Text = "Menu";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click_1);
			// TIMenutimer
			this.TIMenutimer.Interval = 3000;
			this.TIMenutimer.Tick += new System.EventHandler(this.TIMenutimer_Tick);
			// MainForm
			this.ClientSize = new System.Drawing.Size(240, 251);
			this.Controls.Add(this.TIMenu);
			this.Controls.Add(this.pbLoading);
			this.Controls.Add(this.CustomMenu);
			this.Controls.Add(this.Keyboard);
			this.Controls.Add(this.ButtonDown);
			this.Controls.Add(this.ButtonUp);
			this.Controls.Add(this.RightButton);
			this.Controls.Add(this.LeftButton);
			this.Controls.Add(this.PanelMain);
			this.Menu = this.MainMenu;
			this.Text = "Total Input";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);

		}

		/// <summary>
		/// Common catch target for the handlers: it hides the loading picture so it is not left
		/// showing, plays the error sound and shows a modal message box, so exceptions do not leave
		/// the event handlers.
		/// </summary>
		private void ErrorHandler(Exception e)
		{
			pbLoading.Visible=false;
			IntelectClass.Sound(SoundResource.Error);
			MessageBox.Show(e.Message, "Error message", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
		}
		
		/// <summary>
		/// Returns focus to PanelMain on every repaint so hardware key events keep reaching its key
		/// handler.
		/// </summary>
		private void MainForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				PanelMain.Focus();
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Toggles the connection. The menu item is disabled for the duration and re-enabled on
		/// every path, including the catch, so a second click cannot start a parallel connect.
		/// </summary>
		private void ConnectDisConnect_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.ConnectDisConnect.Enabled=false;
				if (IntelectClass.IsClientConnected==false)
				{
					// Re-reads the ini so server name, port or protocol changes made in frmSetup
					// take effect on this connect.
					IntelectClass.ReadIniFile();
					this.MySocket = new SocketClientPDA(IntelectClass.ServerName, IntelectClass.ServerPort, IntelectClass.ServerProtocol); 
					this.MySocket.OnReceivedEvent += new SocketClientPDA.ServerSReceivedEvent(OnReceive);
					this.MySocket.StartClient();
					IntelectClass.IsClientConnected=MySocket.IsClientConnected;
					// On failure the receive handler is detached and the socket dropped, so the
					// next click starts from a fresh SocketClientPDA.
					if (!this.MySocket.IsClientConnected)
					{
						this.MySocket.OnReceivedEvent -= new SocketClientPDA.ServerSReceivedEvent(OnReceive);
						this.MySocket=null;
						
						ErrorHandler(new Exception("Server is Unreachable.\r\nPlease make sure that server application is running and check settings of the Server Name and Port Number in 'Options' section"));
						ConnectDisConnect.Enabled=true;
					}
					else
					{
						IntelectClass.Sound(SoundResource.Connect);
						pbLoading.Visible=true;
						ConnectDisConnect.Text="Disconnect";
						ConnectDisConnect.Enabled=true;
						pbLoading.BringToFront();
						System.Threading.Thread.Sleep(2);
						// Must be set before the request is sent, so the reply is treated as the
						// initial theme.
						IsThemeInitRequest=true;
						MySocket.SendMessage(IntelectClass.ThemeInitRequestXMLWraper());
					}
				}
				else
				{
					// Disconnect also removes every server-built picture box, so none stays on
					// screen without a connection.
					MySocket.StopClient();
					IntelectClass.IsClientConnected=MySocket.IsClientConnected;
					MySocket=null;
					ConnectDisConnect.Text="Connect";
					ConnectDisConnect.Enabled=true;
					this.ClearThemeItems();
					
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
				ConnectDisConnect.Enabled=true;
			}
		}

		/// <summary>
		/// Handles incoming data. LocalParser fills ParserData through its ref argument, the switch
		/// picks a branch by message type, and ActionResult reports what to do or which transaction
		/// error occurred. Errors show a plain message box rather than going through ErrorHandler.
		/// </summary>
		private void OnReceive(object sender, ReceivedEventArgs e)
		{
			try
			{
				// Only Received events are handled; other event types are ignored.
				if( e.EventTp == EventType.Received)
				{
					ParsedData ParserData=null;
					IntelectClass.LocalParser(e.StringReceived,ref ParserData);

					string ParsedStr;
					switch (ParserData.Type)
					{
						case ParsedDataTypes.XMLMessageType.xmlTotalINDSMessage :
							switch (IntelectClass.ActionResult(ref ParserData))
							{
								case ActionLocalResult.ActionType.ExecuteTheme : 
									pbLoading.Visible=true;
									pbLoading.BringToFront();
									System.Threading.Thread.Sleep(2);
									ParsedStr="";
									// If several items are named TOTALINDS, the last one wins
									// because each match overwrites ParsedStr.
									foreach (ParsedValue ParserValue in ParserData.Items)
									{
										if (ParserValue.Name=="TOTALINDS")
											ParsedStr=ParserValue.ValueSTR;
									}

									// Only the first theme after a connect is applied here,
									// directly on this call.
									if(IsThemeInitRequest)
									{
										InitThemeMenuAndWallpaper(ParsedStr);
										IsThemeInitRequest=false;
									}
									else
									{
										// Later theme payloads wait in GlobalXML until
										// ThemeRefresh's next 2000 ms tick. A newer payload
										// arriving before that tick replaces the older one, so
										// only the latest is built. A reply with no TOTALINDS item
										// leaves this empty, nothing is rebuilt and the loading
										// picture is hidden again.
										this.GlobalXML=ParsedStr;
										if (ParsedStr=="")
											pbLoading.Visible=false;
									}
									break ;
								// Start-transaction errors can also arrive with a theme message.
								// They are shown but leave the theme state as it is.
								case ActionLocalResult.ActionType.ErrorStartTransactionReceiving :
									MessageBox.Show("ERROR: Overlaping XML StartTransaction.") ;
									break ;
								case ActionLocalResult.ActionType.ErrorStartTransactionIDExist :
									MessageBox.Show("ERROR: StartTransalationID parameter is missing within received XML.") ;
									break ;							
							}	
							break ;
						case ParsedDataTypes.XMLMessageType.xmlStartTransactionMessage :
							switch (IntelectClass.ActionResult(ref ParserData))
							{
								case ActionLocalResult.ActionType.ErrorStartTransactionReceiving :
									MessageBox.Show("ERROR: Overlaping XML StartTransaction.") ;
									break ;
								case ActionLocalResult.ActionType.ErrorStartTransactionIDExist :
									MessageBox.Show("ERROR: StartTransalationID parameter is missing within received XML.") ;
									break ;
							}
							break ;
						case ParsedDataTypes.XMLMessageType.xmlEndTransactionMessage :
							switch (IntelectClass.ActionResult(ref ParserData))
							{
								case ActionLocalResult.ActionType.ErrorEndTransactionReceiving :
									MessageBox.Show("ERROR: Overlaping XML EndTransaction.");
									break ;
								case ActionLocalResult.ActionType.ErrorStartTransactionIDExist :
									MessageBox.Show("ERROR: EndTransalationID parameter is missing within received XML.");
									break ;
								case ActionLocalResult.ActionType.ErrorEndTransactionBlock :
									MessageBox.Show("ERROR: Transaction with wrong EndTransacionID parameter ended.") ;
									break ;
							}
							break ;
						default:
							break;
					}
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}		
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Sends relative pointer motion. For example, with a stored position of (100,50) and a
		/// move to (103,48), the message carries AX=3 and AY=-2. Events that repeat the stored
		/// position send nothing.
		/// </summary>
		private void PanelMain_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (e.X!=CurrentMouseStatus.X || e.Y!=CurrentMouseStatus.Y)
				{
					CurrentMouseStatus.StopMoving=false;
					MouseInfo MouseInfoStruct = new MouseInfo();
					MouseInfoStruct.AX=(e.X-CurrentMouseStatus.X);
					MouseInfoStruct.AY=(e.Y-CurrentMouseStatus.Y);
					// Kept so MouseUp can see whether any movement happened since MouseDown, which
					// resets these to zero.
					CurrentMouseStatus.LastX=MouseInfoStruct.AX;
					CurrentMouseStatus.LastY=MouseInfoStruct.AY;
		
					MouseInfoStruct.LeftButton=false;
					if (e.Button==System.Windows.Forms.MouseButtons.Right && MouseInfoStruct.AX==0 && MouseInfoStruct.AY==0)
					{		
						MouseInfoStruct.RightButton=true;
					}
					else
					{
						MouseInfoStruct.RightButton=false;
					}
					if (e.Button==System.Windows.Forms.MouseButtons.Left && MouseInfoStruct.AX==0 && MouseInfoStruct.AY==0)
					{		
						MouseInfoStruct.LeftButton=true;
					}
					else
					{
						MouseInfoStruct.LeftButton=false;
					}
					MouseInfoStruct.Scroll=false;
					
					ParsedData myParsedData=new ParsedData(ParsedDataTypes.XMLMessageType.MouseMove);
					myParsedData.Add("MOUSE", MouseInfoStruct);
					// While the socket reports IsSending the delta is dropped rather than queued.
					// Because the stored position below still advances, the skipped distance is
					// not sent later.
					if (IntelectClass.ActionResult(ref myParsedData)==ActionLocalResult.ActionType.Execute && this.MySocket.IsSending==false)
					{
						for (int i=0; i<myParsedData.Count; i++)
							MySocket.SendMessageFast(myParsedData.GetItem(i).ValueBYTEA);
					}
					CurrentMouseStatus.Button=e.Button.ToString();
					CurrentMouseStatus.X=e.X;
					CurrentMouseStatus.Y=e.Y;
					CurrentMouseStatus.Moved=true;
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}		
		}

		/// <summary>
		/// A touch hides the top menu and stops its timer. Passing false for IsNormalMode makes
		/// HideTIMenu only hide, never show. The pointer origin is reset so the first move sends a
		/// delta from the touch point.
		/// </summary>
		private void PanelMain_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				TIMenutimer.Enabled=false;
				this.HideTIMenu(10,false,false);
				CurrentMouseStatus.Button=e.Button.ToString();
				CurrentMouseStatus.X=e.X;
				CurrentMouseStatus.Y=e.Y;
				CurrentMouseStatus.LastX=0;
				CurrentMouseStatus.LastY=0;
				CurrentMouseStatus.Moved=false;
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Restarting TIMenutimer makes the top menu return 3000 ms after the finger lifts, unless
		/// the user has locked it hidden.
		/// </summary>
		private void PanelMain_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				TIMenutimer.Enabled=true;
				// A left click is sent only for a tap: any MouseMove since MouseDown leaves LastX
				// or LastY non-zero. A right release always sends a right click.
				if (e.Button==System.Windows.Forms.MouseButtons.Left  && CurrentMouseStatus.LastX==0 && CurrentMouseStatus.LastY==0)
				{
					GlobalMouseInfoStruct.LeftButton=true;			
					GlobalMouseInfoStruct.RightButton=false;
					GlobalMouseInfoStruct.Scroll=false;
					GlobalMouseInfoStruct.AX=0;
					GlobalMouseInfoStruct.AY=0;
					this.SendButtonClick(GlobalMouseInfoStruct);
				}
				if (e.Button==System.Windows.Forms.MouseButtons.Right)
				{
					GlobalMouseInfoStruct.RightButton=true;
					GlobalMouseInfoStruct.LeftButton=false;
					GlobalMouseInfoStruct.Scroll=false;
					GlobalMouseInfoStruct.AX=0;
					GlobalMouseInfoStruct.AY=0;
					this.SendButtonClick(GlobalMouseInfoStruct);
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}		
		}

		/// <summary>
		/// Runs on KeyDown, given the wiring in InitializeComponent. Handled is set so the key is
		/// not processed locally as well.
		/// </summary>
		private void PanelMain_KeyUp(object sender, System.Windows.Forms.KeyEventArgs ex)
		{
			try
			{
				ex.Handled = true;
				KeyInfo KeysAction = new KeyInfo();
				KeysAction.Alt=ex.Alt;
				KeysAction.Char=ex.KeyData.ToString();
				KeysAction.CharInt=(int)ex.KeyCode; // Mono's KeyValue also carries the modifier bits
				KeysAction.Control=ex.Control;
				KeysAction.KeyCode=ex.KeyCode.ToString();
				KeysAction.Shift=ex.Shift;

				ParsedData ParserData=new ParsedData(ParsedDataTypes.XMLMessageType.HardKeyboard);
				ParserData.Add("KEYBOARD", KeysAction);
				if (IntelectClass.ActionResult(ref ParserData)==ActionLocalResult.ActionType.Execute)
				{
					for (int i=0; i<ParserData.Count; i++)
						MySocket.SendMessage(ParserData.GetItem(i).ValueBYTEA);
				}
			}
			catch(Exception e)
			{
				this.ErrorHandler(e);
			}		
		}

		/// <summary>
		/// Auto-repeat for the scroll buttons. The first tick comes after 800 ms on the first press
		/// and after 1500 ms on later presses (reset in the MouseUp handlers), then every 200 ms.
		/// For example, holding Up for 1.2 s on the first press scrolls at 0, 800, 1000 and 1200
		/// ms. Any other button state stops the timer.
		/// </summary>
		private void ClickTimer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				if (ButtonsStatus==ButtonPressed.ScrollUp)
				{
					ClickTimer.Interval=200;
					ScrollUp();
				}		
				else
				{
					if (ButtonsStatus==ButtonPressed.ScrollDown)
					{
						this.ClickTimer.Interval=200;
						this.ScrollDown();
					}
					else
					{
						this.ClickTimer.Enabled=false;
					}
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Sends one click. Only the first ParsedData item goes out, through SendMessageFast, while
		/// the scroll-up and move paths send every item.
		/// </summary>
		private void SendButtonClick(MouseInfo MouseInfoStruct)
		{
			try
			{
				ParsedData ParserData=new ParsedData(ParsedDataTypes.XMLMessageType.MouseMove);
				ParserData.Add("MOUSE", MouseInfoStruct);
				if (IntelectClass.ActionResult(ref ParserData)==ActionLocalResult.ActionType.Execute)
				{
					MySocket.SendMessageFast(ParserData.GetItem(0).ValueBYTEA);
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}		
		}

		private void RightButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				MouseInfo MouseInfoStruct = new MouseInfo();
				MouseInfoStruct.AX=0;
				MouseInfoStruct.AY=0;
				MouseInfoStruct.LeftButton=false;
				MouseInfoStruct.RightButton=true;
				MouseInfoStruct.Scroll=false;
				this.SendButtonClick(MouseInfoStruct);
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Only swaps the image and plays a sound. The click itself is sent by the Click event.
		/// ButtonsStatus Right makes a running ClickTimer stop on its next tick.
		/// </summary>
		private void RightButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				ButtonsStatus=ButtonPressed.Right;
				RightButton.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonR_Over");
				IntelectClass.Sound(SoundResource.MouseButtonClick);
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		private void RightButton_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				ButtonsStatus=ButtonPressed.None;
				RightButton.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonR");
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		private void LeftButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// Same pattern as the right button: Left in ButtonsStatus is not a scroll state,
				// so ClickTimer disables itself.
				ButtonsStatus=ButtonPressed.Left;
				LeftButton.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonL_Over");
				IntelectClass.Sound(SoundResource.MouseButtonClick);
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		private void LeftButton_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				ButtonsStatus=ButtonPressed.None;
				LeftButton.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonL");
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Scrolls once right away, then leaves ClickTimer to repeat while ButtonsStatus stays
		/// ScrollUp.
		/// </summary>
		private void ButtonUp_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				this.ClickTimer.Enabled=true;
				ButtonsStatus=ButtonPressed.ScrollUp;
				ButtonUp.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonUp_Over");
				ScrollUp();
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Scroll messages reuse the mouse type with Scroll=true. AX carries the direction: +1
		/// here, -1 in ScrollDown.
		/// </summary>
		private void ScrollUp()
		{
			try
			{
				IntelectClass.Sound(SoundResource.MouseButtonClick);
				MouseInfo MouseInfoStruct = new MouseInfo();
				MouseInfoStruct.AX=1;
				MouseInfoStruct.AY=0;
				MouseInfoStruct.LeftButton=false;
				MouseInfoStruct.RightButton=false;
				MouseInfoStruct.Scroll=true;
				
				ParsedData ParserData=new ParsedData(ParsedDataTypes.XMLMessageType.MouseMove);
				ParserData.Add("MOUSE", MouseInfoStruct);
				if (IntelectClass.ActionResult(ref ParserData)==ActionLocalResult.ActionType.Execute)
				{
					for (int i=0; i<ParserData.Count; i++)
						MySocket.SendMessageFast(ParserData.GetItem(i).ValueBYTEA);
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Resetting Interval to 1500 makes the next press wait 1500 ms before repeating;
		/// ClickTimer_Tick lowers it to 200 again.
		/// </summary>
		private void ButtonUp_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				this.ClickTimer.Enabled=false;
				this.ClickTimer.Interval=1500;
				ButtonsStatus=ButtonPressed.None;
				ButtonUp.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonUp");
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		private void ButtonDown_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				this.ClickTimer.Enabled=true;
				ButtonsStatus=ButtonPressed.ScrollDown;
				ButtonDown.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonDown_Over");
				ScrollDown();
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Mirror of ScrollUp with AX=-1, but only the first ParsedData item is sent.
		/// </summary>
		private void ScrollDown()
		{
			try
			{
				IntelectClass.Sound(SoundResource.MouseButtonClick);
				MouseInfo MouseInfoStruct = new MouseInfo();
				MouseInfoStruct.AX=-1;
				MouseInfoStruct.AY=0;
				MouseInfoStruct.LeftButton=false;
				MouseInfoStruct.RightButton=false;
				MouseInfoStruct.Scroll=true;
				
				ParsedData ParserData=new ParsedData(ParsedDataTypes.XMLMessageType.MouseMove);
				ParserData.Add("MOUSE", MouseInfoStruct);
				if (IntelectClass.ActionResult(ref ParserData)==ActionLocalResult.ActionType.Execute)
				{
					MySocket.SendMessageFast(ParserData.GetItem(0).ValueBYTEA);
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}


		private void ButtonDown_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				this.ClickTimer.Enabled=false;
				this.ClickTimer.Interval=1500;
				ButtonsStatus=ButtonPressed.None;
				ButtonDown.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("ButtonDown");
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Records the touch point before Refresh, because Refresh runs Keyboard_Paint, which reads
		/// XStart/YStart to find the key and draw it pressed.
		/// </summary>
		private void Keyboard_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				this.KBDPressed=KBDPressedStatus.Down;
				LastButtonPressed.XStart=e.X;
				LastButtonPressed.YStart=e.Y;
				this.Keyboard.Refresh();	
				IntelectClass.Sound(SoundResource.KeyboardButton);
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Redraws for the release. When the caps state changed, the whole keyboard image switches
		/// between KBDHigh (non-empty suffix) and KBDLow. Otherwise Refresh repaints the modifier
		/// overlays in the Up state. Only a Normal key sends the command ZKeyboardObj built for the
		/// key that Paint located.
		/// </summary>
		private void Keyboard_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				this.KBDPressed=KBDPressedStatus.Up;
				if (LastButtonPressed.FunKey!=FunctionalKey.Normal)
				{
					if (this.ZKeyboardObj.CapsChanged)
					{
						if (ZKeyboardObj.ResourceSufixSTR!="")
						{
							Keyboard.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("KBDHigh");
						}
						else
						{
							Keyboard.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("KBDLow");
						}
					}
					else
					{
						this.Keyboard.Refresh();	
					}
				}
				else 
				{
					if (ZKeyboardObj.CapsChanged || ZKeyboardObj.CapsLock)
					{
						if (ZKeyboardObj.ResourceSufixSTR!="")
						{
							Keyboard.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("KBDHigh");
						}
						else
						{
							Keyboard.Image = (System.Drawing.Bitmap)ResourceMan.GetObject("KBDLow");
						}
					}
					else
					{
						this.Keyboard.Refresh();	
					}
				}

				if (LastButtonPressed.FunKey==FunctionalKey.Normal)
				{
					ParsedData ParserData = ZKeyboardObj.Command;
					if (IntelectClass.ActionResult(ref ParserData)==ActionLocalResult.ActionType.Execute)
					{
						MySocket.SendMessage(ParserData.GetItem(0).ValueBYTEA);
					}
				}	
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Draws the pressed-key feedback. The handler is detached while drawing and attached again
		/// at the end. KBDPressed is reset to None first, so later repaints show only the base
		/// image. The overlays sit at fixed points: Caps (0,51), Shift (0,68), Ctrl (0,85), Alt
		/// (60,85).
		/// </summary>
		private void Keyboard_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				this.Keyboard.Paint -= new System.Windows.Forms.PaintEventHandler(this.Keyboard_Paint);
				System.Drawing.Bitmap tmpBitMap=null;
				if (this.KBDPressed!=KBDPressedStatus.None)
				{
					switch(this.KBDPressed)
					{
						case KBDPressedStatus.Down:
							this.KBDPressed=KBDPressedStatus.None;
							if (ZKeyboardObj.CapsLock==true)
							{				
								e.Graphics.DrawImage(this.CapsBMP,0,51);
							}
							// When pressing, Shift is also lit if the keyboard is in its
							// upper-case set without Caps Lock.
							if (ZKeyboardObj.Shift==true || (ZKeyboardObj.ResourceSufixSTR!="" && ZKeyboardObj.CapsLock==false))
							{				
								e.Graphics.DrawImage(this.ShiftBMP,0,68);
							}
							if (ZKeyboardObj.Alt==true)
							{				
								e.Graphics.DrawImage(this.ALTBMP,60,85);
							}
							if (ZKeyboardObj.Control==true)
							{				
								e.Graphics.DrawImage(this.CTRLBMP,0,85);
							}
							// FindKey maps the touch point to a key, and its returned
							// XStart/YStart decide where the key's image is drawn.
							this.LastButtonPressed=ZKeyboardObj.FindKey(this.LastButtonPressed.XStart, this.LastButtonPressed.YStart);
							if (this.LastButtonPressed.HasCapitalLetter==false)
							{
								// Keys without a capital form use their base resource name; others
								// add ResourceSufixSTR to pick the upper-case image.
								tmpBitMap=(System.Drawing.Bitmap)ResourceMan.GetObject(this.LastButtonPressed.RegLater);
							}
							else
							{
								tmpBitMap=(System.Drawing.Bitmap)ResourceMan.GetObject(this.LastButtonPressed.RegLater+ZKeyboardObj.ResourceSufixSTR);
							}
							e.Graphics.DrawImage(tmpBitMap,this.LastButtonPressed.XStart,this.LastButtonPressed.YStart);
							break;
						case KBDPressedStatus.Up:
							this.KBDPressed=KBDPressedStatus.None;
							if (ZKeyboardObj.CapsLock==true)
							{			
								e.Graphics.DrawImage(this.CapsBMP,0,51);
							}
							if (ZKeyboardObj.Shift==true)
							{				
								e.Graphics.DrawImage(this.ShiftBMP,0,68);
							}
							if (ZKeyboardObj.Alt==true)
							{				
								e.Graphics.DrawImage(this.ALTBMP,60,85);
							}
							if (ZKeyboardObj.Control==true)
							{				
								e.Graphics.DrawImage(this.CTRLBMP,0,85);
							}

							break;
						default:
							break;
					}					
				}
				this.Keyboard.Paint += new System.Windows.Forms.PaintEventHandler(this.Keyboard_Paint);
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Unlike the right button, the click is sent only when IntelectClass reports a connection.
		/// </summary>
		private void LeftButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (IntelectClass.IsClientConnected==true)
				{
					MouseInfo MouseInfoStruct = new MouseInfo();
					MouseInfoStruct.AX=0;
					MouseInfoStruct.AY=0;
					MouseInfoStruct.LeftButton=true;
					MouseInfoStruct.RightButton=false;
					MouseInfoStruct.Scroll=false;
					this.SendButtonClick(MouseInfoStruct);
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Toggles the four mouse buttons despite its name. Animated, each loop runs for
		/// i=30,24,…,0, which is 6 steps of 6 px, so every button moves 36 px, one button after
		/// another. The instant positions match: 239 shown, 239+36=275 hidden.
		/// </summary>
		private void HideButtons()
		{
			try
			{
				if (IsInprocess==false)
				{
					IsInprocess=true;

					if (IsButtonsVisible==false)
					{
						if (IntelectClass.IsAnimation==true)
						{
							IntelectClass.SoundUP(SoundResource.MouseButton);
							System.Windows.Forms.Application.DoEvents();
							for (int i=30; i>=0; i=i-6)
							{
								LeftButton.Top=LeftButton.Top-6;
								System.Windows.Forms.Application.DoEvents();
							}
							for (int i=30; i>=0; i=i-6)
							{
								ButtonUp.Top=ButtonUp.Top-6;
								System.Windows.Forms.Application.DoEvents();
							}
							for (int i=30; i>=0; i=i-6)
							{
								ButtonDown.Top=ButtonDown.Top-6;
								System.Windows.Forms.Application.DoEvents();
							}
							for (int i=30; i>=0; i=i-6)
							{
								RightButton.Top=RightButton.Top-6;
								System.Windows.Forms.Application.DoEvents();
							}
						}
						else
						{
							this.LeftButton.Top=239;							
							this.ButtonUp.Top=239;
							this.ButtonDown.Top=239;
							this.RightButton.Top=239;
						}
						IsButtonsVisible=true;
					}
					else
					{
						if (IntelectClass.IsAnimation==true)
						{
							IntelectClass.SoundDown(SoundResource.MouseButton);
							System.Windows.Forms.Application.DoEvents();
							for (int i=0; i<=30; i=i+6)
							{
								LeftButton.Top=LeftButton.Top+6;
								System.Windows.Forms.Application.DoEvents();
							}
							for (int i=0; i<=30; i=i+6)
							{
								ButtonUp.Top=ButtonUp.Top+6;
								System.Windows.Forms.Application.DoEvents();
							}
							for (int i=0; i<=30; i=i+6)
							{
								ButtonDown.Top=ButtonDown.Top+6;
								System.Windows.Forms.Application.DoEvents();
							}
							for (int i=0; i<=30; i=i+6)
							{
								RightButton.Top=RightButton.Top+6;
								System.Windows.Forms.Application.DoEvents();
							}
							
						}
						else
						{
							this.LeftButton.Top=275;
							this.ButtonUp.Top=275;
							this.ButtonDown.Top=275;
							this.RightButton.Top=275;
						}
						IsButtonsVisible=false;
					}
					IsInprocess=false;
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Toggles the keyboard. Animated, 10 steps of 10 px plus a final 2 px gives 102 px, the
		/// keyboard's height, so 167 shown and 269 hidden match the instant branch.
		/// </summary>
		private void HideKeyboard()
		{
			try
			{
				if (IsInprocess==false)
				{
					IsInprocess=true;
					if (IsKeyboardVisible==true)
					{
						if (IntelectClass.IsAnimation==true)
						{
							IntelectClass.SoundDown(SoundResource.Keyboard);
							System.Windows.Forms.Application.DoEvents();
							for (int i=0; i<100; i=i+10)
							{
								Keyboard.Top=Keyboard.Top+10;
								System.Windows.Forms.Application.DoEvents();
							}
							Keyboard.Top=Keyboard.Top+2;
						}
						else
						{
							Keyboard.Top=269;							
						}
						IsKeyboardVisible=false;
					}
					else
					{
						if (IntelectClass.IsAnimation==true)
						{
							IntelectClass.SoundUP(SoundResource.Keyboard);
							System.Windows.Forms.Application.DoEvents();
							for (int i=100; i>0; i=i-10)
							{
								Keyboard.Top=Keyboard.Top-10;
								System.Windows.Forms.Application.DoEvents();
							}
							Keyboard.Top=Keyboard.Top-2;
						}
						else
						{	
							Keyboard.Top=167;
						}
						IsKeyboardVisible=true;
					}
					IsInprocess=false;
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		private void KeyboardMenu_Click(object sender, System.EventArgs e)
		{
			try
			{
				HideKeyboard();
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}	
		}

		/// <summary>
		/// Closes the form; any exception is reported through ErrorHandler.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Close();	
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Applies the first theme after connect. The payload string is parsed as a whole XML
		/// document into a DataSet typed by TotalInDB.xsd, with XmlResolver cleared so external
		/// references are not fetched. The first four ItemType rows fill the menu slots; extra rows
		/// are ignored, and slots without a row keep their previous names. This path sets only the
		/// menu and wallpaper, not the item boxes.
		/// </summary>
		private void InitThemeMenuAndWallpaper(string DSXML)
		{
			try
			{
				System.Data.DataSet TmpDataSet = new DataSet(); 
				TmpDataSet.ReadXmlSchema("TotalInDB.xsd");
				System.Threading.Thread.Sleep(2);
				
				XmlParserContext myContext= new XmlParserContext (null, null, null, System.Xml.XmlSpace.None);
				XmlTextReader Reader = new XmlTextReader(DSXML, System.Xml.XmlNodeType.Document, myContext);
				Reader.XmlResolver = null;
				TmpDataSet.ReadXml(Reader);
				System.Threading.Thread.Sleep(2);

				int i=0;
				foreach (DataRow MyRow in TmpDataSet.Tables[TB_ItemType].Rows)
				{
					switch(i)
					{
						case 0:
							CustomMenuInfo[0].MenuName=MyRow[ROW_ITEMTYPENAME].ToString();
							CustomMenuInfo[0].ItemID=MyRow[ROW_ITEMTYPE].ToString();
							CustomMenuInfo[0].StartX=0; 
							CustomMenuInfo[0].EndX=59;
							break;
						case 1:
							CustomMenuInfo[1].MenuName=MyRow[ROW_ITEMTYPENAME].ToString();
							CustomMenuInfo[1].ItemID=MyRow[ROW_ITEMTYPE].ToString();
							CustomMenuInfo[1].StartX=60; 
							CustomMenuInfo[1].EndX=119;
							break;
						case 2:
							CustomMenuInfo[2].MenuName=MyRow[ROW_ITEMTYPENAME].ToString();
							CustomMenuInfo[2].ItemID=MyRow[ROW_ITEMTYPE].ToString();
							CustomMenuInfo[2].StartX=120; 
							CustomMenuInfo[2].EndX=179;
							break;
						case 3:
							CustomMenuInfo[3].MenuName=MyRow[ROW_ITEMTYPENAME].ToString();
							CustomMenuInfo[3].ItemID=MyRow[ROW_ITEMTYPE].ToString();
							CustomMenuInfo[3].StartX=180; 
							CustomMenuInfo[3].EndX=239;
							break;
					}
					i++;
					System.Threading.Thread.Sleep(2);
				}

				// Only the first Skin row is used. If its bytes cannot be decoded, ToBitmap
				// returns null and the panel is left without an image.
				if (TmpDataSet.Tables[TB_SKIN].Rows.Count>0)
				{
					this.PanelMain.Image=this.ToBitmap((byte[])TmpDataSet.Tables[TB_SKIN].Rows[0][ROW_PICTURE]);
				}

				Reader.Close();
				TmpDataSet.Clear();

				// Hide then Show makes the strip redraw, so CustomMenu_Paint picks up the new slot
				// names.
				this.CustomMenu.Hide();
				this.CustomMenu.Show();
				this.pbLoading.Visible=false;
				System.Threading.Thread.Sleep(2);
			}
			catch(Exception ex)
			{
				this.pbLoading.Visible=false;
				System.Threading.Thread.Sleep(2);
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Removes every server-built box, found as a PictureBox with non-empty Text; the fixed
		/// controls never set Text. Disposing removes the control from Controls, so the index
		/// advances only past kept controls. For example, with [theme box, static box]: dispose at
		/// 0, Count becomes 1, the static box moves to index 0, i becomes 1, and the loop ends.
		/// </summary>
		private void ClearThemeItems()
		{
			bool FlEnd=false;
			int i=0;

			while (!FlEnd)
			{
				if (this.Controls[i] is PictureBox)
				{
					if (this.Controls[i].Text!="")
					{
						this.Controls[i].Dispose();
					}
					else
					{
						i=i+1;
					}
				}
				else
				{
					i=i+1;
				}
			
				if (i==this.Controls.Count)
				{
					FlEnd=true;
				}
			}
		}

		/// <summary>
		/// Replaces the server-built boxes with one per visible Items row. GlobalXML is cleared
		/// first, and again in the catch, so the 2000 ms timer neither repeats a success nor
		/// retries a payload that failed.
		/// </summary>
		private void RebuildTheme(string DSXML)
		{
			try
			{
				GlobalXML="";
				System.Data.DataSet TmpDataSet = new DataSet(); 
				TmpDataSet.ReadXmlSchema("TotalInDB.xsd");

				XmlParserContext myContext = new XmlParserContext (null, null, null, System.Xml.XmlSpace.None);
				XmlTextReader Reader = new XmlTextReader(DSXML, System.Xml.XmlNodeType.Document, myContext);
				Reader.XmlResolver = null;
				TmpDataSet.ReadXml(Reader);
				System.Data.DataTable Table=TmpDataSet.Tables[TB_Items];

				this.ClearThemeItems();

				foreach (DataRow Row in Table.Rows)
				{
					// The bool and int casts rely on the schema typing these columns; an untyped
					// or missing value throws and the whole rebuild falls into the catch.
					if ((bool)(Row[ROW_VISIBLE])==true)
					{
						PictureBox pictureBox=new PictureBox();
						pictureBox.Parent = this;
						pictureBox.Location = new System.Drawing.Point((int)Row[ROW_STARTX],(int)Row[ROW_STARTY]);
						pictureBox.Width=(int)Row[ROW_WIDTH];
						pictureBox.Height=(int)Row[ROW_HIGTHT];

						if (Row[ROW_PICTURE]!=System.DBNull.Value)
						{
							pictureBox.Image=this.ToBitmap((byte[])Row[ROW_PICTURE]);
						}
						else
						{
							pictureBox.BackColor=Color.Gray;
						}
						pictureBox.SizeMode=System.Windows.Forms.PictureBoxSizeMode.StretchImage;
						// The ItemID in Text both marks the box as server-built, for
						// ClearThemeItems and the TIMenu toggle, and is the id DynamicBox_Click
						// sends.
						pictureBox.Text=Row[ROW_ITEMID].ToString();
						pictureBox.Click +=new System.EventHandler(this.DynamicBox_Click);
						pictureBox.Show();
						pictureBox.BringToFront();
						System.Threading.Thread.Sleep(2);
					}
				}
				// New boxes were brought to the front, so the fixed controls are raised above them
				// again.
				this.ShowToFrontMenu();
				pbLoading.Visible=false;
				System.Threading.Thread.Sleep(2);
			}
			catch(Exception ex)
			{
				GlobalXML="";
				pbLoading.Visible=false;
				System.Threading.Thread.Sleep(2);
				this.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// Sends the tapped box's ItemID. Disabling then enabling TIMenutimer restarts its 3000 ms
		/// countdown, so the top menu, hidden here, reappears 3000 ms after the last tap.
		/// </summary>
		public void DynamicBox_Click(object sender, System.EventArgs e)
		{
			try
			{
				IntelectClass.Sound(SoundResource.KeyboardButton);
				this.TIMenutimer.Enabled=false;
				this.TIMenutimer.Enabled=true;
				this.HideTIMenu(10,false,false);
				CurrentBox=(PictureBox)sender;
				ParsedData ParserData = new ParsedData(ParsedDataTypes.XMLMessageType.ItemClick);
				ParserData.Add("ITEMID", CurrentBox.Text);

				if (IntelectClass.ActionResult(ref ParserData)==ActionLocalResult.ActionType.Execute)
				{
					for (int i=0; i<ParserData.Count; i++)
						MySocket.SendMessage(ParserData.GetItem(i).ValueBYTEA);
				}
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}		
		}

		
		/// <summary>
		/// Each BringToFront puts its control on top, so the call order sets the stack: TIMenu ends
		/// highest, then CustomMenu, then the keyboard, above the buttons. Returns false only after
		/// reporting an error.
		/// </summary>
		private bool ShowToFrontMenu()
		{
			try
			{
				this.LeftButton.BringToFront();
				this.RightButton.BringToFront();
				this.ButtonUp.BringToFront();
				this.ButtonDown.BringToFront();
				this.Keyboard.BringToFront();
				this.CustomMenu.BringToFront();
				this.TIMenu.BringToFront();
				
				return true;
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
				return false;
			}	
		}

		/// <summary>
		/// Toggles the theme strip between Top -30 and 0. Animated, 10 steps of 3 px cover its 30
		/// px height. It is raised before and after so the slide is not hidden behind theme boxes.
		/// </summary>
		private void HideCustomMenu()
		{
		
			try
			{
				this.CustomMenu.BringToFront();
				if (IsInprocess==false)
				{
					IsInprocess=true;
					if (IsCustomMenuVisible==true)
					{
						if (IntelectClass.IsAnimation==true)
						{
							IntelectClass.SoundDown(SoundResource.CustomMenu);
							System.Windows.Forms.Application.DoEvents();
							for (int i=30; i>0; i=i-3)
							{
								CustomMenu.Top=CustomMenu.Top-3;
								System.Windows.Forms.Application.DoEvents();
							}
						}
						else
						{
							CustomMenu.Top=-30;
						}
						IsCustomMenuVisible=false;
					}
					else
					{
						
						if (IntelectClass.IsAnimation==true)
						{
							IntelectClass.SoundUP(SoundResource.CustomMenu);
							System.Windows.Forms.Application.DoEvents();
							for (int i=0; i<30; i=i+3)
							{
								CustomMenu.Top=CustomMenu.Top+3;
								System.Windows.Forms.Application.DoEvents();
							}
						}
						else
						{
							CustomMenu.Top=0;
						}
						IsCustomMenuVisible=true;
					}
						IsInprocess=false;
				}
				this.CustomMenu.BringToFront();
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}	
		}

		/// <summary>
		/// Slides the top menu. Speed affects only hiding: Speed 10 takes 3 steps (i=30,20,10),
		/// Speed 3 takes 10. Showing always uses 3 px steps and happens only when IsNormalMode is
		/// true. IsSound marks a user action, which plays the sound and sets or clears
		/// IsTIMenuLocked.
		/// </summary>
		private void HideTIMenu(int Speed, bool IsNormalMode, bool IsSound)
		{
		
			try
			{
				this.TIMenu.BringToFront();
				if (IsInprocess==false)
				{
					IsInprocess=true;
					if (IsTIMenuVisible==true)
					{
						// Inside this branch the visibility test already holds, so a visible menu
						// is hidden whatever IsNormalMode is.
						if (IsTIMenuVisible==true || IsNormalMode==true)
						{
							if (IsSound==true && IntelectClass.IsAnimation==true)
							{
								IntelectClass.SoundDown(SoundResource.CustomMenu);
								System.Windows.Forms.Application.DoEvents();
							}
							if (IsSound==true)
								IsTIMenuLocked=true;
							if (IntelectClass.IsAnimation==true)
							{
								for (int i=30; i>0; i=i-Speed)
								{
									TIMenu.Top=TIMenu.Top-Speed;
									System.Windows.Forms.Application.DoEvents();
								}
							}
							else
							{
								TIMenu.Top=-30;
							}
							IsTIMenuVisible=false;
						}
					}
					else
					{
						if (IsNormalMode==true)
						{
							if (IsSound==true && IntelectClass.IsAnimation==true)
							{
								IntelectClass.SoundUP(SoundResource.CustomMenu);
								System.Windows.Forms.Application.DoEvents();
							}
							if (IsSound==true)
								IsTIMenuLocked=false;
							if (IntelectClass.IsAnimation==true)
							{
								for (int i=0; i<30; i=i+3)
								{
									TIMenu.Top=TIMenu.Top+3;
									System.Windows.Forms.Application.DoEvents();
								}
							}
							else
							{
								TIMenu.Top=0;
							}
							IsTIMenuVisible=true;
						}
					}
						IsInprocess=false;
				}
				this.TIMenu.BringToFront();
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}	
		}


		private void miCustomMenu_Click(object sender, System.EventArgs e)
		{
			HideCustomMenu();
		}

		/// <summary>
		/// Draws each slot's label 2 px into its 60 px slot (x=2, 62, 122, 182). A name with a
		/// space shows its first two words on lines at y=4 and y=14, each cut to 8 characters plus
		/// a dot, for example "Presentation Controls" becomes "Presenta." over "Controls". Later
		/// words are not drawn. A single word is drawn uncut at y=8.
		/// </summary>
		private void CustomMenu_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				System.Drawing.Font ItemFont=new Font (FontFamily.GenericSansSerif,7, FontStyle.Regular);
				System.Drawing.Brush Brush =new SolidBrush (System.Drawing.Color.Black);
				int CurrPosition=0;
				string[] TmpStr;
				for (int i=0; i<4; i++)
				{
					switch (i)
					{
						case 0 :
							CurrPosition=2;
							break;
						case 1 :
							CurrPosition=62;
							break;
						case 2 :
							CurrPosition=122;
							break;
						case 3 :
							CurrPosition=182;
							break;
					}

					TmpStr=CustomMenuInfo[i].MenuName.Split(' ');
					if (TmpStr.Length>1)
					{
						if (TmpStr[0].Length>8)
						{
							TmpStr[0]=TmpStr[0].Substring(0, 8)+".";
						}

						if (TmpStr[1].Length>8)
						{
							TmpStr[1]=TmpStr[1].Substring(0, 8)+".";
						}
						e.Graphics.DrawString(TmpStr[0], ItemFont, Brush, CurrPosition, 4);
						e.Graphics.DrawString(TmpStr[1], ItemFont, Brush, CurrPosition, 14);
					}
					else
					{
						e.Graphics.DrawString(CustomMenuInfo[i].MenuName, ItemFont, Brush, CurrPosition, 8);
					}					
				}
				ItemFont.Dispose();
				Brush.Dispose();
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}	

		}

		/// <summary>
		/// Decodes image bytes. Any failure, such as bytes that are not an image, returns null
		/// instead of throwing, so callers end up assigning a null image.
		/// </summary>
		private Bitmap ToBitmap(byte[] PictureData)
		{
			try
			{
				MemoryStream ms = new MemoryStream(PictureData);
				return new Bitmap(ms);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Sends the THEMEID of the slot under the finger, then always toggles the strip closed.
		/// The bounds are strict, so x values 59 and 60 between slots 0 and 1 (and likewise at the
		/// other edges) match no slot and send nothing.
		/// </summary>
		private void CustomMenu_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				IntelectClass.Sound(SoundResource.MouseButtonClick);
				for (int i=0; i<4; i++)
				{
					if (CustomMenuInfo[i].StartX<e.X && CustomMenuInfo[i].EndX>e.X)
					{
						ParsedData ParserData = new ParsedData(ParsedDataTypes.XMLMessageType.ThemeChange);
						ParserData.Add("THEMEID", CustomMenuInfo[i].ItemID);

						if (IntelectClass.ActionResult(ref ParserData)==ActionLocalResult.ActionType.Execute)
						{
							for (int j=0; j<ParserData.Count; j++)
								MySocket.SendMessage(ParserData.GetItem(j).ValueBYTEA);
						}
						break;
					}
				}
				this.HideCustomMenu();
			}
			catch(Exception ex)
			{
				this.ErrorHandler(ex);
			}	
		}

		/// <summary>
		/// Splits the 240 px top strip into zones: under 70 toggles the theme boxes, 70–140 the
		/// mouse buttons, 140–175 opens setup with the current socket and then re-reads the ini,
		/// 175–210 shows About, and 210–240 hides and locks the menu. Boundary x values 70, 140,
		/// 175 and 210 fall in no zone.
		/// </summary>
		private void TIMenu_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			IntelectClass.Sound(SoundResource.MouseButtonClick);
			if (e.X>0 && e.X<70)
			{
				bool FlEnd=false;
				int i=0;
				// Flips Visible on each server-built box (non-empty Text) and leaves the fixed
				// controls alone.
				while (!FlEnd)
				{
					if (this.Controls[i] is PictureBox)
					{
						if (this.Controls[i].Text!="")
						{
							this.Controls[i].Visible=!this.Controls[i].Visible;
						}
						i=i+1;
					}
					else
					{
						i=i+1;
					}
			
					if (i==this.Controls.Count)
					{
						FlEnd=true;
					}
				}
			}
			if (e.X>70 && e.X<140)
			{
				this.HideButtons();
			}
			if (e.X>140 && e.X<175)
			{
				IntelectClass.Sound(SoundResource.Options);
				SetUpForm = new frmSetup(MySocket);
				SetUpForm.ShowDialog();
				IntelectClass.ReadIniFile();
				this.PanelMain.Focus();
			}
			if (e.X>175 && e.X<210)
			{
				IntelectClass.Sound(SoundResource.About);
				AboutClass About = new AboutClass();
				About.ShowDialog();
				this.PanelMain.Focus();
			}
			if (e.X>210 && e.X<240)
			{
				this.HideTIMenu(3,true,true);
			}
		}

		/// <summary>
		/// Picks up the theme payload OnReceive deferred. RebuildTheme clears GlobalXML, so each
		/// payload is built once.
		/// </summary>
		private void ThemeRefresh_Tick(object sender, System.EventArgs e)
		{
			if (GlobalXML!="")
			{
				this.RebuildTheme(this.GlobalXML);
			}
		}

		/// <summary>
		/// The Menu item toggles the top menu as a user action, so hiding it this way locks it
		/// against the auto-show timer.
		/// </summary>
		private void menuItem1_Click_1(object sender, System.EventArgs e)
		{
			this.HideTIMenu(3,true,true);
		}

		/// <summary>
		/// Acts once per start by disabling itself first. In normal mode HideTIMenu toggles, which
		/// usually brings back a menu hidden by a touch on the panel; when the user locked it
		/// hidden, nothing happens.
		/// </summary>
		private void TIMenutimer_Tick(object sender, System.EventArgs e)
		{
			this.TIMenutimer.Enabled=false;
			if (this.IsTIMenuLocked==false)
				this.HideTIMenu(10,true,false);
		}

	}
}
