using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// About box with no control box, so the OK button is the only way to close it.
	/// </summary>
	public class AboutClass : Form
	{
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Button btnAboutOK;
		private PictureBox Logo;
		private Label label5;

		public AboutClass()
		{
			try 
			{
				//
				// Required for Windows Form Designer support
				//
				this.InitializeComponent();
				// The logo is loaded after InitializeComponent because Logo must exist first; if
				// the resource file or image is missing, the catch leaves the picture empty and
				// the form still opens.
				ResourceManager resources = new ResourceManager("ResourceLib.NetKeyboard", Assembly.LoadFrom("ResourceLib.dll"));
				Logo.Image = (Bitmap)resources.GetObject("BeltetroLogo");
			}
			catch{}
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
            Logo = new PictureBox();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            btnAboutOK = new Button();
            label5 = new Label();
            // 
            // Logo
            // 
            Logo.Location = new System.Drawing.Point(7, 0);
            Logo.Size = new System.Drawing.Size(225, 50);
            // 
            // label1
            // 
            label1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            label1.Location = new System.Drawing.Point(8, 64);
            label1.Size = new System.Drawing.Size(224, 20);
            label1.Text = "Total Input Elite Edition for Pocket PC";
            // 
            // label2
            // 
            label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            label2.Location = new System.Drawing.Point(8, 88);
            label2.Size = new System.Drawing.Size(224, 20);
            label2.Text = "Versoin 2.0.6";
            // 
            // label3
            // 
            label3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            label3.Location = new System.Drawing.Point(8, 112);
            label3.Size = new System.Drawing.Size(224, 20);
            label3.Text = "Copyright © 2003  All rights reserved";
            // 
            // label4
            // 
            label4.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            label4.Location = new System.Drawing.Point(8, 136);
            label4.Size = new System.Drawing.Size(224, 20);
            label4.Text = "Beltetro Information Technology Inc.";
            // 
            // btnAboutOK
            // 
            btnAboutOK.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Regular);
            btnAboutOK.Location = new System.Drawing.Point(80, 232);
            btnAboutOK.Text = "OK";
            btnAboutOK.Click += new System.EventHandler(this.btnAboutOK_Click);
            // 
            // label5
            // 
            label5.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            label5.Location = new System.Drawing.Point(8, 160);
            label5.Size = new System.Drawing.Size(224, 16);
            label5.Text = "www.beltetro.com";
            // 
            // AboutClass
            // 
            this.ControlBox = false;
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnAboutOK);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Logo);
            this.Text = "About";

        }
		#endregion

		private void btnAboutOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				base.Close();
			}
			catch{}
		}
	}
}
