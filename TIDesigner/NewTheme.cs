using System;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// Asks for a theme's name, for a new theme and for renaming one. ThemeDialogResult tells
	/// whether the user closed it with OK.
	/// </summary>
	public class NewTheme : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox edThemeName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// This stays false unless OK is pressed, so closing from the title bar counts as cancel.
		/// </summary>
		private bool FThemeDialogResult = false;

		public NewTheme()
		{
			InitializeComponent();
		}

		public bool ThemeDialogResult
		{
			get{return FThemeDialogResult;}
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.edThemeName = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "Theme Name";
			this.edThemeName.Location = new System.Drawing.Point(96, 8);
			this.edThemeName.Size = new System.Drawing.Size(168, 20);
			this.edThemeName.MaxLength = 50;
			this.btnOK.Location = new System.Drawing.Point(104, 40);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Location = new System.Drawing.Point(188, 40);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(272, 72);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.edThemeName);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Theme";
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The flag is set before Close so it is ready when ShowDialog returns.
			FThemeDialogResult = true;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			FThemeDialogResult = false;
			this.Close();
		}
	}
}
