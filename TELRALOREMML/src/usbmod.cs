namespace TELRALOR.EMML
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.Reflection;
	using System.IO;
	using System.Timers;
	using System.Diagnostics;



    public class VersionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.LinkLabel linkLabel1;
        private PictureBox pictureBox1;
        private Label productLabel;
        private Label copyRightLabel;
        private Label versionLabel;
        private Label companyLabel;
		/// <summary>
		/// 必要なデザイナ変数
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public VersionDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースを解放します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is disposed only on an explicit Dispose, not from the
			// finalizer path.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

                private void InitializeComponent()
                {
                        System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VersionDialog));
                        this.button1 = new System.Windows.Forms.Button();
                        this.productLabel = new System.Windows.Forms.Label();
                        this.copyRightLabel = new System.Windows.Forms.Label();
                        this.linkLabel1 = new System.Windows.Forms.LinkLabel();
                        this.versionLabel = new System.Windows.Forms.Label();
                        this.pictureBox1 = new System.Windows.Forms.PictureBox();
                        this.companyLabel = new System.Windows.Forms.Label();
                        this.SuspendLayout();
                        //
                        // button1
                        //
                        this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
                        this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
                        this.button1.Location = new System.Drawing.Point(248, 136);
                        this.button1.Name = "button1";
                        this.button1.TabIndex = 0;
                        this.button1.Text = "OK";
                        //
                        // productLabel
                        //
                        this.productLabel.Location = new System.Drawing.Point(64, 16);
                        this.productLabel.Name = "productLabel";
                        this.productLabel.Size = new System.Drawing.Size(248, 16);
                        this.productLabel.TabIndex = 1;
                        this.productLabel.Text = "ｅモニター監視ソフト for LAN";
                        //
                        // copyRightLabel
                        //
                        this.copyRightLabel.Location = new System.Drawing.Point(64, 88);
                        this.copyRightLabel.Name = "copyRightLabel";
                        this.copyRightLabel.Size = new System.Drawing.Size(264, 16);
                        this.copyRightLabel.TabIndex = 2;
                        this.copyRightLabel.Text = "Copyrightc 2009 Telralor Electric Inc";
                        //
                        // linkLabel1
                        //
                        this.linkLabel1.Location = new System.Drawing.Point(64, 112);
                        this.linkLabel1.Name = "linkLabel1";
                        this.linkLabel1.Size = new System.Drawing.Size(152, 16);
                        this.linkLabel1.TabIndex = 3;
                        this.linkLabel1.TabStop = true;
                        this.linkLabel1.Text = "http://www.telralor.example/";
                        this.linkLabel1.Visible = false;
                        this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
                        //
                        // versionLabel
                        //
                        this.versionLabel.Location = new System.Drawing.Point(64, 40);
                        this.versionLabel.Name = "versionLabel";
                        this.versionLabel.Size = new System.Drawing.Size(248, 16);
                        this.versionLabel.TabIndex = 4;
                        this.versionLabel.Text = "バージョン 1.00";
                        //
                        // pictureBox1
                        //
                        this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
                        this.pictureBox1.Location = new System.Drawing.Point(8, 16);
                        this.pictureBox1.Name = "pictureBox1";
                        this.pictureBox1.Size = new System.Drawing.Size(48, 48);
                        this.pictureBox1.TabIndex = 5;
                        this.pictureBox1.TabStop = false;
                        //
                        // companyLabel
                        //
                        this.companyLabel.Location = new System.Drawing.Point(64, 64);
                        this.companyLabel.Name = "companyLabel";
                        this.companyLabel.Size = new System.Drawing.Size(248, 16);
                        this.companyLabel.TabIndex = 6;
                        this.companyLabel.Text = "company";
                        //
                        // VersionDialog
                        //
                        this.AcceptButton = this.button1;
                        this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
                        this.ClientSize = new System.Drawing.Size(338, 174);
                        this.Controls.Add(this.companyLabel);
                        this.Controls.Add(this.pictureBox1);
                        this.Controls.Add(this.versionLabel);
                        this.Controls.Add(this.linkLabel1);
                        this.Controls.Add(this.copyRightLabel);
                        this.Controls.Add(this.productLabel);
                        this.Controls.Add(this.button1);
                        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
                        this.MaximizeBox = false;
                        this.MinimizeBox = false;
                        this.Name = "VersionDialog";
                        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                        this.Text = "バージョン情報";
                        this.Load += new System.EventHandler(this.VersionDialog_Load);
                        this.ResumeLayout(false);
                }

		/// <summary>
		/// Falls back to the file name without extension from the assembly's CodeBase when the
		/// title attribute is missing or empty; VersionDialog_Load does not use this property.
		/// </summary>
		public string AssemblyTitle
		{
			get
			{
				// アセンブリのタイトル属性を取得する
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
				if (attributes.Length > 0)
				{
					AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
					if (titleAttribute.Title != "")
					{
						// アセンブリのタイトル属性が空ではないのならば、
						// to AssemblyTitleAttribute.Title
						return titleAttribute.Title;
					}
				}
				// the assembly's title is empty.
				// to file name without extension
				return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
			}
		}

		public string AssemblyVersion
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		public string AssemblyDescription
		{
			get
			{
				// アセンブリの説明属性を取得する
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
				// A missing attribute yields an empty string, which leaves the label blank.
				if (attributes.Length == 0)
				{
					// 説明属性がなかった場合
					return "";
				}
				// 説明属性があったとき
				// to AssemblyDescriptionAttribute.Description
				return ((AssemblyDescriptionAttribute)attributes[0]).Description;
			}
		}

		public string AssemblyProduct
		{
			get
			{
				// アセンブリの製品名属性を取得する
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
				if (attributes.Length == 0)
				{
					// 属性がなかった場合とき
					return "";
				}
				// 属性があったとき
				// to AssemblyProductAttribute.Product
				return ((AssemblyProductAttribute)attributes[0]).Product;
			}
		}

		public string AssemblyCopyright
		{
			get
			{
				// アセンブリの著作権属性を取得する
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
				if (attributes.Length == 0)
				{
					// 属性がなかった場合
					return "";
				}
				// 属性があったとき
				//  to AssemblyCopyrightAttribute.Copyright
				return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
			}
		}

		public string AssemblyCompany
		{
			get
			{
				// アセンブリの会社名属性を取得する
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
				if (attributes.Length == 0)
				{
					// 属性がなかった場合とき
					return "";
				}
				// 属性があったとき
				// to AssemblyCompanyAttribute.Company
				return ((AssemblyCompanyAttribute)attributes[0]).Company;
			}
		}

		#region 2008.12.30 ブラウザを開くのをワークアラウンドにしたまま該当メソッドを残存する
		/// <summary>
		/// Starts a process whose file name is the link label's text; the label is created with
		/// Visible = false, so it cannot be clicked unless it is shown first.
		/// </summary>
		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process proc = new Process();
			proc.StartInfo.FileName = linkLabel1.Text;
			proc.Start();
		}
		#endregion

        /// <summary>
        /// Runs after InitializeComponent, so these assembly values replace the designer's
        /// placeholder texts.
        /// </summary>
        private void VersionDialog_Load(object sender, EventArgs e)
        {
            this.productLabel.Text = AssemblyProduct;
            this.versionLabel.Text = String.Format("バージョン {0}", this.AssemblyVersion);
            this.companyLabel.Text = AssemblyCompany;
            this.copyRightLabel.Text = AssemblyCopyright;
        }
	}

	public delegate DataTable DownloadWorkerDelegate(params object[] args);
}
