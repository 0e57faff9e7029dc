using System;
using System.Drawing;
using System.Windows.Forms;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML
{
	/// <summary>
	/// オプション設定。On OK the chosen font goes into FontSettings and the port into
	/// PortSetting, the objects EMRootGroup holds, so MainWindow reads them back from there.
	/// </summary>
	public class OptionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label fontLabel;
		private System.Windows.Forms.TextBox fontTextBox;
		private System.Windows.Forms.Button fontButton;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.NumericUpDown portNumericUpDown;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		private ServerSettings _serverSettings = null;
		private bool _enableFixedChargePage = false;
		private FontSettings _fontSettings = null;
		private PortSetting _portSetting = null;
		private Font _font = null;
		private bool _fontChosen = false;

		public OptionDialog()
		{
			this.fontLabel = new System.Windows.Forms.Label();
			this.fontTextBox = new System.Windows.Forms.TextBox();
			this.fontButton = new System.Windows.Forms.Button();
			this.portLabel = new System.Windows.Forms.Label();
			this.portNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.fontLabel.Location = new Point(12, 15);
			this.fontLabel.Size = new Size(100, 20);
			this.fontLabel.Text = "表示フォント";
			this.fontTextBox.Location = new Point(116, 12);
			this.fontTextBox.Name = "fontTextBox";
			this.fontTextBox.ReadOnly = true;
			this.fontTextBox.Size = new Size(160, 20);
			this.fontButton.Location = new Point(282, 10);
			this.fontButton.Name = "fontButton";
			this.fontButton.Text = "変更...";
			this.fontButton.Click += new EventHandler(this.fontButton_Click);
			this.portLabel.Location = new Point(12, 47);
			this.portLabel.Size = new Size(100, 20);
			this.portLabel.Text = "通信ポート";
			this.portNumericUpDown.Location = new Point(116, 44);
			this.portNumericUpDown.Name = "portNumericUpDown";
			this.portNumericUpDown.Minimum = 1;
			this.portNumericUpDown.Maximum = 65535;
			this.portNumericUpDown.Value = 10001;
			this.portNumericUpDown.Size = new Size(80, 20);
			this.okButton.Location = new Point(201, 84);
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(282, 84);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(370, 120);
			this.Controls.AddRange(new Control[] { fontLabel, fontTextBox, fontButton, portLabel, portNumericUpDown, okButton, cancelButton });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "オプション";
			this.ResumeLayout(false);
		}

		public ServerSettings ServerSettings
		{
			get { return _serverSettings; }
			set { _serverSettings = value; }
		}

		public bool EnableFixedChargePage
		{
			get { return _enableFixedChargePage; }
			set { _enableFixedChargePage = value; }
		}

		/// <summary>
		/// 表示フォントの設定 (edited on OK)
		/// </summary>
		public FontSettings FontSettings
		{
			get { return _fontSettings; }
			set
			{
				_fontSettings = value;
				SelectedFont = value.Font;
			}
		}

		/// <summary>
		/// 通信ポートの設定 (edited on OK)
		/// </summary>
		public PortSetting PortSetting
		{
			get { return _portSetting; }
			set
			{
				_portSetting = value;
				portNumericUpDown.Value = Math.Max(portNumericUpDown.Minimum, Math.Min(portNumericUpDown.Maximum, value.Port));
			}
		}

		/// <summary>
		/// The font shown by name and size.
		/// </summary>
		internal Font SelectedFont
		{
			get { return _font; }
			set
			{
				_font = value;
				fontTextBox.Text = string.Format("{0}, {1}pt", value.Name, value.SizeInPoints);
			}
		}

		/// <summary>
		/// A font chosen in the font dialog. Only a chosen font is written back: the shown one may
		/// be a substitute for a family this machine lacks.
		/// </summary>
		internal void ChooseFont(Font font)
		{
			SelectedFont = font;
			_fontChosen = true;
		}

		private void fontButton_Click(object sender, EventArgs e)
		{
			using (FontDialog dialog = new FontDialog()) {
				dialog.Font = _font;
				if (dialog.ShowDialog(this) == DialogResult.OK) {
					ChooseFont(dialog.Font);
				}
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			if (null != _fontSettings && _fontChosen) {
				_fontSettings.Family = _font.Name;
				_fontSettings.Size = _font.SizeInPoints;
			}
			if (null != _portSetting) {
				_portSetting.Port = (int)portNumericUpDown.Value;
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
