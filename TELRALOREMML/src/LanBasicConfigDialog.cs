/*
 * A modal settings form where the user picks a voltage input, dedicated and meter CT ratings, an
 * output mode, a pulse width and a pulse constant, and the caller reads each choice back as a list
 * index. Each combo box's SelectedIndexChanged handler re-checks the same limits against the
 * current values of the other boxes. The shared ErrorProvider marks the meter CT box or the
 * pulse-constant box when a combination breaks a limit. The pulse-constant rule is written out
 * separately in four handlers, so a change to it must be made in all four. The OK and Cancel
 * buttons close the form through their DialogResult values.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	public class LanBasicConfigDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label codeLabel;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.ComboBox ptComboBox;
		private System.Windows.Forms.ComboBox ct1ComboBox;
		/// <summary>
		/// The meter CT list has 34 entries, from "5/5A" at index 0 to "6000/5A" at index 33; the
		/// handlers turn an index into its primary current divided by 5.
		/// </summary>
		private System.Windows.Forms.ComboBox ct2ComboBox;
		private System.Windows.Forms.ComboBox pulsComboBox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox outComboBox;
		private System.Windows.Forms.ComboBox pulsWidthComboBox;
		private System.Windows.Forms.CheckBox timeSendCheckBox;
		private System.Windows.Forms.Label label6;

		/// <summary>
		/// Shows error icons next to ct2ComboBox and pulsComboBox only; the OK button still closes
		/// the dialog with DialogResult.OK while an icon is shown.
		/// </summary>
		private System.Windows.Forms.ErrorProvider errorProvider1;
		/// <summary>
		/// Backing value for timeSend; both the property setter and the check box's CheckedChanged
		/// handler write it.
		/// </summary>
		private bool _sendTime;

		/// <summary>
		/// Write-only: the caller pushes the product code into a read-only label, and nothing in
		/// the form reads it back.
		/// </summary>
		public string ProductCode
		{
			set
			{
				this.codeLabel.Text = value;
			}
		}

		public string Version
		{
			set
			{
				this.versionLabel.Text = value;
			}
		}


		/// <summary>
		/// PT and the other int properties exchange list positions, not voltages or ratios. The
		/// getter returns -1 while nothing is selected. Setting an index outside the list throws
		/// ArgumentOutOfRangeException. Setting a new index raises SelectedIndexChanged, which runs
		/// the checks.
		/// </summary>
		public int PT
		{
			get
			{
				return this.ptComboBox.SelectedIndex;
			}
			set
			{
				this.ptComboBox.SelectedIndex = value;
			}
		}

		public int CT1
		{
			get
			{
				return this.ct1ComboBox.SelectedIndex;
			}
			set
			{
				this.ct1ComboBox.SelectedIndex = value;
			}
		}

		public int CT2
		{
			get
			{
				return this.ct2ComboBox.SelectedIndex;
			}
			set
			{
				this.ct2ComboBox.SelectedIndex = value;
			}
		}

		/// <summary>
		/// Index 0 is "0.1", the only pulse constant that triggers the pulse-width limit in the
		/// handlers below.
		/// </summary>
		public int Puls
		{
			get
			{
				return this.pulsComboBox.SelectedIndex;
			}
			set
			{
				this.pulsComboBox.SelectedIndex = value;
			}
		}

		public int PulsWidth
		{
			get
			{
				return this.pulsWidthComboBox.SelectedIndex;
			}
			set
			{
				this.pulsWidthComboBox.SelectedIndex = value;
			}
		}

		/// <summary>
		/// Index 0 is the alarm mode and index 1 the pulse mode; the pulse-constant limit is
		/// checked only at index 1.
		/// </summary>
		public int Out
		{
			get
			{
				return this.outComboBox.SelectedIndex;
			}
			set
			{
				this.outComboBox.SelectedIndex = value;
			}
		}

		/// <summary>
		/// Reading returns the field, not the check box; the CheckedChanged handler keeps the two
		/// in step when the user clicks.
		/// </summary>
		public bool timeSend
		{
			get
			{
				return this._sendTime;
			}
			set
			{
				this._sendTime = value;
				this.timeSendCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LanBasicConfigDialog()
		{
			//
			// Windows Form デザイナ サポートにこの呼び出しが必要です。
			//
			InitializeComponent();
			// Each assignment moves its box from -1 to 0 and fires that box's handler. At this
			// point Out and PulsWidth are still -1, so the pulse-constant checks do not run. CT1 =
			// 0 selects "ECT 50B", which disables the meter CT box.
			this.PT = 0;
			this.CT1 = 0;
			this.CT2 = 0;
			this.Puls = 0;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LanBasicConfigDialog));
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.ptComboBox = new System.Windows.Forms.ComboBox();
            this.ct1ComboBox = new System.Windows.Forms.ComboBox();
            this.ct2ComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pulsComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.codeLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.pulsWidthComboBox = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.outComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.timeSendCheckBox = new System.Windows.Forms.CheckBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.button1.Location = new System.Drawing.Point(32, 288);
            this.button1.Name = "button1";
            this.button1.TabIndex = 12;
            this.button1.Text = "OK";
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.button2.Location = new System.Drawing.Point(144, 288);
            this.button2.Name = "button2";
            this.button2.TabIndex = 13;
            this.button2.Text = "キャンセル";
            // 
            // ptComboBox
            // 
            this.ptComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ptComboBox.Items.AddRange(new object[] {
                                                            "110V",
                                                            "220V",
                                                            "220/110V",
                                                            "440/220V",
                                                            "440/110V",
                                                            "3300/110V",
                                                            "6600/110V"});
            this.ptComboBox.Location = new System.Drawing.Point(96, 64);
            this.ptComboBox.Name = "ptComboBox";
            this.ptComboBox.Size = new System.Drawing.Size(136, 20);
            this.ptComboBox.TabIndex = 5;
            this.ptComboBox.SelectedIndexChanged += new System.EventHandler(this.ptComboBox_SelectedIndexChanged);
            // 
            // ct1ComboBox
            // 
            this.ct1ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ct1ComboBox.Items.AddRange(new object[] {
                                                             "ECT 50B",
                                                             "ECT 100B",
                                                             "ECT 200B",
                                                             "ECT 400B",
                                                             "ECT 5T"});
            this.ct1ComboBox.Location = new System.Drawing.Point(96, 96);
            this.ct1ComboBox.Name = "ct1ComboBox";
            this.ct1ComboBox.Size = new System.Drawing.Size(136, 20);
            this.ct1ComboBox.TabIndex = 7;
            this.ct1ComboBox.SelectedIndexChanged += new System.EventHandler(this.ct1ComboBox_SelectedIndexChanged);
            // 
            // ct2ComboBox
            // 
            this.ct2ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ct2ComboBox.Items.AddRange(new object[] {
                                                             "5/5A",
                                                             "10/5A",
                                                             "15/5A",
                                                             "20/5A",
                                                             "25/5A",
                                                             "30/5A",
                                                             "40/5A",
                                                             "50/5A",
                                                             "60/5A",
                                                             "75/5A",
                                                             "80/5A",
                                                             "100/5A",
                                                             "120/5A",
                                                             "150/5A",
                                                             "160/5A",
                                                             "180/5A",
                                                             "200/5A",
                                                             "240/5A",
                                                             "250/5A",
                                                             "300/5A",
                                                             "400/5A",
                                                             "500/5A",
                                                             "600/5A",
                                                             "750/5A",
                                                             "800/5A",
                                                             "1000/5A",
                                                             "1200/5A",
                                                             "1500/5A",
                                                             "2000/5A",
                                                             "2500/5A",
                                                             "3000/5A",
                                                             "4000/5A",
                                                             "5000/5A",
                                                             "6000/5A"});
            this.ct2ComboBox.Location = new System.Drawing.Point(96, 128);
            this.ct2ComboBox.Name = "ct2ComboBox";
            this.ct2ComboBox.Size = new System.Drawing.Size(136, 20);
            this.ct2ComboBox.TabIndex = 9;
            this.ct2ComboBox.SelectedIndexChanged += new System.EventHandler(this.ct2ComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 20);
            this.label1.TabIndex = 4;
            this.label1.Text = "入力電圧:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 96);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 20);
            this.label2.TabIndex = 6;
            this.label2.Text = "専用CT:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 128);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 20);
            this.label3.TabIndex = 8;
            this.label3.Text = "計測器CT:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pulsComboBox
            // 
            this.pulsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pulsComboBox.Items.AddRange(new object[] {
                                                              "0.1",
                                                              "1",
                                                              "10",
                                                              "100"});
            this.pulsComboBox.Location = new System.Drawing.Point(96, 224);
            this.pulsComboBox.Name = "pulsComboBox";
            this.pulsComboBox.Size = new System.Drawing.Size(136, 20);
            this.pulsComboBox.TabIndex = 11;
            this.pulsComboBox.SelectedIndexChanged += new System.EventHandler(this.pulsComboBox_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 224);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 20);
            this.label4.TabIndex = 10;
            this.label4.Text = "パルス定数:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 16);
            this.label5.TabIndex = 2;
            this.label5.Text = "バージョン:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 8);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 16);
            this.label6.TabIndex = 0;
            this.label6.Text = "品番コード:";
            // 
            // codeLabel
            // 
            this.codeLabel.Location = new System.Drawing.Point(96, 8);
            this.codeLabel.Name = "codeLabel";
            this.codeLabel.Size = new System.Drawing.Size(100, 16);
            this.codeLabel.TabIndex = 1;
            // 
            // versionLabel
            // 
            this.versionLabel.Location = new System.Drawing.Point(96, 32);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(100, 16);
            this.versionLabel.TabIndex = 3;
            // 
            // pulsWidthComboBox
            // 
            this.pulsWidthComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pulsWidthComboBox.Items.AddRange(new object[] {
                                                                   "125",
                                                                   "250"});
            this.pulsWidthComboBox.Location = new System.Drawing.Point(96, 192);
            this.pulsWidthComboBox.Name = "pulsWidthComboBox";
            this.pulsWidthComboBox.Size = new System.Drawing.Size(136, 20);
            this.pulsWidthComboBox.TabIndex = 14;
            this.pulsWidthComboBox.SelectedIndexChanged += new System.EventHandler(this.pulsWidthComboBox_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 192);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(64, 20);
            this.label7.TabIndex = 15;
            this.label7.Text = "パルス幅:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // outComboBox
            // 
            this.outComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.outComboBox.Items.AddRange(new object[] {
                                                             "警報",
                                                             "パルス"});
            this.outComboBox.Location = new System.Drawing.Point(96, 160);
            this.outComboBox.Name = "outComboBox";
            this.outComboBox.Size = new System.Drawing.Size(136, 20);
            this.outComboBox.TabIndex = 16;
            this.outComboBox.SelectedIndexChanged += new System.EventHandler(this.outComboBox_SelectedIndexChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 160);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(72, 20);
            this.label8.TabIndex = 17;
            this.label8.Text = "A1-A2出力:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // timeSendCheckBox
            // 
            this.timeSendCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.timeSendCheckBox.Location = new System.Drawing.Point(72, 256);
            this.timeSendCheckBox.Name = "timeSendCheckBox";
            this.timeSendCheckBox.TabIndex = 18;
            this.timeSendCheckBox.Text = "時刻を送信する";
            this.timeSendCheckBox.CheckedChanged += new System.EventHandler(this.timeSendCheckBox_CheckedChanged);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // LanBasicConfigDialog
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(258, 328);
            this.Controls.Add(this.timeSendCheckBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.outComboBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.pulsWidthComboBox);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.codeLabel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.pulsComboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ct2ComboBox);
            this.Controls.Add(this.ct1ComboBox);
            this.Controls.Add(this.ptComboBox);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LanBasicConfigDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "基本設定";
            this.ResumeLayout(false);

        }
		#endregion

		private void ct1ComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The meter CT box is enabled only when the dedicated CT is "ECT 5T"; any other item,
			// including the initial "ECT 50B", disables it.
			if ( this.ct1ComboBox.SelectedItem.ToString() != "ECT 5T" )
				this.ct2ComboBox.Enabled = false;
			else
				this.ct2ComboBox.Enabled = true;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Pulse constant and width only matter in pulse mode (any index other than 0). The width is
		/// set to index 0 and the pulse-constant check is re-run.
		/// </summary>
		private void outComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 1 (pulse) enables the pulse constant and pulse width boxes; index 0 (alarm)
			// disables both.
			if ( this.outComboBox.SelectedIndex != 0 )
			{
				this.pulsComboBox.Enabled = true;
				this.pulsWidthComboBox.Enabled = true;
				// Setting SelectedIndex to the value it already has raises no event, so the
				// explicit call below runs the check even when the width was already at index 0.
				this.pulsWidthComboBox.SelectedIndex = 0;
				this.pulsWidthComboBox_SelectedIndexChanged(this.pulsWidthComboBox, EventArgs.Empty);
			}
			else
			{
				this.pulsComboBox.Enabled = false;
				this.pulsWidthComboBox.Enabled = false;
			}
		}

		/// <summary>
		/// _sendTime follows the check box. The timeSend setter writes the field and the check box.
		/// </summary>
		private void timeSendCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if ( this.timeSendCheckBox.Checked )
				this._sendTime = true;
			else
				this._sendTime = false;
		}

		private void ct2ComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// When the Cancel button has focus, the handler returns before touching any error
			// icon; the same guard opens the pt, pulse and width handlers.
			if ( this.button2.Focused ) 
				return;

			int ctRatio = 1;
			int mtrRatio = 1;
			int pulsWidth = 125;
			string err = null;

			// Meter CT limits per input voltage: at "440/110V" (index 4), indexes above 30
			// ("3000/5A") are flagged. At "3300/110V" and "6600/110V" (indexes 5 and 6), indexes
			// above 20 ("400/5A") are flagged. No block here clears the CT error for indexes 0 to
			// 3.
			if ( this.ptComboBox.SelectedIndex == 4 )
			{
				if ( this.ct2ComboBox.SelectedIndex > 30 )
				{
					err = "入力電圧が440/110Vの時は計測器用CTを3000/5A以下にしてください";
					this.errorProvider1.SetError(this.ct2ComboBox, err);
				}
				else
					this.errorProvider1.SetError(this.ct2ComboBox, "");
			}
			
			if ( this.ptComboBox.SelectedIndex == 5 )
			{
				if ( this.ct2ComboBox.SelectedIndex > 20 )
				{
					err = "入力電圧が3300/110Vの時は計測器用CTを400/5A以下にしてください";
					this.errorProvider1.SetError(this.ct2ComboBox, err);
				}
				else
					this.errorProvider1.SetError(this.ct2ComboBox, "");
			}
			
			if ( this.ptComboBox.SelectedIndex == 6 )
			{
				if ( this.ct2ComboBox.SelectedIndex > 20 )
				{
					err = "入力電圧が6600/110Vの時は計測器用CTを400/5A以下にしてください";
					this.errorProvider1.SetError(this.ct2ComboBox, err);
				}
				else
					this.errorProvider1.SetError(this.ct2ComboBox, "");
			}

			// The pulse-width limit applies only in pulse mode with pulse constant "0.1"; in every
			// other case this handler leaves the pulse-constant error as it was.
			if ( this.outComboBox.SelectedIndex == 1 )
			{
				if ( this.pulsComboBox.SelectedIndex == 0 )
				{
					// Input-voltage ratio from the list text: "110V" and "220V" count as 1,
					// "220/110V" and "440/220V" as 2, "440/110V" as 4, "3300/110V" as 30 and
					// "6600/110V" as 60. An index of -1 satisfies the first test and also gives 1.
					if ( this.ptComboBox.SelectedIndex <= 1 )
						ctRatio = 1;
					else if ( this.ptComboBox.SelectedIndex <= 3 )
						ctRatio = 2;
					else if ( this.ptComboBox.SelectedIndex == 4 )
						ctRatio = 4;
					else if ( this.ptComboBox.SelectedIndex == 5 )
						ctRatio = 30;
					else if ( this.ptComboBox.SelectedIndex == 6 )
						ctRatio = 60;

					// mtrRatio is the meter CT primary over 5, e.g. index 20 "400/5A" gives 80 and
					// index 33 "6000/5A" gives 1200. An index of -1 matches no case and keeps the
					// default 1.
					switch ( this.ct2ComboBox.SelectedIndex )
					{
						case 0:
							mtrRatio = 1;
							break;
						case 1:
							mtrRatio = 2;
							break;
						case 2:
							mtrRatio = 3;
							break;
						case 3:
							mtrRatio = 4;
							break;
						case 4:
							mtrRatio = 5;
							break;
						case 5:
							mtrRatio = 6;
							break;
						case 6:
							mtrRatio = 8;
							break;
						case 7:
							mtrRatio = 10;
							break;
						case 8:
							mtrRatio = 12;
							break;
						case 9:
							mtrRatio = 15;
							break;
						case 10:
							mtrRatio = 16;
							break;
						case 11:
							mtrRatio = 20;
							break;
						case 12:
							mtrRatio = 24;
							break;
						case 13:
							mtrRatio = 30;
							break;
						case 14:
							mtrRatio = 32;
							break;
						case 15:
							mtrRatio = 36;
							break;
						case 16:
							mtrRatio = 40;
							break;
						case 17:
							mtrRatio = 48;
							break;
						case 18:
							mtrRatio = 50;
							break;
						case 19:
							mtrRatio = 60;
							break;
						case 20:
							mtrRatio = 80;
							break;
						case 21:
							mtrRatio = 100;
							break;
						case 22:
							mtrRatio = 120;
							break;
						case 23:
							mtrRatio = 150;
							break;
						case 24:
							mtrRatio = 160;
							break;
						case 25:
							mtrRatio = 200;
							break;
						case 26:
							mtrRatio = 240;
							break;
						case 27:
							mtrRatio = 300;
							break;
						case 28:
							mtrRatio = 400;
							break;
						case 29:
							mtrRatio = 500;
							break;
						case 30:
							mtrRatio = 600;
							break;
						case 31:
							mtrRatio = 800;
							break;
						case 32:
							mtrRatio = 1000;
							break;
						case 33:
							mtrRatio = 1200;
							break;
					}

					// Index 0 is "125" and index 1 is "250"; with nothing selected the default 125
					// is used.
					if ( this.pulsWidthComboBox.SelectedIndex == 0 )
						pulsWidth = 125;
					else if ( this.pulsWidthComboBox.SelectedIndex == 1 )
						pulsWidth = 250;

					// Example: width 250, "3300/110V" (30) and "400/5A" (80) give 600000, which
					// exceeds the limit and sets the error. With width 125 the product is exactly
					// 300000, which passes because only values above the limit fail. The largest
					// product, 250 × 60 × 1200 = 18000000, fits in an int.
					if ( ( pulsWidth * ctRatio * mtrRatio ) > 300000 ) 
					{
						err = "パルス定数0.1の時は、パルス幅×入力電圧比×計測器用CT≦300000を満たさなくてはいけません";
						this.errorProvider1.SetError(this.pulsComboBox, err);
					}
					else 
					{
						this.errorProvider1.SetError(this.pulsComboBox, "");
					}		
				}
			}
		}

		private void pulsComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( this.button2.Focused ) 
				return;

			int ctRatio = 1;
			int mtrRatio = 1;
			int pulsWidth = 125;
			string err = null;

			// Same pulse-mode and "0.1" test as the meter CT handler. Unlike that handler, this
			// one clears the pulse-constant error when the test does not apply, so switching the
			// constant away from "0.1" or leaving pulse mode removes the icon.
			if ( this.outComboBox.SelectedIndex == 1 )
			{
				if ( this.pulsComboBox.SelectedIndex == 0 )
				{
					if ( this.ptComboBox.SelectedIndex <= 1 )
						ctRatio = 1;
					else if ( this.ptComboBox.SelectedIndex <= 3 )
						ctRatio = 2;
					else if ( this.ptComboBox.SelectedIndex == 4 )
						ctRatio = 4;
					else if ( this.ptComboBox.SelectedIndex == 5 )
						ctRatio = 30;
					else if ( this.ptComboBox.SelectedIndex == 6 )
						ctRatio = 60;
								
					switch ( this.ct2ComboBox.SelectedIndex )
					{
						case 0:
							mtrRatio = 1;
							break;
						case 1:
							mtrRatio = 2;
							break;
						case 2:
							mtrRatio = 3;
							break;
						case 3:
							mtrRatio = 4;
							break;
						case 4:
							mtrRatio = 5;
							break;
						case 5:
							mtrRatio = 6;
							break;
						case 6:
							mtrRatio = 8;
							break;
						case 7:
							mtrRatio = 10;
							break;
						case 8:
							mtrRatio = 12;
							break;
						case 9:
							mtrRatio = 15;
							break;
						case 10:
							mtrRatio = 16;
							break;
						case 11:
							mtrRatio = 20;
							break;
						case 12:
							mtrRatio = 24;
							break;
						case 13:
							mtrRatio = 30;
							break;
						case 14:
							mtrRatio = 32;
							break;
						case 15:
							mtrRatio = 36;
							break;
						case 16:
							mtrRatio = 40;
							break;
						case 17:
							mtrRatio = 48;
							break;
						case 18:
							mtrRatio = 50;
							break;
						case 19:
							mtrRatio = 60;
							break;
						case 20:
							mtrRatio = 80;
							break;
						case 21:
							mtrRatio = 100;
							break;
						case 22:
							mtrRatio = 120;
							break;
						case 23:
							mtrRatio = 150;
							break;
						case 24:
							mtrRatio = 160;
							break;
						case 25:
							mtrRatio = 200;
							break;
						case 26:
							mtrRatio = 240;
							break;
						case 27:
							mtrRatio = 300;
							break;
						case 28:
							mtrRatio = 400;
							break;
						case 29:
							mtrRatio = 500;
							break;
						case 30:
							mtrRatio = 600;
							break;
						case 31:
							mtrRatio = 800;
							break;
						case 32:
							mtrRatio = 1000;
							break;
						case 33:
							mtrRatio = 1200;
							break;
					}

					if ( this.pulsWidthComboBox.SelectedIndex == 0 )
						pulsWidth = 125;
					else if ( this.pulsWidthComboBox.SelectedIndex == 1 )
						pulsWidth = 250;

					if ( ( pulsWidth * ctRatio * mtrRatio ) > 300000 ) 
					{
						err = "パルス定数0.1の時は、パルス幅×入力電圧比×計測器用CT≦300000を満たさなくてはいけません";
						this.errorProvider1.SetError(this.pulsComboBox, err);
					}
					else 
					{
						this.errorProvider1.SetError(this.pulsComboBox, "");
					}		
					// Returning here skips the clear below, so the result of the check just made
					// stays in place.
					return;
				}
			}

			this.errorProvider1.SetError(this.pulsComboBox, "");
		}

		/// <summary>
		/// Re-runs the pulse-constant check when the width changes.
		/// outComboBox_SelectedIndexChanged also calls it directly after resetting the width. It
		/// clears nothing when the check does not apply.
		/// </summary>
		private void pulsWidthComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( this.button2.Focused ) 
				return;

			int ctRatio = 1;
			int mtrRatio = 1;
			int pulsWidth = 125;
			string err = null;

			if ( this.outComboBox.SelectedIndex == 1 )
			{
				if ( this.pulsComboBox.SelectedIndex == 0 )
				{
					if ( this.ptComboBox.SelectedIndex <= 1 )
						ctRatio = 1;
					else if ( this.ptComboBox.SelectedIndex <= 3 )
						ctRatio = 2;
					else if ( this.ptComboBox.SelectedIndex == 4 )
						ctRatio = 4;
					else if ( this.ptComboBox.SelectedIndex == 5 )
						ctRatio = 30;
					else if ( this.ptComboBox.SelectedIndex == 6 )
						ctRatio = 60;
								
					switch ( this.ct2ComboBox.SelectedIndex )
					{
						case 0:
							mtrRatio = 1;
							break;
						case 1:
							mtrRatio = 2;
							break;
						case 2:
							mtrRatio = 3;
							break;
						case 3:
							mtrRatio = 4;
							break;
						case 4:
							mtrRatio = 5;
							break;
						case 5:
							mtrRatio = 6;
							break;
						case 6:
							mtrRatio = 8;
							break;
						case 7:
							mtrRatio = 10;
							break;
						case 8:
							mtrRatio = 12;
							break;
						case 9:
							mtrRatio = 15;
							break;
						case 10:
							mtrRatio = 16;
							break;
						case 11:
							mtrRatio = 20;
							break;
						case 12:
							mtrRatio = 24;
							break;
						case 13:
							mtrRatio = 30;
							break;
						case 14:
							mtrRatio = 32;
							break;
						case 15:
							mtrRatio = 36;
							break;
						case 16:
							mtrRatio = 40;
							break;
						case 17:
							mtrRatio = 48;
							break;
						case 18:
							mtrRatio = 50;
							break;
						case 19:
							mtrRatio = 60;
							break;
						case 20:
							mtrRatio = 80;
							break;
						case 21:
							mtrRatio = 100;
							break;
						case 22:
							mtrRatio = 120;
							break;
						case 23:
							mtrRatio = 150;
							break;
						case 24:
							mtrRatio = 160;
							break;
						case 25:
							mtrRatio = 200;
							break;
						case 26:
							mtrRatio = 240;
							break;
						case 27:
							mtrRatio = 300;
							break;
						case 28:
							mtrRatio = 400;
							break;
						case 29:
							mtrRatio = 500;
							break;
						case 30:
							mtrRatio = 600;
							break;
						case 31:
							mtrRatio = 800;
							break;
						case 32:
							mtrRatio = 1000;
							break;
						case 33:
							mtrRatio = 1200;
							break;
					}

					if ( this.pulsWidthComboBox.SelectedIndex == 0 )
						pulsWidth = 125;
					else if ( this.pulsWidthComboBox.SelectedIndex == 1 )
						pulsWidth = 250;

					if ( ( pulsWidth * ctRatio * mtrRatio ) > 300000 ) 
					{
						err = "パルス定数0.1の時は、パルス幅×入力電圧比×計測器用CT≦300000を満たさなくてはいけません";
						this.errorProvider1.SetError(this.pulsComboBox, err);
					}
					else 
					{
						this.errorProvider1.SetError(this.pulsComboBox, "");
					}		
				}
			}
		}

		private void ptComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Runs the meter CT limits and the pulse-constant check again, because both depend on
			// the input voltage.
			if ( this.button2.Focused ) 
				return;

			int ctRatio = 1;
			int mtrRatio = 1;
			int pulsWidth = 125;
			string err = null;

			this.errorProvider1.SetError(this.ct2ComboBox, err);	

			// Same meter CT limits as in ct2ComboBox_SelectedIndexChanged. Because PT changes
			// here, a meter CT that was valid can become flagged; e.g. "500/5A" (index 21) is fine
			// at "440/110V" but is marked after switching to "3300/110V".
			if ( this.ptComboBox.SelectedIndex == 4 )
			{
				if ( this.ct2ComboBox.SelectedIndex > 30 )
				{
					err = "入力電圧が440/110Vの時は計測器用CTを3000/5A以下にしてください";
					this.errorProvider1.SetError(this.ct2ComboBox, err);
				}
				else
					this.errorProvider1.SetError(this.ct2ComboBox, "");
			}
			
			if ( this.ptComboBox.SelectedIndex == 5 )
			{
				if ( this.ct2ComboBox.SelectedIndex > 20 )
				{
					err = "入力電圧が3300/110Vの時は計測器用CTを400/5A以下にしてください";
					this.errorProvider1.SetError(this.ct2ComboBox, err);
				}
				else
					this.errorProvider1.SetError(this.ct2ComboBox, "");
			}
			
			if ( this.ptComboBox.SelectedIndex == 6 )
			{
				if ( this.ct2ComboBox.SelectedIndex > 20 )
				{
					err = "入力電圧が6600/110Vの時は計測器用CTを400/5A以下にしてください";
					this.errorProvider1.SetError(this.ct2ComboBox, err);
				}
				else
					this.errorProvider1.SetError(this.ct2ComboBox, "");
			}
					
			// Same pulse-constant check as the other handlers, with ctRatio taken from the newly
			// selected voltage. Changing from "440/110V" (4) to "6600/110V" (60) multiplies the
			// product by 15.
			if ( this.outComboBox.SelectedIndex == 1 )
			{
				if ( this.pulsComboBox.SelectedIndex == 0 )
				{
					if ( this.ptComboBox.SelectedIndex <= 1 )
						ctRatio = 1;
					else if ( this.ptComboBox.SelectedIndex <= 3 )
						ctRatio = 2;
					else if ( this.ptComboBox.SelectedIndex == 4 )
						ctRatio = 4;
					else if ( this.ptComboBox.SelectedIndex == 5 )
						ctRatio = 30;
					else if ( this.ptComboBox.SelectedIndex == 6 )
						ctRatio = 60;

					switch ( this.ct2ComboBox.SelectedIndex )
					{
						case 0:
							mtrRatio = 1;
							break;
						case 1:
							mtrRatio = 2;
							break;
						case 2:
							mtrRatio = 3;
							break;
						case 3:
							mtrRatio = 4;
							break;
						case 4:
							mtrRatio = 5;
							break;
						case 5:
							mtrRatio = 6;
							break;
						case 6:
							mtrRatio = 8;
							break;
						case 7:
							mtrRatio = 10;
							break;
						case 8:
							mtrRatio = 12;
							break;
						case 9:
							mtrRatio = 15;
							break;
						case 10:
							mtrRatio = 16;
							break;
						case 11:
							mtrRatio = 20;
							break;
						case 12:
							mtrRatio = 24;
							break;
						case 13:
							mtrRatio = 30;
							break;
						case 14:
							mtrRatio = 32;
							break;
						case 15:
							mtrRatio = 36;
							break;
						case 16:
							mtrRatio = 40;
							break;
						case 17:
							mtrRatio = 48;
							break;
						case 18:
							mtrRatio = 50;
							break;
						case 19:
							mtrRatio = 60;
							break;
						case 20:
							mtrRatio = 80;
							break;
						case 21:
							mtrRatio = 100;
							break;
						case 22:
							mtrRatio = 120;
							break;
						case 23:
							mtrRatio = 150;
							break;
						case 24:
							mtrRatio = 160;
							break;
						case 25:
							mtrRatio = 200;
							break;
						case 26:
							mtrRatio = 240;
							break;
						case 27:
							mtrRatio = 300;
							break;
						case 28:
							mtrRatio = 400;
							break;
						case 29:
							mtrRatio = 500;
							break;
						case 30:
							mtrRatio = 600;
							break;
						case 31:
							mtrRatio = 800;
							break;
						case 32:
							mtrRatio = 1000;
							break;
						case 33:
							mtrRatio = 1200;
							break;
					}

					if ( this.pulsWidthComboBox.SelectedIndex == 0 )
						pulsWidth = 125;
					else if ( this.pulsWidthComboBox.SelectedIndex == 1 )
						pulsWidth = 250;

					if ( ( pulsWidth * ctRatio * mtrRatio ) > 300000 ) 
					{
						err = "パルス定数0.1の時は、パルス幅×入力電圧比×計測器用CT≦300000を満たさなくてはいけません";
						this.errorProvider1.SetError(this.pulsComboBox, err);
					}
					else 
					{
						this.errorProvider1.SetError(this.pulsComboBox, "");
					}		
				}
			}
		}
		}
}
