using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// 送受信中の進捗を表示するモードレスダイアログ。The work runs on the UI thread between
	/// Show and Close, so each Val repaints the dialog at once.
	/// </summary>
	public class ProgressDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label msgLabel;
		private System.Windows.Forms.ProgressBar progressBar;

		public ProgressDialog()
		{
			this.msgLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			this.msgLabel.Location = new Point(12, 12);
			this.msgLabel.Size = new Size(336, 24);
			this.msgLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.progressBar.Location = new Point(12, 44);
			this.progressBar.Size = new Size(336, 20);
			this.ClientSize = new Size(360, 80);
			this.Controls.Add(this.msgLabel);
			this.Controls.Add(this.progressBar);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// タイトル
		/// </summary>
		public string Title
		{
			get { return this.Text; }
			set { this.Text = value; }
		}

		/// <summary>
		/// メッセージ
		/// </summary>
		public string Msg
		{
			get { return msgLabel.Text; }
			set { msgLabel.Text = value; }
		}

		public int Min
		{
			get { return progressBar.Minimum; }
			set { progressBar.Minimum = value; }
		}

		public int Max
		{
			get { return progressBar.Maximum; }
			set { progressBar.Maximum = value; }
		}

		/// <summary>
		/// 進捗。Callers count past Max (UploadWorker adds one per child after its own step), so
		/// the value is kept within Min..Max.
		/// </summary>
		public int Val
		{
			get { return progressBar.Value; }
			set
			{
				progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value));
				this.Refresh();
			}
		}
	}
}
