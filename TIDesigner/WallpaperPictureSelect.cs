using System;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// Asks for a wallpaper's name and the path of its picture file; an empty name makes
	/// TIDesigner use the file's name.
	/// </summary>
	public class WallpaperPictureSelect : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox edWalpaperName;
		public System.Windows.Forms.TextBox edWallpaper;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnOK;

		public WallpaperPictureSelect()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.edWalpaperName = new System.Windows.Forms.TextBox();
			this.edWallpaper = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "Name";
			this.edWalpaperName.Location = new System.Drawing.Point(96, 8);
			this.edWalpaperName.Size = new System.Drawing.Size(200, 20);
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.Text = "Picture File";
			this.edWallpaper.Location = new System.Drawing.Point(96, 36);
			this.edWallpaper.Size = new System.Drawing.Size(200, 20);
			this.btnOK.Location = new System.Drawing.Point(220, 68);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(304, 100);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.edWalpaperName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.edWallpaper);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Wallpaper";
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// btnOK is also the AcceptButton, so pressing Enter in either text box reaches this
			// handler and closes the form.
			this.Close();
		}
	}
}
