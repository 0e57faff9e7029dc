using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// 締日、締月の設定ダイアログ。EndDay 0 is 末日 (month end); 1 to 27 close on that day, since
	/// the period starts on EndDay+1 of a month (EMRootGroup) and day 28+1 doesn't exist in every
	/// month.
	/// </summary>
	public class EndDayDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label endDayLabel;
		private System.Windows.Forms.ComboBox endDayComboBox;
		private System.Windows.Forms.RadioButton thisMonthRadioButton;
		private System.Windows.Forms.RadioButton lastMonthRadioButton;
		private System.Windows.Forms.Panel monthPanel;
		private System.Windows.Forms.Label endMonthLabel;
		private System.Windows.Forms.ComboBox endMonthComboBox;
		private System.Windows.Forms.RadioButton thisYearRadioButton;
		private System.Windows.Forms.RadioButton lastYearRadioButton;
		private System.Windows.Forms.Panel yearPanel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public EndDayDialog()
		{
			this.endDayLabel = new System.Windows.Forms.Label();
			this.endDayComboBox = new System.Windows.Forms.ComboBox();
			this.monthPanel = new System.Windows.Forms.Panel();
			this.thisMonthRadioButton = new System.Windows.Forms.RadioButton();
			this.lastMonthRadioButton = new System.Windows.Forms.RadioButton();
			this.endMonthLabel = new System.Windows.Forms.Label();
			this.endMonthComboBox = new System.Windows.Forms.ComboBox();
			this.yearPanel = new System.Windows.Forms.Panel();
			this.thisYearRadioButton = new System.Windows.Forms.RadioButton();
			this.lastYearRadioButton = new System.Windows.Forms.RadioButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.endDayLabel.Location = new Point(12, 15);
			this.endDayLabel.Size = new Size(80, 20);
			this.endDayLabel.Text = "締日";
			this.endDayComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.endDayComboBox.Items.Add("末日");
			for (int day = 1; day <= 27; day++) {
				this.endDayComboBox.Items.Add(string.Format("{0}日", day));
			}
			this.endDayComboBox.Location = new Point(96, 12);
			this.endDayComboBox.Name = "endDayComboBox";
			this.endDayComboBox.Size = new Size(80, 20);
			this.endDayComboBox.SelectedIndex = 0;
			this.monthPanel.Location = new Point(96, 38);
			this.monthPanel.Size = new Size(220, 24);
			this.thisMonthRadioButton.Location = new Point(0, 0);
			this.thisMonthRadioButton.Name = "thisMonthRadioButton";
			this.thisMonthRadioButton.Size = new Size(100, 22);
			this.thisMonthRadioButton.Text = "当月扱い";
			this.thisMonthRadioButton.Checked = true;
			this.lastMonthRadioButton.Location = new Point(104, 0);
			this.lastMonthRadioButton.Name = "lastMonthRadioButton";
			this.lastMonthRadioButton.Size = new Size(100, 22);
			this.lastMonthRadioButton.Text = "前月扱い";
			this.monthPanel.Controls.Add(this.thisMonthRadioButton);
			this.monthPanel.Controls.Add(this.lastMonthRadioButton);
			this.endMonthLabel.Location = new Point(12, 79);
			this.endMonthLabel.Size = new Size(80, 20);
			this.endMonthLabel.Text = "締月";
			this.endMonthComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			for (int month = 1; month <= 12; month++) {
				this.endMonthComboBox.Items.Add(string.Format("{0}月", month));
			}
			this.endMonthComboBox.Location = new Point(96, 76);
			this.endMonthComboBox.Name = "endMonthComboBox";
			this.endMonthComboBox.Size = new Size(80, 20);
			this.endMonthComboBox.SelectedIndex = 2;
			this.yearPanel.Location = new Point(96, 102);
			this.yearPanel.Size = new Size(220, 24);
			this.thisYearRadioButton.Location = new Point(0, 0);
			this.thisYearRadioButton.Name = "thisYearRadioButton";
			this.thisYearRadioButton.Size = new Size(100, 22);
			this.thisYearRadioButton.Text = "当年度扱い";
			this.lastYearRadioButton.Location = new Point(104, 0);
			this.lastYearRadioButton.Name = "lastYearRadioButton";
			this.lastYearRadioButton.Size = new Size(100, 22);
			this.lastYearRadioButton.Text = "前年度扱い";
			this.lastYearRadioButton.Checked = true;
			this.yearPanel.Controls.Add(this.thisYearRadioButton);
			this.yearPanel.Controls.Add(this.lastYearRadioButton);
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(160, 140);
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(241, 140);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(330, 176);
			this.Controls.AddRange(new Control[] { endDayLabel, endDayComboBox, monthPanel, endMonthLabel, endMonthComboBox, yearPanel, okButton, cancelButton });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "締日、締月の設定";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 締日 (0 = 末日, 1..27)
		/// </summary>
		public int EndDay
		{
			get { return endDayComboBox.SelectedIndex; }
			set { endDayComboBox.SelectedIndex = Math.Max(0, Math.Min(27, value)); }
		}

		/// <summary>
		/// 当月扱いかどうか
		/// </summary>
		public bool AsThisMonth
		{
			get { return thisMonthRadioButton.Checked; }
			set
			{
				thisMonthRadioButton.Checked = value;
				lastMonthRadioButton.Checked = ! value;
			}
		}

		/// <summary>
		/// 締月 (1..12)
		/// </summary>
		public int EndMonth
		{
			get { return endMonthComboBox.SelectedIndex + 1; }
			set { endMonthComboBox.SelectedIndex = Math.Max(1, Math.Min(12, value)) - 1; }
		}

		/// <summary>
		/// 当年度扱いかどうか
		/// </summary>
		public bool AsThisYear
		{
			get { return thisYearRadioButton.Checked; }
			set
			{
				thisYearRadioButton.Checked = value;
				lastYearRadioButton.Checked = ! value;
			}
		}
	}
}
