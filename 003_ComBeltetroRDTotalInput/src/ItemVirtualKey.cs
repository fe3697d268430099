using System;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// Asks for the keys an item sends, as virtual key codes joined by +, e.g. (16)+(65) for Shift+A.
	/// </summary>
	public class ItemVirtualKey : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox edVkey;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOK;

		public ItemVirtualKey()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.edVkey = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "Virtual Keys";
			this.edVkey.Location = new System.Drawing.Point(96, 8);
			this.edVkey.Size = new System.Drawing.Size(200, 20);
			this.btnOK.Location = new System.Drawing.Point(220, 40);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(304, 72);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.edVkey);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Virtual Key";
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
