/*
 * A fixed-size dialog that displays PT ratio, CT ratio and a pulse constant as read-only text
 * beside fixed captions. Callers push values in through write-only properties before showing it,
 * and the OK button closes it with DialogResult.OK. The pulse row is created hidden, so a Puls
 * value is stored in the label but not visible unless that row is shown.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using C1.Win.C1Chart;

namespace TELRALOR.EMML
{
	/// <summary>
	/// 機種、PT比、CT比などの基本設定を表示するダイアログを表す。
	/// </summary>
	public class UsbBasicConfigDialog : System.Windows.Forms.Form
	{
        #region [フィールド]

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// Only these three labels receive values, through PT, CT and Puls; the other labels are
        /// fixed captions.
        /// </summary>
        private System.Windows.Forms.Label ptLabel;
        private System.Windows.Forms.Label ctLabel;
        private System.Windows.Forms.Label pulsLabel;
        /// <summary>
        /// 必要なデザイナ変数。
        /// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Indexed by the Puls property value, so 0 shows "0.1" and 3 shows "100".
        /// </summary>
        string[] _puls = { "0.1", "1", "10", "100" };   //パルスで使用している文字列

        #endregion

        #region [初期化／破棄+End Region]
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UsbBasicConfigDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

		}
        /// <summary>
        /// 使用されているすべてのリソースを解放します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only when disposing is true, that is, when Dispose()
            // is called rather than during finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		#endregion

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( UsbBasicConfigDialog ) );
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.ptLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.ctLabel = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.pulsLabel = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point( 8, 16 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 64, 16 );
            this.label1.TabIndex = 0;
            this.label1.Text = "\x6a5f\x7a2e:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point( 80, 16 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 100, 16 );
            this.label2.TabIndex = 1;
            this.label2.Text = "D-call\x2162";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point( 8, 72 );
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size( 64, 16 );
            this.label5.TabIndex = 4;
            this.label5.Text = "PT\x6bd4:";
            // 
            // ptLabel
            // 
            this.ptLabel.Location = new System.Drawing.Point( 80, 72 );
            this.ptLabel.Name = "ptLabel";
            this.ptLabel.Size = new System.Drawing.Size( 100, 16 );
            this.ptLabel.TabIndex = 5;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point( 8, 96 );
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size( 64, 16 );
            this.label7.TabIndex = 6;
            this.label7.Text = "CT\x6bd4:";
            // 
            // ctLabel
            // 
            this.ctLabel.Location = new System.Drawing.Point( 80, 96 );
            this.ctLabel.Name = "ctLabel";
            this.ctLabel.Size = new System.Drawing.Size( 104, 16 );
            this.ctLabel.TabIndex = 7;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point( 8, 120 );
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size( 64, 16 );
            this.label9.TabIndex = 8;
            this.label9.Text = "\x30d1\x30eb\x30b9\x5b9a\x6570:";
            this.label9.Visible = false;
            // 
            // pulsLabel
            // 
            this.pulsLabel.Location = new System.Drawing.Point( 80, 120 );
            this.pulsLabel.Name = "pulsLabel";
            this.pulsLabel.Size = new System.Drawing.Size( 104, 16 );
            this.pulsLabel.TabIndex = 9;
            this.pulsLabel.Visible = false;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button1.Location = new System.Drawing.Point( 120, 152 );
            this.button1.Name = "button1";
            this.button1.TabIndex = 10;
            this.button1.Text = "OK";
            this.AcceptButton = this.button1;
            // 
            // UsbBasicConfigDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size( 5, 12 );
            this.ClientSize = new System.Drawing.Size( 208, 182 );
            this.Controls.Add( this.button1 );
            this.Controls.Add( this.pulsLabel );
            this.Controls.Add( this.label9 );
            this.Controls.Add( this.ctLabel );
            this.Controls.Add( this.label7 );
            this.Controls.Add( this.ptLabel );
            this.Controls.Add( this.label5 );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.label1 );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ( ( System.Drawing.Icon )( resources.GetObject( "$this.Icon" ) ) );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UsbBasicConfigDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "UsbBasicConfig";
            this.ResumeLayout( false );

        } 
		#endregion


        #region [プロパティ]

        /// <summary>
        /// PT
        /// </summary>
        public int PT
        {
            // Write-only; the integer is shown exactly as given, with no unit.
            set { ptLabel.Text = value.ToString(); }
        }
        /// <summary>
        /// CT
        /// </summary>
        public int CT
        {
            set { ctLabel.Text = value.ToString(); }
        }
        /// <summary>
        /// Puls
        /// </summary>
        public int Puls
        {
            // Only values 0 to 3 are valid; 2 shows "10kWh/パルス", and any other value throws
            // IndexOutOfRangeException.
            set { pulsLabel.Text = _puls[value] + "kWh/パルス"; }
        }
        #endregion



}
}
