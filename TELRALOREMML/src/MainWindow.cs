/*
 * Builds and runs the main monitoring window over an EMRootGroup tree that is loaded from
 * D-call.xml at start-up and written back after most changes. The constructor loads settings and
 * hands the root group and its settings to the four DataViewGrid tabs. The menu, toolbar and
 * context-menu handlers then act on the node selected in the current tab. LAN, USB and log-file
 * work runs through delegate BeginInvoke off the form's thread. Progress and completion callbacks
 * come back through BeginInvoke and share state with the rest of the form: bFinishedOK,
 * OnDownload, downloadWorker and the enabled state of many commands. OnDownloadProgress disables
 * those commands and the done handlers enable them again, so closing is refused while a transfer
 * runs. Main keeps to one instance and refuses to start when only one of the database and settings
 * files exists.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Win32;

using C1.Win.C1Command;
using C1.Win.C1FlexGrid;

using TELRALOR.EMML.Controls;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML {
	/// <summary>
	/// MainWindow.
	/// </summary>
	public class MainWindow : System.Windows.Forms.Form {

		/// <summary>
		/// Win32 command id of the Close item in a window menu, and the flag that makes RemoveMenu
		/// read its position argument as such a command id.
		/// </summary>
		private const uint SC_CLOSE = 0xF060;
		private const uint MF_BYCOMMAND = 0x00000000;

		/// <summary>
		/// Each C1Command can be reached through several C1CommandLink entries: the main menu, a
		/// toolbar and the context menu. Enabling, checking or hiding a command therefore changes
		/// every place it appears.
		/// </summary>
		private C1.Win.C1Command.C1MainMenu c1MainMenu1;
		private C1.Win.C1Command.C1CommandHolder c1CommandHolder1;
		private C1.Win.C1Command.C1CommandLink c1CommandLink1;
		private C1.Win.C1Command.C1CommandMenu fileCommandMenu;
		private C1.Win.C1Command.C1CommandLink c1CommandLink2;
		private C1.Win.C1Command.C1Command pageSettingCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink3;
		private C1.Win.C1Command.C1Command previewCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink4;
		private C1.Win.C1Command.C1Command printCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink5;
		private C1.Win.C1Command.C1Command exitCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink6;
		private C1.Win.C1Command.C1CommandMenu viewCommandMenu;
		private C1.Win.C1Command.C1CommandLink c1CommandLink7;
		private C1.Win.C1Command.C1CommandMenu toolBarCommandMenu;
		private C1.Win.C1Command.C1CommandLink c1CommandLink8;
		private C1.Win.C1Command.C1Command iconOnlyCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink9;
		private C1.Win.C1Command.C1Command iconAndTextCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink10;
		private C1.Win.C1Command.C1Command smallIconCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink11;
		private C1.Win.C1Command.C1Command bigIconCommand;
		private C1.Win.C1Command.C1Command barChartCommand;
		private C1.Win.C1Command.C1Command lineChartCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink14;
		private C1.Win.C1Command.C1CommandMenu toolCommandMenu;
		private C1.Win.C1Command.C1CommandLink c1CommandLink15;
		private C1.Win.C1Command.C1Command usbDownloadCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink16;
		private C1.Win.C1Command.C1Command lanDownloadCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink17;
		private C1.Win.C1Command.C1CommandLink c1CommandLink18;
		private C1.Win.C1Command.C1CommandMenu configCommandMenu;
		private C1.Win.C1Command.C1Command basicConfigCommand;
		private C1.Win.C1Command.C1Command cycleConfigCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink22;
		private C1.Win.C1Command.C1Command co2ConfigCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink23;
		private C1.Win.C1Command.C1Command logConfigCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink24;
		private C1.Win.C1Command.C1CommandMenu helpCommandMenu;
		private C1.Win.C1Command.C1CommandLink c1CommandLink25;
		private C1.Win.C1Command.C1Command aboutCommand;
		private C1.Win.C1Command.C1CommandDock c1CommandDock1;
		private C1.Win.C1Command.C1CommandLink c1CommandLink26;
		private C1.Win.C1Command.C1CommandLink c1CommandLink27;
		private C1.Win.C1Command.C1CommandLink c1CommandLink28;
		private C1.Win.C1Command.C1CommandLink c1CommandLink29;
		private C1.Win.C1Command.C1CommandLink c1CommandLink30;
		private C1.Win.C1Command.C1CommandLink c1CommandLink31;
		private C1.Win.C1Command.C1CommandLink c1CommandLink33;
		private C1.Win.C1Sizer.C1Sizer c1Sizer1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Event log grid. Row 0 is the caption row, and EMNode_NotifyNodeEvent inserts each new
		/// entry at row 1. It then trims the grid to at most 300 rows, caption included.
		/// </summary>
		private C1.Win.C1FlexGrid.C1FlexGrid logGrid;
		private C1.Win.C1Command.C1ContextMenu c1ContextMenu1;
		private C1.Win.C1Command.C1CommandLink c1CommandLink34;
		private C1.Win.C1Command.C1Command addNodeCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink35;
		private C1.Win.C1Command.C1Command deleteNodeCommand;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.ComponentModel.IContainer components;
		private C1.Win.C1Command.C1ToolBar toolToolBar;
		private C1.Win.C1Command.C1ToolBar fileToolBar;
		private C1.Win.C1Command.C1CommandLink c1CommandLink40;
		private C1.Win.C1Command.C1CommandLink c1CommandLink42;
		private C1.Win.C1Command.C1CommandLink c1CommandLink38;
		private C1.Win.C1Command.C1CommandLink c1CommandLink37;
		private C1.Win.C1Command.C1CommandLink c1CommandLink43;
		private C1.Win.C1Command.C1CommandLink c1CommandLink45;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label priceLabel;
		private System.Windows.Forms.Label co2Label;
		private C1.Win.C1Command.C1CommandLink c1CommandLink47;
		private C1.Win.C1Command.C1Command changeNodeCommand;
		private C1.Win.C1Command.C1Command divideCommand;
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.GroupBox groupBox4;
		/// <summary>
		/// These three commands, and the time-band and holiday commands, open TargetConfigDialog
		/// with different models. OnDownloadProgress disables them all while a transfer runs.
		/// </summary>
		private C1.Win.C1Command.C1Command configureaHourlyTargetCommand;
		private C1.Win.C1Command.C1Command configureMonthlyTargetCommand;
		private C1.Win.C1Command.C1Command configureWorkdayCommand;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.ImageList imageList2;
		private C1.Win.C1Command.C1CommandLink c1CommandLink50;
		private C1.Win.C1Command.C1Command deleteDataCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink51;
		private C1.Win.C1Command.C1CommandMenu chartCommandMenu1;
		private C1.Win.C1Command.C1ToolBar chartToolBar;
		private C1.Win.C1Command.C1CommandLink c1CommandLink52;
		private C1.Win.C1Command.C1CommandLink c1CommandLink53;
		private C1.Win.C1Command.C1CommandLink c1CommandLink12;
		private C1.Win.C1Command.C1Command fullScreenCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink13;
		private C1.Win.C1Command.C1CommandMenu chartByYearCommandMenu;
		private C1.Win.C1Command.C1CommandLink c1CommandLink54;
		private C1.Win.C1Command.C1Command barChartByYearCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink55;
		private C1.Win.C1Command.C1Command lineChartByYearCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink39;
		private C1.Win.C1Command.C1Command endDayConfigCommand;
		private C1.Win.C1Command.C1Command timezoneConfigCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink44;
		private C1.Win.C1Command.C1Command optionCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink46;
		private C1.Win.C1Command.C1Command uploadChargeCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink56;
		private C1.Win.C1Command.C1CommandLink c1CommandLink58;
		private C1.Win.C1Command.C1Command cancelChargeCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink59;
		/// <summary>
		/// Each tab page holds exactly one DataViewGrid as Controls[0]. Every handler that reads
		/// tabControl1.SelectedTab.Controls[0], and every loop over TabPages, depends on that
		/// layout.
		/// </summary>
		private System.Windows.Forms.TabPage energyTabPage;
		private System.Windows.Forms.TabPage fixedChargeTabPage;
		private System.Windows.Forms.TabPage roughChargeTabPage;
		private System.Windows.Forms.TabPage co2TabPage;
		private TELRALOR.EMML.Controls.DataViewGrid energyGrid;
		private TELRALOR.EMML.Controls.DataViewGrid fixedChargeGrid;
		private TELRALOR.EMML.Controls.DataViewGrid roughlyChargeGrid;
		private TELRALOR.EMML.Controls.DataViewGrid co2Grid;
		private C1.Win.C1Command.C1CommandLink c1CommandLink61;
		private C1.Win.C1Command.C1Command writeLogFileCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink62;
		private C1.Win.C1Command.C1Command resetIntegralityCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink63;
		private C1.Win.C1Command.C1Command changeLockStateCommand;
		/// <summary>
		/// Painted by alarmPanel_Paint. Its parent group box starts hidden and zero wide, and the
		/// paint handler returns early at zero height.
		/// </summary>
		private System.Windows.Forms.Panel alarmPanel;
		private C1.Win.C1Command.C1CommandLink c1CommandLink64;
		private C1.Win.C1Command.C1Command lanAutoDownloadCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink65;
		private C1.Win.C1Command.C1Command holidayConfigCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink67;
		private C1.Win.C1Command.C1Command buzzerStopCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink68;
		private C1.Win.C1Command.C1Command timeConfigCommand;
		private C1.Win.C1Command.C1CommandLink c1CommandLink69;
		private C1.Win.C1Command.C1CommandLink c1CommandLink71;
		private C1.Win.C1Command.C1Command addBulkNodeCommand;
		private System.Windows.Forms.ImageList toolBarIconImageList;
		private C1.Win.C1Command.C1CommandLink c1CommandLink72;
		private C1.Win.C1Command.C1CommandMenu checkCommandMenu;
		private C1.Win.C1Command.C1CommandLink c1CommandLink73;
		private C1.Win.C1Command.C1CommandLink c1CommandLink74;
		private C1.Win.C1Command.C1CommandLink c1CommandLink75;
		private C1.Win.C1Command.C1CommandLink c1CommandLink76;
		private C1.Win.C1Command.C1CommandLink c1CommandLink77;
		private C1.Win.C1Command.C1CommandLink c1CommandLink19;
		private C1.Win.C1Command.C1CommandMenu dcallCommandMenu;
		private C1.Win.C1Command.C1CommandLink c1CommandLink20;
		private C1.Win.C1Command.C1CommandLink c1CommandLink21;
		private C1.Win.C1Command.C1CommandLink c1CommandLink32;
		private C1.Win.C1Command.C1CommandLink c1CommandLink41;

		/// <summary>
		/// Returns the handle of the window's system menu. A bRevert of 0 asks for the menu itself
		/// rather than a reset to the default.
		/// </summary>
		[DllImport("USER32.DLL", EntryPoint="GetSystemMenu")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, uint bRevert);

		/// <summary>
		/// Removes one item from a menu. With MF_BYCOMMAND, nPosition is a command id such as
		/// SC_CLOSE rather than an index.
		/// </summary>
		[DllImport("USER32.DLL", EntryPoint="RemoveMenu")]
		private static extern uint RemoveMenu(IntPtr hMenu, uint nPosition, uint wFlags);

		#region プロジェクト設定

		/// <summary>
		/// Public and static, so code can test whether a transfer is running without a reference to
		/// the form. OnDownloadProgress sets it and OnLanDownloadDone clears it.
		/// </summary>
		public static bool OnDownload {
			get { return MainWindow._onDownload; }
			set { MainWindow._onDownload = value; }
		}

		/// <summary>
		/// False at start: no transfer is running until the first progress report arrives.
		/// </summary>
		private static bool _onDownload = false;

		// Ｅモニターデータを取得するポート

		public static int _emonitorPort = 10001;

		#endregion


		#region プロジェクト変数

		/// <summary>
		/// ルートグループ
		/// </summary>
		private EMRootGroup	rootGroup = new EMRootGroup();
		/// <summary>
		/// プログレスバーのタイマー
		/// </summary>
		private	System.Timers.Timer progressBarTimer = new System.Timers.Timer();
		/// <summary>
		/// システムエラー
		/// </summary>
		private	bool	_systemError = false;
		/// <summary>
		/// サイクル
		/// </summary>
		private	DateTime	CycleTime = new DateTime();
		/// <summary>
		/// A Windows Forms timer, so its Tick runs on the form's thread and can call
		/// lanDownloadCommand_Click directly. The constructor sets it to fire once a second.
		/// </summary>
		private	System.Windows.Forms.Timer	cycleTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// ページ設定ダイアログ
		/// </summary>
		private	System.Windows.Forms.PageSetupDialog	dialog = new System.Windows.Forms.PageSetupDialog();
		/// <summary>
		/// 終了可能かどうか
		/// </summary>
		private	bool	bFinishedOK = true;
		/// <summary>
		/// ダウンロード処理
		/// </summary>
		private	DownloadWorkerDelegate	downloadWorker;
		/// <summary>
		/// 全画面表示前のウィンドウ状態
		/// </summary>
		private	System.Windows.Forms.FormWindowState	previousWindowState;
		#endregion
		#region コンストラクタ/デストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MainWindow() {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// スプラッシュスクリーンを表示
			SplashScreen	splash = new SplashScreen();
			// The splash is shown and refreshed before the slow loading starts, so its text is
			// drawn. Each later "." plus Application.DoEvents repaints it as each view is built.
			splash.Message = "データ読み込み中.";
			splash.Show();
			splash.Refresh();

			// プログレスバーのタイマー設定
			progressBarTimer.AutoReset = false;
			// One-shot timer: AutoReset is false, so it fires once, 30 seconds after it is
			// started. Each download start stops it and each completion starts it again, so the
			// bar is cleared only after a finished transfer.
			progressBarTimer.Interval = 30000;	// 30 秒
			progressBarTimer.Elapsed +=new System.Timers.ElapsedEventHandler(OnProgressBarTimerElapsed);
			// With SynchronizingObject set to the form, Elapsed is raised on the form's thread, so
			// OnProgressBarTimerElapsed may set progressBar1.Value directly.
			progressBarTimer.SynchronizingObject = this;

			// 設定ファイルがあれば読み込む
			LoadConfigFile();
			// ノードを初期化
			rootGroup.Initialize();
			// The database now exists, so the settings file is written at once: a start that
			// ends before any save would otherwise leave only D-call.db3, and Main refuses that.
			SaveConfigFile();

			// Must follow LoadConfigFile, which replaces rootGroup. Every page, including the
			// fixed-charge page that may be removed below, gets the context menu and the loaded
			// end-day, page and font settings.
			foreach (TabPage page in tabControl1.TabPages) {
				c1CommandHolder1.SetC1ContextMenu(page, c1ContextMenu1);
				DataViewGrid grid = page.Controls[0] as DataViewGrid;
				grid.EndDay = rootGroup.EndDaySettings;
				grid.PageSettings = rootGroup.GridPageSettings;
				grid.Font = rootGroup.FontSettings.Font;
				grid.EndDay = rootGroup.EndDaySettings;
			}
			// Each view item is built on the loaded rootGroup. The DoEvents calls between them
			// keep the splash painting while each one loads.
			energyGrid.DataViewItem = new EnergyViewItem(rootGroup);
			splash.Message += ".";
			Application.DoEvents();
			roughlyChargeGrid.DataViewItem = new RoughlyChargeViewItem(rootGroup);
			splash.Message += ".";
			Application.DoEvents();
			co2Grid.DataViewItem = new CO2ViewItem(rootGroup);
			splash.Message += ".";
			Application.DoEvents();

			// 確定料金ページを表示するかどうか
			if (! rootGroup.EnableFixedChargePage) {
				// A removed page drops out of every later loop over TabPages, so printing, grid
				// updates and settings changes skip the fixed-charge grid while the option is off.
				tabControl1.TabPages.Remove(fixedChargeTabPage);
			} else {
				// The fixed-charge view item is created only when its page is kept.
				fixedChargeGrid.DataViewItem = new FixedChargeViewItem(rootGroup);
			}
			// Start on the energy tab whatever the designer index was.
			tabControl1.SelectedTab = energyTabPage;

			// 単価とＣＯ２換算を表示
			priceLabel.Text = string.Format("{0:f2} 円/kWh",rootGroup.GetUnitPrice(rootGroup.LastDataTime));
			// Both labels show the unit price and CO2 coefficient in force at
			// rootGroup.LastDataTime. The same two lines run again after the conversion dialog and
			// after each finished download.
			co2Label.Text = string.Format("{0:f3} kg/kWh",rootGroup.GetCo2Coefficient(rootGroup.LastDataTime));

			// 通報を受け取るようにする
			EMNodeBase.NotifyNodeEvent += new EMNodeBase.NodeEventHandler(EMNode_NotifyNodeEvent);
			// ノードへの追加、削除、変更を受け取るようにする
			EMNodeBase.AddNodeEvent += new EMNodeBase.NodeEventHandler(OnChangeNode);
			// EMNodeBase events are static, so the form stays subscribed for its whole life. Both
			// additions and removals go to OnChangeNode, which rewrites the settings file.
			EMNodeBase.RemoveNodeEvent += new EMNodeBase.NodeEventHandler(OnChangeNode);
			// Node errors set the system-error flag, repaint the alarm panel and also add a row to
			// the event log.
			EMNodeBase.ErrorNodeEvent +=new EMNodeBase.NodeEventHandler(OnError);
			// ダウンロード進捗状況を受け取るようにする
			DownloadWorker.DownloadProgressEvent += new DownloadWorker.DownloadEventHandler(OnDownloadProgress);

			// LAN自動ダウンロード
			if (lanAutoDownloadCommand.Checked) {
				// When automatic download starts out checked, the first download time is the next
				// cycle point after now, as DataCycleSettings computes it.
				CycleTime = rootGroup.DataCycleSettings.GetNextDateTime(DateTime.Now);
			}
			// Once a second while automatic download is on: when CycleTime has passed, the LAN download
			// starts and the next time is set.
			cycleTimer.Interval = 1000;
			cycleTimer.Tick += new EventHandler(OnCycleTimerTick);
			// The timer runs only while automatic download is checked.
			// lanAutoDownloadCommand_Click switches it on and off later.
			cycleTimer.Enabled = lanAutoDownloadCommand.Checked;

			// The splash is closed and disposed only after every view has been built.
			splash.Close();
			splash.Dispose();
		}
		/// <summary>
		/// クリーンアップ - 使用されたすべてのリソースを破棄します。
		/// </summary>
		protected override void Dispose(bool disposing) {
			// components owns the two image lists created with it in InitializeComponent. The
			// child controls are disposed through base.Dispose.
			if ( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです - このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainWindow));
			this.c1MainMenu1 = new C1.Win.C1Command.C1MainMenu();
			this.c1CommandHolder1 = new C1.Win.C1Command.C1CommandHolder();
			this.fileCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink2 = new C1.Win.C1Command.C1CommandLink();
			this.pageSettingCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink3 = new C1.Win.C1Command.C1CommandLink();
			this.previewCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink4 = new C1.Win.C1Command.C1CommandLink();
			this.printCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink5 = new C1.Win.C1Command.C1CommandLink();
			this.exitCommand = new C1.Win.C1Command.C1Command();
			this.viewCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink7 = new C1.Win.C1Command.C1CommandLink();
			this.toolBarCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink8 = new C1.Win.C1Command.C1CommandLink();
			this.iconOnlyCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink9 = new C1.Win.C1Command.C1CommandLink();
			this.iconAndTextCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink10 = new C1.Win.C1Command.C1CommandLink();
			this.smallIconCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink11 = new C1.Win.C1Command.C1CommandLink();
			this.bigIconCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink12 = new C1.Win.C1Command.C1CommandLink();
			this.fullScreenCommand = new C1.Win.C1Command.C1Command();
			this.barChartCommand = new C1.Win.C1Command.C1Command();
			this.lineChartCommand = new C1.Win.C1Command.C1Command();
			this.toolCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink64 = new C1.Win.C1Command.C1CommandLink();
			this.lanAutoDownloadCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink16 = new C1.Win.C1Command.C1CommandLink();
			this.lanDownloadCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink15 = new C1.Win.C1Command.C1CommandLink();
			this.usbDownloadCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink17 = new C1.Win.C1Command.C1CommandLink();
			this.divideCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink46 = new C1.Win.C1Command.C1CommandLink();
			this.uploadChargeCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink58 = new C1.Win.C1Command.C1CommandLink();
			this.cancelChargeCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink62 = new C1.Win.C1Command.C1CommandLink();
			this.resetIntegralityCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink63 = new C1.Win.C1Command.C1CommandLink();
			this.changeLockStateCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink50 = new C1.Win.C1Command.C1CommandLink();
			this.deleteDataCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink61 = new C1.Win.C1Command.C1CommandLink();
			this.writeLogFileCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink67 = new C1.Win.C1Command.C1CommandLink();
			this.buzzerStopCommand = new C1.Win.C1Command.C1Command();
			this.configCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink19 = new C1.Win.C1Command.C1CommandLink();
			this.dcallCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink20 = new C1.Win.C1Command.C1CommandLink();
			this.addNodeCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink21 = new C1.Win.C1Command.C1CommandLink();
			this.addBulkNodeCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink32 = new C1.Win.C1Command.C1CommandLink();
			this.changeNodeCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink41 = new C1.Win.C1Command.C1CommandLink();
			this.deleteNodeCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink22 = new C1.Win.C1Command.C1CommandLink();
			this.co2ConfigCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink39 = new C1.Win.C1Command.C1CommandLink();
			this.endDayConfigCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink23 = new C1.Win.C1Command.C1CommandLink();
			this.logConfigCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink44 = new C1.Win.C1Command.C1CommandLink();
			this.optionCommand = new C1.Win.C1Command.C1Command();
			this.basicConfigCommand = new C1.Win.C1Command.C1Command();
			this.cycleConfigCommand = new C1.Win.C1Command.C1Command();
			this.helpCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink25 = new C1.Win.C1Command.C1CommandLink();
			this.aboutCommand = new C1.Win.C1Command.C1Command();
			this.c1ContextMenu1 = new C1.Win.C1Command.C1ContextMenu();
			this.c1CommandLink34 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink71 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink47 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink35 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink69 = new C1.Win.C1Command.C1CommandLink();
			this.configureaHourlyTargetCommand = new C1.Win.C1Command.C1Command();
			this.configureMonthlyTargetCommand = new C1.Win.C1Command.C1Command();
			this.configureWorkdayCommand = new C1.Win.C1Command.C1Command();
			this.chartCommandMenu1 = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink52 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink53 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink13 = new C1.Win.C1Command.C1CommandLink();
			this.chartByYearCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink54 = new C1.Win.C1Command.C1CommandLink();
			this.barChartByYearCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink55 = new C1.Win.C1Command.C1CommandLink();
			this.lineChartByYearCommand = new C1.Win.C1Command.C1Command();
			this.timezoneConfigCommand = new C1.Win.C1Command.C1Command();
			this.holidayConfigCommand = new C1.Win.C1Command.C1Command();
			this.timeConfigCommand = new C1.Win.C1Command.C1Command();
			this.checkCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink73 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink74 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink75 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink76 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink77 = new C1.Win.C1Command.C1CommandLink();
			this.toolBarIconImageList = new System.Windows.Forms.ImageList(this.components);
			this.c1CommandLink1 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink6 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink51 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink14 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink72 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink18 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink24 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandDock1 = new C1.Win.C1Command.C1CommandDock();
			this.toolToolBar = new C1.Win.C1Command.C1ToolBar();
			this.c1CommandLink65 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink29 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink30 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink33 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink56 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink59 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink68 = new C1.Win.C1Command.C1CommandLink();
			this.chartToolBar = new C1.Win.C1Command.C1ToolBar();
			this.c1CommandLink27 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink28 = new C1.Win.C1Command.C1CommandLink();
			this.fileToolBar = new C1.Win.C1Command.C1ToolBar();
			this.c1CommandLink26 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink31 = new C1.Win.C1Command.C1CommandLink();
			this.c1Sizer1 = new C1.Win.C1Sizer.C1Sizer();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.helpLabel = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.logGrid = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.co2Label = new System.Windows.Forms.Label();
			this.priceLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.alarmPanel = new System.Windows.Forms.Panel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.energyTabPage = new System.Windows.Forms.TabPage();
			this.energyGrid = new TELRALOR.EMML.Controls.DataViewGrid();
			this.co2TabPage = new System.Windows.Forms.TabPage();
			this.co2Grid = new TELRALOR.EMML.Controls.DataViewGrid();
			this.roughChargeTabPage = new System.Windows.Forms.TabPage();
			this.roughlyChargeGrid = new TELRALOR.EMML.Controls.DataViewGrid();
			this.fixedChargeTabPage = new System.Windows.Forms.TabPage();
			this.fixedChargeGrid = new TELRALOR.EMML.Controls.DataViewGrid();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.c1CommandLink40 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink42 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink38 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink37 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink43 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink45 = new C1.Win.C1Command.C1CommandLink();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.c1CommandHolder1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.c1CommandDock1)).BeginInit();
			this.c1CommandDock1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.c1Sizer1)).BeginInit();
			this.c1Sizer1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.logGrid)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.energyTabPage.SuspendLayout();
			this.co2TabPage.SuspendLayout();
			this.roughChargeTabPage.SuspendLayout();
			this.fixedChargeTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			this.SuspendLayout();
			//
			// c1MainMenu1
			//
			this.c1MainMenu1.CommandHolder = this.c1CommandHolder1;
			this.c1MainMenu1.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																							this.c1CommandLink1,
																							this.c1CommandLink6,
																							this.c1CommandLink51,
																							this.c1CommandLink14,
																							this.c1CommandLink72,
																							this.c1CommandLink18,
																							this.c1CommandLink24});
			this.c1MainMenu1.Dock = System.Windows.Forms.DockStyle.Top;
			this.c1MainMenu1.Location = new System.Drawing.Point(0, 0);
			this.c1MainMenu1.Name = "c1MainMenu1";
			this.c1MainMenu1.Size = new System.Drawing.Size(792, 17);
			//
			// c1CommandHolder1
			//
			this.c1CommandHolder1.Commands.Add(this.fileCommandMenu);
			this.c1CommandHolder1.Commands.Add(this.pageSettingCommand);
			this.c1CommandHolder1.Commands.Add(this.previewCommand);
			this.c1CommandHolder1.Commands.Add(this.printCommand);
			this.c1CommandHolder1.Commands.Add(this.exitCommand);
			this.c1CommandHolder1.Commands.Add(this.viewCommandMenu);
			this.c1CommandHolder1.Commands.Add(this.toolBarCommandMenu);
			this.c1CommandHolder1.Commands.Add(this.iconOnlyCommand);
			this.c1CommandHolder1.Commands.Add(this.iconAndTextCommand);
			this.c1CommandHolder1.Commands.Add(this.smallIconCommand);
			this.c1CommandHolder1.Commands.Add(this.bigIconCommand);
			this.c1CommandHolder1.Commands.Add(this.barChartCommand);
			this.c1CommandHolder1.Commands.Add(this.lineChartCommand);
			this.c1CommandHolder1.Commands.Add(this.toolCommandMenu);
			this.c1CommandHolder1.Commands.Add(this.usbDownloadCommand);
			this.c1CommandHolder1.Commands.Add(this.lanDownloadCommand);
			this.c1CommandHolder1.Commands.Add(this.divideCommand);
			this.c1CommandHolder1.Commands.Add(this.configCommandMenu);
			this.c1CommandHolder1.Commands.Add(this.basicConfigCommand);
			this.c1CommandHolder1.Commands.Add(this.cycleConfigCommand);
			this.c1CommandHolder1.Commands.Add(this.co2ConfigCommand);
			this.c1CommandHolder1.Commands.Add(this.logConfigCommand);
			this.c1CommandHolder1.Commands.Add(this.helpCommandMenu);
			this.c1CommandHolder1.Commands.Add(this.aboutCommand);
			this.c1CommandHolder1.Commands.Add(this.c1ContextMenu1);
			this.c1CommandHolder1.Commands.Add(this.addNodeCommand);
			this.c1CommandHolder1.Commands.Add(this.deleteNodeCommand);
			this.c1CommandHolder1.Commands.Add(this.changeNodeCommand);
			this.c1CommandHolder1.Commands.Add(this.configureaHourlyTargetCommand);
			this.c1CommandHolder1.Commands.Add(this.configureMonthlyTargetCommand);
			this.c1CommandHolder1.Commands.Add(this.configureWorkdayCommand);
			this.c1CommandHolder1.Commands.Add(this.deleteDataCommand);
			this.c1CommandHolder1.Commands.Add(this.chartCommandMenu1);
			this.c1CommandHolder1.Commands.Add(this.fullScreenCommand);
			this.c1CommandHolder1.Commands.Add(this.chartByYearCommandMenu);
			this.c1CommandHolder1.Commands.Add(this.barChartByYearCommand);
			this.c1CommandHolder1.Commands.Add(this.lineChartByYearCommand);
			this.c1CommandHolder1.Commands.Add(this.endDayConfigCommand);
			this.c1CommandHolder1.Commands.Add(this.timezoneConfigCommand);
			this.c1CommandHolder1.Commands.Add(this.optionCommand);
			this.c1CommandHolder1.Commands.Add(this.uploadChargeCommand);
			this.c1CommandHolder1.Commands.Add(this.cancelChargeCommand);
			this.c1CommandHolder1.Commands.Add(this.writeLogFileCommand);
			this.c1CommandHolder1.Commands.Add(this.resetIntegralityCommand);
			this.c1CommandHolder1.Commands.Add(this.changeLockStateCommand);
			this.c1CommandHolder1.Commands.Add(this.lanAutoDownloadCommand);
			this.c1CommandHolder1.Commands.Add(this.holidayConfigCommand);
			this.c1CommandHolder1.Commands.Add(this.buzzerStopCommand);
			this.c1CommandHolder1.Commands.Add(this.timeConfigCommand);
			this.c1CommandHolder1.Commands.Add(this.addBulkNodeCommand);
			this.c1CommandHolder1.Commands.Add(this.checkCommandMenu);
			this.c1CommandHolder1.Commands.Add(this.dcallCommandMenu);
			this.c1CommandHolder1.ImageList = this.toolBarIconImageList;
			this.c1CommandHolder1.ImageTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(254)), ((System.Byte)(254)), ((System.Byte)(254)));
			this.c1CommandHolder1.Owner = this;
			//
			// fileCommandMenu
			//
			this.fileCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																								this.c1CommandLink2,
																								this.c1CommandLink3,
																								this.c1CommandLink4,
																								this.c1CommandLink5});
			this.fileCommandMenu.HideNonRecentLinks = false;
			this.fileCommandMenu.Name = "fileCommandMenu";
			this.fileCommandMenu.Text = "ファイル(&F)";
			//
			// c1CommandLink2
			//
			this.c1CommandLink2.Command = this.pageSettingCommand;
			this.c1CommandLink2.Text = "ページ設定(&S)...";
			//
			// pageSettingCommand
			//
			this.pageSettingCommand.Name = "pageSettingCommand";
			this.pageSettingCommand.Text = "ページ設定(&S)...";
			this.pageSettingCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.pageSettingCommand_Click);
			//
			// c1CommandLink3
			//
			this.c1CommandLink3.Command = this.previewCommand;
			this.c1CommandLink3.SortOrder = 1;
			//
			// previewCommand
			//
			this.previewCommand.Name = "previewCommand";
			this.previewCommand.Text = "プレビュー(&V)...";
			this.previewCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.previewCommand_Click);
			//
			// c1CommandLink4
			//
			this.c1CommandLink4.Command = this.printCommand;
			this.c1CommandLink4.SortOrder = 2;
			//
			// printCommand
			//
			this.printCommand.ImageIndex = 0;
			this.printCommand.Name = "printCommand";
			this.printCommand.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.printCommand.Text = "印刷(&P)...";
			this.printCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.printCommand_Click);
			//
			// c1CommandLink5
			//
			this.c1CommandLink5.Command = this.exitCommand;
			this.c1CommandLink5.Delimiter = true;
			this.c1CommandLink5.SortOrder = 3;
			//
			// exitCommand
			//
			this.exitCommand.Name = "exitCommand";
			this.exitCommand.Text = "終了(&X)";
			this.exitCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.exitCommand_Click);
			//
			// viewCommandMenu
			//
			this.viewCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																								 this.c1CommandLink7,
																								 this.c1CommandLink12});
			this.viewCommandMenu.HideNonRecentLinks = false;
			this.viewCommandMenu.Name = "viewCommandMenu";
			this.viewCommandMenu.Text = "表示(&V)";
			//
			// c1CommandLink7
			//
			this.c1CommandLink7.Command = this.toolBarCommandMenu;
			//
			// toolBarCommandMenu
			//
			this.toolBarCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																									this.c1CommandLink8,
																									this.c1CommandLink9,
																									this.c1CommandLink10,
																									this.c1CommandLink11});
			this.toolBarCommandMenu.Name = "toolBarCommandMenu";
			this.toolBarCommandMenu.Text = "ツールバー(&T)";
			//
			// c1CommandLink8
			//
			this.c1CommandLink8.Command = this.iconOnlyCommand;
			//
			// iconOnlyCommand
			//
			this.iconOnlyCommand.Checked = true;
			this.iconOnlyCommand.Name = "iconOnlyCommand";
			this.iconOnlyCommand.Text = "アイコンのみ(&I)";
			this.iconOnlyCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.iconOnlyCommand_Click);
			//
			// c1CommandLink9
			//
			this.c1CommandLink9.Command = this.iconAndTextCommand;
			this.c1CommandLink9.SortOrder = 1;
			this.c1CommandLink9.Text = "アイコンと文字(&T)";
			//
			// iconAndTextCommand
			//
			this.iconAndTextCommand.Name = "iconAndTextCommand";
			this.iconAndTextCommand.Text = "アイコンと文字(&B)";
			this.iconAndTextCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.iconAndTextCommand_Click);
			//
			// c1CommandLink10
			//
			this.c1CommandLink10.Command = this.smallIconCommand;
			this.c1CommandLink10.Delimiter = true;
			this.c1CommandLink10.SortOrder = 2;
			//
			// smallIconCommand
			//
			this.smallIconCommand.Checked = true;
			this.smallIconCommand.Name = "smallIconCommand";
			this.smallIconCommand.Text = "小さいアイコン(&S)";
			this.smallIconCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.smallIconCommand_Click);
			//
			// c1CommandLink11
			//
			this.c1CommandLink11.Command = this.bigIconCommand;
			this.c1CommandLink11.SortOrder = 3;
			//
			// bigIconCommand
			//
			this.bigIconCommand.Name = "bigIconCommand";
			this.bigIconCommand.Text = "大きいアイコン(&B)";
			this.bigIconCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.bigIconCommand_Click);
			//
			// c1CommandLink12
			//
			this.c1CommandLink12.Command = this.fullScreenCommand;
			this.c1CommandLink12.Delimiter = true;
			this.c1CommandLink12.SortOrder = 1;
			//
			// fullScreenCommand
			//
			this.fullScreenCommand.Name = "fullScreenCommand";
			this.fullScreenCommand.Shortcut = System.Windows.Forms.Shortcut.F11;
			this.fullScreenCommand.Text = "全画面表示(&F)";
			this.fullScreenCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.fullScreenCommand_Click);
			//
			// barChartCommand
			//
			this.barChartCommand.ImageIndex = 1;
			this.barChartCommand.Name = "barChartCommand";
			this.barChartCommand.Shortcut = System.Windows.Forms.Shortcut.CtrlB;
			this.barChartCommand.Text = "棒グラフ(&B)";
			this.barChartCommand.UserData = C1.Win.C1Chart.Chart2DTypeEnum.Bar;
			this.barChartCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.chartCommand_Click);
			//
			// lineChartCommand
			//
			this.lineChartCommand.ImageIndex = 2;
			this.lineChartCommand.Name = "lineChartCommand";
			this.lineChartCommand.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
			this.lineChartCommand.Text = "折れ線グラフ(&L)";
			this.lineChartCommand.UserData = C1.Win.C1Chart.Chart2DTypeEnum.XYPlot;
			this.lineChartCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.chartCommand_Click);
			//
			// toolCommandMenu
			//
			this.toolCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																								 this.c1CommandLink64,
																								 this.c1CommandLink16,
																								 this.c1CommandLink15,
																								 this.c1CommandLink17,
																								 this.c1CommandLink46,
																								 this.c1CommandLink58,
																								 this.c1CommandLink62,
																								 this.c1CommandLink63,
																								 this.c1CommandLink50,
																								 this.c1CommandLink61,
																								 this.c1CommandLink67});
			this.toolCommandMenu.HideNonRecentLinks = false;
			this.toolCommandMenu.Name = "toolCommandMenu";
			this.toolCommandMenu.Text = "ツール(&T)";
			//
			// c1CommandLink64
			//
			this.c1CommandLink64.Command = this.lanAutoDownloadCommand;
			//
			// lanAutoDownloadCommand
			//
			this.lanAutoDownloadCommand.CheckAutoToggle = true;
			this.lanAutoDownloadCommand.Image = ((System.Drawing.Image)(resources.GetObject("lanAutoDownloadCommand.Image")));
			this.lanAutoDownloadCommand.Name = "lanAutoDownloadCommand";
			this.lanAutoDownloadCommand.Text = "LAN自動ダウンロード(&A)";
			this.lanAutoDownloadCommand.ToolTipText = "LAN自動ダウンロード(&A)";
			this.lanAutoDownloadCommand.Visible = true;
			this.lanAutoDownloadCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.lanAutoDownloadCommand_Click);
			//
			// c1CommandLink16
			//
			this.c1CommandLink16.Command = this.lanDownloadCommand;
			this.c1CommandLink16.Delimiter = true;
			this.c1CommandLink16.SortOrder = 1;
			this.c1CommandLink16.Text = "LAN手動ダウンロード(&L)";
			//
			// lanDownloadCommand
			//
			this.lanDownloadCommand.ImageIndex = 4;
			this.lanDownloadCommand.Name = "lanDownloadCommand";
			this.lanDownloadCommand.Text = "LAN手動ダウンロード(&L)";
			this.lanDownloadCommand.Visible = true;
			this.lanDownloadCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.lanDownloadCommand_Click);
			//
			// c1CommandLink15
			//
			this.c1CommandLink15.Command = this.usbDownloadCommand;
			this.c1CommandLink15.SortOrder = 2;
			this.c1CommandLink15.Text = "USBダウンロード(&U)";
			//
			// usbDownloadCommand
			//
			this.usbDownloadCommand.ImageIndex = 5;
			this.usbDownloadCommand.Name = "usbDownloadCommand";
			this.usbDownloadCommand.Text = "USBダウンロード(&U)";
			this.usbDownloadCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.usbDownloadCommand_Click);
			//
			// c1CommandLink17
			//
			this.c1CommandLink17.Command = this.divideCommand;
			this.c1CommandLink17.Delimiter = true;
			this.c1CommandLink17.SortOrder = 3;
			//
			// divideCommand
			//
			this.divideCommand.CheckAutoToggle = true;
			this.divideCommand.ImageIndex = 6;
			this.divideCommand.Name = "divideCommand";
			this.divideCommand.Text = "按分(&D)";
			this.divideCommand.CheckedChanged += new C1.Win.C1Command.CheckedChangedEventHandler(this.divideCommand_CheckedChanged);
			//
			// c1CommandLink46
			//
			this.c1CommandLink46.Command = this.uploadChargeCommand;
			this.c1CommandLink46.SortOrder = 4;
			//
			// uploadChargeCommand
			//
			this.uploadChargeCommand.ImageIndex = 7;
			this.uploadChargeCommand.Name = "uploadChargeCommand";
			this.uploadChargeCommand.Text = "確定料金の公開(&O)";
			this.uploadChargeCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.uploadChargeCommand_Click);
			//
			// c1CommandLink58
			//
			this.c1CommandLink58.Command = this.cancelChargeCommand;
			this.c1CommandLink58.SortOrder = 5;
			//
			// cancelChargeCommand
			//
			this.cancelChargeCommand.ImageIndex = 8;
			this.cancelChargeCommand.Name = "cancelChargeCommand";
			this.cancelChargeCommand.Text = "確定料金の公開取り消し(&N)";
			this.cancelChargeCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.cancelChargeCommand_Click);
			//
			// c1CommandLink62
			//
			this.c1CommandLink62.Command = this.resetIntegralityCommand;
			this.c1CommandLink62.Delimiter = true;
			this.c1CommandLink62.SortOrder = 6;
			//
			// resetIntegralityCommand
			//
			this.resetIntegralityCommand.Name = "resetIntegralityCommand";
			this.resetIntegralityCommand.Text = "積算電力リセット(&R)";
			this.resetIntegralityCommand.Visible = false;
			this.resetIntegralityCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.resetIntegralityCommand_Click);
			//
			// c1CommandLink63
			//
			this.c1CommandLink63.Command = this.changeLockStateCommand;
			this.c1CommandLink63.SortOrder = 7;
			//
			// changeLockStateCommand
			//
			this.changeLockStateCommand.Name = "changeLockStateCommand";
			this.changeLockStateCommand.Text = "設定ロック(&K)";
			this.changeLockStateCommand.Visible = false;
			this.changeLockStateCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.changeLockStateCommand_Click);
			//
			// c1CommandLink50
			//
			this.c1CommandLink50.Command = this.deleteDataCommand;
			this.c1CommandLink50.Delimiter = true;
			this.c1CommandLink50.SortOrder = 8;
			//
			// deleteDataCommand
			//
			this.deleteDataCommand.Name = "deleteDataCommand";
			this.deleteDataCommand.Text = "データの削除(&E)";
			this.deleteDataCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.deleteDataCommand_Click);
			//
			// c1CommandLink61
			//
			this.c1CommandLink61.Command = this.writeLogFileCommand;
			this.c1CommandLink61.SortOrder = 9;
			//
			// writeLogFileCommand
			//
			this.writeLogFileCommand.Name = "writeLogFileCommand";
			this.writeLogFileCommand.Text = "ログファイル作成(&F)";
			this.writeLogFileCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.writeLogFileCommand_Click);
			//
			// c1CommandLink67
			//
			this.c1CommandLink67.Command = this.buzzerStopCommand;
			this.c1CommandLink67.Delimiter = true;
			this.c1CommandLink67.SortOrder = 10;
			//
			// buzzerStopCommand
			//
			this.buzzerStopCommand.ImageIndex = 9;
			this.buzzerStopCommand.Name = "buzzerStopCommand";
			this.buzzerStopCommand.Text = "ブザー停止(&B)";
			this.buzzerStopCommand.Visible = false;
			this.buzzerStopCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.buzzerStopCommand_Click);
			//
			// configCommandMenu
			//
			this.configCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																									  this.c1CommandLink19,
																									  this.c1CommandLink22,
																									  this.c1CommandLink39,
																									  this.c1CommandLink23,
																									  this.c1CommandLink44});
			this.configCommandMenu.HideNonRecentLinks = false;
			this.configCommandMenu.Name = "configCommandMenu";
			this.configCommandMenu.Text = "設定(&C)";
			//
			// c1CommandLink19
			//
			this.c1CommandLink19.Command = this.dcallCommandMenu;
			//
			// dcallCommandMenu
			//
			this.dcallCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																								  this.c1CommandLink20,
																								  this.c1CommandLink21,
																								  this.c1CommandLink32,
																								  this.c1CommandLink41});
			this.dcallCommandMenu.HideNonRecentLinks = false;
			this.dcallCommandMenu.Name = "dcallCommandMenu";
			this.dcallCommandMenu.Text = "D-callⅢ(&D)";
			//
			// c1CommandLink20
			//
			this.c1CommandLink20.Command = this.addNodeCommand;
			//
			// addNodeCommand
			//
			this.addNodeCommand.Name = "addNodeCommand";
			this.addNodeCommand.Text = "追加(&A)...";
			this.addNodeCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.addNodeCommand_Click);
			//
			// c1CommandLink21
			//
			this.c1CommandLink21.Command = this.addBulkNodeCommand;
			this.c1CommandLink21.SortOrder = 1;
			//
			// addBulkNodeCommand
			//
			this.addBulkNodeCommand.Name = "addBulkNodeCommand";
			this.addBulkNodeCommand.Text = "一括追加(&K)...";
			this.addBulkNodeCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.addBulkNodeCommand_Click);
			//
			// c1CommandLink32
			//
			this.c1CommandLink32.Command = this.changeNodeCommand;
			this.c1CommandLink32.SortOrder = 2;
			//
			// changeNodeCommand
			//
			this.changeNodeCommand.Name = "changeNodeCommand";
			this.changeNodeCommand.Text = "変更(&C)...";
			this.changeNodeCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.changeNodeCommand_Clicke);
			//
			// c1CommandLink41
			//
			this.c1CommandLink41.Command = this.deleteNodeCommand;
			this.c1CommandLink41.SortOrder = 3;
			//
			// deleteNodeCommand
			//
			this.deleteNodeCommand.Name = "deleteNodeCommand";
			this.deleteNodeCommand.Text = "削除(&D)";
			this.deleteNodeCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.deleteNodeCommand_Click);
			//
			// c1CommandLink22
			//
			this.c1CommandLink22.Command = this.co2ConfigCommand;
			this.c1CommandLink22.Delimiter = true;
			this.c1CommandLink22.SortOrder = 1;
			//
			// co2ConfigCommand
			//
			this.co2ConfigCommand.Name = "co2ConfigCommand";
			this.co2ConfigCommand.Text = "単価、CO2換算係数の設定(&P)...";
			this.co2ConfigCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.co2ConfigCommand_Click);
			//
			// c1CommandLink39
			//
			this.c1CommandLink39.Command = this.endDayConfigCommand;
			this.c1CommandLink39.SortOrder = 2;
			//
			// endDayConfigCommand
			//
			this.endDayConfigCommand.Name = "endDayConfigCommand";
			this.endDayConfigCommand.Text = "締日、締月設定(&E)...";
			this.endDayConfigCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.endDayConfigCommand_Click);
			//
			// c1CommandLink23
			//
			this.c1CommandLink23.Command = this.logConfigCommand;
			this.c1CommandLink23.Delimiter = true;
			this.c1CommandLink23.SortOrder = 3;
			this.c1CommandLink23.Text = "ログファイル設定(&L)...";
			//
			// logConfigCommand
			//
			this.logConfigCommand.Name = "logConfigCommand";
			this.logConfigCommand.Text = "ログファイル設定(&L)";
			this.logConfigCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.logConfigCommand_Click);
			//
			// c1CommandLink44
			//
			this.c1CommandLink44.Command = this.optionCommand;
			this.c1CommandLink44.SortOrder = 4;
			//
			// optionCommand
			//
			this.optionCommand.Name = "optionCommand";
			this.optionCommand.Text = "オプション(&O)...";
			this.optionCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.optionCommand_Click);
			//
			// basicConfigCommand
			//
			this.basicConfigCommand.Name = "basicConfigCommand";
			this.basicConfigCommand.Text = "基本設定(&B)...";
			this.basicConfigCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.basicConfigCommand_Click);
			//
			// cycleConfigCommand
			//
			this.cycleConfigCommand.Name = "cycleConfigCommand";
			this.cycleConfigCommand.Text = "データ取得周期の設定(&C)...";
			this.cycleConfigCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.cycleConfigCommand_Click);
			//
			// helpCommandMenu
			//
			this.helpCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																								 this.c1CommandLink25});
			this.helpCommandMenu.Name = "helpCommandMenu";
			this.helpCommandMenu.Text = "ヘルプ(&H)";
			//
			// c1CommandLink25
			//
			this.c1CommandLink25.Command = this.aboutCommand;
			//
			// aboutCommand
			//
			this.aboutCommand.Name = "aboutCommand";
			this.aboutCommand.Text = "バージョン情報(&V)...";
			this.aboutCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.aboutCommand_Click);
			//
			// c1ContextMenu1
			//
			this.c1ContextMenu1.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																								this.c1CommandLink34,
																								this.c1CommandLink71,
																								this.c1CommandLink47,
																								this.c1CommandLink35,
																								this.c1CommandLink69});
			this.c1ContextMenu1.Name = "c1ContextMenu1";
			this.c1ContextMenu1.Popup += new System.EventHandler(this.c1ContextMenu1_Popup);
			//
			// c1CommandLink34
			//
			this.c1CommandLink34.Command = this.addNodeCommand;
			//
			// c1CommandLink71
			//
			this.c1CommandLink71.Command = this.addBulkNodeCommand;
			this.c1CommandLink71.SortOrder = 1;
			//
			// c1CommandLink47
			//
			this.c1CommandLink47.Command = this.changeNodeCommand;
			this.c1CommandLink47.SortOrder = 2;
			//
			// c1CommandLink35
			//
			this.c1CommandLink35.Command = this.deleteNodeCommand;
			this.c1CommandLink35.SortOrder = 3;
			//
			// c1CommandLink69
			//
			this.c1CommandLink69.Command = this.basicConfigCommand;
			this.c1CommandLink69.Delimiter = true;
			this.c1CommandLink69.SortOrder = 4;
			//
			// configureaHourlyTargetCommand
			//
			this.configureaHourlyTargetCommand.Name = "configureaHourlyTargetCommand";
			this.configureaHourlyTargetCommand.Text = "デマンド目標値設定(&H)...";
			this.configureaHourlyTargetCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.configureaHourlyTargetCommand_Click);
			//
			// configureMonthlyTargetCommand
			//
			this.configureMonthlyTargetCommand.Name = "configureMonthlyTargetCommand";
			this.configureMonthlyTargetCommand.Text = "月別目標値設定(&M)...";
			this.configureMonthlyTargetCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.configureMonthlyTargetCommand_Click);
			//
			// configureWorkdayCommand
			//
			this.configureWorkdayCommand.Name = "configureWorkdayCommand";
			this.configureWorkdayCommand.Text = "稼働日設定(&W)...";
			this.configureWorkdayCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.configureWorkdayCommand_Click);
			//
			// chartCommandMenu1
			//
			this.chartCommandMenu1.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																								   this.c1CommandLink52,
																								   this.c1CommandLink53,
																								   this.c1CommandLink13});
			this.chartCommandMenu1.HideNonRecentLinks = false;
			this.chartCommandMenu1.Name = "chartCommandMenu1";
			this.chartCommandMenu1.Text = "グラフ(&G)";
			this.chartCommandMenu1.Popup += new System.EventHandler(this.chartCommandMenu1_Popup);
			//
			// c1CommandLink52
			//
			this.c1CommandLink52.Command = this.barChartCommand;
			//
			// c1CommandLink53
			//
			this.c1CommandLink53.Command = this.lineChartCommand;
			this.c1CommandLink53.SortOrder = 1;
			//
			// c1CommandLink13
			//
			this.c1CommandLink13.Command = this.chartByYearCommandMenu;
			this.c1CommandLink13.SortOrder = 2;
			//
			// chartByYearCommandMenu
			//
			this.chartByYearCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																										this.c1CommandLink54,
																										this.c1CommandLink55});
			this.chartByYearCommandMenu.HideNonRecentLinks = false;
			this.chartByYearCommandMenu.Name = "chartByYearCommandMenu";
			this.chartByYearCommandMenu.Text = "年単位で表示(&Y)";
			//
			// c1CommandLink54
			//
			this.c1CommandLink54.Command = this.barChartByYearCommand;
			//
			// barChartByYearCommand
			//
			this.barChartByYearCommand.Name = "barChartByYearCommand";
			this.barChartByYearCommand.Text = "棒グラフ(&B)";
			this.barChartByYearCommand.UserData = C1.Win.C1Chart.Chart2DTypeEnum.Bar;
			this.barChartByYearCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.chartCommand_Click);
			//
			// c1CommandLink55
			//
			this.c1CommandLink55.Command = this.lineChartByYearCommand;
			this.c1CommandLink55.SortOrder = 1;
			//
			// lineChartByYearCommand
			//
			this.lineChartByYearCommand.Name = "lineChartByYearCommand";
			this.lineChartByYearCommand.Text = "折れ線グラフ(&L)";
			this.lineChartByYearCommand.UserData = C1.Win.C1Chart.Chart2DTypeEnum.XYPlot;
			this.lineChartByYearCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.chartCommand_Click);
			//
			// timezoneConfigCommand
			//
			this.timezoneConfigCommand.Name = "timezoneConfigCommand";
			this.timezoneConfigCommand.Text = "時間帯設定(&Z)...";
			this.timezoneConfigCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.timezoneConfigCommand_Click);
			//
			// holidayConfigCommand
			//
			this.holidayConfigCommand.Name = "holidayConfigCommand";
			this.holidayConfigCommand.Text = "休日設定(&D)...";
			this.holidayConfigCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.holidayConfigCommand_Click);
			//
			// timeConfigCommand
			//
			this.timeConfigCommand.Name = "timeConfigCommand";
			this.timeConfigCommand.Text = "時刻設定(&T)...";
			this.timeConfigCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.timeConfigCommand_Click);
			//
			// checkCommandMenu
			//
			this.checkCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																								  this.c1CommandLink73,
																								  this.c1CommandLink74,
																								  this.c1CommandLink75,
																								  this.c1CommandLink76,
																								  this.c1CommandLink77});
			this.checkCommandMenu.HideNonRecentLinks = false;
			this.checkCommandMenu.Name = "checkCommandMenu";
			this.checkCommandMenu.Text = "設定確認(&K)";
			this.checkCommandMenu.Popup += new System.EventHandler(this.checkCommandMenu_Popup);
			//
			// c1CommandLink73
			//
			this.c1CommandLink73.Command = this.basicConfigCommand;
			//
			// c1CommandLink74
			//
			this.c1CommandLink74.Command = this.configureaHourlyTargetCommand;
			this.c1CommandLink74.SortOrder = 1;
			//
			// c1CommandLink75
			//
			this.c1CommandLink75.Command = this.configureMonthlyTargetCommand;
			this.c1CommandLink75.SortOrder = 2;
			//
			// c1CommandLink76
			//
			this.c1CommandLink76.Command = this.configureWorkdayCommand;
			this.c1CommandLink76.SortOrder = 3;
			//
			// c1CommandLink77
			//
			this.c1CommandLink77.Command = this.timezoneConfigCommand;
			this.c1CommandLink77.SortOrder = 4;
			//
			// toolBarIconImageList
			//
			this.toolBarIconImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.toolBarIconImageList.ImageSize = new System.Drawing.Size(36, 36);
			this.toolBarIconImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolBarIconImageList.ImageStream")));
			this.toolBarIconImageList.TransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(254)), ((System.Byte)(254)), ((System.Byte)(254)));
			//
			// c1CommandLink1
			//
			this.c1CommandLink1.Command = this.fileCommandMenu;
			//
			// c1CommandLink6
			//
			this.c1CommandLink6.Command = this.viewCommandMenu;
			this.c1CommandLink6.SortOrder = 1;
			//
			// c1CommandLink51
			//
			this.c1CommandLink51.Command = this.chartCommandMenu1;
			this.c1CommandLink51.SortOrder = 2;
			//
			// c1CommandLink14
			//
			this.c1CommandLink14.Command = this.toolCommandMenu;
			this.c1CommandLink14.SortOrder = 3;
			//
			// c1CommandLink72
			//
			this.c1CommandLink72.Command = this.checkCommandMenu;
			this.c1CommandLink72.SortOrder = 4;
			//
			// c1CommandLink18
			//
			this.c1CommandLink18.Command = this.configCommandMenu;
			this.c1CommandLink18.SortOrder = 5;
			//
			// c1CommandLink24
			//
			this.c1CommandLink24.Command = this.helpCommandMenu;
			this.c1CommandLink24.SortOrder = 6;
			//
			// c1CommandDock1
			//
			this.c1CommandDock1.Controls.Add(this.toolToolBar);
			this.c1CommandDock1.Controls.Add(this.chartToolBar);
			this.c1CommandDock1.Controls.Add(this.fileToolBar);
			this.c1CommandDock1.Id = -1869469754;
			this.c1CommandDock1.Location = new System.Drawing.Point(0, 17);
			this.c1CommandDock1.Name = "c1CommandDock1";
			this.c1CommandDock1.Size = new System.Drawing.Size(792, 40);
			//
			// toolToolBar
			//
			this.toolToolBar.ButtonLayoutHorz = C1.Win.C1Command.ButtonLayoutEnum.VerticalTopToBottom;
			this.toolToolBar.CommandHolder = this.c1CommandHolder1;
			this.toolToolBar.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																							 this.c1CommandLink65,
																							 this.c1CommandLink29,
																							 this.c1CommandLink30,
																							 this.c1CommandLink33,
																							 this.c1CommandLink56,
																							 this.c1CommandLink59,
																							 this.c1CommandLink68});
			this.toolToolBar.Location = new System.Drawing.Point(192, 0);
			this.toolToolBar.Name = "toolToolBar";
			this.toolToolBar.Size = new System.Drawing.Size(179, 24);
			this.toolToolBar.Text = "ツール";
			//
			// c1CommandLink65
			//
			this.c1CommandLink65.Command = this.lanAutoDownloadCommand;
			this.c1CommandLink65.Text = "LAN自動ダウンロード";
			//
			// c1CommandLink29
			//
			this.c1CommandLink29.Command = this.lanDownloadCommand;
			this.c1CommandLink29.SortOrder = 1;
			this.c1CommandLink29.Text = "LAN手動ダウンロード";
			//
			// c1CommandLink30
			//
			this.c1CommandLink30.Command = this.usbDownloadCommand;
			this.c1CommandLink30.SortOrder = 2;
			this.c1CommandLink30.Text = "USBダウンロード";
			this.c1CommandLink30.ToolTipText = "USBダウンロード";
			//
			// c1CommandLink33
			//
			this.c1CommandLink33.Command = this.divideCommand;
			this.c1CommandLink33.Delimiter = true;
			this.c1CommandLink33.SortOrder = 3;
			this.c1CommandLink33.Text = "按分";
			this.c1CommandLink33.ToolTipText = "按分(&D)";
			//
			// c1CommandLink56
			//
			this.c1CommandLink56.Command = this.uploadChargeCommand;
			this.c1CommandLink56.SortOrder = 4;
			this.c1CommandLink56.Text = "確定料金の公開";
			//
			// c1CommandLink59
			//
			this.c1CommandLink59.Command = this.cancelChargeCommand;
			this.c1CommandLink59.SortOrder = 5;
			this.c1CommandLink59.Text = "確定料金の公開取り消し";
			//
			// c1CommandLink68
			//
			this.c1CommandLink68.Command = this.buzzerStopCommand;
			this.c1CommandLink68.Delimiter = true;
			this.c1CommandLink68.SortOrder = 6;
			this.c1CommandLink68.Text = "ブザー停止";
			//
			// chartToolBar
			//
			this.chartToolBar.ButtonLayoutHorz = C1.Win.C1Command.ButtonLayoutEnum.VerticalTopToBottom;
			this.chartToolBar.CommandHolder = this.c1CommandHolder1;
			this.chartToolBar.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																							  this.c1CommandLink27,
																							  this.c1CommandLink28});
			this.chartToolBar.Location = new System.Drawing.Point(64, 0);
			this.chartToolBar.Name = "chartToolBar";
			this.chartToolBar.Size = new System.Drawing.Size(53, 24);
			this.chartToolBar.Text = "グラフ";
			//
			// c1CommandLink27
			//
			this.c1CommandLink27.Command = this.barChartCommand;
			this.c1CommandLink27.Text = "棒グラフ";
			this.c1CommandLink27.ToolTipText = "棒グラフ";
			//
			// c1CommandLink28
			//
			this.c1CommandLink28.Command = this.lineChartCommand;
			this.c1CommandLink28.SortOrder = 1;
			this.c1CommandLink28.Text = "折れ線グラフ";
			this.c1CommandLink28.ToolTipText = "折れ線グラフ";
			//
			// fileToolBar
			//
			this.fileToolBar.AllowDrop = true;
			this.fileToolBar.ButtonLayoutHorz = C1.Win.C1Command.ButtonLayoutEnum.VerticalTopToBottom;
			this.fileToolBar.CommandHolder = this.c1CommandHolder1;
			this.fileToolBar.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																							 this.c1CommandLink26});
			this.fileToolBar.Location = new System.Drawing.Point(0, 0);
			this.fileToolBar.Name = "fileToolBar";
			this.fileToolBar.Size = new System.Drawing.Size(29, 24);
			this.fileToolBar.Text = "ファイル";
			//
			// c1CommandLink26
			//
			this.c1CommandLink26.Command = this.printCommand;
			this.c1CommandLink26.Text = "印刷";
			this.c1CommandLink26.ToolTipText = "印刷";
			//
			// c1Sizer1
			//
			this.c1Sizer1.Controls.Add(this.groupBox4);
			this.c1Sizer1.Controls.Add(this.groupBox3);
			this.c1Sizer1.Controls.Add(this.groupBox2);
			this.c1Sizer1.Controls.Add(this.groupBox1);
			this.c1Sizer1.Controls.Add(this.tabControl1);
			this.c1Sizer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c1Sizer1.GridDefinition = "12.3110151187905:False:True;69.3304535637149:False:False;14.902807775378:False:True;\t73.3585858585859:False:False;24.6212121212121:False:True;0:False:True;";
			this.c1Sizer1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.c1Sizer1.Location = new System.Drawing.Point(0, 57);
			this.c1Sizer1.Name = "c1Sizer1";
			this.c1Sizer1.Size = new System.Drawing.Size(792, 463);
			this.c1Sizer1.TabIndex = 2;
			this.c1Sizer1.TabStop = false;
			//
			// groupBox4
			//
			this.groupBox4.Controls.Add(this.helpLabel);
			this.groupBox4.Location = new System.Drawing.Point(4, 4);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(581, 57);
			this.groupBox4.TabIndex = 6;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "ヘルプ";
			//
			// helpLabel
			//
			this.helpLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpLabel.Location = new System.Drawing.Point(3, 15);
			this.helpLabel.Name = "helpLabel";
			this.helpLabel.Size = new System.Drawing.Size(575, 39);
			this.helpLabel.TabIndex = 6;
			//
			// groupBox3
			//
			this.groupBox3.Controls.Add(this.logGrid);
			this.groupBox3.Location = new System.Drawing.Point(4, 390);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(784, 69);
			this.groupBox3.TabIndex = 5;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "ログ";
			//
			// logGrid
			//
			this.logGrid.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.logGrid.AllowEditing = false;
			this.logGrid.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
			this.logGrid.ColumnInfo = "5,0,0,0,0,80,Columns:0{Caption:\"日時\";Style:\"Format:\"\"G\"\";\";}\t1{Caption:\"ｅモニター名\";}\t2{Caption:\"機種\";}\t3{Caption:\"アドレス\";}\t4{Caption:\"内容\";}\t";
			this.logGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logGrid.Location = new System.Drawing.Point(3, 15);
			this.logGrid.Name = "logGrid";
			this.logGrid.Rows.Count = 1;
			this.logGrid.Rows.DefaultSize = 16;
			this.logGrid.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
			this.logGrid.Size = new System.Drawing.Size(778, 0);
			this.logGrid.TabIndex = 1;
			//
			// groupBox2
			//
			this.groupBox2.Controls.Add(this.co2Label);
			this.groupBox2.Controls.Add(this.priceLabel);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Location = new System.Drawing.Point(589, 4);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(195, 57);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "現在の設定値";
			//
			// co2Label
			//
			this.co2Label.Location = new System.Drawing.Point(112, 32);
			this.co2Label.Name = "co2Label";
			this.co2Label.Size = new System.Drawing.Size(80, 16);
			this.co2Label.TabIndex = 3;
			this.co2Label.Text = "0.999 kg/kWh";
			//
			// priceLabel
			//
			this.priceLabel.Location = new System.Drawing.Point(112, 16);
			this.priceLabel.Name = "priceLabel";
			this.priceLabel.Size = new System.Drawing.Size(80, 16);
			this.priceLabel.TabIndex = 2;
			this.priceLabel.Text = "99.99 円/kWh";
			//
			// label2
			//
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "CO2換算係数:";
			//
			// label1
			//
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "電気料金の単価:";
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.alarmPanel);
			this.groupBox1.Location = new System.Drawing.Point(788, 4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(0, 57);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "警報";
			this.groupBox1.Visible = false;
			//
			// alarmPanel
			//
			this.alarmPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.alarmPanel.Location = new System.Drawing.Point(3, 15);
			this.alarmPanel.Name = "alarmPanel";
			this.alarmPanel.Size = new System.Drawing.Size(0, 39);
			this.alarmPanel.TabIndex = 0;
			this.alarmPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.alarmPanel_Paint);
			//
			// tabControl1
			//
			this.tabControl1.Controls.Add(this.energyTabPage);
			this.tabControl1.Controls.Add(this.co2TabPage);
			this.tabControl1.Controls.Add(this.roughChargeTabPage);
			this.tabControl1.Controls.Add(this.fixedChargeTabPage);
			this.tabControl1.ImageList = this.imageList2;
			this.tabControl1.Location = new System.Drawing.Point(4, 65);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(784, 321);
			this.tabControl1.TabIndex = 2;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.OnDataModelChanged);
			//
			// energyTabPage
			//
			this.energyTabPage.Controls.Add(this.energyGrid);
			this.energyTabPage.Location = new System.Drawing.Point(4, 23);
			this.energyTabPage.Name = "energyTabPage";
			this.energyTabPage.Size = new System.Drawing.Size(776, 363);
			this.energyTabPage.TabIndex = 0;
			this.energyTabPage.Text = "電力/電力量";
			//
			// energyGrid
			//
			this.energyGrid.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.energyGrid.AllowEditing = false;
			this.energyGrid.DataViewItem = null;
			this.energyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.energyGrid.Location = new System.Drawing.Point(0, 0);
			this.energyGrid.Name = "energyGrid";
			this.energyGrid.SelectedModel = null;
			this.energyGrid.Size = new System.Drawing.Size(776, 363);
			this.energyGrid.TabIndex = 0;
			this.energyGrid.ModelChanged += new System.EventHandler(this.OnDataModelChanged);
			//
			// co2TabPage
			//
			this.co2TabPage.Controls.Add(this.co2Grid);
			this.co2TabPage.Location = new System.Drawing.Point(4, 23);
			this.co2TabPage.Name = "co2TabPage";
			this.co2TabPage.Size = new System.Drawing.Size(776, 261);
			this.co2TabPage.TabIndex = 3;
			this.co2TabPage.Text = "CO2換算";
			//
			// co2Grid
			//
			this.co2Grid.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.co2Grid.AllowEditing = false;
			this.co2Grid.DataViewItem = null;
			this.co2Grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.co2Grid.Location = new System.Drawing.Point(0, 0);
			this.co2Grid.Name = "co2Grid";
			this.co2Grid.SelectedModel = null;
			this.co2Grid.Size = new System.Drawing.Size(776, 261);
			this.co2Grid.TabIndex = 0;
			this.co2Grid.ModelChanged += new System.EventHandler(this.OnDataModelChanged);
			//
			// roughChargeTabPage
			//
			this.roughChargeTabPage.Controls.Add(this.roughlyChargeGrid);
			this.roughChargeTabPage.Location = new System.Drawing.Point(4, 23);
			this.roughChargeTabPage.Name = "roughChargeTabPage";
			this.roughChargeTabPage.Size = new System.Drawing.Size(776, 261);
			this.roughChargeTabPage.TabIndex = 1;
			this.roughChargeTabPage.Text = "料金(概算)";
			//
			// roughlyChargeGrid
			//
			this.roughlyChargeGrid.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.roughlyChargeGrid.AllowEditing = false;
			this.roughlyChargeGrid.DataViewItem = null;
			this.roughlyChargeGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.roughlyChargeGrid.Location = new System.Drawing.Point(0, 0);
			this.roughlyChargeGrid.Name = "roughlyChargeGrid";
			this.roughlyChargeGrid.SelectedModel = null;
			this.roughlyChargeGrid.Size = new System.Drawing.Size(776, 261);
			this.roughlyChargeGrid.TabIndex = 0;
			this.roughlyChargeGrid.ModelChanged += new System.EventHandler(this.OnDataModelChanged);
			//
			// fixedChargeTabPage
			//
			this.fixedChargeTabPage.Controls.Add(this.fixedChargeGrid);
			this.fixedChargeTabPage.Location = new System.Drawing.Point(4, 23);
			this.fixedChargeTabPage.Name = "fixedChargeTabPage";
			this.fixedChargeTabPage.Size = new System.Drawing.Size(776, 261);
			this.fixedChargeTabPage.TabIndex = 2;
			this.fixedChargeTabPage.Text = "料金(確定)";
			//
			// fixedChargeGrid
			//
			this.fixedChargeGrid.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.fixedChargeGrid.AllowEditing = false;
			this.fixedChargeGrid.DataViewItem = null;
			this.fixedChargeGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fixedChargeGrid.Location = new System.Drawing.Point(0, 0);
			this.fixedChargeGrid.Name = "fixedChargeGrid";
			this.fixedChargeGrid.SelectedModel = null;
			this.fixedChargeGrid.Size = new System.Drawing.Size(776, 261);
			this.fixedChargeGrid.TabIndex = 0;
			this.fixedChargeGrid.ModelChanged += new System.EventHandler(this.OnDataModelChanged);
			//
			// imageList2
			//
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.White;
			//
			// statusBar1
			//
			this.statusBar1.Location = new System.Drawing.Point(0, 520);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.statusBarPanel1,
																						  this.statusBarPanel2});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(792, 22);
			this.statusBar1.TabIndex = 5;
			this.statusBar1.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.statusBar1_DrawItem);
			//
			// statusBarPanel1
			//
			this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanel1.MinWidth = 100;
			//
			// statusBarPanel2
			//
			this.statusBarPanel2.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.statusBarPanel2.Width = 200;
			//
			// progressBar1
			//
			this.progressBar1.Location = new System.Drawing.Point(304, 520);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(192, 23);
			this.progressBar1.TabIndex = 8;
			//
			// MainWindow
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(792, 542);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.c1Sizer1);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.c1CommandDock1);
			this.Controls.Add(this.c1MainMenu1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainWindow";
			this.Text = "ｅモニター監視ソフト for LAN";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainWindow_Closing);
			this.Load += new System.EventHandler(this.MainWindow_Load);
			((System.ComponentModel.ISupportInitialize)(this.c1CommandHolder1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.c1CommandDock1)).EndInit();
			this.c1CommandDock1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.c1Sizer1)).EndInit();
			this.c1Sizer1.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.logGrid)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.energyTabPage.ResumeLayout(false);
			this.co2TabPage.ResumeLayout(false);
			this.roughChargeTabPage.ResumeLayout(false);
			this.fixedChargeTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region エントリポイント
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		private static void Main() {
			// A named mutex, created already owned, limits the program to one running instance. A
			// second start gets createdNew false, shows the error and returns.
			bool createdNew = false;
			Mutex mutex = new Mutex(true, "EMML_Mutex", out createdNew);
			if (! createdNew) {
				MessageBox.Show("既に同種のアプリケーションソフトが起動しています。一旦終了させてから起動してください。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The trace log in the temp folder is opened for append in the system default
			// encoding. It stays open while the form runs, and ShowErrorMessage writes into it.
			using (StreamWriter writer = new StreamWriter(Path.Combine(Path.GetTempPath(), "D-call.log"), true, System.Text.Encoding.Default)) {
				Trace.Listeners.Add(new TextWriterTraceListener(writer));
				// Exceptions on the UI thread and unhandled exceptions from any thread both end in
				// ShowErrorMessage, which logs the exception and exits.
				Application.ThreadException += new ThreadExceptionEventHandler(ApplicationThreadException);
				Thread.GetDomain().UnhandledException += new UnhandledExceptionEventHandler(ApplicationUnhandledException);
				// データファイルと設定ファイルの片方しかない場合は起動しない
				bool dataFileExists = File.Exists(Path.Combine(EMNode.ApplicationDataPath, "D-call.db3"));
				bool configFileExists = File.Exists(Path.Combine(EMNode.ApplicationDataPath, "D-call.xml"));
				// Start is refused when exactly one of the two files exists. With both, or with
				// neither on a first run, it goes on. For example, D-call.db3 present and
				// D-call.xml absent gives only the settings-file message.
				if ((dataFileExists && ! configFileExists) || (! dataFileExists && configFileExists)) {
					string message = string.Empty;
					if (! dataFileExists) {
						message += "データファイルが読み込めません。";
					}
					if (! configFileExists) {
						message += "設定ファイルが読み込めません。";
					}
					message += "\n実行を中止します。";
					MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				// Run blocks until the main window closes, and only then is the log writer
				// disposed.
				Application.Run(new MainWindow());
			}
			// Reached only after a normal close. Environment.Exit in ShowErrorMessage ends the
			// process before this line.
			mutex.ReleaseMutex();
		}
		/// <summary>
		/// スレッドの例外
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e) {
			ShowErrorMessage(e.Exception);
		}
		/// <summary>
		/// 処理されない例外
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void ApplicationUnhandledException(object sender, UnhandledExceptionEventArgs e) {
			// ExceptionObject is typed object, so a thrown value that is not an Exception is
			// neither logged nor shown.
			Exception ex = e.ExceptionObject as Exception;
			if (null != ex) {
				ShowErrorMessage(ex);
			}
		}
		/// <summary>
		/// エラーを記録して終了する
		/// </summary>
		/// <param name="e"></param>
		private static void ShowErrorMessage(Exception e) {
			// Time, exception type, message and stack trace go to every trace listener, including
			// the file added in Main. Flush writes them out before the process ends.
			Trace.Write(DateTime.Now);
			Trace.Write(": ");
			Trace.WriteLine(e.GetType() + ":" + e.Message);
			Trace.WriteLine(e.StackTrace);
			Trace.Flush();
			MessageBox.Show("エラーが発生しました。\n" + Application.ProductName + " を終了します", Application.ProductName);
			// Exit code -1 ends the process at once, without returning to the message loop or
			// running the Closing handler.
			Environment.Exit(-1);
		}
		#endregion

		#region ファイルメニュー
		/// <summary>
		/// 終了
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void exitCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Close goes through MainWindow_Closing, which cancels it while a transfer is running.
			this.Close();
		}
		/// <summary>
		/// ページ設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pageSettingCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// The dialog edits rootGroup.GridPageSettings; a new PrinterSettings is supplied when
			// none is set yet.
			try {
				dialog.PageSettings = rootGroup.GridPageSettings;
				if (null == dialog.PrinterSettings) {
					dialog.PrinterSettings = new PrinterSettings();
				}
				// PageSettings margins are held in hundredths of an inch. On metric regions they
				// are scaled by 2.54 before the dialog shows them. For example, 100 (one inch)
				// becomes 254. Mono's dialog takes and returns the margins unconverted, so there the
				// scaling is skipped; it would grow the margins on every OK.
				bool scaleMargins = System.Globalization.RegionInfo.CurrentRegion.IsMetric && null == Type.GetType("Mono.Runtime");
				if (scaleMargins) {
					dialog.PageSettings.Margins.Top = (int)Math.Round( dialog.PageSettings.Margins.Top * 2.54 );
					dialog.PageSettings.Margins.Bottom = (int)Math.Round( dialog.PageSettings.Margins.Bottom * 2.54 );
					dialog.PageSettings.Margins.Left = (int)Math.Round( dialog.PageSettings.Margins.Left * 2.54 );
					dialog.PageSettings.Margins.Right = (int)Math.Round( dialog.PageSettings.Margins.Right * 2.54 );
				}
				// Printer name and colour come from the stored page settings on every opening.
				dialog.PrinterSettings.PrinterName = rootGroup.GridPageSettings.PrinterName;
				dialog.PageSettings.Color = rootGroup.GridPageSettings.Color;
				if (dialog.ShowDialog() == DialogResult.OK) {
					// On OK, every remaining tab's grid takes the dialog's page and printer
					// settings, and the settings file is saved.
					foreach (TabPage page in tabControl1.TabPages) {
						DataViewGrid grid = page.Controls[0] as DataViewGrid;
						grid.PageSettings = dialog.PageSettings;
						grid.PageSettings.PrinterSettings = dialog.PrinterSettings;
					}
					SaveConfigFile();
				} else if (scaleMargins) {
					// On cancel, the scaling done before the dialog is undone by dividing by 2.54,
					// for example 254 back to 100.
					dialog.PageSettings.Margins.Top = (int)Math.Round( dialog.PageSettings.Margins.Top / 2.54 );
					dialog.PageSettings.Margins.Bottom = (int)Math.Round( dialog.PageSettings.Margins.Bottom / 2.54 );
					dialog.PageSettings.Margins.Left = (int)Math.Round( dialog.PageSettings.Margins.Left / 2.54 );
					dialog.PageSettings.Margins.Right = (int)Math.Round( dialog.PageSettings.Margins.Right / 2.54 );
				}
			} catch (Exception ex) {
				// Any failure, from the dialog or the printer settings, is shown in a message box
				// instead of ending the program.
				MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// プレビュー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void previewCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Preview and printing act only on the grid of the selected tab.
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			grid.Preview();
		}
		/// <summary>
		/// 印刷
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void printCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			grid.Print();
		}
		#endregion

		#region 表示メニュー
		/// <summary>
		/// チャート表示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chartCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Shared by the four chart commands. The by-year commands set IsByYear, and each
			// command's UserData, a Chart2DTypeEnum set in InitializeComponent, gives the chart
			// type. Nothing opens when the current node is not an EMNode.
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			if (null == node) {
				return;
			}
			// A new window for each request, shown modeless, so several charts can be open at
			// once.
			ChartWindow chartWindow = new ChartWindow();
			chartWindow.DataModel = grid.CurrentModel;
			chartWindow.Node = node;
			chartWindow.IsByYear = (sender == barChartByYearCommand || sender == lineChartByYearCommand);
			chartWindow.ChartType = (C1.Win.C1Chart.Chart2DTypeEnum)((sender as C1.Win.C1Command.C1Command).UserData);
			// Chart page settings come from the node's root, cast to EMRootGroup.
			chartWindow.PageSettings = (node.Root as EMRootGroup).ChartPageSettings;
			chartWindow.Show();
		}
		/// <summary>
		/// 全画面表示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void fullScreenCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Full screen means borderless and maximized. The state before entering is kept in
			// previousWindowState and restored on leaving.
			if (this.FormBorderStyle == FormBorderStyle.None && WindowState == FormWindowState.Maximized) {
				WindowState = FormWindowState.Normal;
				FormBorderStyle = FormBorderStyle.Sizable;
				WindowState = previousWindowState;
				statusBar1.SizingGrip = true;
			} else {
				previousWindowState = WindowState;
				// Passing through Normal makes the later Maximized assignment a real change, so
				// the window is maximized again without a border. Assigning Maximized to a window
				// that is already maximized would do nothing.
				WindowState = FormWindowState.Normal;
				FormBorderStyle = FormBorderStyle.None;
				WindowState = FormWindowState.Maximized;
				// The sizing grip is hidden in full screen and shown again on leaving it.
				statusBar1.SizingGrip = false;
			}
		}
		#endregion

		#region デマンドメニュー
		/// <summary>
		/// 追加
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void addNodeCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Acts on the node selected in the current tab's grid. A selection that is not an
			// EMNode does nothing.
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			if (null == node) {
				return;
			}
			// 階層は10階層まで
			if (node.Level >= 10) {
				// For example, a node at Level 10 gets this warning, while one at Level 9 passes
				// the check.
				MessageBox.Show(this, "10階層を超える階層は作成できません", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			NodeDialog dialog = new NodeDialog();
			dialog.Root = rootGroup;
			if (dialog.ShowDialog(this) == DialogResult.OK) {
				// The dialog's Type picks the class: "L" makes an EMLan, "U" an EMUsb, and any
				// other value a group. The selected node is passed to each constructor as the
				// parent.
				if (dialog.Type == "L") {
					new EMLan(dialog.NodeName, dialog.Address, node);
				} else if (dialog.Type == "U") {
					new EMUsb(dialog.NodeName, dialog.Address, node);
				} else {
					new EMGroup(dialog.NodeName, node);
				}
				// The settings file is written once the node has been created.
				SaveConfigFile();
			}
		}
		/// <summary>
		/// 一括追加
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void addBulkNodeCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			if (null == node) {
				return;
			}
			// 階層は10階層まで
			if (node.Level >= 10) {
				MessageBox.Show(this, "10階層を超える階層は作成できません", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			BulkNodeDialog dialog = new BulkNodeDialog();
			dialog.Root = rootGroup;
			if (dialog.ShowDialog(this) == DialogResult.OK) {
				System.Windows.Forms.Cursor cursor = Cursor.Current;
				// A wait cursor is shown while the nodes are created and the file is saved, and
				// the previous cursor is restored after the save.
				Cursor.Current = Cursors.WaitCursor;
				// i walks every dialog entry, while j counts only the LAN or USB nodes actually
				// created. Names are read by j and addresses by i, and an address FindNode already
				// knows is skipped. For example, with entries 0 to 2 where entry 1's address
				// exists, nodes GetNodeName(0) at address 0 and GetNodeName(1) at address 2 are
				// made.
				for (int i = 0, j = 0; i < dialog.Count; i++) {
					// Groups take their names by i and have no duplicate check.
					if (dialog.Type == "G") {
						new EMGroup(dialog.GetNodeName(i), node);
					} else {
						string address = dialog.GetAddress(i);
						if (null == rootGroup.FindNode(dialog.Type, address)) {
							if (dialog.Type == "L") {
								new EMLan(dialog.GetNodeName(j), address, node);
							} else if (dialog.Type == "U") {
								new EMUsb(dialog.GetNodeName(j), dialog.GetAddress(i), node);
							}
							j++;
						}
					}
				}
				SaveConfigFile();
				Cursor.Current = cursor;
			}
		}
		/// <summary>
		/// 変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void changeNodeCommand_Clicke(object sender, C1.Win.C1Command.ClickEventArgs e) {
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			if (null == node) {
				return;
			}
			// The dialog opens filled with the node's current type, address and name.
			NodeDialog dialog = new NodeDialog();
			dialog.Root = rootGroup;
			dialog.Type = node.Type;
			dialog.Address = node.Address;
			dialog.NodeName = node.Name;
			if (dialog.ShowDialog(this) == DialogResult.OK) {
				// Only an address change asks for confirmation, with No as the default. A rename
				// alone goes straight through.
				if (dialog.Address != node.Address) {
					string message = string.Format("{0}のアドレスを本当に変更しますか？", node.Name);
					if (MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes) {
						return;
					}
				}

				// ChangeName takes both the name and the address, and the settings file is written
				// afterwards.
				node.ChangeName(dialog.NodeName, dialog.Address);
				SaveConfigFile();
			}
		}
		/// <summary>
		/// 削除
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void deleteNodeCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			if (null == node) {
				return;
			}
			string message;
			// Selecting the root offers to delete every unit and group.
			if (node == rootGroup) {
				message = "全てのD-callⅢ、グループを削除しますか？";
			} else {
				message = string.Format(
					"{0} を削除しますか？",
					node.Name);
			}
			// Two confirmations, both with No as the default; the second warns that deletion
			// cannot be undone.
			if (MessageBox.Show(
				message,
				Application.ProductName,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2) != DialogResult.Yes) {
				return;
			}
			if (MessageBox.Show(
				"削除したデータを復元することはできません！\n" + message,
				Application.ProductName,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button2) != DialogResult.Yes) {
				return;
			}

			// The children are copied to an array first, so the loop does not walk
			// rootGroup.Children while RemoveNode may change it. The root itself stays.
			if (node == rootGroup) {
				// ルートグループが削除されてしまうので特別に、
				// ルートグループの子にてループ
				EMNode[] nodes = rootGroup.Children.ToArray(typeof(EMNode)) as EMNode[];
				foreach(EMNode n in nodes) {
					n.RemoveNode();
				}
			} else {
				node.RemoveNode();
			}
			// The tree after the deletion is written to the settings file.
			SaveConfigFile();
		}
		/// <summary>
		/// 設定ロック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void changeLockStateCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			if (null == node) {
				return;
			}
			// Applies the lock setting to the selected node; a selection that is not an EMNode is
			// ignored.
			node.SetLockConfig();
		}
		#endregion

		#region ツールメニュー
		/// <summary>
		/// 小さいアイコン
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void smallIconCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// 24 and 36 are the two sizes used. SetToolBarAttribute treats any size other than 36
			// as small.
			rootGroup.ToolBarSettings.IconSize = 24;
			SetToolBarAttribute();
		}
		/// <summary>
		/// 大きいアイコン
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void bigIconCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			rootGroup.ToolBarSettings.IconSize = 36;
			SetToolBarAttribute();
		}
		/// <summary>
		/// アイコンのみ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void iconOnlyCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// SetToolBarAttribute then applies the look to all three toolbars and keeps the check
			// marks of the pair exclusive.
			rootGroup.ToolBarSettings.ButtonLook = ButtonLookFlags.Default;
			SetToolBarAttribute();
		}
		/// <summary>
		/// アイコンと文字
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void iconAndTextCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			rootGroup.ToolBarSettings.ButtonLook = ButtonLookFlags.Text | ButtonLookFlags.Image;
			SetToolBarAttribute();
		}
		/// <summary>
		/// ＣＯ２設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void co2ConfigCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// On OK, both labels are rebuilt for LastDataTime, and the CO2 and rough-charge grids
			// reread their values.
			ConversionDialog dialog = new ConversionDialog(rootGroup);
			if (dialog.ShowDialog() == DialogResult.OK) {
				priceLabel.Text = string.Format("{0:f2} 円/kWh",rootGroup.GetUnitPrice(rootGroup.LastDataTime));
				co2Label.Text = string.Format("{0:f3} kg/kWh",rootGroup.GetCo2Coefficient(rootGroup.LastDataTime));
				// 料金ページの単価を読み直す
				co2Grid.UpdateGrid();
				roughlyChargeGrid.UpdateGrid();
			}
		}
		/// <summary>
		/// 確認表示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkCommandMenu_Popup(object sender, System.EventArgs e) {
			// Basic settings are offered only for a selected device node. A group ("G") or a
			// selection that is not an EMNode disables the command.
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			basicConfigCommand.Enabled = (null != node && node.Type != "G");
		}
		/// <summary>
		/// Same rule as the settings-check menu, applied when the grid's context menu opens.
		/// </summary>
		private void c1ContextMenu1_Popup(object sender, System.EventArgs e) {
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			basicConfigCommand.Enabled = (null != node && node.Type != "G");
		}

		/// <summary>
		/// The by-year view is offered only for monthly models that have data. A StartTime of
		/// DateTime.MaxValue counts as no data.
		/// </summary>
		private void chartCommandMenu1_Popup(object sender, System.EventArgs e) {
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			NodeDataModel model = grid.CurrentModel;
			chartByYearCommandMenu.Enabled = (model.IsMonthly && model.StartTime != DateTime.MaxValue);
		}
		/// <summary>
		/// データ取得周期の設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cycleConfigCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
		}
		/// <summary>
		/// ＬＡＮダウンロード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lanDownloadCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Stopping the one-shot timer keeps it from clearing the bar during the new transfer.
			// DownloadFromLan runs through the delegate's BeginInvoke off the form's thread, and
			// OnLanDownloadDone runs when it ends; the count it returns is not read.
			progressBarTimer.Stop();
			// DownloadFromLan returns a count, not the DataTable of DownloadWorkerDelegate.
			new Func<object[], int>(DownloadWorker.DownloadFromLan).BeginInvoke(new object[] { rootGroup }, new AsyncCallback(OnLanDownloadDone), null);
		}
		/// <summary>
		/// 按分
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void divideCommand_CheckedChanged(object sender, C1.Win.C1Command.CheckedChangedEventArgs e) {
			// Editing on the selected grid follows the check state. OnDataModelChanged unchecks
			// the command when the model is not editable.
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			grid.AllowEditing = e.NewValue;
		}
		/// <summary>
		/// USBメモリーダウンロード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void usbDownloadCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Yes sets checkTime, passed as the third argument to DownloadFromUsbMemory. No, the
			// default button, passes false.
			bool checkTime = false;
			if (MessageBox.Show(this, "最終データ時刻より古いデータを読み込みますか？", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
				checkTime = true;
			}
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.ShowNewFolderButton = false;
			dialog.Description = "D-callⅢのデータファイルフォルダを選択してください";
			if (dialog.ShowDialog() == DialogResult.OK) {
				progressBarTimer.Stop();
				// Kept in a field because OnUsbDownloadDone calls EndInvoke on this same delegate
				// to get the error table. No AsyncState is passed, so no eject is offered
				// afterwards.
				downloadWorker = new DownloadWorkerDelegate(DownloadWorker.DownloadFromUsbMemory);
				downloadWorker.BeginInvoke(new object[] { rootGroup, dialog.SelectedPath, checkTime }, new AsyncCallback(OnUsbDownloadDone), null);
			}
		}
		/// <summary>
		/// 基本設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void basicConfigCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			// Basic configuration is run by the node itself; with no EMNode selected nothing
			// happens.
			if (null != node) {
				node.ConfigureBasicConfig();
			}
		}
		/// <summary>
		/// 時刻設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timeConfigCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			EMNode node = grid.CurrentNode as EMNode;
			// Time is sent only to LAN nodes ("L"), after a Yes with No as the default. The PC's
			// current local time is sent.
			if (null == node || node.Type != "L") {
				return;
			}
			if (MessageBox.Show(this, string.Format("{0} に時刻を送信します", node.Name), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
				node.SendTimeForEMonitor(DateTime.Now);
			}
		}
		/// <summary>
		/// デマンド目標値設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void configureaHourlyTargetCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// The same dialog serves hourly, monthly and workday targets, and only the model
			// differs. On OK only the energy grid is refreshed, and using disposes the dialog.
			using (TargetConfigDialog dialog = new TargetConfigDialog()) {
				dialog.Model = new TargetConfigDialog.HourlyTargetModel(rootGroup);
				if (dialog.ShowDialog() == DialogResult.OK) {
					energyGrid.UpdateGrid();
				}
			}
		}
		/// <summary>
		/// 月別目標値設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void configureMonthlyTargetCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			using (TargetConfigDialog dialog = new TargetConfigDialog()) {
				dialog.Model = new TargetConfigDialog.MonthlyTargetModel(rootGroup);
				if (dialog.ShowDialog() == DialogResult.OK) {
					energyGrid.UpdateGrid();
				}
			}
		}
		/// <summary>
		/// 稼動日設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void configureWorkdayCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			using (TargetConfigDialog dialog = new TargetConfigDialog()) {
				dialog.Model = new TargetConfigDialog.WorkdayModel(rootGroup);
				if (dialog.ShowDialog() == DialogResult.OK) {
					energyGrid.UpdateGrid();
				}
			}
		}
		/// <summary>
		/// ログファイル設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void logConfigCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// On OK, rootGroup takes the dialog's log settings; they reach the file at the next
			// SaveConfigFile call, at the latest when the window closes.
			LogSettingsDialog dialog = new LogSettingsDialog();
			dialog.LogSettings = rootGroup.LogSettings;
			if (dialog.ShowDialog() == DialogResult.OK) {
				rootGroup.LogSettings = dialog.LogSettings;
			}
		}
		/// <summary>
		/// データの削除
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void deleteDataCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			DataDeleteDialog dialog = new DataDeleteDialog();
			if (dialog.ShowDialog() == DialogResult.OK) {
				// "y" is the year-month pattern. Data before the chosen month is deleted, and the
				// month itself is kept.
				string message = dialog.DateTime.ToString("y") + "より前(指定月を含まない)のデータを全て削除します。\n削除したデータは復元できません。\n本当に削除しますか？";
				if (MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
					System.Windows.Forms.Cursor cursor = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
					// The deletion runs on the form's thread under a wait cursor.
					rootGroup.DeleteData(dialog.DateTime);
					// The tabs show the data left, as after a closing-day change.
					foreach (TabPage page in tabControl1.TabPages) (page.Controls[0] as DataViewGrid).UpdateGrid();
					Cursor.Current = cursor;
				}
			}
		}
		#endregion

		/// <summary>
		/// ウィンドウを閉じる時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// bFinishedOK is false from the first progress report until a done handler runs, so
			// closing is refused during a transfer. On close, the alarm handler is detached before
			// DemandAlarmListener.End, and the settings are saved.
			if (bFinishedOK) {
				e.Cancel = false;
				DemandAlarmListener.DemandAlarmEvent -= new DemandAlarmListener.DemandAlarmEventHandler(OnDemandAlarm);
				DemandAlarmListener.End();
				SaveConfigFile();
			} else {
				e.Cancel = true;
			}
		}
		/// <summary>
		/// データモデルが変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDataModelChanged(object sender, EventArgs e) {
			// Runs on tab changes and whenever any grid's model changes, and always reads the
			// model of the selected tab's grid.
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			NodeDataModel model = grid.CurrentModel;

			// 編集可能なモデルかどうか
			if (! model.IsEditable) {
				// A model that cannot be edited turns editing off and unchecks divide, which sets
				// editing off once more through divideCommand_CheckedChanged.
				grid.AllowEditing = false;
				divideCommand.Checked = false;
			}
			// グラフ機能の有効無効
			barChartCommand.Enabled = model.IsChartAvailable;
			// Chart, divide and charge-publishing commands follow the model's flags.
			lineChartCommand.Enabled = model.IsChartAvailable;
			// 按分処理可能かどうか
			divideCommand.Enabled = model.IsEditable;
			// 確定料金公開可能か
			uploadChargeCommand.Enabled = model.IsEditable;
			cancelChargeCommand.Enabled = model.IsEditable;
			// 月別グラフメニュー表示の有効無効
			chartByYearCommandMenu.Enabled = model.IsMonthly;

			// The fixed instructions are followed by a blank line and the model's own help text.
			helpLabel.Text = "D-callⅢの追加、変更、削除は対象となるD-callⅢ、グループを選択してから右クリックしてください。\n\n" + model.HelpString;

			// 日別時間帯表示の場合、印刷は使用できない
			EMNode emNode = grid.CurrentNode as EMNode;
			// Print is disabled when a node is selected and the model's text starts with the daily
			// time-band name; otherwise it is enabled.
			if (emNode != null && (grid.CurrentModel).ToString().StartsWith("日別時間帯")) {
				printCommand.Enabled = false;
			} else {
				printCommand.Enabled = true;
			}
		}
		/// <summary>
		/// 進捗状況バーの描画
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="sbdevent"></param>
		private void statusBar1_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent) {
			// The owner-drawn second panel only supplies a rectangle. Its bounds are mapped from
			// status-bar to form coordinates, and the separate progressBar1 control is moved over
			// it, so the bar follows resizing.
			if (sbdevent.Panel == statusBarPanel2) {
				progressBar1.Bounds = RectangleToClient(statusBar1.RectangleToScreen(sbdevent.Bounds));
			}
		}

		#region USB検出
		/// <summary>
		/// WndProcメッセージ処理
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref Message m) {
			// Only device-arrival notifications are handled here. While a download runs, the USB
			// command is disabled, so the user is told to insert the stick again and the message
			// is not passed on.
			if (m.Msg == TELRALOR.Usb.Win32.WM_DEVICECHANGE) {
				if (m.WParam.ToInt32() == TELRALOR.Usb.Win32.DBT_DEVICEARRIVAL) {
					// USB挿入イベント
					if (! usbDownloadCommand.Enabled) {
						// ダウンロード中
						MessageBox.Show(this,
							"ダウンロード中です。\nダウンロード終了後、再度USBメモリを挿入してください。", Application.ProductName,
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
					// USBボリュームを表わす構造体に変換
					TELRALOR.Usb.Win32.DEV_BROADCAST_HDR header
						= (TELRALOR.Usb.Win32.DEV_BROADCAST_HDR)Marshal.PtrToStructure(m.LParam, typeof(TELRALOR.Usb.Win32.DEV_BROADCAST_HDR));
					// Other device types, such as ports, fall through to the return below without
					// a download.
					if (header.dbch_devicetype == TELRALOR.Usb.Win32.DBT_DEVTYP_VOLUME) {
						// ボリュームだった
						TELRALOR.Usb.Win32.DEV_BROADCAST_VOLUME volume
							= (TELRALOR.Usb.Win32.DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(TELRALOR.Usb.Win32.DEV_BROADCAST_VOLUME));
						// ドライブの情報を取得するクラスを生成
						TELRALOR.Usb.UsbStorage storage = new TELRALOR.Usb.UsbStorage();
						// dbcv_unitmask has one bit per drive letter, bit 0 for A. For example, a
						// mask of 0x10 has bit 4 set and gives drive E.
						for (int i = 0, enumValue = 1; i < 26; i++, enumValue <<= 1) {
							if ((volume.dbcv_unitmask & enumValue) == enumValue) {
								char driveLetter = (char)('A' + i);
								// Only the first USB storage drive in the mask starts a download,
								// with checkTime false. The storage object and drive letter go as
								// AsyncState, so OnUsbDownloadDone can offer to eject.
								if (storage.IsUsbStorageDrive(driveLetter)) {
									progressBarTimer.Stop();
									downloadWorker = new DownloadWorkerDelegate(DownloadWorker.DownloadFromUsbMemory);
									downloadWorker.BeginInvoke(
										new object[] { rootGroup, driveLetter + ":\\", false },
										new AsyncCallback(OnUsbDownloadDone), new object[]{storage, driveLetter});
									return;
								}
							}
						}
					}
					// Arrival messages return without base.WndProc whether or not a USB volume was
					// found; every other message reaches the base handler.
					return;
				}
			}
			// 次のハンドラを呼び出す為に基底クラスのハンドラを呼び出す
			base.WndProc(ref m);
		}
		#endregion

		/// <summary>
		/// プログレスバーのタイマー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnProgressBarTimerElapsed(object sender, System.Timers.ElapsedEventArgs e) {
			// Runs once, 30 seconds after a transfer finished, and clears the bar.
			progressBar1.Value = 0;
		}

		#region 設定ファイルの読み込み、保存

		/// <summary>
		/// 設定ファイルの読み込み
		/// </summary>
		private void LoadConfigFile() {
			// isContinue records whether the file existed. With no file, the FileStream throws,
			// the error is written to the console and the default rootGroup stays. A file that
			// exists but fails to load is rethrown to the caller.
			string settingFilePath = Path.Combine(EMNode.ApplicationDataPath, "D-call.xml");
			bool isContinue = File.Exists(settingFilePath);
			// 読み込み処理よりコンソールの入力モードがうまく設定されない不具合対策
			RegistryKey key = Registry.CurrentUser.CreateSubKey("Console");
			int ime = (int)key.GetValue("LoadConIme", int.MaxValue);
			if (ime > 0) {
				key.SetValue("LoadConIme", 0);
			}
			try {
				using (FileStream fs = new FileStream(settingFilePath, FileMode.Open))  {
					XmlReaderSettings settings = new XmlReaderSettings();
					// DTDs are refused and no resolver is set, so the reader fetches no external
					// entities.
					settings.DtdProcessing = DtdProcessing.Prohibit;
					settings.XmlResolver = null;
					using (XmlReader reader = XmlReader.Create(fs, settings)) {
						XmlSerializer serializer = new XmlSerializer(typeof(EMRootGroup));
						// The deserialized object replaces rootGroup, and the instance made by the
						// field initializer is dropped.
						rootGroup = serializer.Deserialize(reader) as EMRootGroup;
					}
				}
			} catch (Exception e) {
				System.Console.WriteLine(e.ToString());
				if (isContinue) throw;
			} finally {
				if (ime == 1) {
					key.SetValue("LoadConIme", ime);
				} else if (ime == int.MaxValue) {
					key.DeleteValue("LoadConIme");
				}
			}
		}

		/// <summary>
		/// 設定ファイルの保存
		/// </summary>
		private void SaveConfigFile() {
			// 読み込み処理よりコンソールの入力モードがうまく設定されない不具合対策
			RegistryKey key = Registry.CurrentUser.CreateSubKey("Console");
			// Same LoadConIme handling as LoadConfigFile: 0 while the file is written, then
			// restored or deleted in finally.
			int ime = (int)key.GetValue("LoadConIme", int.MaxValue);
			if (ime > 0) {
				key.SetValue("LoadConIme", 0);
			}
			try {
				string settingFilePath = Path.Combine(EMNode.ApplicationDataPath, "D-call.xml");
				// FileMode.Create truncates an existing D-call.xml or creates a new one. Errors
				// are shown in a message box and not thrown, so callers go on.
				using (FileStream fs = new FileStream(settingFilePath, FileMode.Create)) {
					XmlSerializer serializer = new XmlSerializer(typeof(EMRootGroup));
					serializer.Serialize(fs, rootGroup);
				}
			} catch (Exception e) {
				System.Console.WriteLine(e.ToString());
				MessageBox.Show(this, e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			} finally {
				if (ime == 1) {
					key.SetValue("LoadConIme", ime);
				} else if (ime == int.MaxValue) {
					key.DeleteValue("LoadConIme");
				}
			}
		}
		#endregion
		/// <summary>
		/// 締日、締月変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void endDayConfigCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// The dialog opens with the current closing day, closing month and their "this month"
			// and "this year" flags.
			EndDayDialog dialog = new EndDayDialog();
			dialog.EndDay = rootGroup.EndDaySettings.EndDay;
			dialog.AsThisMonth = rootGroup.EndDaySettings.AsThisMonth;
			dialog.EndMonth = rootGroup.EndDaySettings.EndMonth;
			dialog.AsThisYear = rootGroup.EndDaySettings.AsThisYear;
			if (dialog.ShowDialog() == DialogResult.OK) {
				// endDayChange covers the day or its "this month" flag, and endMonthChange covers
				// the month or its "this year" flag. A day change deletes all data after a backup,
				// while a month-only change keeps the data.
				bool endDayChange = (rootGroup.EndDaySettings.EndDay != dialog.EndDay || rootGroup.EndDaySettings.AsThisMonth != dialog.AsThisMonth);
				bool endMonthChange = (rootGroup.EndDaySettings.AsThisYear != dialog.AsThisYear || rootGroup.EndDaySettings.EndMonth != dialog.EndMonth);
				if (endDayChange) {
					// The default button is Cancel; on Cancel nothing changes at all, not even a
					// closing-month change made in the same dialog.
					if (MessageBox.Show(this, "締日、締月を変更します。\n変更前のデータは消去され、元に戻すことは出来ません。\nよろしいですか？", Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2) == DialogResult.OK) {
						// バックアップ作成
						CreateBackupFile();

						if (endDayChange) {
							// Data is deleted only after CreateBackupFile has written the settings
							// and copied the files.
							rootGroup.DeleteData();
						}
						rootGroup.EndDaySettings.EndDay = dialog.EndDay;
						rootGroup.EndDaySettings.AsThisMonth = dialog.AsThisMonth;
						rootGroup.EndDaySettings.EndMonth = dialog.EndMonth;
						rootGroup.EndDaySettings.AsThisYear = dialog.AsThisYear;
						// Each remaining grid is updated, given the new settings and its date
						// picker refreshed, and the settings are then saved.
						foreach (TabPage page in tabControl1.TabPages) {
							(page.Controls[0] as DataViewGrid).UpdateGrid();
							(page.Controls[0] as DataViewGrid).EndDay = rootGroup.EndDaySettings;
							(page.Controls[0] as DataViewGrid).dateTimePickerExUpdate();
						}
						SaveConfigFile();
					}
				} else if (endMonthChange) {
					// A month-only change keeps the data and refreshes the grids in the same way.
					rootGroup.EndDaySettings.EndDay = dialog.EndDay;
					rootGroup.EndDaySettings.AsThisMonth = dialog.AsThisMonth;
					rootGroup.EndDaySettings.EndMonth = dialog.EndMonth;
					rootGroup.EndDaySettings.AsThisYear = dialog.AsThisYear;
					foreach (TabPage page in tabControl1.TabPages) {
						(page.Controls[0] as DataViewGrid).UpdateGrid();
						(page.Controls[0] as DataViewGrid).EndDay = rootGroup.EndDaySettings;
						(page.Controls[0] as DataViewGrid).dateTimePickerExUpdate();
					}
					SaveConfigFile();
				}
			}
		}
		/// <summary>
		/// 通知を受け取る
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void EMNode_NotifyNodeEvent(object sender, NodeEventArgs args) {
			// lock(this) keeps row inserts one at a time. The newest entry goes to row 1 under the
			// caption, and rows from index 300 on are removed. For example, with 301 rows,
			// RemoveRange(300, 1) drops the oldest entry.
			lock(this) {
				EMNode node = sender as EMNode;
				C1.Win.C1FlexGrid.Row gridRow = logGrid.Rows.Insert(1);
				gridRow[0] = DateTime.Now;
				gridRow[1] = node.Name;
				gridRow[2] = node.ProductCode;
				gridRow[3] = node.Address;
				gridRow[4] = args.Message;
				logGrid.AutoSizeCols();
				logGrid.ShowCell(1,0);
				if (logGrid.Rows.Count > 300) {
					logGrid.Rows.RemoveRange(300, logGrid.Rows.Count - 300);
				}
			}
		}
		/// <summary>
		/// オプション設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void optionCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// The dialog opens with the current server, fixed-charge page, font and port settings.
			OptionDialog dialog = new OptionDialog();
			dialog.ServerSettings = rootGroup.ServerSettings;
			dialog.EnableFixedChargePage = rootGroup.EnableFixedChargePage;
			dialog.FontSettings = rootGroup.FontSettings;
			dialog.PortSetting = rootGroup.PortSetting;
			if (dialog.ShowDialog() == DialogResult.OK) {
				rootGroup.ServerSettings = dialog.ServerSettings;
				// The fixed-charge tab itself is added or removed only in the constructor, and the
				// related commands are set only on Load.
				rootGroup.EnableFixedChargePage = dialog.EnableFixedChargePage;
				rootGroup.FontSettings = dialog.FontSettings;
				rootGroup.PortSetting = dialog.PortSetting;
				SaveConfigFile();
				// Fonts are set on all four grids, including fixedChargeGrid when its page has
				// been removed.
				energyGrid.Font = rootGroup.FontSettings.Font;
				fixedChargeGrid.Font = rootGroup.FontSettings.Font;
				co2Grid.Font = rootGroup.FontSettings.Font;
				roughlyChargeGrid.Font = rootGroup.FontSettings.Font;
				tabControl1.Refresh();
			}
		}
		/// <summary>
		/// Every node addition or removal event rewrites the settings file.
		/// </summary>
		private void OnChangeNode(object sender, NodeEventArgs e) {
			SaveConfigFile();
		}
		/// <summary>
		/// 確定料金アップロード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void uploadChargeCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			SendChargeSettingDialog dialog = new SendChargeSettingDialog();
			dialog.Text = "確定料金送信年月の選択";
			dialog.Msg = "確定料金を送信する年月を指定してください";
			if (dialog.ShowDialog() == DialogResult.OK) {
				// Day 1 of the chosen year and month is the base time passed to UploadWorker.
				DateTime baseTime = new DateTime((int)dialog.SendYear, (int)dialog.SendMonth, 1);
				DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
				if (null == grid.CurrentNode) {
					return;
				}
				string message = string.Format("{0} 以下のLAN対応ｅモニターへ確定料金を送信します", grid.CurrentNode.Name);
				if (MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) {
					return;
				}
				// StartNode is static state on UploadWorker and is set just before each Upload,
				// UploadCancel or UploadReset call.
				UploadWorker.StartNode = grid.CurrentNode as EMNode;
				UploadWorker.Upload(baseTime);
			}
		}
        /// <summary>
        /// ログファイル作成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void writeLogFileCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// At least one log type must be enabled before a log file is written.
			if (rootGroup.LogSettings.GetEnabledCount() == 0) {
				MessageBox.Show("ログファイル設定で作成するログを設定してください", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			DownloadWorkerDelegate worker = new DownloadWorkerDelegate(DownloadWorker.WriteLogFile);
			// The delegate itself is passed as AsyncState. OnWriteLogFile reuses the download-done
			// handler to enable the commands again.
			worker.BeginInvoke(new object[] { rootGroup }, new AsyncCallback(OnWriteLogFile), worker);
		}
		/// <summary>
		/// 確定料金ダウンロードキャンセルコマンド
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cancelChargeCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			SendChargeSettingDialog dialog = new SendChargeSettingDialog();
			dialog.Text = "確定料金キャンセル年月の選択";
			dialog.Msg = "確定料金をキャンセルする年月を指定してください";
			if (dialog.ShowDialog() == DialogResult.OK) {
				// Same year-month base time as publishing, here for withdrawing the published
				// charge.
				DateTime baseTime = new DateTime((int)dialog.SendYear, (int)dialog.SendMonth, 1);
				DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
				if (null == grid.CurrentNode) {
					return;
				}
				string message = string.Format("{0} 以下のLAN対応ｅモニターへ送信した確定料金を未公開にします", grid.CurrentNode.Name);
				if (MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) {
					return;
				}
				// Targets the selected node, as for publishing.
				UploadWorker.StartNode = grid.CurrentNode as EMNode;
				UploadWorker.UploadCancel(baseTime);
			}
		}
		/// <summary>
		/// エラー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnError(object sender, NodeEventArgs args) {
			Console.WriteLine("MainWindow::OnError()");
			// The flag stays set for the rest of the run; alarmPanel_Paint draws the system-error
			// banner while it is true.
			_systemError = true;
			alarmPanel.Invalidate();
			// The error is also logged as an ordinary notification row.
			EMNode_NotifyNodeEvent(sender, args);
		}
		/// <summary>
		/// アラームパネル。システムエラーの場合は、エラー表示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void alarmPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			// The zero-height check covers the hidden, zero-sized panel. The text fills the lower
			// half: for a panel 40 pixels high, r becomes 20 high at Y + 20 and the font is 16
			// pixels.
			Rectangle r = alarmPanel.ClientRectangle;
			if (0 == r.Height) {
				return;
			}
			r.Height -= alarmPanel.ClientRectangle.Height / 2;
			// Font and StringFormat are created anew on every paint.
			Font font = new Font("MS UI Gothic", r.Height * 0.8f, FontStyle.Bold, GraphicsUnit.Pixel);
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			r.Y += alarmPanel.ClientRectangle.Height / 2;
			if (_systemError) {
				e.Graphics.FillRectangle(Brushes.DarkSalmon, r);
				e.Graphics.DrawString("システム", font, Brushes.White, r, format);
			}
		}
		/// <summary>
		/// バージョン情報
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void aboutCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			VersionDialog dialog = new VersionDialog();
			dialog.ShowDialog();
		}
		/// <summary>
		/// ダウンロード進捗
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnDownloadProgress(object sender, DownloadEventArgs args) {
			// Workers report from their own thread; the form is changed on its own thread, in order.
			if (InvokeRequired) { BeginInvoke(new DownloadWorker.DownloadEventHandler(OnDownloadProgress), sender, args); return; }
			// Every progress report disables the download, configuration, delete and exit
			// commands, sets OnDownload and clears bFinishedOK. OnLanDownloadDone reverses the
			// same list.
			lanDownloadCommand.Enabled = false;
			usbDownloadCommand.Enabled = false;
			writeLogFileCommand.Enabled = false;
			// Maximum is set before Value, so a Progress up to Total stays in range. For example,
			// Total 50 with Progress 12 shows about a quarter.
			progressBar1.Maximum = args.Total;
			progressBar1.Value = args.Progress;
			statusBarPanel1.Text = args.Text;
			OnDownload = true;
			resetIntegralityCommand.Enabled = false;
			changeLockStateCommand.Enabled = false;
			basicConfigCommand.Enabled = false;
			timeConfigCommand.Enabled = false;
			configureaHourlyTargetCommand.Enabled = false;
			configureMonthlyTargetCommand.Enabled = false;
			configureWorkdayCommand.Enabled = false;
			timezoneConfigCommand.Enabled = false;
			holidayConfigCommand.Enabled = false;
			co2ConfigCommand.Enabled = false;
			deleteDataCommand.Enabled = false;
			exitCommand.Enabled = false;
			endDayConfigCommand.Enabled = false;
			bFinishedOK = false;
		}
		/// <summary>
		/// LANダウンロード完了
		/// </summary>
		/// <param name="ar"></param>
		private void OnLanDownloadDone(IAsyncResult ar) {
			// After the progress reports queued on the form's thread, whichever thread ends the work.
			if (InvokeRequired) { BeginInvoke(new AsyncCallback(OnLanDownloadDone), ar); return; }
			// Restarts the one-shot timer, so the bar is cleared 30 seconds later. Also serves USB
			// and log-file completion.
			progressBarTimer.Start();
			lanDownloadCommand.Enabled = true;
			usbDownloadCommand.Enabled = true;
			writeLogFileCommand.Enabled = true;
			OnDownload = false;
			resetIntegralityCommand.Enabled = true;
			changeLockStateCommand.Enabled = true;
			basicConfigCommand.Enabled = true;
			timeConfigCommand.Enabled = true;
			configureaHourlyTargetCommand.Enabled = true;
			configureMonthlyTargetCommand.Enabled = true;
			configureWorkdayCommand.Enabled = true;
			timezoneConfigCommand.Enabled = true;
			holidayConfigCommand.Enabled = true;
			co2ConfigCommand.Enabled = true;
			deleteDataCommand.Enabled = true;
			exitCommand.Enabled = true;
			endDayConfigCommand.Enabled = true;
			bFinishedOK = true;
			// Labels are rebuilt because new data can move LastDataTime into another price period.
			priceLabel.Text = string.Format("{0:f2} 円/kWh",rootGroup.GetUnitPrice(rootGroup.LastDataTime));
			co2Label.Text = string.Format("{0:f3} kg/kWh",rootGroup.GetCo2Coefficient(rootGroup.LastDataTime));
			statusBarPanel1.Text = "ダウンロード完了";
		}
		/// <summary>
		/// USBダウンロード終了
		/// </summary>
		/// <param name="ar"></param>
		private void OnUsbDownloadDone(IAsyncResult ar) {
			if (InvokeRequired) { BeginInvoke(new AsyncCallback(OnUsbDownloadDone), ar); return; }
			OnLanDownloadDone(ar);
			// EndInvoke on downloadWorker returns a DataTable. Any rows open ErrorMessageDialog
			// with the table and the folder stored in its "Folder" extended property.
			DataTable errorTable = downloadWorker.EndInvoke(ar);
			if (errorTable.Rows.Count != 0) {
				ErrorMessageDialog dialog = new ErrorMessageDialog();
				dialog.Folder = errorTable.ExtendedProperties["Folder"] as string;
				dialog.DataSource = errorTable;
				dialog.ShowDialog();
			}
			// 設定ファイル保存: also after a menu import, since a unit it made was saved before its
			// No was set.
			SaveConfigFile();
			// AsyncState is set only on the WndProc path. The folder-dialog path passes null, so
			// no eject is offered there.
			object[] userState = ar.AsyncState as object[];
			if (null != userState) {
				// USBメモリ取り外し
				TELRALOR.Usb.UsbStorage storage = userState[0] as TELRALOR.Usb.UsbStorage;
				char driveLetter = (char)userState[1];
				if (MessageBox.Show(this, driveLetter + ":\\ からデータファイルの読み込みが完了しました。\nUSBメモリを取り外しますか？", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
					Cursor cursor = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
					storage.EjectDrive(driveLetter);
					Cursor.Current = cursor;
				}
			}
			// Every remaining tab refreshes its last data time after the import.
			for (int i = 0; i < tabControl1.TabCount; i++) {
				DataViewGrid grid = tabControl1.TabPages[i].Controls[0] as DataViewGrid;
				grid.UpdateLastDataTime();
			}
		}
		/// <summary>
		/// ログファイル作成終了
		/// </summary>
		/// <param name="ar"></param>
		private void OnWriteLogFile(IAsyncResult ar) {
			if (InvokeRequired) { BeginInvoke(new AsyncCallback(OnWriteLogFile), ar); return; }
			// Enables the commands through the download-done handler, then replaces its status
			// text.
			OnLanDownloadDone(ar);
			statusBarPanel1.Text = "ログファイル作成完了";
		}
		/// <summary>
		/// 積算電力リセット
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void resetIntegralityCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Acts on the selected node and the LAN e-monitors under it, after OK in a
			// confirmation.
			DataViewGrid grid = tabControl1.SelectedTab.Controls[0] as DataViewGrid;
			if (null == grid.CurrentNode) {
				return;
			}
			string message = string.Format("{0} 以下のLAN対応ｅモニター\tの積算をデータをリセットします", grid.CurrentNode.Name);
			if (MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) {
				return;
			}
			UploadWorker.StartNode = grid.CurrentNode as EMNode;
			UploadWorker.UploadReset();
		}
		/// <summary>
		/// フォームロード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainWindow_Load(object sender, System.EventArgs e) {
			// ウィンドウタイトルを製品名にする
			this.Text = Application.ProductName;
			// ウィンドウサイズ
			Rectangle rect = Screen.GetWorkingArea(this);
			// The window fills the working area of its screen, placed at 0,0 of the desktop.
			rect.X = 0;
			rect.Y = 0;
			this.DesktopBounds = rect;

			// Toolbar look and the fixed-charge commands follow the loaded settings.
			SetToolBarAttribute();
			SetupFixedChargePageCommand();
			// デマンド警報を受け取る
			DemandAlarmListener.DemandAlarmEvent += new DemandAlarmListener.DemandAlarmEventHandler(OnDemandAlarm);
			// The alarm listener runs on a background thread, so it does not keep the process
			// alive. OnDemandAlarm moves each alarm to the form's thread.
			Thread listener = new Thread(new ThreadStart(DemandAlarmListener.Start));
			listener.IsBackground = true;
			listener.Start();
		}
		/// <summary>
		/// デマンド警報：そのアドレスのｅモニターの通報としてイベントログに出す
		/// </summary>
		private void OnDemandAlarm(object sender, DemandAlarmListener.DemandAlarmEventArgs args) {
			// The listener's thread hands the alarm to the form's thread, which writes the log.
			if (InvokeRequired) { BeginInvoke(new DemandAlarmListener.DemandAlarmEventHandler(OnDemandAlarm), sender, args); return; }
			// The alarm's address, as text, looks up a LAN node. Alarms from addresses not in the
			// tree are dropped.
			EMLan node = rootGroup.FindNode("L", args.Address.ToString()) as EMLan;
			if (null != node) {
				node.NotifyDemandAlarm(args.Data);
			}
		}
		/// <summary>
		/// LAN自動ダウンロード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lanAutoDownloadCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Turning automatic download on sets the next cycle time from now; turning it off only
			// stops the timer.
			if (lanAutoDownloadCommand.Checked) {
				CycleTime = rootGroup.DataCycleSettings.GetNextDateTime(DateTime.Now);
			}
			cycleTimer.Enabled = lanAutoDownloadCommand.Checked;
		}
		private void OnCycleTimerTick(object sender, EventArgs e) {
			// For example, with a cycle point at 10:00, the first tick at or after 10:00 moves
			// CycleTime to the next point and starts a download.
			if (lanAutoDownloadCommand.Checked && DateTime.Now >= CycleTime) {
				CycleTime = rootGroup.DataCycleSettings.GetNextDateTime(DateTime.Now);
				// A download still running keeps the command disabled; that turn is skipped.
				if (lanDownloadCommand.Enabled) {
					lanDownloadCommand_Click(lanDownloadCommand, null);
				}
			}
		}
		/// <summary>
		/// 時間帯設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timezoneConfigCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Same dialog with the time-band model; its result is not used here.
			using (TargetConfigDialog dialog = new TargetConfigDialog()) {
				dialog.Model = new TargetConfigDialog.TimeZoneConfigModel(rootGroup);
				dialog.ShowDialog();
			}
		}
		/// <summary>
		/// 休日設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void holidayConfigCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// Same dialog with the holiday model; its result is not used here either.
			using (TargetConfigDialog dialog = new TargetConfigDialog()) {
				dialog.Model = new TargetConfigDialog.HolidayConfigModel(rootGroup);
				dialog.ShowDialog();
			}
		}
		/// <summary>
		/// ツールバーの属性を設定
		/// </summary>
		private void SetToolBarAttribute() {
			// The stored size and look are applied to all three toolbars, then exactly one of each
			// pair of check marks is set.
			rootGroup.ToolBarSettings.SetToolBar(fileToolBar);
			rootGroup.ToolBarSettings.SetToolBar(chartToolBar);
			rootGroup.ToolBarSettings.SetToolBar(toolToolBar);
			if (rootGroup.ToolBarSettings.IconSize == 36) {
				bigIconCommand.Checked = true;
				smallIconCommand.Checked = false;
			} else {
				bigIconCommand.Checked = false;
				smallIconCommand.Checked = true;
			}
			if (rootGroup.ToolBarSettings.ButtonLook == (ButtonLookFlags.Text | ButtonLookFlags.Image)) {
				iconOnlyCommand.Checked = false;
				iconAndTextCommand.Checked = true;
			} else {
				iconOnlyCommand.Checked = true;
				iconAndTextCommand.Checked = false;
			}

		}
		/// <summary>
		/// 確定料金ページを表示する場合の処理
		/// </summary>
		private void SetupFixedChargePageCommand() {
			// Divide and charge-publishing commands are shown only when the fixed-charge page is
			// enabled.
			divideCommand.Visible = rootGroup.EnableFixedChargePage;
			uploadChargeCommand.Visible = rootGroup.EnableFixedChargePage;
			cancelChargeCommand.Visible = rootGroup.EnableFixedChargePage;
		}
		/// <summary>
		/// ブザー停止
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buzzerStopCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e) {
			// A null sound name stops any sound that PlaySound is playing.
			MainWindow.PlaySound(null, 0, 9);
		}
		/// <summary>
		/// サウンドの再生（ブザー停止で使用）
		/// </summary>
		/// <param name="pszSound"></param>
		/// <param name="hModule"></param>
		/// <param name="dwFlags"></param>
		/// <returns></returns>
		[System.Runtime.InteropServices.DllImport("winmm.dll", EntryPoint="PlaySound", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		private static extern int PlaySound(
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string pszSound,
			int hModule,
			int dwFlags);
		/// <summary>
		/// バックアップファイルの作成
		/// 　　設定、データファイルを作成し、最大５世代保持する。
		/// </summary>
		private void CreateBackupFile() {
			// 設定ファイルを書き出し
			SaveConfigFile();
			// データのトランザクションは非同期処理に影響を与えないようにサスペンド
			using (EMDBConnection connection = EMWriteConnection.GetConnection()) {
				// 世代ファイルの作成年月を取得
				ArrayList backupFiles = new ArrayList();
				// Backups are found by name, but they are ordered by file creation time, not by
				// the date in the name.
				System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"D-call\d{8}.xml");
				string[] paths = Directory.GetFiles(EMNode.ApplicationDataPath);
				foreach (string path in paths) {
					if (re.Match(path).Success) {
						backupFiles.Add(File.GetCreationTime(path));
					}
				}
				// Sorted oldest first, so the newest creation time ends up last.
				backupFiles.Sort();
				// ６世代以上のものを削除
				for (int i = 0; i < backupFiles.Count - 5; i++) {
					DateTime time = (DateTime)backupFiles[i];
					try {
						File.Delete(Path.Combine(EMNode.ApplicationDataPath,
							string.Format("D-call{0}.xml", time.ToString("yyyyMMdd"))
							));
						File.Delete(Path.Combine(EMNode.ApplicationDataPath,
							string.Format("D-call{0}.db3", time.ToString("yyyyMMdd"))
							));
					} catch {}
				}
				// 前回のバックアップから7日を超えていれば作成
				DateTime now = DateTime.Now;
				DateTime backupFileTime = DateTime.MinValue;
				if (backupFiles.Count > 0) {
					backupFileTime = (DateTime)backupFiles[backupFiles.Count - 1];
				}
				// With no backups, backupFileTime is MinValue and the span is huge, so a backup is
				// made. Otherwise one is made only when the newest is more than 7 days old.
				TimeSpan range = DateTime.Now - backupFileTime;
				if (range.TotalDays > 7) {
					// 世代ファイルは作られていないので作成
					// 世代ファイルは設定ファイル変更前の物でその瞬間に作成された物ではないので、
					// 前の世代のファイルと不一致になるかもしれない。データが消せないデータになる
					// 可能性があるので、どうせファイルコピーしてるのだから最新のファイルをバックアップする
					try {
						// Both copies are named with today's date. File.Copy does not overwrite an
						// existing target, and any failure is ignored.
						File.Copy(
							EMNode.ApplicationDataPath + @"\D-call.xml",
							EMNode.ApplicationDataPath + string.Format(@"\D-call{0}.xml", now.ToString("yyyyMMdd")));
						File.Copy(
							EMNode.ApplicationDataPath + @"\D-call.db3",
							EMNode.ApplicationDataPath + string.Format(@"\D-call{0}.db3", now.ToString("yyyyMMdd")));
					} catch {}
				}
			}
		}
	}
}
