using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// 設定ロックの設定・解除。lockSW is 1 to lock, 0 to unlock: EMLan.SetLockConfig presets it
	/// from the unit's state and sends what it holds after OK.
	/// </summary>
	public class SetLockDialog : System.Windows.Forms.Form
	{
		public int lockSW = 0;

		private System.Windows.Forms.RadioButton lockRadioButton;
		private System.Windows.Forms.RadioButton unlockRadioButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public SetLockDialog()
		{
			this.lockRadioButton = new System.Windows.Forms.RadioButton();
			this.unlockRadioButton = new System.Windows.Forms.RadioButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lockRadioButton.Location = new Point(16, 12);
			this.lockRadioButton.Size = new Size(200, 22);
			this.lockRadioButton.Text = "設定ロックする";
			this.unlockRadioButton.Location = new Point(16, 38);
			this.unlockRadioButton.Size = new Size(200, 22);
			this.unlockRadioButton.Text = "設定ロックを解除する";
			this.okButton.Location = new Point(72, 76);
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(153, 76);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(240, 112);
			this.Controls.AddRange(new Control[] { lockRadioButton, unlockRadioButton, okButton, cancelButton });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "設定ロック";
			this.Load += new EventHandler(this.SetLockDialog_Load);
			this.ResumeLayout(false);
		}

		private void SetLockDialog_Load(object sender, EventArgs e)
		{
			lockRadioButton.Checked = (lockSW == 1);
			unlockRadioButton.Checked = (lockSW != 1);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			lockSW = lockRadioButton.Checked ? 1 : 0;
			this.DialogResult = DialogResult.OK;
		}
	}
}
