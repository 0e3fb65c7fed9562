using System;
using System.Drawing;
using System.Windows.Forms;

namespace WLCompositor
{
	/// <summary>
	/// The dialog shown at exit, after the save question: a closing message and an OK button.
	/// </summary>
	public class CloseForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbMessage;
		private System.Windows.Forms.Button btOK;

		public CloseForm()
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
			this.lbMessage = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbMessage
			// 
			this.lbMessage.Location = new System.Drawing.Point(16, 16);
			this.lbMessage.Name = "lbMessage";
			this.lbMessage.Size = new System.Drawing.Size(256, 24);
			this.lbMessage.TabIndex = 0;
			this.lbMessage.Text = "Thank you for using Wallpaper compositor.";
			this.lbMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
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
			// CloseForm
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 100);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lbMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CloseForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Wallpaper compositor";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
