using System;
using System.Drawing;
using System.Windows.Forms;

namespace WLCompositor
{
	/// <summary>
	/// The About dialog: the program's name and an OK button that closes it.
	/// </summary>
	public class AbForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.Button btOK;

		public AbForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Forms designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbName = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbName
			// 
			this.lbName.Location = new System.Drawing.Point(16, 16);
			this.lbName.Name = "lbName";
			this.lbName.Size = new System.Drawing.Size(256, 24);
			this.lbName.TabIndex = 0;
			this.lbName.Text = "Wallpaper compositor";
			this.lbName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(104, 56);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(80, 28);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			// 
			// AbForm
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 100);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lbName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AbForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
