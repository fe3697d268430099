using System;
using System.Windows.Forms;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// The dialog of one item function: a label, the one field that TIDesigner reads, and an OK
	/// that closes it.
	/// </summary>
	public class ItemFunctionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOK;

		/// <summary>
		/// The subclass creates the field and keeps its own typed reference, which the caller reads
		/// after the dialog closes.
		/// </summary>
		protected ItemFunctionDialog(string Title, string FieldName, System.Windows.Forms.Control Field)
		{
			InitializeComponent(Title, FieldName, Field);
		}

		private void InitializeComponent(string Title, string FieldName, System.Windows.Forms.Control Field)
		{
			this.label1 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = FieldName;
			Field.Location = new System.Drawing.Point(96, 8);
			Field.Size = new System.Drawing.Size(200, 20);
			this.btnOK.Location = new System.Drawing.Point(220, 40);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(304, 72);
			this.Controls.Add(this.label1);
			this.Controls.Add(Field);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = Title;
		}

		/// <summary>
		/// No result is recorded, so callers read the field however the dialog was closed.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
