/*
 * A Windows Forms editor for themes and wallpapers. Themes are groups of rectangular items laid
 * out on a 239 by 267 working area, and all reads and writes go through TotalInDBClass. The tab
 * control drives the form. Tab 0 lists themes and wallpapers with check boxes and shows read-only
 * previews, tab 1 lets the user draw, drag, resize and configure items of the theme chosen in
 * cbItemType, and tab 2 manages wallpaper pictures. CurrentBox is the selected item, and its Tag
 * holds the item's id as text. UpdateDB, ShowItemInfo, btnApply_Click and btnDeleteItem_Click all
 * look the item up by that Tag. IsInWorkingArea records which bound was crossed in LastDirection,
 * and the drag code reads that right after a failed check.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Com.Beltetro.RD.TotalInputElite;
using System.Data;
using System.IO;
using Microsoft.VisualBasic;
namespace Com.Beltetro.RD.TotalInput
{
	public class TIDesigner : System.Windows.Forms.Form
	{
		/// <summary>
		/// Column names used to index DataRows returned by TotalInDBClass, and as DisplayMember and
		/// ValueMember of the bound lists.
		/// </summary>
		public const string ROW_SKINID			=	"SkinID"; 
		public const string ROW_ACTIVE			=	"Active"; 
		public const string ROW_SKINNAME		=	"SkinName"; 
		public const string ROW_ITEMID			=	"ItemID"; 
		public const string ROW_ITEMNAME		=	"ItemName"; 
		public const string ROW_ITEMTYPE		=	"ItemTypeID"; 
		public const string ROW_FUNCTIONTYPE	=	"FunctionTypeID"; 
		public const string ROW_PICTURE			=	"Picture"; 
		public const string ROW_FUNCTION		=	"Function"; 
		public const string ROW_STARTX			=	"StartX"; 
		public const string ROW_STARTY			=	"StartY"; 
		public const string ROW_WIDTH			=	"Width"; 
		public const string ROW_HIGTHT			=	"Hight"; 
		public const string ROW_VISIBLE			=	"Visible"; 
		public const string ROW_ORDER			=	"Order"; 
		public const string ROW_ITEMTYPENAME	=	"ItemTypeName"; 
		public const string ROW_FUNCTIONTYPENAME=	"FunctionTypeName";

		/// <summary>
		/// Function type identifiers: ShowItemInfo compares them to pick a radio button and
		/// btnApply_Click stores the one matching the checked radio. InsertDB gives every new item
		/// FUNCTIONTYPE_VIRTUALKEY.
		/// </summary>
		public const string FUNCTIONTYPE_EXECUTE		= "BB65E173-AA57-4383-A0A6-909A7F991602";
		public const string FUNCTIONTYPE_VIRTUALKEY		= "4A49BE54-9A40-409b-9E84-2DD3F5066C45";
		public const string FUNCTIONTYPE_TEMPLATE		= "3E5A5831-77BB-4f88-B04B-1D4502A1C26F";
	

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.PictureBox pbDataInput;
		private System.Windows.Forms.PictureBox pbUnderPDA;
		public System.Windows.Forms.PictureBox pbWorkingArea;
		private System.Windows.Forms.PictureBox pbPDAPicture;
		private System.Windows.Forms.OpenFileDialog fdPicture;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.TabControl MainTabControl;
		private System.Windows.Forms.TabPage SelectedThemes;
		private System.Windows.Forms.TabPage NewTheme;
		private System.Windows.Forms.GroupBox gbItemNavigation;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox edSizeH;
		private System.Windows.Forms.TextBox edSizeW;
		private System.Windows.Forms.Button btnSizeRight;
		private System.Windows.Forms.Button btnSizeLeft;
		private System.Windows.Forms.Button btnZixeDown;
		private System.Windows.Forms.Button btnZiseUp;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox edPositionY;
		private System.Windows.Forms.TextBox edPositionX;
		private System.Windows.Forms.Button btnPositionUp;
		private System.Windows.Forms.Button btnPositionDown;
		private System.Windows.Forms.Button btnPositionLeft;
		private System.Windows.Forms.Button btnPositionRight;
		private System.Windows.Forms.GroupBox gbItemInfo;
		private System.Windows.Forms.Button btnDeleteItem;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox edSelectedFunction;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.RadioButton rbTheme;
		private System.Windows.Forms.RadioButton rbKey;
		private System.Windows.Forms.RadioButton rbShortcut;
		private System.Windows.Forms.CheckBox cbItemVisible;
		private System.Windows.Forms.Button bntItemPicture;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox edItemName;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox cbItemType;
		private System.Windows.Forms.Button btnDeleteTheme;
		private System.Windows.Forms.Button btnEditTheme;
		private System.Windows.Forms.Button btnNewTheme;
		private System.Windows.Forms.TabPage WallPaper;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Button DesignClose;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnAddWalpaper;
		private System.Windows.Forms.Button btnDeleteWallPaper;
		private System.Windows.Forms.ListBox lbWalpaper;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckedListBox clbThemes;
		private System.Windows.Forms.CheckedListBox clbWallpaper;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.SaveFileDialog ExportFileSave;
		private System.Windows.Forms.Button btnImport;
		private System.Windows.Forms.OpenFileDialog ImportFileOpen;

		/// <summary>
		/// True from a press on the empty working area until its release, while a new box is being
		/// drawn; InsertDB writes only while it is set.
		/// </summary>
		private bool FIsMouseDown			= false;
		/// <summary>
		/// True while an existing item is being dragged; set in DynamicBox_MouseDown and cleared in
		/// DynamicBox_MouseUp.
		/// </summary>
		private bool FIsDynamicMouseDown	= false;
		/// <summary>
		/// The meaning depends on the mode: when drawing, the press point in working-area
		/// coordinates; when dragging, the grab point inside the item.
		/// </summary>
		private int FCurrentX				= 0;
		private int FCurrentY				= 0;
		/// <summary>
		/// The selected item, shown with a FixedSingle border. Most handlers use it without a null
		/// check, so a null ends in their catch block.
		/// </summary>
		private PictureBox FCurrentBox		= null;
		
		/// <summary>
		/// Every handler catches its exceptions, writes the message here and lets the form carry
		/// on.
		/// </summary>
		RLog ErrorLog = new RLog("Total Input Server");
		/// <summary>
		/// Stored function value of the current item: the shortcut or key text, or a theme id for
		/// the theme type. edSelectedFunction shows the readable form, and btnApply_Click saves
		/// this value.
		/// </summary>
		private string HiddenFunctionValue = "";
		/// <summary>
		/// Set as a side effect of each IsInWorkingArea call. DynamicBox_MouseMove reads it just
		/// after a failed check to snap the item to the crossed edge.
		/// </summary>
		private TIDesigner.Direction LastDirection = TIDesigner.Direction.None;
		/// <summary>
		/// Default picture for newly drawn items, next to the executable; it is loaded only if the
		/// file exists.
		/// </summary>
		private string ButtonImagePath = Path.GetDirectoryName( Application.ExecutablePath ) + "\\button.jpg";

		/// <summary>
		/// Created in the constructor before the first tab is loaded; every database call in the
		/// form goes through it.
		/// </summary>
		TotalInDBClass DBWriteClass = null;

		/// <summary>
		/// Bounds of the working area offset by the form's location, filled in the constructor; the
		/// end values add the fixed size 239 by 267.
		/// </summary>
		private struct WorkingAreaCoordinates
		{
			// Working area boundaries
			public int StartX;
			public int StartY;
			public int EndX;
			public int EndY;
		}

		private WorkingAreaCoordinates WorkingAreaC  = new WorkingAreaCoordinates();

		/// <summary>
		/// Which bound IsInWorkingArea found crossed on its last failing call, or None after a
		/// passing one.
		/// </summary>
		private enum Direction
		{
			None,Left,Right,Up,Down
		}

		/// <summary>
		/// Wraps a theme row for clbThemes. ToString supplies the list text and ThemeID parses the
		/// ItemTypeID column as a Guid.
		/// </summary>
		private class ThemeInfo
		{
			private DataRow FThemeRow;

			public ThemeInfo(DataRow ThemeRow)
			{
				FThemeRow = ThemeRow;
			}

			public override string ToString()
			{
				return FThemeRow[ROW_ITEMTYPENAME].ToString(); 
			}

			public Guid ThemeID
			{
				get{return new Guid(FThemeRow[ROW_ITEMTYPE].ToString()); }
			}
		}

		/// <summary>
		/// Wraps a wallpaper row for clbWallpaper; WallpaperImage returns the raw picture bytes,
		/// which ToBitmap decodes.
		/// </summary>
		private class WallpaperInfo
		{
			private DataRow FWallpaperRow;

			public WallpaperInfo(DataRow WallpaperRow)
			{
				FWallpaperRow = WallpaperRow;
			}

			public override string ToString()
			{
				return FWallpaperRow[ROW_SKINNAME].ToString(); 
			}

			public Guid WallpaperID
			{
				get{return new Guid(FWallpaperRow[ROW_SKINID].ToString()); }
			}

			public byte[] WallpaperImage
			{
				get{return (byte[])FWallpaperRow[ROW_PICTURE]; }
			}

		}

		/// <summary>
		/// The order matters: controls must exist before pbWorkingArea is read, and DBWriteClass
		/// before MainTabControl_Click loads data. That call sees tab 0 and detaches the three
		/// handlers just attached, so drawing starts switched off.
		/// </summary>
		public TIDesigner()
		{
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				DBWriteClass = new TotalInDBClass();
				LastDirection = TIDesigner.Direction.None;
				// pbWorkingArea sits at 55,78 in its panel, so StartX is the form's X plus 55 and
				// EndX is that plus 239.
				WorkingAreaC.StartX = this.Location.X + pbWorkingArea.Location.X;
				WorkingAreaC.StartY = this.Location.Y + pbWorkingArea.Location.Y;
				WorkingAreaC.EndX = this.Location.X + pbWorkingArea.Location.X + 239;
				WorkingAreaC.EndY = this.Location.Y + pbWorkingArea.Location.Y + 267;
				this.pbWorkingArea.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WorkingArea_MouseUp);
				this.pbWorkingArea.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WorkingArea_MouseMove);
				this.pbWorkingArea.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WorkingArea_MouseDown);
				// Called with null event args, which the handler never reads, to fill tab 0 at
				// start-up.
				MainTabControl_Click(this,null);
			}catch(Exception ex){
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		
		/// <summary>
		/// Disposes the designer's component container; a failure is logged rather than thrown from
		/// Dispose.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Designer-built layout and event wiring. edPositionX and edPositionY share one
		/// TextChanged handler, edSizeW and edSizeH share another, and cbItemVisible's Click goes
		/// to edItemName_TextChanged. The working area's mouse handlers are managed by the
		/// constructor and MainTabControl_Click instead.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TIDesigner));
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.pbWorkingArea = new System.Windows.Forms.PictureBox();
			this.pbPDAPicture = new System.Windows.Forms.PictureBox();
			this.pbUnderPDA = new System.Windows.Forms.PictureBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.MainTabControl = new System.Windows.Forms.TabControl();
			this.SelectedThemes = new System.Windows.Forms.TabPage();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.btnImport = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.btnExport = new System.Windows.Forms.Button();
			this.clbWallpaper = new System.Windows.Forms.CheckedListBox();
			this.clbThemes = new System.Windows.Forms.CheckedListBox();
			this.NewTheme = new System.Windows.Forms.TabPage();
			this.gbItemNavigation = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.edSizeH = new System.Windows.Forms.TextBox();
			this.edSizeW = new System.Windows.Forms.TextBox();
			this.btnSizeRight = new System.Windows.Forms.Button();
			this.btnSizeLeft = new System.Windows.Forms.Button();
			this.btnZixeDown = new System.Windows.Forms.Button();
			this.btnZiseUp = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.edPositionY = new System.Windows.Forms.TextBox();
			this.edPositionX = new System.Windows.Forms.TextBox();
			this.btnPositionUp = new System.Windows.Forms.Button();
			this.btnPositionDown = new System.Windows.Forms.Button();
			this.btnPositionLeft = new System.Windows.Forms.Button();
			this.btnPositionRight = new System.Windows.Forms.Button();
			this.gbItemInfo = new System.Windows.Forms.GroupBox();
			this.btnDeleteItem = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.edSelectedFunction = new System.Windows.Forms.TextBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.rbTheme = new System.Windows.Forms.RadioButton();
			this.rbKey = new System.Windows.Forms.RadioButton();
			this.rbShortcut = new System.Windows.Forms.RadioButton();
			this.cbItemVisible = new System.Windows.Forms.CheckBox();
			this.bntItemPicture = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.edItemName = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbItemType = new System.Windows.Forms.ComboBox();
			this.btnDeleteTheme = new System.Windows.Forms.Button();
			this.btnEditTheme = new System.Windows.Forms.Button();
			this.btnNewTheme = new System.Windows.Forms.Button();
			this.WallPaper = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnDeleteWallPaper = new System.Windows.Forms.Button();
			this.btnAddWalpaper = new System.Windows.Forms.Button();
			this.lbWalpaper = new System.Windows.Forms.ListBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.DesignClose = new System.Windows.Forms.Button();
			this.pbDataInput = new System.Windows.Forms.PictureBox();
			this.fdPicture = new System.Windows.Forms.OpenFileDialog();
			this.ExportFileSave = new System.Windows.Forms.SaveFileDialog();
			this.ImportFileOpen = new System.Windows.Forms.OpenFileDialog();
			this.panel1.SuspendLayout();
			this.panel5.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel4.SuspendLayout();
			this.MainTabControl.SuspendLayout();
			this.SelectedThemes.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.NewTheme.SuspendLayout();
			this.gbItemNavigation.SuspendLayout();
			this.gbItemInfo.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.WallPaper.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.panel1.Controls.Add(this.panel5);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(776, 549);
			this.panel1.TabIndex = 0;
			// 
			// panel5
			// 
			this.panel5.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.panel5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel5.Controls.Add(this.pbWorkingArea);
			this.panel5.Controls.Add(this.pbPDAPicture);
			this.panel5.Controls.Add(this.pbUnderPDA);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel5.Location = new System.Drawing.Point(0, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(352, 549);
			this.panel5.TabIndex = 3;
			// 
			// pbWorkingArea
			// 
			this.pbWorkingArea.Location = new System.Drawing.Point(55, 78);
			this.pbWorkingArea.Name = "pbWorkingArea";
			this.pbWorkingArea.Size = new System.Drawing.Size(239, 267);
			this.pbWorkingArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbWorkingArea.TabIndex = 7;
			this.pbWorkingArea.TabStop = false;
			this.pbWorkingArea.MouseEnter += new System.EventHandler(this.pbWorkingArea_MouseEnter);
			// 
			// pbPDAPicture
			// 
			this.pbPDAPicture.Image = ((System.Drawing.Image)(resources.GetObject("pbPDAPicture.Image")));
			this.pbPDAPicture.Location = new System.Drawing.Point(1, 1);
			this.pbPDAPicture.Name = "pbPDAPicture";
			this.pbPDAPicture.Size = new System.Drawing.Size(347, 547);
			this.pbPDAPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbPDAPicture.TabIndex = 6;
			this.pbPDAPicture.TabStop = false;
			this.pbPDAPicture.Tag = "{1B099C92-DA8E-4980-BABE-35108798836A}";
			this.pbPDAPicture.MouseEnter += new System.EventHandler(this.pbPDAPicture_MouseEnter);
			// 
			// pbUnderPDA
			// 
			this.pbUnderPDA.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbUnderPDA.Location = new System.Drawing.Point(0, 0);
			this.pbUnderPDA.Name = "pbUnderPDA";
			this.pbUnderPDA.Size = new System.Drawing.Size(348, 545);
			this.pbUnderPDA.TabIndex = 0;
			this.pbUnderPDA.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.panel4);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Controls.Add(this.pbDataInput);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.Location = new System.Drawing.Point(352, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(424, 549);
			this.panel2.TabIndex = 2;
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.MainTabControl);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(422, 491);
			this.panel4.TabIndex = 2;
			// 
			// MainTabControl
			// 
			this.MainTabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.MainTabControl.Controls.Add(this.SelectedThemes);
			this.MainTabControl.Controls.Add(this.NewTheme);
			this.MainTabControl.Controls.Add(this.WallPaper);
			this.MainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MainTabControl.Location = new System.Drawing.Point(0, 0);
			this.MainTabControl.Name = "MainTabControl";
			this.MainTabControl.SelectedIndex = 0;
			this.MainTabControl.Size = new System.Drawing.Size(422, 491);
			this.MainTabControl.TabIndex = 22;
			this.MainTabControl.Click += new System.EventHandler(this.MainTabControl_Click);
			// 
			// SelectedThemes
			// 
			this.SelectedThemes.Controls.Add(this.groupBox4);
			this.SelectedThemes.Location = new System.Drawing.Point(4, 25);
			this.SelectedThemes.Name = "SelectedThemes";
			this.SelectedThemes.Size = new System.Drawing.Size(414, 462);
			this.SelectedThemes.TabIndex = 0;
			this.SelectedThemes.Text = "Selected Themes";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.btnImport);
			this.groupBox4.Controls.Add(this.label10);
			this.groupBox4.Controls.Add(this.label9);
			this.groupBox4.Controls.Add(this.btnExport);
			this.groupBox4.Controls.Add(this.clbWallpaper);
			this.groupBox4.Controls.Add(this.clbThemes);
			this.groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox4.Location = new System.Drawing.Point(0, 0);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(414, 462);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Active Configuration";
			// 
			// btnImport
			// 
			this.btnImport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnImport.Location = new System.Drawing.Point(112, 400);
			this.btnImport.Name = "btnImport";
			this.btnImport.TabIndex = 5;
			this.btnImport.Text = "Import";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(16, 240);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(100, 16);
			this.label10.TabIndex = 4;
			this.label10.Text = "Wallpaper";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(16, 40);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(100, 16);
			this.label9.TabIndex = 3;
			this.label9.Text = "Theme";
			// 
			// btnExport
			// 
			this.btnExport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnExport.Location = new System.Drawing.Point(16, 400);
			this.btnExport.Name = "btnExport";
			this.btnExport.TabIndex = 2;
			this.btnExport.Text = "Export";
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// clbWallpaper
			// 
			this.clbWallpaper.Location = new System.Drawing.Point(16, 256);
			this.clbWallpaper.Name = "clbWallpaper";
			this.clbWallpaper.Size = new System.Drawing.Size(384, 124);
			this.clbWallpaper.TabIndex = 1;
			this.clbWallpaper.SelectedValueChanged += new System.EventHandler(this.clbWallpaper_SelectedValueChanged);
			this.clbWallpaper.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbWallpaper_ItemCheck);
			// 
			// clbThemes
			// 
			this.clbThemes.Location = new System.Drawing.Point(16, 56);
			this.clbThemes.Name = "clbThemes";
			this.clbThemes.Size = new System.Drawing.Size(384, 169);
			this.clbThemes.TabIndex = 0;
			this.clbThemes.SelectedValueChanged += new System.EventHandler(this.clbThemes_SelectedValueChanged);
			this.clbThemes.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbThemes_ItemCheck);
			// 
			// NewTheme
			// 
			this.NewTheme.Controls.Add(this.gbItemNavigation);
			this.NewTheme.Controls.Add(this.gbItemInfo);
			this.NewTheme.Controls.Add(this.groupBox1);
			this.NewTheme.Location = new System.Drawing.Point(4, 25);
			this.NewTheme.Name = "NewTheme";
			this.NewTheme.Size = new System.Drawing.Size(414, 462);
			this.NewTheme.TabIndex = 1;
			this.NewTheme.Text = "New Theme";
			this.NewTheme.Visible = false;
			// 
			// gbItemNavigation
			// 
			this.gbItemNavigation.Controls.Add(this.label8);
			this.gbItemNavigation.Controls.Add(this.label6);
			this.gbItemNavigation.Controls.Add(this.label7);
			this.gbItemNavigation.Controls.Add(this.edSizeH);
			this.gbItemNavigation.Controls.Add(this.edSizeW);
			this.gbItemNavigation.Controls.Add(this.btnSizeRight);
			this.gbItemNavigation.Controls.Add(this.btnSizeLeft);
			this.gbItemNavigation.Controls.Add(this.btnZixeDown);
			this.gbItemNavigation.Controls.Add(this.btnZiseUp);
			this.gbItemNavigation.Controls.Add(this.label5);
			this.gbItemNavigation.Controls.Add(this.label4);
			this.gbItemNavigation.Controls.Add(this.label3);
			this.gbItemNavigation.Controls.Add(this.edPositionY);
			this.gbItemNavigation.Controls.Add(this.edPositionX);
			this.gbItemNavigation.Controls.Add(this.btnPositionUp);
			this.gbItemNavigation.Controls.Add(this.btnPositionDown);
			this.gbItemNavigation.Controls.Add(this.btnPositionLeft);
			this.gbItemNavigation.Controls.Add(this.btnPositionRight);
			this.gbItemNavigation.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbItemNavigation.Enabled = false;
			this.gbItemNavigation.Location = new System.Drawing.Point(0, 256);
			this.gbItemNavigation.Name = "gbItemNavigation";
			this.gbItemNavigation.Size = new System.Drawing.Size(414, 206);
			this.gbItemNavigation.TabIndex = 18;
			this.gbItemNavigation.TabStop = false;
			this.gbItemNavigation.Text = "Item Navigation";
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label8.Location = new System.Drawing.Point(238, 24);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 16);
			this.label8.TabIndex = 33;
			this.label8.Text = "Size";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(326, 51);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(16, 16);
			this.label6.TabIndex = 32;
			this.label6.Text = "H:";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(240, 52);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(16, 16);
			this.label7.TabIndex = 31;
			this.label7.Text = "W:";
			// 
			// edSizeH
			// 
			this.edSizeH.Location = new System.Drawing.Point(344, 48);
			this.edSizeH.MaxLength = 3;
			this.edSizeH.Name = "edSizeH";
			this.edSizeH.Size = new System.Drawing.Size(50, 20);
			this.edSizeH.TabIndex = 30;
			this.edSizeH.Text = "";
			this.edSizeH.TextChanged += new System.EventHandler(this.edSizeW_TextChanged);
			// 
			// edSizeW
			// 
			this.edSizeW.Location = new System.Drawing.Point(262, 48);
			this.edSizeW.MaxLength = 3;
			this.edSizeW.Name = "edSizeW";
			this.edSizeW.Size = new System.Drawing.Size(50, 20);
			this.edSizeW.TabIndex = 29;
			this.edSizeW.Text = "";
			this.edSizeW.TextChanged += new System.EventHandler(this.edSizeW_TextChanged);
			// 
			// btnSizeRight
			// 
			this.btnSizeRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSizeRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnSizeRight.Location = new System.Drawing.Point(328, 120);
			this.btnSizeRight.Name = "btnSizeRight";
			this.btnSizeRight.TabIndex = 28;
			this.btnSizeRight.Text = "+";
			this.btnSizeRight.Click += new System.EventHandler(this.btnSizeRight_Click);
			// 
			// btnSizeLeft
			// 
			this.btnSizeLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSizeLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnSizeLeft.Location = new System.Drawing.Point(232, 120);
			this.btnSizeLeft.Name = "btnSizeLeft";
			this.btnSizeLeft.TabIndex = 27;
			this.btnSizeLeft.Text = "-";
			this.btnSizeLeft.Click += new System.EventHandler(this.btnSizeLeft_Click);
			// 
			// btnZixeDown
			// 
			this.btnZixeDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnZixeDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnZixeDown.Location = new System.Drawing.Point(280, 152);
			this.btnZixeDown.Name = "btnZixeDown";
			this.btnZixeDown.TabIndex = 26;
			this.btnZixeDown.Text = "+";
			this.btnZixeDown.Click += new System.EventHandler(this.btnZixeDown_Click);
			// 
			// btnZiseUp
			// 
			this.btnZiseUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnZiseUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnZiseUp.Location = new System.Drawing.Point(280, 88);
			this.btnZiseUp.Name = "btnZiseUp";
			this.btnZiseUp.TabIndex = 25;
			this.btnZiseUp.Text = "-";
			this.btnZiseUp.Click += new System.EventHandler(this.btnZiseUp_Click);
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(16, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 16);
			this.label5.TabIndex = 24;
			this.label5.Text = "Position";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(102, 51);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(16, 16);
			this.label4.TabIndex = 23;
			this.label4.Text = "Y:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 50);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(16, 16);
			this.label3.TabIndex = 22;
			this.label3.Text = "X:";
			// 
			// edPositionY
			// 
			this.edPositionY.Location = new System.Drawing.Point(120, 48);
			this.edPositionY.MaxLength = 3;
			this.edPositionY.Name = "edPositionY";
			this.edPositionY.Size = new System.Drawing.Size(50, 20);
			this.edPositionY.TabIndex = 21;
			this.edPositionY.Text = "";
			this.edPositionY.TextChanged += new System.EventHandler(this.edPositionX_TextChanged);
			// 
			// edPositionX
			// 
			this.edPositionX.Location = new System.Drawing.Point(36, 48);
			this.edPositionX.MaxLength = 3;
			this.edPositionX.Name = "edPositionX";
			this.edPositionX.Size = new System.Drawing.Size(50, 20);
			this.edPositionX.TabIndex = 20;
			this.edPositionX.Text = "";
			this.edPositionX.TextChanged += new System.EventHandler(this.edPositionX_TextChanged);
			// 
			// btnPositionUp
			// 
			this.btnPositionUp.AccessibleRole = System.Windows.Forms.AccessibleRole.Animation;
			this.btnPositionUp.BackColor = System.Drawing.SystemColors.Control;
			this.btnPositionUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnPositionUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnPositionUp.Location = new System.Drawing.Point(56, 88);
			this.btnPositionUp.Name = "btnPositionUp";
			this.btnPositionUp.TabIndex = 19;
			this.btnPositionUp.Text = "Up";
			this.btnPositionUp.Click += new System.EventHandler(this.MoveUp_Click);
			// 
			// btnPositionDown
			// 
			this.btnPositionDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnPositionDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnPositionDown.Location = new System.Drawing.Point(56, 152);
			this.btnPositionDown.Name = "btnPositionDown";
			this.btnPositionDown.TabIndex = 18;
			this.btnPositionDown.Text = "Down";
			this.btnPositionDown.Click += new System.EventHandler(this.MoveDown_Click);
			// 
			// btnPositionLeft
			// 
			this.btnPositionLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnPositionLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnPositionLeft.Location = new System.Drawing.Point(8, 120);
			this.btnPositionLeft.Name = "btnPositionLeft";
			this.btnPositionLeft.TabIndex = 17;
			this.btnPositionLeft.Text = "Left";
			this.btnPositionLeft.Click += new System.EventHandler(this.MoveLeft_Click);
			// 
			// btnPositionRight
			// 
			this.btnPositionRight.BackColor = System.Drawing.SystemColors.Control;
			this.btnPositionRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnPositionRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnPositionRight.Location = new System.Drawing.Point(104, 120);
			this.btnPositionRight.Name = "btnPositionRight";
			this.btnPositionRight.TabIndex = 16;
			this.btnPositionRight.Text = "Right";
			this.btnPositionRight.Click += new System.EventHandler(this.MoveRight_Click);
			// 
			// gbItemInfo
			// 
			this.gbItemInfo.Controls.Add(this.btnDeleteItem);
			this.gbItemInfo.Controls.Add(this.btnApply);
			this.gbItemInfo.Controls.Add(this.label2);
			this.gbItemInfo.Controls.Add(this.edSelectedFunction);
			this.gbItemInfo.Controls.Add(this.groupBox3);
			this.gbItemInfo.Controls.Add(this.cbItemVisible);
			this.gbItemInfo.Controls.Add(this.bntItemPicture);
			this.gbItemInfo.Controls.Add(this.label1);
			this.gbItemInfo.Controls.Add(this.edItemName);
			this.gbItemInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbItemInfo.Enabled = false;
			this.gbItemInfo.Location = new System.Drawing.Point(0, 88);
			this.gbItemInfo.Name = "gbItemInfo";
			this.gbItemInfo.Size = new System.Drawing.Size(414, 168);
			this.gbItemInfo.TabIndex = 17;
			this.gbItemInfo.TabStop = false;
			this.gbItemInfo.Text = "Item Info";
			// 
			// btnDeleteItem
			// 
			this.btnDeleteItem.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnDeleteItem.Location = new System.Drawing.Point(120, 136);
			this.btnDeleteItem.Name = "btnDeleteItem";
			this.btnDeleteItem.TabIndex = 11;
			this.btnDeleteItem.Text = "Delete";
			this.btnDeleteItem.Click += new System.EventHandler(this.btnDeleteItem_Click);
			// 
			// btnApply
			// 
			this.btnApply.BackColor = System.Drawing.SystemColors.Control;
			this.btnApply.Enabled = false;
			this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnApply.Location = new System.Drawing.Point(8, 136);
			this.btnApply.Name = "btnApply";
			this.btnApply.TabIndex = 10;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(224, 120);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 9;
			this.label2.Text = "Selected Function";
			// 
			// edSelectedFunction
			// 
			this.edSelectedFunction.Location = new System.Drawing.Point(224, 136);
			this.edSelectedFunction.Name = "edSelectedFunction";
			this.edSelectedFunction.ReadOnly = true;
			this.edSelectedFunction.Size = new System.Drawing.Size(176, 20);
			this.edSelectedFunction.TabIndex = 8;
			this.edSelectedFunction.Text = "";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.rbTheme);
			this.groupBox3.Controls.Add(this.rbKey);
			this.groupBox3.Controls.Add(this.rbShortcut);
			this.groupBox3.Location = new System.Drawing.Point(224, 17);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(176, 96);
			this.groupBox3.TabIndex = 7;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Function Type";
			// 
			// rbTheme
			// 
			this.rbTheme.Location = new System.Drawing.Point(16, 64);
			this.rbTheme.Name = "rbTheme";
			this.rbTheme.TabIndex = 12;
			this.rbTheme.Text = "Theme";
			this.rbTheme.Click += new System.EventHandler(this.rbTheme_Click);
			// 
			// rbKey
			// 
			this.rbKey.Location = new System.Drawing.Point(16, 40);
			this.rbKey.Name = "rbKey";
			this.rbKey.TabIndex = 11;
			this.rbKey.Text = "Virtual Key";
			this.rbKey.Click += new System.EventHandler(this.rbKey_Click);
			// 
			// rbShortcut
			// 
			this.rbShortcut.Location = new System.Drawing.Point(16, 16);
			this.rbShortcut.Name = "rbShortcut";
			this.rbShortcut.TabIndex = 10;
			this.rbShortcut.Text = "Shortcut";
			this.rbShortcut.Click += new System.EventHandler(this.rbShortcut_Click);
			// 
			// cbItemVisible
			// 
			this.cbItemVisible.Location = new System.Drawing.Point(120, 88);
			this.cbItemVisible.Name = "cbItemVisible";
			this.cbItemVisible.Size = new System.Drawing.Size(64, 24);
			this.cbItemVisible.TabIndex = 6;
			this.cbItemVisible.Text = "Visible";
			this.cbItemVisible.Click += new System.EventHandler(this.edItemName_TextChanged);
			// 
			// bntItemPicture
			// 
			this.bntItemPicture.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bntItemPicture.Location = new System.Drawing.Point(8, 90);
			this.bntItemPicture.Name = "bntItemPicture";
			this.bntItemPicture.TabIndex = 5;
			this.bntItemPicture.Text = "Picture...";
			this.bntItemPicture.Click += new System.EventHandler(this.bntItemPicture_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Name";
			// 
			// edItemName
			// 
			this.edItemName.Location = new System.Drawing.Point(8, 40);
			this.edItemName.MaxLength = 20;
			this.edItemName.Name = "edItemName";
			this.edItemName.Size = new System.Drawing.Size(208, 20);
			this.edItemName.TabIndex = 0;
			this.edItemName.Text = "";
			this.edItemName.TextChanged += new System.EventHandler(this.edItemName_TextChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cbItemType);
			this.groupBox1.Controls.Add(this.btnDeleteTheme);
			this.groupBox1.Controls.Add(this.btnEditTheme);
			this.groupBox1.Controls.Add(this.btnNewTheme);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(414, 88);
			this.groupBox1.TabIndex = 16;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Theme";
			// 
			// cbItemType
			// 
			this.cbItemType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbItemType.ItemHeight = 13;
			this.cbItemType.Location = new System.Drawing.Point(83, 24);
			this.cbItemType.Name = "cbItemType";
			this.cbItemType.Size = new System.Drawing.Size(246, 21);
			this.cbItemType.TabIndex = 26;
			this.cbItemType.SelectedIndexChanged += new System.EventHandler(this.cbItemType_SelectedIndexChanged);
			// 
			// btnDeleteTheme
			// 
			this.btnDeleteTheme.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnDeleteTheme.Location = new System.Drawing.Point(256, 56);
			this.btnDeleteTheme.Name = "btnDeleteTheme";
			this.btnDeleteTheme.TabIndex = 25;
			this.btnDeleteTheme.Text = "Delete";
			this.btnDeleteTheme.Click += new System.EventHandler(this.btnDeleteTheme_Click);
			// 
			// btnEditTheme
			// 
			this.btnEditTheme.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnEditTheme.Location = new System.Drawing.Point(169, 56);
			this.btnEditTheme.Name = "btnEditTheme";
			this.btnEditTheme.TabIndex = 24;
			this.btnEditTheme.Text = "Edit";
			this.btnEditTheme.Click += new System.EventHandler(this.btnEditTheme_Click);
			// 
			// btnNewTheme
			// 
			this.btnNewTheme.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnNewTheme.Location = new System.Drawing.Point(83, 56);
			this.btnNewTheme.Name = "btnNewTheme";
			this.btnNewTheme.TabIndex = 23;
			this.btnNewTheme.Text = "New";
			this.btnNewTheme.Click += new System.EventHandler(this.btnNewTheme_Click);
			// 
			// WallPaper
			// 
			this.WallPaper.Controls.Add(this.groupBox2);
			this.WallPaper.Location = new System.Drawing.Point(4, 25);
			this.WallPaper.Name = "WallPaper";
			this.WallPaper.Size = new System.Drawing.Size(414, 462);
			this.WallPaper.TabIndex = 2;
			this.WallPaper.Text = "Wallpaper";
			this.WallPaper.Visible = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnDeleteWallPaper);
			this.groupBox2.Controls.Add(this.btnAddWalpaper);
			this.groupBox2.Controls.Add(this.lbWalpaper);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox2.Location = new System.Drawing.Point(0, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(414, 462);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			// 
			// btnDeleteWallPaper
			// 
			this.btnDeleteWallPaper.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnDeleteWallPaper.Location = new System.Drawing.Point(128, 216);
			this.btnDeleteWallPaper.Name = "btnDeleteWallPaper";
			this.btnDeleteWallPaper.TabIndex = 2;
			this.btnDeleteWallPaper.Text = "Delete";
			this.btnDeleteWallPaper.Click += new System.EventHandler(this.btnDeleteWallPaper_Click);
			// 
			// btnAddWalpaper
			// 
			this.btnAddWalpaper.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnAddWalpaper.Location = new System.Drawing.Point(16, 216);
			this.btnAddWalpaper.Name = "btnAddWalpaper";
			this.btnAddWalpaper.TabIndex = 1;
			this.btnAddWalpaper.Text = "Add";
			this.btnAddWalpaper.Click += new System.EventHandler(this.btnAddWalpaper_Click);
			// 
			// lbWalpaper
			// 
			this.lbWalpaper.HorizontalScrollbar = true;
			this.lbWalpaper.Location = new System.Drawing.Point(15, 40);
			this.lbWalpaper.Name = "lbWalpaper";
			this.lbWalpaper.ScrollAlwaysVisible = true;
			this.lbWalpaper.Size = new System.Drawing.Size(384, 147);
			this.lbWalpaper.TabIndex = 0;
			this.lbWalpaper.SelectedIndexChanged += new System.EventHandler(this.lbWalpaper_SelectedIndexChanged);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.groupBox5);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(0, 491);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(422, 56);
			this.panel3.TabIndex = 1;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.DesignClose);
			this.groupBox5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox5.Location = new System.Drawing.Point(0, 0);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(422, 56);
			this.groupBox5.TabIndex = 24;
			this.groupBox5.TabStop = false;
			// 
			// DesignClose
			// 
			this.DesignClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.DesignClose.Location = new System.Drawing.Point(312, 20);
			this.DesignClose.Name = "DesignClose";
			this.DesignClose.TabIndex = 0;
			this.DesignClose.Text = "Close";
			this.DesignClose.Click += new System.EventHandler(this.DesignClose_Click);
			// 
			// pbDataInput
			// 
			this.pbDataInput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbDataInput.Location = new System.Drawing.Point(0, 0);
			this.pbDataInput.Name = "pbDataInput";
			this.pbDataInput.Size = new System.Drawing.Size(422, 547);
			this.pbDataInput.TabIndex = 0;
			this.pbDataInput.TabStop = false;
			// 
			// fdPicture
			// 
			this.fdPicture.DefaultExt = "*.bmp";
			this.fdPicture.Filter = "Bmp|*.bmp|Jpg|*.jpg|Gif|*.gif";
			this.fdPicture.Title = "Item Picture";
			// 
			// ExportFileSave
			// 
			this.ExportFileSave.DefaultExt = "xml";
			this.ExportFileSave.Filter = "XML|*.XML";
			this.ExportFileSave.Title = "Export Themes";
			// 
			// ImportFileOpen
			// 
			this.ImportFileOpen.DefaultExt = "XML";
			this.ImportFileOpen.Filter = "XML|*.XML";
			// 
			// TIDesigner
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(776, 549);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "TIDesigner";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Designer";
			this.panel1.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.MainTabControl.ResumeLayout(false);
			this.SelectedThemes.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.NewTheme.ResumeLayout(false);
			this.gbItemNavigation.ResumeLayout(false);
			this.gbItemInfo.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.WallPaper.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Moves focus to the working area when the pointer enters it; DoEvents lets pending
		/// messages run before returning.
		/// </summary>
		private void pbWorkingArea_MouseEnter(object sender, System.EventArgs e)
		{
			try
			{
				this.pbWorkingArea.Select();
				Application.DoEvents();
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Entering the device picture around the working area also hands focus to the working
		/// area.
		/// </summary>
		private void pbPDAPicture_MouseEnter(object sender, System.EventArgs e)
		{
			try
			{
				this.pbWorkingArea.Focus();
				Application.DoEvents();
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		private void DesignClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Close();
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Public access to the selected item; the handlers read and write the selection through
		/// this property.
		/// </summary>
		public PictureBox CurrentBox
		{
			set
			{
				FCurrentBox = value;
			}
			get
			{
				return FCurrentBox;
			}
		}

		public bool IsMouseDown
		{
			set
			{
				FIsMouseDown = value;
			}
			get
			{
				return FIsMouseDown;
			}
		}

		public bool IsDynamicMouseDown
		{
			set
			{
				FIsDynamicMouseDown = value;
			}
			get
			{
				return (FIsDynamicMouseDown);
			}
		}

		/// <summary>
		/// Plain accessors over FCurrentX and FCurrentY; see those fields for what the values mean
		/// in each mode.
		/// </summary>
		public int CurrentX
		{
			set
			{
				FCurrentX = value;
			}
			get
			{
				return (FCurrentX);
			}
		}

		public int CurrentY
		{
			set
			{
				FCurrentY = value;
			}
			get
			{
				return (FCurrentY);
			}
		}

		#region Events
		/// <summary>
		/// Starts drawing a new item. It deselects the old one and creates a 1 by 1 child
		/// PictureBox at the press point with the item handlers attached. WorkingArea_MouseMove
		/// then grows it, and WorkingArea_MouseUp either discards it or inserts it into the
		/// database.
		/// </summary>
		public void WorkingArea_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				((PictureBox)sender).Select();
				this.IsMouseDown = true;
				this.CurrentX = e.X;
				this.CurrentY = e.Y;
				if (this.CurrentBox != null)
				{
					this.CurrentBox.BorderStyle = BorderStyle.None;
				}
				// Setting Parent puts the box into pbWorkingArea.Controls, so its Location is
				// relative to the working area and it counts in the later Controls.Count checks.
				this.CurrentBox = new System.Windows.Forms.PictureBox();	
				this.CurrentBox.Parent = (PictureBox)sender;
				Point NewPoint = new Point(this.CurrentX, this.CurrentY);
				this.CurrentBox.Location = NewPoint;
				this.CurrentBox.Width = 1;
				this.CurrentBox.Height = 1;
				this.CurrentBox.BackColor = System.Drawing.Color.LightGray;
				if(File.Exists(ButtonImagePath))
					this.CurrentBox.Image = new Bitmap(ButtonImagePath);

				this.CurrentBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
				// A provisional id; InsertDB replaces it with the id returned by the database.
				this.CurrentBox.Tag = System.Guid.NewGuid().ToString();
				this.CurrentBox.Click += new System.EventHandler(this.DynamicBox_Click);
				this.CurrentBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DynamicBox_MouseUp);
				this.CurrentBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DynamicBox_MouseMove);
				this.CurrentBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DynamicBox_MouseDown);
				this.CurrentBox.BorderStyle = BorderStyle.FixedSingle;
				this.CurrentBox.Show();
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Ends drawing. A box narrower or lower than 11 pixels is discarded, for example 10 by 40,
		/// while 11 by 11 is kept and saved. The item groups are then enabled only if the working
		/// area still holds any item.
		/// </summary>
		public void WorkingArea_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if(this.CurrentBox.Height < 11 || this.CurrentBox.Width < 11)
				{
					this.CurrentBox.Dispose();
					// Controls[0] is read after Dispose has removed the stub, when another item
					// exists on the working area.
					if (pbWorkingArea.Controls.Count > 0)
					{
						this.CurrentBox =  (PictureBox)pbWorkingArea.Controls[0];
						this.CurrentBox.BorderStyle = BorderStyle.FixedSingle;
						ShowItemInfo();
					}
				}
				else
				{
					// InsertDB must run first, because ShowItemInfo looks the item up by the Tag
					// that InsertDB sets.
					InsertDB();
					ShowItemInfo();
				}
				if (this.pbWorkingArea.Controls.Count > 0)
				{
					ItemControlEnadled(true);
				}
				else
				{
					ItemControlEnadled(false);
					
				}
				// Cleared only after InsertDB, which writes nothing unless this flag is set.
				this.IsMouseDown = false;
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}


		/// <summary>
		/// Selects the pressed item when it is not already selected and starts a drag. Mouse
		/// coordinates here are relative to the item itself, not to the working area.
		/// </summary>
		public void DynamicBox_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if(sender!=this.CurrentBox)
				{
					this.CurrentBox.BorderStyle = BorderStyle.None;
					this.CurrentBox = (PictureBox)sender;
					this.CurrentBox.BorderStyle = BorderStyle.FixedSingle;
					this.CurrentBox.Focus();
					ShowItemInfo();
				}
				this.IsDynamicMouseDown = true;
			
				// DynamicBox_MouseMove measures how far the pointer has moved from this stored
				// point and shifts the item by that amount.
				this.CurrentX = e.X - 1;
				this.CurrentY = e.Y - 1;
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Drags the selected item: adding the pointer's travel to Location keeps the grab point
		/// under the pointer. If the new place would leave the area, the item is instead pushed
		/// against the edge named by LastDirection.
		/// </summary>
		public void DynamicBox_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				if (this.IsDynamicMouseDown == true)
				{
					Point NewPoint = new Point(this.CurrentBox.Location.X + (e.X-this.CurrentX), this.CurrentBox.Location.Y + (e.Y-this.CurrentY));
					// The far corner is tested first and && skips the second test when it fails,
					// so LastDirection always reflects the first check that failed.
					if(IsInWorkingArea(NewPoint.X + this.CurrentBox.Width, NewPoint.Y + this.CurrentBox.Height) && IsInWorkingArea(NewPoint))
					{
						this.CurrentBox.Location = NewPoint;
						Application.DoEvents();
					}
					else
					{
						NewPoint = this.CurrentBox.Location;
						switch(this.LastDirection)
						{
							case Direction.Left:
								NewPoint.X = 0;
								this.CurrentBox.Location = NewPoint;
								break;
							case Direction.Up:
								NewPoint.Y = 0;
								this.CurrentBox.Location = NewPoint;
								break;
							case Direction.Right:
								// For a 40-pixel-wide item crossing the right edge, X becomes 239
								// - 40 = 199.
								NewPoint.X = 239 - this.CurrentBox.Width;
								this.CurrentBox.Location = NewPoint;
								break;
							case Direction.Down:
								NewPoint.Y = 267 - this.CurrentBox.Height;
								this.CurrentBox.Location = NewPoint;
								break;
						}
						Application.DoEvents();
					}
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}


		/// <summary>
		/// Ends a drag, saves the item's position and size and refreshes the fields. A press
		/// without movement also saves, writing unchanged values.
		/// </summary>
		public void DynamicBox_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				this.IsDynamicMouseDown = false;
				UpdateDB();
				ShowItemInfo();
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		public void DynamicBox_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Grows the box being drawn, as long as the mouse button is still down from
		/// WorkingArea_MouseDown.
		/// </summary>
		public void WorkingArea_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				if (this.IsMouseDown == true)
				{
					// The pointer position is passed as a size relative to the box origin, so the
					// box only grows right and down; its far corner stops at the area's right and
					// bottom edges, 239 and 267.
					if(IsInWorkingArea(e.X - this.CurrentBox.Location.X,e.Y - this.CurrentBox.Location.Y))
					{
						// The current lower-right corner is also checked.
						if(IsInWorkingArea(this.CurrentBox.Location.X + this.CurrentBox.Width, this.CurrentBox.Location.Y + this.CurrentBox.Height))
						{
							// Box at 200,100 with the pointer at 260,150: the size test sees 60,50
							// and passes, width becomes min(260,239) - 200 = 39 and height becomes
							// 150 - 100 = 50.
							this.CurrentBox.Width = (Math.Min(e.X, 239) - this.CurrentBox.Location.X);
							this.CurrentBox.Height = (Math.Min(e.Y, 267) - this.CurrentBox.Location.Y);
							Application.DoEvents();
						}
					}
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		#endregion


		#region ItemsManipulation

		/// <summary>
		/// Moves the item one pixel left and saves it. Only the top-left corner is checked, since
		/// moving left cannot cross the other edges; at X = 0 the click does nothing.
		/// </summary>
		public void MoveLeft_Click(object sender, System.EventArgs e)
		{
			try
			{
				Point NewPoint = new Point(this.CurrentBox.Location.X - 1, this.CurrentBox.Location.Y );
				if(IsInWorkingArea(NewPoint))
				{
					this.CurrentBox.Location = NewPoint;
					UpdateDB();
					ShowItemInfo();
					Application.DoEvents();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}

		}


		/// <summary>
		/// Moves one pixel right if the new bottom-right corner stays inside. A 40-wide item at X =
		/// 199 is refused, because 240 is greater than 239.
		/// </summary>
		public void MoveRight_Click(object sender, System.EventArgs e)
		{
			try
			{
				Point NewPoint = new Point(this.CurrentBox.Location.X + 1, this.CurrentBox.Location.Y );
				if(IsInWorkingArea(NewPoint.X + this.CurrentBox.Width, NewPoint.Y + this.CurrentBox.Height))
				{
					this.CurrentBox.Location = NewPoint;
					UpdateDB();
					ShowItemInfo();
					Application.DoEvents();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}
		/// <summary>
		/// Moves one pixel up, checking only the top-left corner; at Y = 0 nothing happens.
		/// </summary>
		public void MoveUp_Click(object sender, System.EventArgs e)
		{
			try
			{
				Point NewPoint = new Point(this.CurrentBox.Location.X , this.CurrentBox.Location.Y - 1);
				if(IsInWorkingArea(NewPoint))
				{
					this.CurrentBox.Location = NewPoint;
					UpdateDB();
					ShowItemInfo();
					Application.DoEvents();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Moves one pixel down if the new bottom-right corner stays inside; a 67-high item at Y =
		/// 200 cannot go lower.
		/// </summary>
		public void MoveDown_Click(object sender, System.EventArgs e)
		{
			try
			{
				Point NewPoint = new Point(this.CurrentBox.Location.X , this.CurrentBox.Location.Y + 1);
				if(IsInWorkingArea(NewPoint.X + this.CurrentBox.Width, NewPoint.Y + this.CurrentBox.Height))
				{
					this.CurrentBox.Location = NewPoint;
					UpdateDB();
					ShowItemInfo();
					Application.DoEvents();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		private bool IsInWorkingArea(Point CurrentPoint)
		{
			return IsInWorkingArea(CurrentPoint.X,CurrentPoint.Y);
		}

		/// <summary>
		/// Bounds are inclusive, 0 to 239 across and 0 to 267 down, in working-area coordinates.
		/// </summary>
		private bool IsInWorkingArea(int CurrentXPoint,int CurrentYPoint)
		{
			try
			{
				// A passing check resets LastDirection, so the snap in DynamicBox_MouseMove only
				// acts on the result of the check that just failed.
				if(CurrentXPoint <= 239 && CurrentYPoint <= 267 && CurrentXPoint >= 0 && CurrentYPoint >= 0)
				{
					LastDirection = Direction.None;
					return true;
				}
				else
				{
					// When several bounds are crossed, Right wins over Down, Down over Left and
					// Left over Up; for example 250,-5 records Right.
					if (CurrentXPoint > 239 )
					{
						LastDirection = Direction.Right;
					}
					else if (CurrentYPoint > 267 )
					{
						LastDirection = Direction.Down;
					}
					else if (CurrentXPoint < 0 )
					{
						LastDirection = Direction.Left;
					}
					else if (CurrentYPoint < 0 )
					{
						LastDirection = Direction.Up;
					}
					return false;
				}
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return false;
			}
		}
		#endregion

		#region Database

		/// <summary>
		/// Saves a freshly drawn box as a new item of the theme selected in cbItemType. It is
		/// visible, has order 0, the virtual-key function type and an empty function value. The
		/// returned id replaces the provisional Tag.
		/// </summary>
		private void InsertDB()
		{
			try
			{
				if(this.IsMouseDown)
				{
					// The count already includes the new box, so the first item on an empty area
					// is named NewItem1. With no theme selected, SelectedValue is null, so the
					// call throws, the error is logged and the provisional Tag stays.
					this.CurrentBox.Tag = DBWriteClass.InsertItem("NewItem" + this.pbWorkingArea.Controls.Count.ToString() , (Bitmap)this.CurrentBox.Image,new Guid(cbItemType.SelectedValue.ToString()),new Guid(FUNCTIONTYPE_VIRTUALKEY),"",true,0,this.CurrentBox.Location.X, this.CurrentBox.Location.Y,this.CurrentBox.Width,this.CurrentBox.Height).ToString();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}

		}

		/// <summary>
		/// Writes only position and size; name, picture, function and visibility are saved by
		/// btnApply_Click.
		/// </summary>
		private void UpdateDB()
		{
			try
			{
				DBWriteClass.UpdateItem(new Guid(this.CurrentBox.Tag.ToString()), this.CurrentBox.Location.X, this.CurrentBox.Location.Y,this.CurrentBox.Width,this.CurrentBox.Height);
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}


		/// <summary>
		/// Replaces the item's picture on screen only. The edItemName_TextChanged call enables
		/// Apply, and the picture reaches the database when Apply is clicked.
		/// </summary>
		private void bntItemPicture_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(this.fdPicture.ShowDialog()==System.Windows.Forms.DialogResult.OK)
				{
					this.CurrentBox.Image = new Bitmap (this.fdPicture.FileName);

					edItemName_TextChanged(sender, e);
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Opens the virtual key dialog modally and, however it was closed, takes its edVkey text
		/// as both the shown and the stored function value.
		/// </summary>
		private void rbKey_Click(object sender, System.EventArgs e)
		{
			try
			{
				ItemVirtualKey VirtualKey = new ItemVirtualKey();
				VirtualKey.ShowDialog();
				this.edSelectedFunction.Text = VirtualKey.edVkey.Text;
				this.HiddenFunctionValue = VirtualKey.edVkey.Text;
				VirtualKey.Dispose();
				edItemName_TextChanged(sender, e);
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Same flow as rbKey_Click, using the shortcut dialog's edShortcut text.
		/// </summary>
		private void rbShortcut_Click(object sender, System.EventArgs e)
		{
			try
			{
				ItemShortcut NewItemShortCut = new ItemShortcut();
				NewItemShortCut.ShowDialog();
				this.edSelectedFunction.Text = NewItemShortCut.edShortcut.Text;
				this.HiddenFunctionValue = NewItemShortCut.edShortcut.Text;
				NewItemShortCut.Dispose();
				edItemName_TextChanged(sender, e);
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}
		/// <summary>
		/// Binds the dialog's list to all themes. The chosen name is shown, while its id goes into
		/// HiddenFunctionValue; ShowItemInfo later turns that id back into a name.
		/// </summary>
		private void rbTheme_Click(object sender, System.EventArgs e)
		{
			try
			{
				ItemTheme NewItemTheme = new ItemTheme();
				NewItemTheme.cbItemTheme.DataSource = DBWriteClass.GetItemTypes();
				NewItemTheme.cbItemTheme.DisplayMember = ROW_ITEMTYPENAME;
				NewItemTheme.cbItemTheme.ValueMember = ROW_ITEMTYPE;
				NewItemTheme.ShowDialog();
				this.edSelectedFunction.Text = NewItemTheme.cbItemTheme.Text;
				this.HiddenFunctionValue = NewItemTheme.cbItemTheme.SelectedValue.ToString();
				NewItemTheme.Dispose();
				edItemName_TextChanged(sender, e);
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Inserts a theme only when the dialog reports success, then rebinds the list, which
		/// selects the first theme.
		/// </summary>
		private void btnNewTheme_Click(object sender, System.EventArgs e)
		{
			try
			{
				NewTheme NewItemTheme = new NewTheme();
				NewItemTheme.ShowDialog();
				if(NewItemTheme.ThemeDialogResult)
				{
					DBWriteClass.InserItemType(NewItemTheme.edThemeName.Text);
					RefreshThemeList();
				}
				NewItemTheme.Dispose();
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		private void RefreshThemeList()
		{
			try
			{
				// The handler is detached while rebinding because setting DataSource changes the
				// selection; the first theme is then selected with it attached, so the area shows that theme.
				cbItemType.SelectedIndexChanged -= new System.EventHandler(this.cbItemType_SelectedIndexChanged);
				cbItemType.DataSource = DBWriteClass.GetItemTypes();
				cbItemType.DisplayMember = ROW_ITEMTYPENAME;
				cbItemType.ValueMember = ROW_ITEMTYPE;
				cbItemType.SelectedIndexChanged += new System.EventHandler(this.cbItemType_SelectedIndexChanged);
				// Edit and Delete are only usable when at least one theme exists.
				if(cbItemType.Items.Count>0)
				{
					cbItemType.SelectedIndex = 0;
					this.btnEditTheme.Enabled = true;
					this.btnDeleteTheme.Enabled = true;
				}
				else
				{
					this.btnEditTheme.Enabled = false;
					this.btnDeleteTheme.Enabled = false;
				}

			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}
		/// <summary>
		/// Renames the theme selected in cbItemType by its id, pre-filling the dialog with the
		/// current name.
		/// </summary>
		private void btnEditTheme_Click(object sender, System.EventArgs e)
		{
			try
			{
				NewTheme NewItemTheme = new NewTheme();
				NewItemTheme.Text = "Edit Theme";
				NewItemTheme.edThemeName.Text = this.cbItemType.Text;
				NewItemTheme.ShowDialog();
				if(NewItemTheme.ThemeDialogResult)
				{
					DBWriteClass.UpdateItemType(new Guid(cbItemType.SelectedValue.ToString()),NewItemTheme.edThemeName.Text);
					RefreshThemeList();
				}
				NewItemTheme.Dispose();
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Deletes the selected theme after confirmation, then rebinds the list and rebuilds the
		/// working area.
		/// </summary>
		private void btnDeleteTheme_Click(object sender, System.EventArgs e)
		{
			try
			{
				DialogResult Result = MessageBox.Show("Delete Theme?","Delete", 
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);
				if(Result == DialogResult.OK)
				{
					DBWriteClass.DeleteItemType(new Guid(cbItemType.SelectedValue.ToString()));
					RefreshThemeList();
					// Called directly so the area is rebuilt even when rebinding raises no
					// selection change, for example when no themes remain.
					BuildTheme();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Rebuilds the editable view of the theme selected in cbItemType. It removes all items,
		/// creates one box with drag handlers per stored row, then selects the item at index 0 and
		/// shows its details. With no theme or no items, the item groups are disabled.
		/// </summary>
		private void BuildTheme()
		{
			try
			{
				// Disposing a child removes it from Controls, so the count drops each pass and the
				// loop ends.
				while(this.pbWorkingArea.Controls.Count > 0)
				{
					this.pbWorkingArea.Controls[0].Dispose();
				}
				if(cbItemType.Items.Count>0)
				{
					DataTable ItemsTable = DBWriteClass.GetItemsbyItemType(new Guid(cbItemType.SelectedValue.ToString()));
					foreach(DataRow ItemRow in ItemsTable.Rows)
					{
						this.CurrentBox = new System.Windows.Forms.PictureBox();	
						this.CurrentBox.Parent = this.pbWorkingArea;
						// Unboxing with (int) needs integer columns; a DBNull or another type
						// throws and stops the rest of the rows, which is logged.
						Point NewPoint = new Point((int)ItemRow[ROW_STARTX], (int)ItemRow[ROW_STARTY]);
						this.CurrentBox.Location = NewPoint;
						this.CurrentBox.Width = (int)ItemRow[ROW_WIDTH];
						this.CurrentBox.Height = (int)ItemRow[ROW_HIGTHT];
						this.CurrentBox.BackColor = System.Drawing.Color.LightGray;
						if(ItemRow[ROW_PICTURE]!=System.DBNull.Value)
							this.CurrentBox.Image = ToBitmap((byte[])ItemRow[ROW_PICTURE]);

						this.CurrentBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
						this.CurrentBox.Tag = ItemRow[ROW_ITEMID];
						this.CurrentBox.Click += new System.EventHandler(this.DynamicBox_Click);
						this.CurrentBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DynamicBox_MouseUp);
						this.CurrentBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DynamicBox_MouseMove);
						this.CurrentBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DynamicBox_MouseDown);
						this.CurrentBox.BorderStyle = BorderStyle.None;
						this.CurrentBox.Show();
					}

					// The loop leaves CurrentBox on the last row's box; the selection is moved to
					// the item at index 0 here.
					if (this.pbWorkingArea.Controls.Count > 0)
					{
						this.CurrentBox = (PictureBox)this.pbWorkingArea.Controls[0];
						this.CurrentBox.BorderStyle = BorderStyle.FixedSingle;
						ItemControlEnadled(true);
						ShowItemInfo();
					}
					else
					{
						ItemControlEnadled(false);
					}
				}
				else
				{
					ItemControlEnadled(false);
				}
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Read-only preview used on tab 0: the same rows, but without drag handlers, background
		/// colour or selection border, and the item groups are not touched. An empty id just clears
		/// the area. CurrentBox is left on the last box created.
		/// </summary>
		private void BuildTheme(Guid ThemeID)
		{
			try
			{
				while(this.pbWorkingArea.Controls.Count > 0)
				{
					this.pbWorkingArea.Controls[0].Dispose();
				}
				if(ThemeID != Guid.Empty)
				{
					DataTable ItemsTable = DBWriteClass.GetItemsbyItemType(ThemeID);
					foreach(DataRow ItemRow in ItemsTable.Rows)
					{
						this.CurrentBox = new System.Windows.Forms.PictureBox();	
						this.CurrentBox.Parent = this.pbWorkingArea;
						Point NewPoint = new Point((int)ItemRow[ROW_STARTX], (int)ItemRow[ROW_STARTY]);
						this.CurrentBox.Location = NewPoint;
						this.CurrentBox.Width = (int)ItemRow[ROW_WIDTH];
						this.CurrentBox.Height = (int)ItemRow[ROW_HIGTHT];
						if(ItemRow[ROW_PICTURE]!=System.DBNull.Value)
							this.CurrentBox.Image = ToBitmap((byte[])ItemRow[ROW_PICTURE]);

						this.CurrentBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
						this.CurrentBox.Tag = ItemRow[ROW_ITEMID];
						this.CurrentBox.Click += new System.EventHandler(this.DynamicBox_Click);
						this.CurrentBox.BorderStyle = BorderStyle.None;
						this.CurrentBox.Show();
					}
				}
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}



		#endregion


		/// <summary>
		/// Enables or disables the item info and navigation groups together.
		/// </summary>
		private void ItemControlEnadled(bool IsEnabled)
		{
			try
			{
				gbItemInfo.Enabled = IsEnabled;
				gbItemNavigation.Enabled = IsEnabled;
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Decodes stored image bytes; on failure it logs and returns null, so callers end up with
		/// no picture instead of an exception.
		/// </summary>
		private Bitmap ToBitmap(byte [] PictureData)
		{
			try
			{
				// The stream stays open, as a Bitmap built from a stream needs it for the image's
				// lifetime.
				MemoryStream ByteStream = new MemoryStream(PictureData);
				return new Bitmap(ByteStream);
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return(null);
			}
		}

		/// <summary>
		/// Runs on clicks on the tab control and once from the constructor. It clears the wallpaper
		/// image and detaches the drawing handlers, then loads the view for the selected tab.
		/// </summary>
		private void MainTabControl_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Removing a handler that is not attached does nothing, so detaching first keeps
				// repeated clicks on tab 1 from attaching the handlers twice.
				this.pbWorkingArea.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.WorkingArea_MouseUp);
				this.pbWorkingArea.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.WorkingArea_MouseMove);
				this.pbWorkingArea.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.WorkingArea_MouseDown);
				this.pbWorkingArea.Image = null;
				if(this.MainTabControl.SelectedIndex == 0)
				{
					StartCurrentConfiguration();
				}
				else if(this.MainTabControl.SelectedIndex == 1)
				{
					// Drawing on the working area is possible only on tab 1.
					this.pbWorkingArea.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WorkingArea_MouseUp);
					this.pbWorkingArea.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WorkingArea_MouseMove);
					this.pbWorkingArea.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WorkingArea_MouseDown);
					RefreshThemeList();
					BuildTheme();
				}
				else if(this.MainTabControl.SelectedIndex == 2)
				{
					StartWallpaper();
				}
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Choosing another theme rebuilds the working area with that theme's items.
		/// </summary>
		private void cbItemType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				BuildTheme();
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Loads the selected item's row by its Tag and fills the item fields and radio buttons. If
		/// no row is found, only Apply is reset. If the function type matches none of the three
		/// ids, the previously checked radio stays checked.
		/// </summary>
		private void ShowItemInfo()
		{
			try
			{
				DataTable ItemInfo = DBWriteClass.GetItems(new Guid(this.CurrentBox.Tag.ToString()));
				if(ItemInfo.Rows.Count>0)
				{
					this.edItemName.Text = ItemInfo.Rows[0][ROW_ITEMNAME].ToString();
					this.cbItemVisible.Checked = (bool)ItemInfo.Rows[0][ROW_VISIBLE];
					if(new Guid(ItemInfo.Rows[0][ROW_FUNCTIONTYPE].ToString()) == new Guid(FUNCTIONTYPE_EXECUTE))
						this.rbShortcut.Checked = true;
					else if(new Guid(ItemInfo.Rows[0][ROW_FUNCTIONTYPE].ToString()) == new Guid(FUNCTIONTYPE_VIRTUALKEY))
						this.rbKey.Checked = true;
					else if(new Guid(ItemInfo.Rows[0][ROW_FUNCTIONTYPE].ToString()) == new Guid(FUNCTIONTYPE_TEMPLATE))
						this.rbTheme.Checked = true;

					HiddenFunctionValue = ItemInfo.Rows[0][ROW_FUNCTION].ToString();

					// A theme id that finds no theme makes Rows[0] throw; that is logged and the
					// position and size fields are left as they were.
					if(rbTheme.Checked)
					{
						DataTable ThemeInfo = DBWriteClass.GetItemTypes(new System.Guid(ItemInfo.Rows[0][ROW_FUNCTION].ToString()));
						this.edSelectedFunction.Text = ThemeInfo.Rows[0][ROW_ITEMTYPENAME].ToString();

					}
					else
					{
						this.edSelectedFunction.Text = ItemInfo.Rows[0][ROW_FUNCTION].ToString();
					}

					// Detached while filling, because those handlers call ShowItemInfo again and
					// would act on half-updated pairs, such as a new X with the old Y.
					this.edPositionX.TextChanged -= new System.EventHandler(this.edPositionX_TextChanged);
					this.edPositionY.TextChanged -= new System.EventHandler(this.edPositionX_TextChanged);
					this.edSizeH.TextChanged -= new System.EventHandler(this.edSizeW_TextChanged);
					this.edSizeW.TextChanged -= new System.EventHandler(this.edSizeW_TextChanged);

					this.edPositionX.Text = this.CurrentBox.Location.X.ToString();
					this.edPositionY.Text = this.CurrentBox.Location.Y.ToString();
					this.edSizeH.Text = this.CurrentBox.Height.ToString();
					this.edSizeW.Text = this.CurrentBox.Width.ToString();

					this.edPositionX.TextChanged += new System.EventHandler(this.edPositionX_TextChanged);
					this.edPositionY.TextChanged += new System.EventHandler(this.edPositionX_TextChanged);
					this.edSizeH.TextChanged += new System.EventHandler(this.edSizeW_TextChanged);
					this.edSizeW.TextChanged += new System.EventHandler(this.edSizeW_TextChanged);
					
				}
				// The fields now match the stored item, so nothing is pending.
				this.btnApply.Enabled = false;
				this.btnApply.BackColor = System.Drawing.Color.LightGray; 
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Shared change hook, also called by the visible box, the picture button and the function
		/// dialogs. Apply is enabled only while the name is not empty, and MistyRose marks pending
		/// changes.
		/// </summary>
		private void edItemName_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				this.btnApply.Enabled = (this.edItemName.Text != "");
				if(this.btnApply.Enabled)
					this.btnApply.BackColor = System.Drawing.Color.MistyRose; 
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Saves every field of the selected item, using the function type of the checked radio and
		/// the theme selected in cbItemType. Apply is disabled first, so it stays disabled even if
		/// the save throws.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.btnApply.BackColor = System.Drawing.Color.LightGray; 
				this.btnApply.Enabled = false;
				Guid FunctionTypeID = new Guid();
				if(this.rbShortcut.Checked)
					FunctionTypeID = new Guid(FUNCTIONTYPE_EXECUTE);
				else if(this.rbKey.Checked)
					FunctionTypeID = new Guid(FUNCTIONTYPE_VIRTUALKEY);
				else if(this.rbTheme.Checked)
					FunctionTypeID = new Guid(FUNCTIONTYPE_TEMPLATE);

				DBWriteClass.UpdateItem( new Guid(this.CurrentBox.Tag.ToString()) , 
					this.edItemName.Text, 
					(Bitmap)this.CurrentBox.Image, 
					new Guid(cbItemType.SelectedValue.ToString()),
					FunctionTypeID,
					HiddenFunctionValue,
					cbItemVisible.Checked,
					0, 
					this.CurrentBox.Location.X, 
					this.CurrentBox.Location.Y,
					this.CurrentBox.Width,
					this.CurrentBox.Height);
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Deletes the selected item after confirmation and rebuilds the theme, which selects the
		/// item at index 0 if any remain.
		/// </summary>
		private void btnDeleteItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				DialogResult Result = MessageBox.Show("Delete Item?","Delete", 
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);
				if(Result == DialogResult.OK)
				{
					DBWriteClass.DeleteItem(new Guid(this.CurrentBox.Tag.ToString()));
					BuildTheme();
					if(this.pbWorkingArea.Controls.Count == 0)
					{
						ItemControlEnadled(false);
					}
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// The "-" button above the arrows lowers height by one, but never below 10: at height 10
		/// the test 9 &gt; 9 fails and nothing changes.
		/// </summary>
		private void btnZiseUp_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(this.CurrentBox.Height - 1 > 9 && this.CurrentBox.Width > 9)
				{
					this.CurrentBox.Height = this.CurrentBox.Height - 1;
					UpdateDB();
					ShowItemInfo();
					Application.DoEvents();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Raises height by one if the new bottom edge stays inside; at Y 200 with height 67 the
		/// edge would be 268 and the click is refused.
		/// </summary>
		private void btnZixeDown_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(IsInWorkingArea(this.CurrentBox.Location.X + this.CurrentBox.Width, this.CurrentBox.Location.Y + this.CurrentBox.Height + 1))
				{
					this.CurrentBox.Height = this.CurrentBox.Height + 1;
					UpdateDB();
					ShowItemInfo();
					Application.DoEvents();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Narrows the item by one pixel, keeping width at least 10.
		/// </summary>
		private void btnSizeLeft_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(this.CurrentBox.Height > 9 && this.CurrentBox.Width - 1 > 9)
				{
					this.CurrentBox.Width = this.CurrentBox.Width - 1;
					UpdateDB();
					ShowItemInfo();
					Application.DoEvents();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Widens the item by one pixel if the new right edge stays at or below 239.
		/// </summary>
		private void btnSizeRight_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(IsInWorkingArea(this.CurrentBox.Location.X + this.CurrentBox.Width + 1, this.CurrentBox.Location.Y + this.CurrentBox.Height))
				{
					this.CurrentBox.Width = this.CurrentBox.Width + 1;
					UpdateDB();
					ShowItemInfo();
					Application.DoEvents();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Shared by the X and Y boxes. When both hold numbers and the item, with the size typed in
		/// the size boxes, fits, it moves there and is saved. Otherwise ShowItemInfo refills the
		/// fields, so clearing a box refills it at once; for a 40-wide item, X = 210 is undone
		/// because 250 exceeds 239.
		/// </summary>
		private void edPositionX_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(Information.IsNumeric(this.edPositionX.Text) && Information.IsNumeric(this.edPositionY.Text))
				{
					Point NewPoint = new Point(Convert.ToInt32(this.edPositionX.Text), Convert.ToInt32(this.edPositionY.Text));
					if(IsInWorkingArea(NewPoint) && IsInWorkingArea(NewPoint.X+Convert.ToInt32(this.edSizeW.Text),NewPoint.Y+Convert.ToInt32(this.edSizeH.Text)))
					{
						this.CurrentBox.Location = NewPoint;
						UpdateDB();
						ShowItemInfo();
						Application.DoEvents();
					}
					else
						ShowItemInfo();
				}
				else
					ShowItemInfo();
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Shared by the width and height boxes. A size that fits and is at least 10 each way is
		/// applied and saved. A size that leaves the area, or text that is not numeric, refills the
		/// fields. A fitting size of 9 or less leaves the typed text and changes nothing.
		/// </summary>
		private void edSizeW_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(Information.IsNumeric(this.edSizeH.Text) && Information.IsNumeric(this.edSizeW.Text) )
				{
					if(IsInWorkingArea(this.CurrentBox.Location.X + Convert.ToInt32(this.edSizeW.Text),this.CurrentBox.Location.Y + Convert.ToInt32(this.edSizeH.Text)))
					{
						if(Convert.ToInt32(this.edSizeH.Text)>9 && Convert.ToInt32(this.edSizeW.Text) > 9)
						{
							this.CurrentBox.Width = Convert.ToInt32(this.edSizeW.Text);
							this.CurrentBox.Height = Convert.ToInt32(this.edSizeH.Text);
							UpdateDB();
							ShowItemInfo();
							Application.DoEvents();
						}
					}
					else
						ShowItemInfo();
				}
				else
					ShowItemInfo();
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Fills the wallpaper list from the database, selects the first entry and shows its
		/// picture on the working area. Delete is enabled only when a wallpaper exists.
		/// </summary>
		private void StartWallpaper()
		{
			try
			{
				while(this.pbWorkingArea.Controls.Count > 0)
				{
					this.pbWorkingArea.Controls[0].Dispose();
				}
				DataTable WallpapersTable = DBWriteClass.GetSkins();
				if(WallpapersTable.Rows.Count>0)
				{
					// Detached while binding, so setting DataSource and SelectedIndex does not
					// reload the picture twice.
					this.lbWalpaper.SelectedIndexChanged -= new System.EventHandler(this.lbWalpaper_SelectedIndexChanged);
					lbWalpaper.DataSource = WallpapersTable;
					lbWalpaper.DisplayMember = ROW_SKINNAME;
					lbWalpaper.ValueMember =   ROW_SKINID;
					lbWalpaper.SelectedIndex = 0;
					DataTable CurrentWallpaper = DBWriteClass.GetSkins(new Guid(lbWalpaper.SelectedValue.ToString()));
					this.pbWorkingArea.Image = ToBitmap((byte[])CurrentWallpaper.Rows[0][ROW_PICTURE]);
					this.btnDeleteWallPaper.Enabled = true;
					this.lbWalpaper.SelectedIndexChanged += new System.EventHandler(this.lbWalpaper_SelectedIndexChanged);
					Application.DoEvents();
				}
				else
				{
					this.btnDeleteWallPaper.Enabled = false;
				}
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Deletes the selected wallpaper after confirmation and reloads the list.
		/// </summary>
		private void btnDeleteWallPaper_Click(object sender, System.EventArgs e)
		{
			try
			{
				DialogResult Result = MessageBox.Show("Delete Wallpaper?","Delete", 
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);
				if(Result == DialogResult.OK)
				{
					DBWriteClass.DeleteSkin(new Guid(lbWalpaper.SelectedValue.ToString()));
					StartWallpaper();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// The dialog result is not checked; an empty or unreadable path makes the Bitmap
		/// constructor throw, which is logged and nothing is inserted.
		/// </summary>
		private void btnAddWalpaper_Click(object sender, System.EventArgs e)
		{
			try
			{
				WallpaperPictureSelect WallpaperInfo = new WallpaperPictureSelect();
				WallpaperInfo.ShowDialog();
				string WallpaperName = WallpaperInfo.edWalpaperName.Text;
				// With no name typed, the file name is used, so a path ending in sea.jpg gives
				// sea.jpg.
				if(WallpaperInfo.edWalpaperName.Text == "")
					WallpaperName = Path.GetFileName(WallpaperInfo.edWallpaper.Text);
				DBWriteClass.InserSkin(WallpaperName, new Bitmap(WallpaperInfo.edWallpaper.Text));
				WallpaperInfo.Dispose();
				StartWallpaper();
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Reloads the chosen wallpaper by id and shows its picture.
		/// </summary>
		private void lbWalpaper_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				DataTable CurrentWallpaper = DBWriteClass.GetSkins(new Guid(lbWalpaper.SelectedValue.ToString()));
				this.pbWorkingArea.Image = ToBitmap((byte[])CurrentWallpaper.Rows[0][ROW_PICTURE]);
			}
			catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}


		/// <summary>
		/// Refills both checked lists on tab 0, with check marks taken from each row's Active
		/// column and no selection.
		/// </summary>
		private void StartCurrentConfiguration()
		{
			try
			{
				// All four handlers are detached while refilling, so rebuilding the lists writes
				// no active state and draws no preview.
				this.clbThemes.SelectedValueChanged -= new System.EventHandler(this.clbThemes_SelectedValueChanged);
				this.clbThemes.ItemCheck -= new System.Windows.Forms.ItemCheckEventHandler(this.clbThemes_ItemCheck);
				this.clbWallpaper.SelectedValueChanged -= new System.EventHandler(this.clbWallpaper_SelectedValueChanged);
				this.clbWallpaper.ItemCheck -= new System.Windows.Forms.ItemCheckEventHandler(this.clbWallpaper_ItemCheck);
				while(this.pbWorkingArea.Controls.Count > 0)
				{
					this.pbWorkingArea.Controls[0].Dispose();
				}
				DataTable ThemesTable	= DBWriteClass.GetItemTypes();
				DataTable WallpapersTable = DBWriteClass.GetSkins();
				this.clbWallpaper.Items.Clear();
				this.clbThemes.Items.Clear();
				foreach(DataRow DataRowItem in ThemesTable.Rows)
				{
					this.clbThemes.Items.Add(new ThemeInfo(DataRowItem),(bool)DataRowItem[ROW_ACTIVE]);
				}
				this.clbThemes.SelectedIndex = -1;
				foreach(DataRow DataRowItem in WallpapersTable.Rows)
				{
					this.clbWallpaper.Items.Add(new WallpaperInfo(DataRowItem),(bool)DataRowItem[ROW_ACTIVE]);
				}
				this.clbWallpaper.SelectedIndex = -1;
				this.clbThemes.SelectedValueChanged += new System.EventHandler(this.clbThemes_SelectedValueChanged);
				this.clbThemes.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbThemes_ItemCheck);
				this.clbWallpaper.SelectedValueChanged += new System.EventHandler(this.clbWallpaper_SelectedValueChanged);
				this.clbWallpaper.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbWallpaper_ItemCheck);
				Application.DoEvents();
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Previews the selected theme's items without making them editable.
		/// </summary>
		private void clbThemes_SelectedValueChanged(object sender, System.EventArgs e)
		{
			try
			{
				BuildTheme(((ThemeInfo)this.clbThemes.SelectedItem).ThemeID);
				Application.DoEvents();
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Clears any previewed items and shows the selected wallpaper's picture.
		/// </summary>
		private void clbWallpaper_SelectedValueChanged(object sender, System.EventArgs e)
		{
			try
			{
				while(this.pbWorkingArea.Controls.Count > 0)
				{
					this.pbWorkingArea.Controls[0].Dispose();
				}
				this.pbWorkingArea.Image = ToBitmap(((WallpaperInfo)this.clbWallpaper.SelectedItem).WallpaperImage);
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Keeps at most four themes active and writes the change for the selected item. ItemCheck
		/// fires before the change, so CheckedItems.Count is still the old count. With 3 checked, a
		/// fourth is saved; with 4 checked, a fifth is reverted by setting NewValue back to
		/// Unchecked.
		/// </summary>
		private void clbThemes_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			try
			{
				// Unchecking with up to four items checked passes the Count - 1 < 4 test and is
				// saved as inactive.
				if(e.NewValue == CheckState.Unchecked)
				{
					if(this.clbThemes.CheckedItems.Count - 1 < 4)
						DBWriteClass.ItemTypeActiveStateUpdate(((ThemeInfo)this.clbThemes.SelectedItem).ThemeID,false);
				}
				else if(this.clbThemes.CheckedItems.Count < 4)
				{
					DBWriteClass.ItemTypeActiveStateUpdate(((ThemeInfo)this.clbThemes.SelectedItem).ThemeID,e.NewValue == CheckState.Checked);
				}
				else
					e.NewValue = CheckState.Unchecked;
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Same rule as clbThemes_ItemCheck with a limit of one: while one wallpaper is checked,
		/// checking another is reverted, so the first must be unchecked before a new one is chosen.
		/// </summary>
		private void clbWallpaper_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			try
			{
				if(e.NewValue == CheckState.Unchecked)
				{
					if(this.clbWallpaper.CheckedItems.Count - 1 < 1)
						DBWriteClass.SkinActiveStateUpdate(((WallpaperInfo)this.clbWallpaper.SelectedItem).WallpaperID,false);
				}
				else if(this.clbWallpaper.CheckedItems.Count < 1)
				{
					DBWriteClass.SkinActiveStateUpdate(((WallpaperInfo)this.clbWallpaper.SelectedItem).WallpaperID,e.NewValue == CheckState.Checked);
				}
				else
					e.NewValue = CheckState.Unchecked;
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Exports the themes to the XML file chosen in the save dialog.
		/// </summary>
		private void btnExport_Click(object sender, System.EventArgs e)
		{
			try
			{
				if( ExportFileSave.ShowDialog() == DialogResult.OK ) 
				{
					DBWriteClass.ThemesExport(ExportFileSave.FileName);
				}
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}

		}

		/// <summary>
		/// Imports themes and wallpapers from the chosen XML file, then refills the tab 0 lists so
		/// they show the imported rows.
		/// </summary>
		private void btnImport_Click(object sender, System.EventArgs e)
		{
			try
			{
				if( ImportFileOpen.ShowDialog() == DialogResult.OK ) 
				{
					DBWriteClass.ImportThemesAndSkin(ImportFileOpen.FileName);
					StartCurrentConfiguration();
				}
			}catch(Exception ex)
			{
				ErrorLog.WriteLog(ex.Message , System.Diagnostics.EventLogEntryType.Error);
			}
		}
	}
}
