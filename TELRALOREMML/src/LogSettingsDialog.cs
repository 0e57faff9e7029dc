/*
 * Edits where the application writes its CSV log files: one folder, plus a file name and an
 * enabled flag per log kind, each held by a LogFileTextBox and grouped on tabs for power/energy,
 * CO2, rough charge and fixed charge. The caller assigns a LogSettings object through the property
 * before showing the form. Load removes the fixed-charge tab and copies each entry into its box;
 * OK copies the boxes back into the same object and closes with DialogResult.OK. Validating
 * handlers reject empty or ill-formed folder and file names. CheckExistFileName marks duplicate
 * enabled names through the shared ErrorProvider, and the firstup counter it shares with its
 * callers limits the duplicate warning box to one until a check finds no duplicates.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;



namespace TELRALOR.EMML
{
        /// <summary>
        /// ログファイルダイアログクラス
        /// </summary>
	public class LogSettingsDialog : System.Windows.Forms.Form
	{
                //実体関数

                /// <summary>
                /// Label
                /// </summary>
		private System.Windows.Forms.Label label1;
                /// <summary>
                /// FolderBrowserDialog
                /// </summary>
                private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
                /// <summary>
                /// Button キャンセル
                /// </summary>
		private System.Windows.Forms.Button cancelButton;
                /// <summary>
                /// Button Ok
                /// </summary>
		private System.Windows.Forms.Button okButton;
                /// <summary>
                /// Button フォルダ指定
                /// </summary>
		private System.Windows.Forms.Button folderSelectButton;
                /// <summary>
                /// TextBox フォルダ
                /// </summary>
		private System.Windows.Forms.TextBox folderBox;
                /// <summary>
                /// TabControl
                /// </summary>
                private System.Windows.Forms.TabControl tabControl1;
                /// <summary>
                /// TabPage1(電力/電力量)
                /// </summary>
		private System.Windows.Forms.TabPage tabPage1;
                /// <summary>
                /// TabPage2(CO2換算)
                /// </summary>
		private System.Windows.Forms.TabPage tabPage2;
                /// <summary>
                /// TabPage3(概算料金)
                /// </summary>
		private System.Windows.Forms.TabPage tabPage3;
                /// <summary>
                /// TabPage4(確定料金)
                /// </summary>
		private System.Windows.Forms.TabPage tabPage4;
                /// <summary>
                ///月別電力使用量ログファイル名
                /// </summary>
                private TELRALOR.EMML.Controls.LogFileTextBox energyMonthlyLogFile;
                /// <summary>
                ///月別日平均電力使用量ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyDailyAverageLogFile;
                /// <summary>
                /// 月別積算電力量ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyIntegralityLogFile;
                /// <summary>
                /// 30分別電力使用量ログファイル名
                /// </summary>
                private TELRALOR.EMML.Controls.LogFileTextBox energyHalfHourlyLogFile;
                /// <summary>
                /// 時間別電力使用量ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyHourlyLogFile;
                /// <summary>
                /// 日別電力使用量ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyDailyLogFile;
                /// <summary>
                /// 電力量前年同月比ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyLastYearRatioLogFile;
                /// <summary>
                /// 月別稼働日平均電力使用量ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyWorkdayAverageLogFile;
                /// <summary>
                /// 月別目標値比ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyMonthlyTargetRatioLogFile;
                /// <summary>
                /// 時間別目標値比ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyHourlyTargetRatioLogFile;
                /// <summary>
                /// 月別最大デマンド電力ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyDemandPeekLogFile;
                /// <summary>
                /// デマンド電力ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyDemandLogFile;
                /// <summary>
                /// 瞬時電力ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyInstantaneousLogFile;
                /// <summary>
                /// CO2換算前年同月比ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox co2LastYearRatioLogFile;
                /// <summary>
                /// 時間別CO2換算ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox co2HourlyLogFile;
                /// <summary>
                /// 日別CO2換算ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox co2DailyLogFile;
                /// <summary>
                /// 月別CO2換算ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox co2MonthlyLogFile;
                /// <summary>
                /// 概算料金前年同月比ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox roughChargeLastYearRatioLogFile;
                /// <summary>
                /// 時間別概算料金ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox roughChargeHourlyLogFile;
                /// <summary>
                /// 日別概算料金ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox roughChargeDailyLogFile;
                /// <summary>
                /// 月別概算料金ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox roughChargeMonthlyLogFile;
                /// <summary>
                /// 確定料金前年同月比ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox fixedChargeLastYearRatioLogFile;
                /// <summary>
                /// 月別確定料金ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox fixedChargeMonthlyLogFile;
                /// <summary>
                /// ErrorProvider
                /// </summary>
                private System.Windows.Forms.ErrorProvider errorProvider1;
                /// <summary>
                /// 月別時間帯電力使用量ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyMonthlyZoneLogFile;
                /// <summary>
                /// 日別時間帯電力使用量ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox energyDailyZoneLogFile;
                /// <summary>
                /// 月別時間帯概算料金電力ログファイル名
                /// </summary>
		private TELRALOR.EMML.Controls.LogFileTextBox roughChargeMonthlyZoneLogFile;
                /// <summary>
                /// 日別時間帯概算料金電力ログファイル名
                /// </summary>
                private TELRALOR.EMML.Controls.LogFileTextBox roughChargeDailyZoneLogFile;
                /// <summary>
                /// Required designer variable.
                /// </summary>
		private System.ComponentModel.Container components = null;
                /// <summary>
                /// ログファイル情報クラス
                /// </summary>
		private LogSettings settings = new LogSettings();
                /// <summary>
                ///初回の値
                /// </summary>
		private int firstup = 0;

                /// <summary>
                /// コンストラクター
                /// </summary>
		public LogSettingsDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

                /// <summary>
                /// リソースの後処理
                /// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose call, not from the
			// finalizer path where disposing is false.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base Form disposes the child controls added to its Controls collection,
			// including every LogFileTextBox and the tab pages.
			base.Dispose( disposing );
		}

                /// <summary>
                /// LogSettingsDialog
                /// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LogSettingsDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.folderBox = new System.Windows.Forms.TextBox();
			this.folderSelectButton = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.energyDailyZoneLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyMonthlyTargetRatioLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyHourlyTargetRatioLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyDemandPeekLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyDemandLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyInstantaneousLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyMonthlyZoneLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyHourlyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyDailyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyLastYearRatioLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyWorkdayAverageLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyDailyAverageLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyIntegralityLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyMonthlyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.energyHalfHourlyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.co2LastYearRatioLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.co2HourlyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.co2DailyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.co2MonthlyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.roughChargeDailyZoneLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.roughChargeLastYearRatioLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.roughChargeHourlyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.roughChargeDailyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.roughChargeMonthlyZoneLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.roughChargeMonthlyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.fixedChargeLastYearRatioLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.fixedChargeMonthlyLogFile = new TELRALOR.EMML.Controls.LogFileTextBox();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 19);
			this.label1.TabIndex = 0;
			this.label1.Text = "ログフォルダ:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// folderBox
			// 
			this.folderBox.Location = new System.Drawing.Point(80, 16);
			this.folderBox.Name = "folderBox";
			this.folderBox.Size = new System.Drawing.Size(320, 19);
			this.folderBox.TabIndex = 1;
			this.folderBox.Text = "textBox1";
			this.folderBox.Validating += new System.ComponentModel.CancelEventHandler(this.folderBox_Validating);
			// 
			// folderSelectButton
			// 
			this.folderSelectButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.folderSelectButton.Location = new System.Drawing.Point(408, 16);
			this.folderSelectButton.Name = "folderSelectButton";
			this.folderSelectButton.Size = new System.Drawing.Size(24, 19);
			this.folderSelectButton.TabIndex = 2;
			this.folderSelectButton.Text = "...";
			this.folderSelectButton.Click += new System.EventHandler(this.folderSelectButton_Click);
			// 
			// folderBrowserDialog1
			// 
			this.folderBrowserDialog1.Description = "ログファイルを格納するフォルダを選択してください。";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton.Location = new System.Drawing.Point(368, 448);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "キャンセル";
			// 
			// okButton
			// 
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.okButton.Location = new System.Drawing.Point(280, 448);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Location = new System.Drawing.Point(8, 48);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(440, 392);
			this.tabControl1.TabIndex = 3;
			this.tabControl1.TabIndexChanged += new System.EventHandler(this.tabControl1_TabIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.energyDailyZoneLogFile);
			this.tabPage1.Controls.Add(this.energyMonthlyTargetRatioLogFile);
			this.tabPage1.Controls.Add(this.energyHourlyTargetRatioLogFile);
			this.tabPage1.Controls.Add(this.energyDemandPeekLogFile);
			this.tabPage1.Controls.Add(this.energyDemandLogFile);
			this.tabPage1.Controls.Add(this.energyInstantaneousLogFile);
			this.tabPage1.Controls.Add(this.energyMonthlyZoneLogFile);
			this.tabPage1.Controls.Add(this.energyHourlyLogFile);
			this.tabPage1.Controls.Add(this.energyDailyLogFile);
			this.tabPage1.Controls.Add(this.energyLastYearRatioLogFile);
			this.tabPage1.Controls.Add(this.energyWorkdayAverageLogFile);
			this.tabPage1.Controls.Add(this.energyDailyAverageLogFile);
			this.tabPage1.Controls.Add(this.energyIntegralityLogFile);
			this.tabPage1.Controls.Add(this.energyMonthlyLogFile);
			this.tabPage1.Controls.Add(this.energyHalfHourlyLogFile);
			this.tabPage1.Location = new System.Drawing.Point(4, 21);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(432, 367);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "電力/電力量";
			// 
			// energyDailyZoneLogFile
			// 
			this.energyDailyZoneLogFile.Location = new System.Drawing.Point(16, 200);
			this.energyDailyZoneLogFile.LogSuffix = "-年月.csv";
			this.energyDailyZoneLogFile.LogText = "日別時間帯電力使用量ログ:";
			this.energyDailyZoneLogFile.Name = "energyDailyZoneLogFile";
			this.energyDailyZoneLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyDailyZoneLogFile.TabIndex = 9;
			this.energyDailyZoneLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyDailyZoneLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyMonthlyTargetRatioLogFile
			// 
			this.energyMonthlyTargetRatioLogFile.Location = new System.Drawing.Point(16, 272);
			this.energyMonthlyTargetRatioLogFile.LogSuffix = "-年.csv";
			this.energyMonthlyTargetRatioLogFile.LogText = "月別目標値比ログ:";
			this.energyMonthlyTargetRatioLogFile.Name = "energyMonthlyTargetRatioLogFile";
			this.energyMonthlyTargetRatioLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyMonthlyTargetRatioLogFile.TabIndex = 14;
			this.energyMonthlyTargetRatioLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyMonthlyTargetRatioLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyHourlyTargetRatioLogFile
			// 
			this.energyHourlyTargetRatioLogFile.Location = new System.Drawing.Point(16, 344);
			this.energyHourlyTargetRatioLogFile.LogSuffix = "-年月日.csv";
			this.energyHourlyTargetRatioLogFile.LogText = "時間別目標値比ログ:";
			this.energyHourlyTargetRatioLogFile.Name = "energyHourlyTargetRatioLogFile";
			this.energyHourlyTargetRatioLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyHourlyTargetRatioLogFile.TabIndex = 13;
			this.energyHourlyTargetRatioLogFile.Visible = false;
			this.energyHourlyTargetRatioLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyHourlyTargetRatioLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyDemandPeekLogFile
			// 
			this.energyDemandPeekLogFile.Location = new System.Drawing.Point(16, 248);
			this.energyDemandPeekLogFile.LogSuffix = "-年.csv";
			this.energyDemandPeekLogFile.LogText = "月別最大デマンド電力ログ:";
			this.energyDemandPeekLogFile.Name = "energyDemandPeekLogFile";
			this.energyDemandPeekLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyDemandPeekLogFile.TabIndex = 12;
			this.energyDemandPeekLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyDemandPeekLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyDemandLogFile
			// 
			this.energyDemandLogFile.Location = new System.Drawing.Point(16, 320);
			this.energyDemandLogFile.LogSuffix = "-年.csv";
			this.energyDemandLogFile.LogText = "デマンド電力ログ:";
			this.energyDemandLogFile.Name = "energyDemandLogFile";
			this.energyDemandLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyDemandLogFile.TabIndex = 11;
			this.energyDemandLogFile.Visible = false;
			this.energyDemandLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyDemandLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyInstantaneousLogFile
			// 
			this.energyInstantaneousLogFile.Location = new System.Drawing.Point(16, 224);
			this.energyInstantaneousLogFile.LogSuffix = "-年月日.csv";
			this.energyInstantaneousLogFile.LogText = "瞬時電力ログ:";
			this.energyInstantaneousLogFile.Name = "energyInstantaneousLogFile";
			this.energyInstantaneousLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyInstantaneousLogFile.TabIndex = 10;
			this.energyInstantaneousLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyInstantaneousLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyMonthlyZoneLogFile
			// 
			this.energyMonthlyZoneLogFile.Location = new System.Drawing.Point(16, 176);
			this.energyMonthlyZoneLogFile.LogSuffix = "-年.csv";
			this.energyMonthlyZoneLogFile.LogText = "月別時間帯電力使用量ログ:";
			this.energyMonthlyZoneLogFile.Name = "energyMonthlyZoneLogFile";
			this.energyMonthlyZoneLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyMonthlyZoneLogFile.TabIndex = 8;
			this.energyMonthlyZoneLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyMonthlyZoneLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyHourlyLogFile
			// 
			this.energyHourlyLogFile.Location = new System.Drawing.Point(16, 152);
			this.energyHourlyLogFile.LogSuffix = "-年月日.csv";
			this.energyHourlyLogFile.LogText = "時間別電力使用量ログ:";
			this.energyHourlyLogFile.Name = "energyHourlyLogFile";
			this.energyHourlyLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyHourlyLogFile.TabIndex = 6;
			this.energyHourlyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyHourlyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyDailyLogFile
			// 
			this.energyDailyLogFile.Location = new System.Drawing.Point(16, 128);
			this.energyDailyLogFile.LogSuffix = "-年月.csv";
			this.energyDailyLogFile.LogText = "日別電力使用量ログ:";
			this.energyDailyLogFile.Name = "energyDailyLogFile";
			this.energyDailyLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyDailyLogFile.TabIndex = 5;
			this.energyDailyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyDailyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyLastYearRatioLogFile
			// 
			this.energyLastYearRatioLogFile.Location = new System.Drawing.Point(16, 104);
			this.energyLastYearRatioLogFile.LogSuffix = "-年.csv";
			this.energyLastYearRatioLogFile.LogText = "電力量前年同月比ログ:";
			this.energyLastYearRatioLogFile.Name = "energyLastYearRatioLogFile";
			this.energyLastYearRatioLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyLastYearRatioLogFile.TabIndex = 4;
			this.energyLastYearRatioLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyLastYearRatioLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyWorkdayAverageLogFile
			// 
			this.energyWorkdayAverageLogFile.Location = new System.Drawing.Point(16, 80);
			this.energyWorkdayAverageLogFile.LogSuffix = "-年.csv";
			this.energyWorkdayAverageLogFile.LogText = "月別稼働日平均電力使用量ログ:";
			this.energyWorkdayAverageLogFile.Name = "energyWorkdayAverageLogFile";
			this.energyWorkdayAverageLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyWorkdayAverageLogFile.TabIndex = 3;
			this.energyWorkdayAverageLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyWorkdayAverageLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyDailyAverageLogFile
			// 
			this.energyDailyAverageLogFile.Location = new System.Drawing.Point(16, 56);
			this.energyDailyAverageLogFile.LogSuffix = "-年.csv";
			this.energyDailyAverageLogFile.LogText = "月別日平均電力使用量ログ:";
			this.energyDailyAverageLogFile.Name = "energyDailyAverageLogFile";
			this.energyDailyAverageLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyDailyAverageLogFile.TabIndex = 2;
			this.energyDailyAverageLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyDailyAverageLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyIntegralityLogFile
			// 
			this.energyIntegralityLogFile.Location = new System.Drawing.Point(16, 32);
			this.energyIntegralityLogFile.LogSuffix = "-年.csv";
			this.energyIntegralityLogFile.LogText = "月別積算電力量ログ:";
			this.energyIntegralityLogFile.Name = "energyIntegralityLogFile";
			this.energyIntegralityLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyIntegralityLogFile.TabIndex = 1;
			this.energyIntegralityLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyIntegralityLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyMonthlyLogFile
			// 
			this.energyMonthlyLogFile.Location = new System.Drawing.Point(16, 8);
			this.energyMonthlyLogFile.LogSuffix = "-年.csv";
			this.energyMonthlyLogFile.LogText = "月別電力使用量ログ:";
			this.energyMonthlyLogFile.Name = "energyMonthlyLogFile";
			this.energyMonthlyLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyMonthlyLogFile.TabIndex = 0;
			this.energyMonthlyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyMonthlyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// energyHalfHourlyLogFile
			// 
			this.energyHalfHourlyLogFile.Location = new System.Drawing.Point(16, 296);
			this.energyHalfHourlyLogFile.LogSuffix = "-年月日.csv";
			this.energyHalfHourlyLogFile.LogText = "30分別電力使用量ログ:";
			this.energyHalfHourlyLogFile.Name = "energyHalfHourlyLogFile";
			this.energyHalfHourlyLogFile.Size = new System.Drawing.Size(400, 24);
			this.energyHalfHourlyLogFile.TabIndex = 7;
			this.energyHalfHourlyLogFile.Visible = false;
			this.energyHalfHourlyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.energyHalfHourlyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.co2LastYearRatioLogFile);
			this.tabPage2.Controls.Add(this.co2HourlyLogFile);
			this.tabPage2.Controls.Add(this.co2DailyLogFile);
			this.tabPage2.Controls.Add(this.co2MonthlyLogFile);
			this.tabPage2.Location = new System.Drawing.Point(4, 21);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(432, 367);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "CO2換算";
			// 
			// co2LastYearRatioLogFile
			// 
			this.co2LastYearRatioLogFile.Location = new System.Drawing.Point(16, 80);
			this.co2LastYearRatioLogFile.LogSuffix = "-年.csv";
			this.co2LastYearRatioLogFile.LogText = "CO2換算前年同月比ログ:";
			this.co2LastYearRatioLogFile.Name = "co2LastYearRatioLogFile";
			this.co2LastYearRatioLogFile.Size = new System.Drawing.Size(400, 24);
			this.co2LastYearRatioLogFile.TabIndex = 3;
			this.co2LastYearRatioLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.co2LastYearRatioLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// co2HourlyLogFile
			// 
			this.co2HourlyLogFile.Location = new System.Drawing.Point(16, 56);
			this.co2HourlyLogFile.LogSuffix = "-年月日.csv";
			this.co2HourlyLogFile.LogText = "時間別CO2換算ログ:";
			this.co2HourlyLogFile.Name = "co2HourlyLogFile";
			this.co2HourlyLogFile.Size = new System.Drawing.Size(400, 24);
			this.co2HourlyLogFile.TabIndex = 2;
			this.co2HourlyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.co2HourlyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// co2DailyLogFile
			// 
			this.co2DailyLogFile.Location = new System.Drawing.Point(16, 32);
			this.co2DailyLogFile.LogSuffix = "-年月.csv";
			this.co2DailyLogFile.LogText = "日別CO2換算ログ:";
			this.co2DailyLogFile.Name = "co2DailyLogFile";
			this.co2DailyLogFile.Size = new System.Drawing.Size(400, 24);
			this.co2DailyLogFile.TabIndex = 1;
			this.co2DailyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.co2DailyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// co2MonthlyLogFile
			// 
			this.co2MonthlyLogFile.Location = new System.Drawing.Point(16, 8);
			this.co2MonthlyLogFile.LogSuffix = "-年.csv";
			this.co2MonthlyLogFile.LogText = "月別CO2換算ログ:";
			this.co2MonthlyLogFile.Name = "co2MonthlyLogFile";
			this.co2MonthlyLogFile.Size = new System.Drawing.Size(400, 24);
			this.co2MonthlyLogFile.TabIndex = 0;
			this.co2MonthlyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.co2MonthlyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.roughChargeDailyZoneLogFile);
			this.tabPage3.Controls.Add(this.roughChargeLastYearRatioLogFile);
			this.tabPage3.Controls.Add(this.roughChargeHourlyLogFile);
			this.tabPage3.Controls.Add(this.roughChargeDailyLogFile);
			this.tabPage3.Controls.Add(this.roughChargeMonthlyZoneLogFile);
			this.tabPage3.Controls.Add(this.roughChargeMonthlyLogFile);
			this.tabPage3.Location = new System.Drawing.Point(4, 21);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(432, 367);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "料金(概算)";
			// 
			// roughChargeDailyZoneLogFile
			// 
			this.roughChargeDailyZoneLogFile.Location = new System.Drawing.Point(16, 104);
			this.roughChargeDailyZoneLogFile.LogSuffix = "-年.csv";
			this.roughChargeDailyZoneLogFile.LogText = "日別時間帯概算料金ログ:";
			this.roughChargeDailyZoneLogFile.Name = "roughChargeDailyZoneLogFile";
			this.roughChargeDailyZoneLogFile.Size = new System.Drawing.Size(400, 24);
			this.roughChargeDailyZoneLogFile.TabIndex = 4;
			this.roughChargeDailyZoneLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.roughChargeDailyZoneLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// roughChargeLastYearRatioLogFile
			// 
			this.roughChargeLastYearRatioLogFile.Location = new System.Drawing.Point(16, 128);
			this.roughChargeLastYearRatioLogFile.LogSuffix = "-年.csv";
			this.roughChargeLastYearRatioLogFile.LogText = "概算料金前年同月比ログ:";
			this.roughChargeLastYearRatioLogFile.Name = "roughChargeLastYearRatioLogFile";
			this.roughChargeLastYearRatioLogFile.Size = new System.Drawing.Size(400, 24);
			this.roughChargeLastYearRatioLogFile.TabIndex = 5;
			this.roughChargeLastYearRatioLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.roughChargeLastYearRatioLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// roughChargeHourlyLogFile
			// 
			this.roughChargeHourlyLogFile.Location = new System.Drawing.Point(16, 56);
			this.roughChargeHourlyLogFile.LogSuffix = "-年月日.csv";
			this.roughChargeHourlyLogFile.LogText = "時間別概算料金ログ:";
			this.roughChargeHourlyLogFile.Name = "roughChargeHourlyLogFile";
			this.roughChargeHourlyLogFile.Size = new System.Drawing.Size(400, 24);
			this.roughChargeHourlyLogFile.TabIndex = 2;
			this.roughChargeHourlyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.roughChargeHourlyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// roughChargeDailyLogFile
			// 
			this.roughChargeDailyLogFile.Location = new System.Drawing.Point(16, 32);
			this.roughChargeDailyLogFile.LogSuffix = "-年月.csv";
			this.roughChargeDailyLogFile.LogText = "日別概算料金ログ:";
			this.roughChargeDailyLogFile.Name = "roughChargeDailyLogFile";
			this.roughChargeDailyLogFile.Size = new System.Drawing.Size(400, 24);
			this.roughChargeDailyLogFile.TabIndex = 1;
			this.roughChargeDailyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.roughChargeDailyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// roughChargeMonthlyZoneLogFile
			// 
			this.roughChargeMonthlyZoneLogFile.Location = new System.Drawing.Point(16, 80);
			this.roughChargeMonthlyZoneLogFile.LogSuffix = "-年.csv";
			this.roughChargeMonthlyZoneLogFile.LogText = "月別時間帯概算料金ログ:";
			this.roughChargeMonthlyZoneLogFile.Name = "roughChargeMonthlyZoneLogFile";
			this.roughChargeMonthlyZoneLogFile.Size = new System.Drawing.Size(400, 24);
			this.roughChargeMonthlyZoneLogFile.TabIndex = 3;
			this.roughChargeMonthlyZoneLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.roughChargeMonthlyZoneLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// roughChargeMonthlyLogFile
			// 
			this.roughChargeMonthlyLogFile.Location = new System.Drawing.Point(16, 8);
			this.roughChargeMonthlyLogFile.LogSuffix = "-年.csv";
			this.roughChargeMonthlyLogFile.LogText = "月別概算料金ログ:";
			this.roughChargeMonthlyLogFile.Name = "roughChargeMonthlyLogFile";
			this.roughChargeMonthlyLogFile.Size = new System.Drawing.Size(400, 24);
			this.roughChargeMonthlyLogFile.TabIndex = 0;
			this.roughChargeMonthlyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.roughChargeMonthlyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.fixedChargeLastYearRatioLogFile);
			this.tabPage4.Controls.Add(this.fixedChargeMonthlyLogFile);
			this.tabPage4.Location = new System.Drawing.Point(4, 21);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(432, 367);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "料金(確定)";
			// 
			// fixedChargeLastYearRatioLogFile
			// 
			this.fixedChargeLastYearRatioLogFile.Location = new System.Drawing.Point(16, 32);
			this.fixedChargeLastYearRatioLogFile.LogSuffix = "-年.csv";
			this.fixedChargeLastYearRatioLogFile.LogText = "確定料金前年同月比ログ:";
			this.fixedChargeLastYearRatioLogFile.Name = "fixedChargeLastYearRatioLogFile";
			this.fixedChargeLastYearRatioLogFile.Size = new System.Drawing.Size(392, 24);
			this.fixedChargeLastYearRatioLogFile.TabIndex = 1;
			this.fixedChargeLastYearRatioLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.fixedChargeLastYearRatioLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// fixedChargeMonthlyLogFile
			// 
			this.fixedChargeMonthlyLogFile.Location = new System.Drawing.Point(16, 8);
			this.fixedChargeMonthlyLogFile.LogSuffix = "-年.csv";
			this.fixedChargeMonthlyLogFile.LogText = "月別確定料金ログ:";
			this.fixedChargeMonthlyLogFile.Name = "fixedChargeMonthlyLogFile";
			this.fixedChargeMonthlyLogFile.Size = new System.Drawing.Size(392, 24);
			this.fixedChargeMonthlyLogFile.TabIndex = 0;
			this.fixedChargeMonthlyLogFile.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateLogFileTextBox);
			this.fixedChargeMonthlyLogFile.Validated += new System.EventHandler(this.LogFile_Validated);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// LogSettingsDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(458, 480);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.folderSelectButton);
			this.Controls.Add(this.folderBox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LogSettingsDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ログファイル設定";
			this.Load += new System.EventHandler(this.LogSettingsDialog_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.ResumeLayout(false);
		}

                /// <summary>
                /// ログファイル情報クラスのプロパティ
                /// </summary>
                public LogSettings LogSettings
		{
			// Returns the object itself, so the values written by okButton_Click are visible to
			// the caller through any reference it already holds.
			get 
			{ 
				//ログファイル情報クラスを戻る
				return settings;
			}
			// Load reads from this object, so a replacement must be assigned before the dialog is
			// shown or it will not appear in the boxes.
			set
			{
				//ログファイル情報クラスの値を設定する
				settings = value;
			}
		}
                /// <summary>
                /// 「フォルダ指定」ボタンClickイベント
                /// </summary>
                /// <param name="sender">送信元</param>
                /// <param name="e">eオブジェクト</param>
		private void folderSelectButton_Click(object sender, System.EventArgs e)
		{
	
			// Seeds the browser with the typed path, so it opens at the current folder when that
			// path exists.
			folderBrowserDialog1.SelectedPath = folderBox.Text ;

			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) 
			{
				// The text box changes only when the user confirms; cancelling the browser keeps
				// the typed value.
				folderBox.Text = folderBrowserDialog1.SelectedPath;
			}

		}
                
                /// <summary>
                ///ログファイルダイアログがロードする時に発生するイベント
                /// </summary>
                /// <param name="sender">送信元</param>
                /// <param name="e">eオブジェクト</param>
		private void LogSettingsDialog_Load(object sender, System.EventArgs e)
		{
			//確定料金のTabPageは表示しない
			tabControl1.TabPages.Remove( tabPage4 );
			
			//フォルダ 
			folderBox.Text = settings.Folder;

			//月別電力使用量ログファイル
			energyMonthlyLogFile.LogFileSettings = settings.energyMonthlyLogFile;
			//月別積算電力使用量ログファイル
			energyIntegralityLogFile.LogFileSettings = settings.energyIntegralityLogFile;
			//月別日平均電力使用量ログファイル
			energyDailyAverageLogFile.LogFileSettings = settings.energyDailyAverageLogFile;
			//月別稼働日平均電力使用量ログファイル
			energyWorkdayAverageLogFile.LogFileSettings = settings.energyWorkdayAverageLogFile;
			//電力量前年同月比ログファイル
			energyLastYearRatioLogFile.LogFileSettings = settings.energyLastYearRatioLogFile;
			//日別電力使用量ログファイル
			energyDailyLogFile.LogFileSettings = settings.energyDailyLogFile;
			//時間別電力使用量ログファイル
			energyHourlyLogFile.LogFileSettings = settings.energyHourlyLogFile;
			//月別時間帯電力使用量ログファイル
			energyMonthlyZoneLogFile.LogFileSettings = settings.energyMonthlyZoneLogFile;
			//日別時間帯電力使用量ログファイル
			energyDailyZoneLogFile.LogFileSettings = settings.energyDailyZoneLogFile;
			//瞬時電力ログファイル
			energyInstantaneousLogFile.LogFileSettings = settings.energyInstantaneousLogFile;
			//月別最大デマンド電力ログファイル
			energyDemandPeekLogFile.LogFileSettings = settings.energyDemandPeekLogFile;
			//月別目標値比ログファイル
			energyMonthlyTargetRatioLogFile.LogFileSettings = settings.energyMonthlyTargetRatioLogFile;

			//月別CO2換算ログファイル
			co2MonthlyLogFile.LogFileSettings = settings.co2MonthlyLogFile;
			//日別CO2換算ログファイル
			co2DailyLogFile.LogFileSettings = settings.co2DailyLogFile;
			//時間別CO2換算ログファイル
			co2HourlyLogFile.LogFileSettings = settings.co2HourlyLogFile;
			//CO2換算前年同月比ログファイル
			co2LastYearRatioLogFile.LogFileSettings = settings.co2LastYearRatioLogFile;

			//月別概算料金ログファイル
			roughChargeMonthlyLogFile.LogFileSettings = settings.roughChargeMonthlyLogFile;
			//日別概算料金ログファイル
			roughChargeDailyLogFile.LogFileSettings = settings.rouchChargeDailyLogFile;
			//時間別概算料金ログファイル
			roughChargeHourlyLogFile.LogFileSettings = settings.rouchChargeHourlyLogFile;
			//月別時間帯概算料金ログファイル
			roughChargeMonthlyZoneLogFile.LogFileSettings = settings.rouchChargeMonthlyZoneLogFile;
			//日別時間帯概算料金ログファイル
			roughChargeDailyZoneLogFile.LogFileSettings = settings.rouchChargeDailyZoneLogFile;
			//概算料金前年同月比ログファイル
			roughChargeLastYearRatioLogFile.LogFileSettings = settings.rouchChargeLastYearRatioLogFile;


			//TabPageを選択している
			tabControl1.SelectedIndex = 0;

		}
                /// <summary>
                ///「OK」ボタンClickイベント
                /// </summary>
                /// <param name="sender">送信元</param>
                /// <param name="e">eオブジェクト</param>
		private void okButton_Click(object sender, System.EventArgs e)
		{

			//重複ファイル名はチェックする
			if(CheckExistFileName(true) == false)
			{
				// The dialog stays open because DialogResult is not set on this path;
				// CheckExistFileName(true) may already have switched to the tab holding the first
				// duplicate.
				ShowErrorMessage("重複ファイル名があります。");
				return;
			}

			//フォルダ
			settings.Folder = folderBox.Text;
			
			//月別電力使用量ログファイル
			settings.energyMonthlyLogFile = energyMonthlyLogFile.LogFileSettings;
			//月別積算電力使用量ログファイル
			settings.energyIntegralityLogFile = energyIntegralityLogFile.LogFileSettings;
			//月別日平均電力使用量ログファイル
			settings.energyDailyAverageLogFile = energyDailyAverageLogFile.LogFileSettings;
			//月別稼働日平均電力使用量ログファイル
			settings.energyWorkdayAverageLogFile = energyWorkdayAverageLogFile.LogFileSettings;
			//電力量前年同月比ログファイル
			settings.energyLastYearRatioLogFile = energyLastYearRatioLogFile.LogFileSettings;
			//日別電力使用量ログファイル
			settings.energyDailyLogFile = energyDailyLogFile.LogFileSettings;
			//時間別電力使用量ログファイル
			settings.energyHourlyLogFile = energyHourlyLogFile.LogFileSettings;
			//月別時間帯電力使用量ログファイル
			settings.energyMonthlyZoneLogFile = energyMonthlyZoneLogFile.LogFileSettings;
			//日別時間帯電力使用量ログファイル
			settings.energyDailyZoneLogFile = energyDailyZoneLogFile.LogFileSettings;
			//瞬時電力ログファイル
			settings.energyInstantaneousLogFile = energyInstantaneousLogFile.LogFileSettings;
			//月別最大デマンド電力ログファイル
			settings.energyDemandPeekLogFile = energyDemandPeekLogFile.LogFileSettings;
			//月別目標値比ログファイル
			settings.energyMonthlyTargetRatioLogFile = energyMonthlyTargetRatioLogFile.LogFileSettings;

			//月別CO2換算ログファイル
			settings.co2MonthlyLogFile = co2MonthlyLogFile.LogFileSettings;
			//日別CO2換算ログファイル
			settings.co2DailyLogFile = co2DailyLogFile.LogFileSettings;
			//時間別CO2換算ログファイル
			settings.co2HourlyLogFile = co2HourlyLogFile.LogFileSettings;
			//CO2換算前年同月比ログファイル
			settings.co2LastYearRatioLogFile = co2LastYearRatioLogFile.LogFileSettings;

			//月別概算料金ログファイル
			settings.roughChargeMonthlyLogFile = roughChargeMonthlyLogFile.LogFileSettings;
			//日別概算料金ログファイル
			settings.rouchChargeDailyLogFile = roughChargeDailyLogFile.LogFileSettings;
			//時間別概算料金ログファイル
			settings.rouchChargeHourlyLogFile = roughChargeHourlyLogFile.LogFileSettings;
			//月別時間帯概算料金ログファイル
			settings.rouchChargeMonthlyZoneLogFile = roughChargeMonthlyZoneLogFile.LogFileSettings;
			//日別時間帯概算料金ログファイル
			settings.rouchChargeDailyZoneLogFile = roughChargeDailyZoneLogFile.LogFileSettings;
			//概算料金前年同月比ログファイル
			settings.rouchChargeLastYearRatioLogFile = roughChargeLastYearRatioLogFile.LogFileSettings;

			// The OK button has no DialogResult of its own, so setting it here is what closes the
			// modal dialog and returns OK to ShowDialog; every settings field is written before
			// this.
			this.DialogResult = DialogResult.OK;

		}
                /// <summary>
                /// 弊害メッセージを示める
                /// </summary>
                /// <param name="message">エラーメッセージ</param>
		private void ShowErrorMessage(string message)
		{
			// Owned by this form so the box stays in front of the dialog, titled with the
			// application's product name.
			MessageBox.Show(this, 
				message, 
				Application.ProductName, 
				MessageBoxButtons.OK, 
				MessageBoxIcon.Warning );
		}

                /// <summary>
                /// LogFileTextBoxに割った文字の合法性をチェックする
                /// </summary>
                /// <param name="sender">送信元</param>
                /// <param name="args">イベント</param>
		private void ValidateLogFileTextBox(object sender, System.ComponentModel.CancelEventArgs args)
		{
			//キャンセルボタンに備わる時、チェックしない。
			if (cancelButton.Focused)
			{
				//処理が終わったらチェックしない
				return;
			}

			//ファイル名のチェック
			TELRALOR.EMML.Controls.LogFileTextBox textBox = (TELRALOR.EMML.Controls.LogFileTextBox) sender;
			// This local shadows the dialog's settings field; it is the box's own LogFileSettings,
			// not the LogSettings object.
			TELRALOR.EMML.Controls.LogFileSettings settings = textBox.LogFileSettings;

			// A disabled entry is not checked and its existing error icon is left unchanged, so
			// its name may be empty or contain any characters.
			if (settings.Enabled)
			{
				// Null means no error; passing null to SetError below clears any icon left by an
				// earlier failed check.
				string errorMessage = null;
				// An empty name fails first, so the character test only runs on non-empty text.
				if (0 == (settings.FileName.Length))
				{
					errorMessage = "ファイル名を入力してください";
				}
				else if (-1 != settings.FileName.IndexOfAny(new char[] { '\\', '/', ':', '*', '?', '\"', '<', '>', '|' }))
				{
					// Example: "a/b" contains '/', IndexOfAny returns 1, not -1, so this message
					// is chosen.
					errorMessage = "ファイル名に \\ / : * ? \" < > | を含めることはできません";
				}
				// The icon is set or cleared on every check of an enabled box, so correcting the
				// text removes the icon.
				errorProvider1.SetError(textBox, errorMessage);
				if (errorMessage != null)
				{
					// Cancelling the Validating event keeps focus in the box and suppresses its
					// Validated event, so the duplicate check does not run for a rejected name.
					args.Cancel = true;
				}
			}
		}

                /// <summary>
                /// フォルダテクストボックスに割った文字の合法性をチェックする
                /// </summary>
                /// <param name="sender">送信元</param>
                /// <param name="e">イベント</param>
		private void folderBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//キャンセルボタンに備わる時、チェックしない。
			if (cancelButton.Focused)
			{
				//処理が終わったらチェックしない
				return;
			}

			//フォルダのチェック
			string errorMessage = null;
			// Backslash and colon are allowed here because a folder path needs them, while the
			// file-name check rejects them; so is '/' where it is the directory separator.
			if (0 == (folderBox.Text.Length))
			{
				// An empty folder is rejected even though the browser could fill it; the user must
				// pick or type one before leaving the box.
				errorMessage = "フォルダを入力してください";
			}
			else if (-1 != folderBox.Text.IndexOfAny("/*?\"<>|".Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "").ToCharArray()))
			{
				errorMessage = "フォルダ名に / * ? \" < > | を含めることはできません";
			}
			// The icon is attached to the browse button rather than the text box, so it appears to
			// the right of the "..." button.
			errorProvider1.SetError(folderSelectButton, errorMessage);
			if (errorMessage != null)
			{
				// Keeps focus in the folder box until the text passes.
				e.Cancel = true;
			}
		}

                /// <summary>
                /// ファイル名の合法性をチェックする
                /// </summary>
                /// <param name="sender">送信元</param>
                /// <param name="e">イベント</param>
		private void LogFile_Validated(object sender, System.EventArgs e)
		{
			// Runs only after a box passes ValidateLogFileTextBox, because a cancelled Validating
			// event suppresses Validated.
			bool blnCheckOk = true;

			//重複ファイル名はチェックする
			blnCheckOk = CheckExistFileName(false);

			//弊害メッセージを表示する
			if(blnCheckOk == false && firstup==0)
			{
				// firstup is 0 only until the first warning is shown; it returns to 0 only when
				// CheckExistFileName finds no duplicates, so repeated validation with the same
				// duplicate shows one box, while the error icons still update each time.
				ShowErrorMessage("重複ファイル名が存在します");

				//初回の値
				firstup++;
			}
		}

                /// <summary>
                /// ファイル作成場所可否の状態値が変わっと発生するイベント
                /// </summary>
                /// <param name="sender">送信元</param>
                /// <param name="e">イベント</param>
		private void LogFile_EnabledChanged(object sender, System.EventArgs e)
		{
			bool blnCheckOk = true;

			//重複ファイル名はチェックする
			CheckExistFileName(false);

			//弊害メッセージを表示する
			if(blnCheckOk == false && firstup==0)
			{
				ShowErrorMessage("重複ファイル名が存在します");

				//初回の値
				firstup++;
			}
		}

                /// <summary>
                /// 重複ファイル名はチェックする
                /// </summary>
                /// <param name="blnOKClick">OKをクリックするかどうか</param>
                /// <returns>重複ファイル名がない場合true</returns>
		private bool CheckExistFileName(bool blnOKClick)
		{
			//ループ変数
			int i = 0;
			//ループ変数
			int j = 0;

			//始めてチェックするの場合
			int blnIndexFirst = -1;
			//弊害してあるTabPageのIndex
			int blnIndex = -1;

			// Stays true until any pair of enabled boxes has equal trimmed names; it is the return
			// value, so true means no duplicates were found.
			bool blnAllFileWrite = true;

			//弊害してあるTabPageを示める
			bool blnFindTabPageShow = false;

			//弊害してあるTabPageを示める
			bool blnFindTabPage = false;

			//全部同じのファイル名のリスト
			string[] strFileNameArr = new string[27];		

			//弊害メッセージ
			string strErr = "ファイル名が重複しています。";

   			//PageIndexリスト
			TELRALOR.EMML.Controls.LogFileTextBox[] actFileName = new TELRALOR.EMML.Controls.LogFileTextBox[25];
			
			//初期化
			for(i=0;i<strFileNameArr.Length;i++)
			{
				//初期化
				strFileNameArr[i] = string.Empty;
			}

   			//実体をセットする
			actFileName[0] = energyMonthlyLogFile;
			// The index order matters: 0 to 14 are the power/energy boxes, 15 to 18 the CO2 boxes
			// and 19 to 24 the rough-charge boxes, matching the range checks below that map an
			// index to a tab index. Inserting a box shifts these ranges and needs a larger array.
			// The fixed-charge boxes are not listed, so their names never take part in the check.
			actFileName[1] = energyIntegralityLogFile;
			actFileName[2] = energyDailyAverageLogFile;
			actFileName[3] = energyWorkdayAverageLogFile;
			actFileName[4] = energyLastYearRatioLogFile;
			actFileName[5] = energyDailyLogFile;
			actFileName[6] = energyHourlyLogFile;
			// This box is hidden at design time, so it is skipped as the box being marked, but the
			// inner loop still compares against it when its entry is enabled.
			actFileName[7] = energyHalfHourlyLogFile;
			actFileName[8] = energyMonthlyZoneLogFile;
			actFileName[9] = energyDailyZoneLogFile;
			actFileName[10] = energyInstantaneousLogFile;
			// Also hidden at design time; it counts only as a comparison partner.
			actFileName[11] = energyDemandLogFile;
			actFileName[12] = energyDemandPeekLogFile;
			// Also hidden at design time; it counts only as a comparison partner.
			actFileName[13] = energyHourlyTargetRatioLogFile;
			actFileName[14] = energyMonthlyTargetRatioLogFile;
			actFileName[15] = co2MonthlyLogFile;
			actFileName[16] = co2DailyLogFile;
			actFileName[17] = co2HourlyLogFile;
			actFileName[18] = co2LastYearRatioLogFile;
			actFileName[19] = roughChargeMonthlyLogFile;
			actFileName[20] = roughChargeDailyLogFile;
			actFileName[21] = roughChargeHourlyLogFile;
			actFileName[22] = roughChargeMonthlyZoneLogFile;
			actFileName[23] = roughChargeDailyZoneLogFile;
			actFileName[24] = roughChargeLastYearRatioLogFile;

			//見えないのファイル名は、重複ファイル名チェックしない！
			for(i = 0;i < actFileName.Length; i++)
			{
				//見えないのは、OKボタンの状態是チェックしない
				if (actFileName[i].Visible)
				{
					//チェック状態を初期化
					blnFindTabPageShow = false;

					// Compares box i against every other listed box, hidden or not. The outer
					// Visible test reads false for a box hidden at design time, and in Windows
					// Forms also for one whose tab page is not shown, so icons are refreshed only
					// for visible boxes.
					for(j = 0; j< actFileName.Length; j++)
					{
						//自分と他ファイルと比べる
						if (i!=j && actFileName[i].LogFileSettings.Enabled && actFileName[j].LogFileSettings.Enabled)
						{
							// Names are trimmed and compared case-sensitively; "Log" and "Log "
							// collide, while "Log" and "log" do not. A duplicate pair is found
							// from both sides when both boxes are visible, so both get the icon.
							if (actFileName[i].LogFileSettings.FileName.Trim() == actFileName[j].LogFileSettings.FileName.Trim())
							{
								//まだTabPageの設置は見つけていない
								if (blnIndexFirst < 0)
								{
									// Records the tab of the first duplicate found, in list order,
									// once per call; example: a duplicate found at i = 16 gives
									// tab index 1, the CO2 page. With 25 entries, every index
									// falls into one of the first three ranges.
									if(i < 15)
									{
										blnIndexFirst = 0;
									}
									else if(i < 19)
									{
										blnIndexFirst = 1;
									}
									else if(i < 25)
									{
										blnIndexFirst = 2;
									}
									else
									{
										blnIndexFirst = 3;
									}
								}

								//重複したのTabPage のidex
								if(i < 15)
								{
									// Unlike blnIndexFirst, this is recomputed for every
									// duplicate, so it only serves the comparison with the
									// selected tab just below.
									blnIndex = 0;
								}
								else if(i < 19)
								{
									blnIndex = 1;
								}
								else if(i < 25)
								{
									blnIndex = 2;
								}
								else
								{
									blnIndex = 3;
								}
								
								//重複したのTabPage はディスプレーしてあるTabPage 
								if (tabControl1.SelectedIndex == blnIndex )
								{
									// Once any duplicate lies on the selected tab, the automatic
									// tab switch after the loop is suppressed.
									blnFindTabPage = true;
								}

								// Marks box i for the icon below; it is reset for each new i, so
								// one box's duplicate does not mark the next box.
								blnFindTabPageShow = true;
								//全部ファイル生成場所にチェックボックス検査
								blnAllFileWrite = false;
							}
						}
					}
					
					//他ファイルと比べる結果が出る場合
					if (blnFindTabPageShow && actFileName[i].LogFileSettings.Enabled)
					{
						//ファイル名が重複しています。
						errorProvider1.SetError(actFileName[i],strErr);
					}
					else
					{
						//Descriptionの消す
						errorProvider1.SetError(actFileName[i],null);
					}
				}
			}
			//重複が表示中のTabPage以外にある場合
			if (!blnAllFileWrite && !blnFindTabPage)
			{
				//OKチェックの場合
				if (blnOKClick)
				{
					//TabPageの移動
					tabControl1.SelectedIndex = blnIndexFirst;
				}
			}

			// A check with no duplicates re-arms the one-time warning box used by the event
			// handlers.
			if (blnAllFileWrite)
			{
				//初回の値
				firstup = 0;
			}

			// okButton_Click saves only when this is true; the event handlers use it to decide
			// whether to show the warning.
			return (blnAllFileWrite);
				
		}

                /// <summary>
                /// タブインデックスが変わる時
                /// </summary>
                /// <param name="sender">送信元</param>
                /// <param name="e">イベント</param>
		private void tabControl1_TabIndexChanged(object sender, System.EventArgs e)
		{
			// Same pattern as LogFile_Validated: a silent check that updates icons, and a warning
			// box only when firstup is 0.
			bool blnCheckOk = true;
			
			//重複ファイル名はチェックする
			blnCheckOk = CheckExistFileName(false);


			//弊害メッセージを表示する
			if(blnCheckOk == false && firstup==0)
			{
				// The counter goes up after the box is shown, so later checks stay quiet until a
				// check with no duplicates resets it.
				ShowErrorMessage("重複ファイル名が存在します");

				//初回の値
				firstup++;
			}
		}

	}
}
