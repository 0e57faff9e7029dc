using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// D-callⅢ、グループの追加・変更ダイアログ。Type is "G" (group), "L" (LAN unit, an IPv4
	/// address) or "U" (USB unit, the number its data files carry as extension). Setting Type
	/// before showing (a change) fixes it.
	/// </summary>
	public class NodeDialog : System.Windows.Forms.Form
	{
		internal static readonly string[] Types = new string[] { "G", "L", "U" };
		internal static readonly string[] TypeNames = new string[] { "グループ", "D-callⅢ (LAN)", "D-callⅢ (USB)" };

		private System.Windows.Forms.Label typeLabel;
		private System.Windows.Forms.ComboBox typeComboBox;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.Label addressLabel;
		private System.Windows.Forms.TextBox addressTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		private EMRootGroup _root = null;
		private string _originalAddress = null;

		public NodeDialog()
		{
			this.typeLabel = new System.Windows.Forms.Label();
			this.typeComboBox = new System.Windows.Forms.ComboBox();
			this.nameLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.addressLabel = new System.Windows.Forms.Label();
			this.addressTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.typeLabel.Location = new Point(12, 15);
			this.typeLabel.Size = new Size(80, 20);
			this.typeLabel.Text = "種類";
			this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.typeComboBox.Items.AddRange(TypeNames);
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
			this.addressLabel.Text = "アドレス";
			this.addressTextBox.Location = new Point(96, 76);
			this.addressTextBox.Name = "addressTextBox";
			this.addressTextBox.Size = new Size(200, 20);
			this.addressTextBox.Enabled = false;
			this.okButton.Location = new Point(140, 112);
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(221, 112);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(310, 148);
			this.Controls.AddRange(new Control[] { typeLabel, typeComboBox, nameLabel, nameTextBox, addressLabel, addressTextBox, okButton, cancelButton });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "D-callⅢ、グループの設定";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 重複チェックに使うルートグループ
		/// </summary>
		public EMRootGroup Root
		{
			set { _root = value; }
		}

		/// <summary>
		/// 種類 ("G", "L", "U")。Setting it fixes the choice, as a change keeps the node's type.
		/// </summary>
		public string Type
		{
			get { return Types[typeComboBox.SelectedIndex]; }
			set
			{
				typeComboBox.SelectedIndex = Math.Max(0, Array.IndexOf(Types, value));
				typeComboBox.Enabled = false;
			}
		}

		public string NodeName
		{
			get { return nameTextBox.Text.Trim(); }
			set { nameTextBox.Text = value; }
		}

		/// <summary>
		/// アドレス。A group has none (null); a unit's is given in its normal form, so the same
		/// unit typed two ways is found as one.
		/// </summary>
		public string Address
		{
			get
			{
				if (Type == "G") {
					return null;
				}
				string address = NormalizeAddress(Type, addressTextBox.Text);
				return (null != address) ? address : addressTextBox.Text.Trim();
			}
			set
			{
				_originalAddress = value;
				addressTextBox.Text = value;
			}
		}

		/// <summary>
		/// The address in its normal form, or null when it isn't one of its type: an IPv4 literal
		/// for "L" (EMLan connects to IPAddress.Parse(Address)), a decimal number for "U" (the data
		/// file extension, DownloadWorker.DownloadFromUsbMemory).
		/// </summary>
		internal static string NormalizeAddress(string type, string text)
		{
			text = (null == text) ? "" : text.Trim();
			if (type == "L") {
				string[] parts = text.Split('.');
				if (parts.Length != 4) {
					return null;
				}
				foreach (string part in parts) {
					byte b;
					if (! byte.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out b)) {
						return null;
					}
				}
				return IPAddress.Parse(text).ToString();
			}
			if (type == "U") {
				int number;
				if (! int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number)) {
					return null;
				}
				return number.ToString();
			}
			return text;
		}

		/// <summary>
		/// 入力チェック。Returns the message that refuses the input, or null when it is accepted.
		/// The unit's own address (originalAddress, on a change) is no duplicate.
		/// </summary>
		internal static string Validate(EMRootGroup root, string type, string name, string addressText, string originalAddress)
		{
			if (null == name || name.Trim().Length == 0) {
				return "名前を入力してください";
			}
			if (type == "G") {
				return null;
			}
			string address = NormalizeAddress(type, addressText);
			if (null == address) {
				return (type == "L") ? "アドレスにはIPアドレス (例 192.168.0.10) を入力してください" : "アドレスには数字を入力してください";
			}
			if (null != root && address != originalAddress && null != root.FindNode(type, address)) {
				return "このアドレスは既に登録されています";
			}
			return null;
		}

		private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			addressTextBox.Enabled = (Type != "G");
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			string message = Validate(_root, Type, nameTextBox.Text, addressTextBox.Text, _originalAddress);
			if (null != message) {
				MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
