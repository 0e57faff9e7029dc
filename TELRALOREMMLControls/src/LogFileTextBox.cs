using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELRALOR.EMML.Controls
{
	/// <summary>
	/// ログファイル一つの設定欄: 出力のチェックボックス、ファイル名、接尾辞
	/// </summary>
	public class LogFileTextBox : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox enabledCheckBox;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Windows.Forms.Label suffixLabel;

		public LogFileTextBox()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.enabledCheckBox = new System.Windows.Forms.CheckBox();
			this.fileNameTextBox = new System.Windows.Forms.TextBox();
			this.suffixLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// enabledCheckBox
			this.enabledCheckBox.Dock = System.Windows.Forms.DockStyle.Left;
			this.enabledCheckBox.Name = "enabledCheckBox";
			this.enabledCheckBox.Width = 200;
			this.enabledCheckBox.TabIndex = 0;
			this.enabledCheckBox.CheckedChanged += new System.EventHandler(this.enabledCheckBox_CheckedChanged);
			// fileNameTextBox
			this.fileNameTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fileNameTextBox.Enabled = false;
			this.fileNameTextBox.Name = "fileNameTextBox";
			this.fileNameTextBox.TabIndex = 1;
			// suffixLabel
			this.suffixLabel.Dock = System.Windows.Forms.DockStyle.Right;
			this.suffixLabel.Name = "suffixLabel";
			this.suffixLabel.Width = 72;
			this.suffixLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// LogFileTextBox
			this.Controls.Add(this.fileNameTextBox);
			this.Controls.Add(this.suffixLabel);
			this.Controls.Add(this.enabledCheckBox);
			this.Name = "LogFileTextBox";
			this.Size = new System.Drawing.Size(400, 24);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// チェックボックスの文字列(例 "月別電力使用量ログ:")
		/// </summary>
		public string LogText
		{
			get { return enabledCheckBox.Text; }
			set { enabledCheckBox.Text = value; }
		}

		/// <summary>
		/// ファイル名の後ろに付く文字列(例 "-年.csv")
		/// </summary>
		public string LogSuffix
		{
			get { return suffixLabel.Text; }
			set { suffixLabel.Text = value; }
		}

		/// <summary>
		/// 入力中の設定。取得は毎回新しいインスタンスを返し、null は返さない
		/// </summary>
		public LogFileSettings LogFileSettings
		{
			get { return new LogFileSettings(fileNameTextBox.Text, enabledCheckBox.Checked); }
			set
			{
				fileNameTextBox.Text = value.FileName;
				enabledCheckBox.Checked = value.Enabled;
				fileNameTextBox.Enabled = value.Enabled;
			}
		}

		private void enabledCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			fileNameTextBox.Enabled = enabledCheckBox.Checked;
		}
	}
}
