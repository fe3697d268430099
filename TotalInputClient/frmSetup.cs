using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Com.Beltetro.RD.TotalInput;

namespace Com.Beltetro.RD.TotalInput
{
	public class frmSetup : Form
	{
		private MainMenu mainMenu1;
		private Label PortError;
		private Label label2;
		private Label label1;
		public TextBox EdServerPort;
		public TextBox EdServerName;
		private Button Cancel;
		private Button Ok;
		private PictureBox OptionsLogo;
		public ComboBox cbProtocol;
		public CheckBox cbSounds;
		public Label labelProtocol;
		private Label label3;
		private Label lbPDAIP;
        private InputPanel inputPanel1;
		public CheckBox cbAnimation;
		private ClientX250Intelect IntelectClass;

		/// <summary>
		/// Options dialog: settings are read from the settings file on open and written back only
		/// when OK is pressed.
		/// </summary>
		public frmSetup(SocketClientPDA SocketVar)
		{
			this.IntelectClass = new ClientX250Intelect();

			InitializeComponent();			
			// Must run before the fields below are filled from the loaded settings.
			IntelectClass.ReadIniFile();
			ResourceManager resources = new ResourceManager("ResourceLib.NetKeyboard", Assembly.LoadFrom("ResourceLib.dll"));
			OptionsLogo.Image = (Bitmap)resources.GetObject("BeltetroLogo");
            inputPanel1.Enabled = true;

			EdServerName.Text = IntelectClass.ServerName;
			EdServerPort.Text = IntelectClass.ServerPort.ToString();

			// Protocols are saved and restored by list position, so changing this order changes
			// which protocol a stored setting selects.
			cbProtocol.Items.Add(ProtocolType.Ggp.ToString());
			cbProtocol.Items.Add(ProtocolType.Icmp.ToString());
			cbProtocol.Items.Add(ProtocolType.Idp.ToString());
			cbProtocol.Items.Add(ProtocolType.Igmp.ToString());
			cbProtocol.Items.Add(ProtocolType.IP.ToString());
			cbProtocol.Items.Add(ProtocolType.Ipx.ToString());
			cbProtocol.Items.Add(ProtocolType.ND.ToString());
			cbProtocol.Items.Add(ProtocolType.Pup.ToString());
			cbProtocol.Items.Add(ProtocolType.Raw.ToString());
			cbProtocol.Items.Add(ProtocolType.Spx.ToString());
			cbProtocol.Items.Add(ProtocolType.SpxII.ToString());
			cbProtocol.Items.Add(ProtocolType.Tcp.ToString());
			cbProtocol.Items.Add(ProtocolType.Udp.ToString());

			cbSounds.Checked = IntelectClass.IsSound;
			cbAnimation.Checked = IntelectClass.IsAnimation;
			// Set only after the items are added, since an index on an empty list is out of range.
			cbProtocol.SelectedIndex = IntelectClass.GetProtocolIndex(IntelectClass.ServerProtocol);
			cbProtocol.Visible = IntelectClass.ShowProtocol;
			labelProtocol.Visible = IntelectClass.ShowProtocol;
			// Shows only the first address the device's host name resolves to.
			lbPDAIP.Text = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new MainMenu();
			this.PortError = new Label();
			this.label2 = new Label();
			this.label1 = new Label();
			this.EdServerPort = new TextBox();
			this.EdServerName = new TextBox();
			this.Cancel = new Button();
			this.Ok = new Button();
			this.OptionsLogo = new PictureBox();
			this.cbProtocol = new ComboBox();
			this.labelProtocol = new Label();
			this.cbSounds = new CheckBox();
			this.label3 = new Label();
			this.lbPDAIP = new Label();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.cbAnimation = new System.Windows.Forms.CheckBox();
			// 
			// PortError
			// 
			this.PortError.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.PortError.ForeColor = Color.Red;
			this.PortError.Location = new System.Drawing.Point(126, 111);
			this.PortError.Size = new System.Drawing.Size(112, 27);
			this.PortError.Text = "(Please enter a correct port number)";
			this.PortError.Visible = false;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(12, 96);
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.Text = "Port Number";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(12, 56);
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.Text = "Server Name";
			// 
			// EdServerPort
			// 
			this.EdServerPort.Location = new System.Drawing.Point(12, 112);
			this.EdServerPort.MaxLength = 5;
			this.EdServerPort.Size = new System.Drawing.Size(111, 22);
			this.EdServerPort.Text = "";
			this.EdServerPort.GotFocus += new System.EventHandler(this.EdServerPort_GotFocus);
			this.EdServerPort.TextChanged += new System.EventHandler(this.EdServerPort_TextChanged);
			// 
			// EdServerName
			// 
			this.EdServerName.Location = new System.Drawing.Point(12, 72);
			this.EdServerName.MaxLength = 20;
			this.EdServerName.Size = new System.Drawing.Size(111, 22);
			this.EdServerName.Text = "";
			// 
			// Cancel
			// 
			this.Cancel.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Regular);
			this.Cancel.Location = new System.Drawing.Point(136, 165);
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// Ok
			// 
			this.Ok.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Regular);
			this.Ok.Location = new System.Drawing.Point(12, 165);
			this.Ok.Text = "OK";
			this.Ok.Click += new System.EventHandler(this.Ok_Click);
			// 
			// OptionsLogo
			// 
			this.OptionsLogo.Location = new System.Drawing.Point(7, 0);
			this.OptionsLogo.Size = new System.Drawing.Size(225, 50);
			// 
			// cbProtocol
			// 
			this.cbProtocol.Location = new System.Drawing.Point(12, 231);
			this.cbProtocol.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// labelProtocol
			// 
			this.labelProtocol.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.labelProtocol.Location = new System.Drawing.Point(12, 216);
			this.labelProtocol.Size = new System.Drawing.Size(100, 15);
			this.labelProtocol.Text = "Protocol";
			// 
			// cbSounds
			// 
			this.cbSounds.Checked = true;
			this.cbSounds.CheckState = CheckState.Checked;
			this.cbSounds.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.cbSounds.Location = new System.Drawing.Point(12, 141);
			this.cbSounds.Text = "Sounds";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(132, 57);
			this.label3.Text = "PDA IP address";
			// 
			// lbPDAIP
			// 
			this.lbPDAIP.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Bold);
			this.lbPDAIP.Location = new System.Drawing.Point(132, 75);
			this.lbPDAIP.Text = "0.0.0.0";
			// 
			// cbAnimation
			// 
			this.cbAnimation.Checked = true;
			this.cbAnimation.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAnimation.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.cbAnimation.Location = new System.Drawing.Point(132, 141);
			this.cbAnimation.Text = "Animation";
			// 
			// frmSetup
			// 
			this.ClientSize = new System.Drawing.Size(240, 274);
			this.ControlBox = false;
			this.Controls.Add(this.cbAnimation);
			this.Controls.Add(this.lbPDAIP);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cbSounds);
			this.Controls.Add(this.labelProtocol);
			this.Controls.Add(this.cbProtocol);
			this.Controls.Add(this.OptionsLogo);
			this.Controls.Add(this.PortError);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.EdServerPort);
			this.Controls.Add(this.EdServerName);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.Ok);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Options";
			this.Load += new System.EventHandler(this.frmSetup_Load);
		}
		#endregion

		private void frmSetup_Load(object sender, EventArgs e)
		{
			try
			{
                EdServerName.Focus();
                EdServerName.SelectAll();
			}
			catch{}
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			try
			{
				this.inputPanel1.Enabled = false;
				base.Close();
			}
			catch{}
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			try
			{
				// If the port text does not convert, the exception skips WriteIni and Close, so
				// nothing is saved and the dialog stays open.
				IntelectClass.ServerName		= EdServerName.Text;
				IntelectClass.ServerPort		= Convert.ToInt32(EdServerPort.Text);
				IntelectClass.ServerProtocol	= IntelectClass.GetProtocol(cbProtocol.SelectedIndex);
				IntelectClass.IsSound			= cbSounds.Checked;
				IntelectClass.IsAnimation		= cbAnimation.Checked;

				IntelectClass.WriteIni();
				
				// Hides the soft input panel before the dialog closes.
				this.inputPanel1.Enabled = false;
				base.Close();
			}
			catch{}
		}

		private void EdServerPort_TextChanged(object sender, EventArgs e)
		{
			try
			{
                // Accepts any text that parses as a port number, 0 to 65535; empty text fails
                // too, which keeps OK disabled until a number is entered.
                Convert.ToUInt16(EdServerPort.Text);
				PortError.Visible = false;
				Ok.Enabled = true;
			}
			catch
			{
				// Selecting the bad entry lets the next keystroke replace it.
				EdServerPort.Select(0, EdServerPort.Text.Length); 
				PortError.Visible = true;
				Ok.Enabled = false;
			}

	}

		private void EdServerPort_GotFocus(object sender, EventArgs e)
		{
			EdServerPort.SelectAll();
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
		}
	}
}
