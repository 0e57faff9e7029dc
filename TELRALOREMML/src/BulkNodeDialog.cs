using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// D-callⅢ、グループの一括追加ダイアログ。Count nodes of one type: names are the given name
	/// followed by 1, 2, ...; unit addresses run up from the first one (the last part of an IP
	/// address, or the USB number). MainWindow skips addresses already registered.
	/// </summary>
	public class BulkNodeDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label typeLabel;
		private System.Windows.Forms.ComboBox typeComboBox;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.Label addressLabel;
		private System.Windows.Forms.TextBox addressTextBox;
		private System.Windows.Forms.Label countLabel;
		private System.Windows.Forms.NumericUpDown countNumericUpDown;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		private EMRootGroup _root = null;

		public BulkNodeDialog()
		{
			this.typeLabel = new System.Windows.Forms.Label();
			this.typeComboBox = new System.Windows.Forms.ComboBox();
			this.nameLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.addressLabel = new System.Windows.Forms.Label();
			this.addressTextBox = new System.Windows.Forms.TextBox();
			this.countLabel = new System.Windows.Forms.Label();
			this.countNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.typeLabel.Location = new Point(12, 15);
			this.typeLabel.Size = new Size(80, 20);
			this.typeLabel.Text = "種類";
			this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.typeComboBox.Items.AddRange(NodeDialog.TypeNames);
			this.typeComboBox.Location = new Point(96, 12);
			this.typeComboBox.Name = "typeComboBox";
			this.typeComboBox.Size = new Size(200, 20);
			this.typeComboBox.SelectedIndex = 0;
			this.typeComboBox.SelectedIndexChanged += new EventHandler(this.typeComboBox_SelectedIndexChanged);
			this.nameLabel.Location = new Point(12, 47);
			this.nameLabel.Size = new Size(80, 20);
			this.nameLabel.Text = "名前";
			this.nameTextBox.Location = new Point(96, 44);
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.Size = new Size(200, 20);
			this.addressLabel.Location = new Point(12, 79);
			this.addressLabel.Size = new Size(80, 20);
			this.addressLabel.Text = "先頭アドレス";
			this.addressTextBox.Location = new Point(96, 76);
			this.addressTextBox.Name = "addressTextBox";
			this.addressTextBox.Size = new Size(200, 20);
			this.addressTextBox.Enabled = false;
			this.countLabel.Location = new Point(12, 111);
			this.countLabel.Size = new Size(80, 20);
			this.countLabel.Text = "個数";
			this.countNumericUpDown.Location = new Point(96, 108);
			this.countNumericUpDown.Name = "countNumericUpDown";
			this.countNumericUpDown.Minimum = 1;
			this.countNumericUpDown.Maximum = 100;
			this.countNumericUpDown.Size = new Size(80, 20);
			this.okButton.Location = new Point(140, 144);
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(221, 144);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(310, 180);
			this.Controls.AddRange(new Control[] { typeLabel, typeComboBox, nameLabel, nameTextBox, addressLabel, addressTextBox, countLabel, countNumericUpDown, okButton, cancelButton });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "D-callⅢ、グループの一括追加";
			this.ResumeLayout(false);
		}

		public EMRootGroup Root
		{
			set { _root = value; }
		}

		/// <summary>
		/// 種類 ("G", "L", "U")
		/// </summary>
		public string Type
		{
			get { return NodeDialog.Types[typeComboBox.SelectedIndex]; }
		}

		/// <summary>
		/// 作成する個数
		/// </summary>
		public int Count
		{
			get { return (int)countNumericUpDown.Value; }
		}

		/// <summary>
		/// index 番目 (0 から) に作るノードの名前
		/// </summary>
		public string GetNodeName(int index)
		{
			return string.Format("{0}{1}", nameTextBox.Text.Trim(), index + 1);
		}

		/// <summary>
		/// index 番目 (0 から) のアドレス: the first address plus index.
		/// </summary>
		public string GetAddress(int index)
		{
			string first = NodeDialog.NormalizeAddress(Type, addressTextBox.Text);
			if (Type == "L") {
				byte[] bytes = IPAddress.Parse(first).GetAddressBytes();
				uint value = ((uint)bytes[0] << 24 | (uint)bytes[1] << 16 | (uint)bytes[2] << 8 | bytes[3]) + (uint)index;
				return new IPAddress(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }).ToString();
			}
			if (Type == "U") {
				return (int.Parse(first) + index).ToString();
			}
			return null;
		}

		/// <summary>
		/// 入力チェック: the rules of NodeDialog for the name and first address, and the last
		/// address must still be one of its type. Addresses already registered are no reason to
		/// refuse, since MainWindow skips them.
		/// </summary>
		internal static string Validate(string type, string name, string firstAddress, int count)
		{
			string message = NodeDialog.Validate(null, type, name, firstAddress, null);
			if (null != message || type == "G") {
				return message;
			}
			string first = NodeDialog.NormalizeAddress(type, firstAddress);
			if (type == "L") {
				byte[] bytes = IPAddress.Parse(first).GetAddressBytes();
				if ((long)bytes[3] + count - 1 > 255) {
					return "最後のアドレスがIPアドレスの範囲を超えます";
				}
			} else if ((long)int.Parse(first) + count - 1 > int.MaxValue) {
				return "最後のアドレスが数字の範囲を超えます";
			}
			return null;
		}

		private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			addressTextBox.Enabled = (Type != "G");
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			string message = Validate(Type, nameTextBox.Text, addressTextBox.Text, Count);
			if (null != message) {
				MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
