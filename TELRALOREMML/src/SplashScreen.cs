using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// 起動中に表示するスプラッシュスクリーン。MainWindow's constructor shows it while the data
	/// loads and appends a dot to Message after each step.
	/// </summary>
	public class SplashScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label productLabel;
		private System.Windows.Forms.Label messageLabel;

		public SplashScreen()
		{
			this.productLabel = new System.Windows.Forms.Label();
			this.messageLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.productLabel.Font = new Font(this.Font.FontFamily, 14f, FontStyle.Bold);
			this.productLabel.Location = new Point(16, 24);
			this.productLabel.Size = new Size(368, 32);
			this.productLabel.Text = Application.ProductName;
			this.productLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.messageLabel.Location = new Point(16, 80);
			this.messageLabel.Size = new Size(368, 24);
			this.messageLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.BackColor = SystemColors.Window;
			this.ClientSize = new Size(400, 128);
			this.Controls.Add(this.productLabel);
			this.Controls.Add(this.messageLabel);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = Application.ProductName;
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 表示するメッセージ
		/// </summary>
		public string Message
		{
			get { return messageLabel.Text; }
			set
			{
				messageLabel.Text = value;
				messageLabel.Refresh();
			}
		}
	}
}
