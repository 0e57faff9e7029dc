using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// 確定料金の送信・キャンセル年月の選択。The caller sets Text and Msg and casts
	/// SendYear/SendMonth to int.
	/// </summary>
	public class SendChargeSettingDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label msgLabel;
		private System.Windows.Forms.NumericUpDown yearNumericUpDown;
		private System.Windows.Forms.Label yearLabel;
		private System.Windows.Forms.NumericUpDown monthNumericUpDown;
		private System.Windows.Forms.Label monthLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public SendChargeSettingDialog()
		{
			DateTime now = DateTime.Now;
			this.msgLabel = new System.Windows.Forms.Label();
			this.yearNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.yearLabel = new System.Windows.Forms.Label();
			this.monthNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.monthLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.msgLabel.Location = new Point(12, 12);
			this.msgLabel.Size = new Size(296, 20);
			this.yearNumericUpDown.Location = new Point(12, 44);
			this.yearNumericUpDown.Minimum = 2000;
			this.yearNumericUpDown.Maximum = 2099;
			this.yearNumericUpDown.Value = now.Year;
			this.yearNumericUpDown.Size = new Size(64, 20);
			this.yearLabel.Location = new Point(80, 47);
			this.yearLabel.Size = new Size(24, 20);
			this.yearLabel.Text = "年";
			this.monthNumericUpDown.Location = new Point(108, 44);
			this.monthNumericUpDown.Minimum = 1;
			this.monthNumericUpDown.Maximum = 12;
			this.monthNumericUpDown.Value = now.Month;
			this.monthNumericUpDown.Size = new Size(48, 20);
			this.monthLabel.Location = new Point(160, 47);
			this.monthLabel.Size = new Size(24, 20);
			this.monthLabel.Text = "月";
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(152, 80);
			this.okButton.Text = "OK";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(233, 80);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(320, 116);
			this.Controls.AddRange(new Control[] { msgLabel, yearNumericUpDown, yearLabel, monthNumericUpDown, monthLabel, okButton, cancelButton });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		public string Msg
		{
			get { return msgLabel.Text; }
			set { msgLabel.Text = value; }
		}

		public decimal SendYear
		{
			get { return yearNumericUpDown.Value; }
		}

		public decimal SendMonth
		{
			get { return monthNumericUpDown.Value; }
		}
	}
}
