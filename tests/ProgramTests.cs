using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using C1.Win.C1Command;
using Finisar.SQLite;
using TELRALOR.EMML;
using TELRALOR.EMML.Controls;
using TELRALOR.EMML.Node;
using Xunit;

namespace EMML.Tests
{
	/// <summary>
	/// The program's data folder (EMNode.ApplicationDataPath) in a temp folder, and one main
	/// window for the whole run: its handlers stay on the nodes' static events.
	/// </summary>
	static class Program
	{
		public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "emml-program-" + Guid.NewGuid().ToString("N"));
		static MainWindow _window;

		static Program()
		{
			Directory.CreateDirectory(DataPath);
			typeof(EMNode).GetField("_applicationDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DataPath);
			AppDomain.CurrentDomain.ProcessExit += delegate { try { Directory.Delete(DataPath, true); } catch { } };
		}

		/// <summary>Sets the data folder before a test makes its first node.</summary>
		public static void Init() { }

		public static MainWindow Window
		{
			get
			{
				if (_window == null) {
					_window = new MainWindow();
					_window.Show();
					Application.DoEvents();
				}
				return _window;
			}
		}

		public static EMRootGroup Root => Get<EMRootGroup>(Window, "rootGroup");

		public static object Call(object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

		public static T Get<T>(object target, string field) =>
			(T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);

		public static void Click(object window, string command) =>
			Call(window, command + "_Click", Get<C1Command>(window, command), new ClickEventArgs());

		public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

		/// <summary>Runs SQL on the program's database and returns the first column of each row.</summary>
		public static ArrayList Query(string sql, params object[] values)
		{
			using (var conn = new SQLiteConnection()) {
				conn.ConnectionString = string.Format(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], DataPath);
				conn.Open();
				using (var cmd = conn.CreateCommand() as SQLiteCommand) {
					cmd.CommandText = sql;
					cmd.CreateAndAddUnnamedParameters();
					for (int i = 0; i < values.Length; i++) cmd.Parameters[i].Value = values[i];
					var result = new ArrayList();
					using (var reader = cmd.ExecuteReader())
						while (reader.Read()) result.Add(reader.GetValue(0));
					return result;
				}
			}
		}

		public static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}
	}

	[Collection("NodeEvents")]
	public class ProgramTests
	{
		public ProgramTests()
		{
			Program.Init();
		}

		// Start: Main refuses when only one of D-call.db3 and D-call.xml exists (it opens neither);
		// with neither it starts and writes both at once.
		[Theory]
		[InlineData("D-call.xml", false)]
		[InlineData("D-call.db3", false)]
		[InlineData(null, true)]
		public void StartRefusesWhenOnlyOneDataFileExists(string existing, bool starts)
		{
			string home = Path.Combine(Path.GetTempPath(), "emml-start-" + Guid.NewGuid().ToString("N"));
			string product = typeof(MainWindow).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
			string data = Path.Combine(home, ".config", "RALMETRO", product);
			Directory.CreateDirectory(data);
			if (existing != null) File.WriteAllText(Path.Combine(data, existing), "");
			var info = new ProcessStartInfo("mono", "\"" + typeof(MainWindow).Assembly.Location + "\"") { UseShellExecute = false };
			info.EnvironmentVariables["HOME"] = home;
			info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (var process = Process.Start(info)) {
				try {
					Func<bool> both = () => File.Exists(Path.Combine(data, "D-call.xml")) && File.Exists(Path.Combine(data, "D-call.db3"));
					for (int i = 0; i < (starts ? 120 : 16) && !both(); i++) Thread.Sleep(500);
					Assert.Equal(starts, both());
					Assert.False(process.HasExited);
				} finally {
					process.Kill();
					process.WaitForExit();
					Directory.Delete(home, true);
				}
			}
		}

		// The three data tabs: every model of each grid shows.
		[Fact]
		public void MainWindowShowsThreeDataTabsWithEveryModel()
		{
			TabControl tabs = Program.Get<TabControl>(Program.Window, "tabControl1");
			Assert.Equal(new[] { "energyTabPage", "co2TabPage", "roughlyChargeTabPage" }.Length, tabs.TabPages.Count);
			foreach (TabPage page in tabs.TabPages) {
				tabs.SelectedTab = page;
				var grid = (DataViewGrid)page.Controls[0];
				ComboBox models = Program.Get<ComboBox>(grid, "dataComboBox");
				Assert.True(models.Items.Count > 0);
				for (int m = 0; m < models.Items.Count; m++) {
					models.SelectedIndex = m;
					Assert.Same(models.Items[m], grid.CurrentModel);
				}
				models.SelectedIndex = 0;
			}
		}

		// Settings: what SaveConfigFile writes to D-call.xml, LoadConfigFile reads back.
		[Fact]
		public void SettingsAreSavedToAndLoadedFromDcallXml()
		{
			MainWindow window = Program.Window;
			EMRootGroup root = Program.Root;
			var group = new EMGroup("saved group", root);
			root.EndDaySettings.EndDay = 20;
			root.FontSettings.Size = 12f;
			root.ToolBarSettings.IconSize = 24;
			root.GridPageSettings.Landscape = true;
			Program.Call(window, "SaveConfigFile");
			try {
				typeof(MainWindow).GetField("rootGroup", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, new EMRootGroup());
				Program.Call(window, "LoadConfigFile");
				EMRootGroup loaded = Program.Root;
				Assert.NotSame(root, loaded);
				Assert.Equal(20, loaded.EndDaySettings.EndDay);
				Assert.Equal(12f, loaded.FontSettings.Size);
				Assert.Equal(24, loaded.ToolBarSettings.IconSize);
				Assert.True(loaded.GridPageSettings.Landscape);
				Assert.Contains("saved group", loaded.Children.Cast<EMNode>().Select(n => n.Name));
			} finally {
				typeof(MainWindow).GetField("rootGroup", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, root);
				group.RemoveNode();
				root.EndDaySettings.EndDay = 0;
				root.FontSettings.Size = 9f;
				root.ToolBarSettings.IconSize = 36;
				root.GridPageSettings.Landscape = false;
			}
		}

		// Nodes: a group, a LAN and a USB unit are added (units with their emonitor row), renamed
		// and deleted (with their rows); bulk add refuses LAN addresses that run past the last octet.
		[Fact]
		public void GroupsAndUnitsAreAddedRenamedAndDeleted()
		{
			var root = new EMRootGroup();
			var group = new EMGroup("group", root);
			var lan = new EMLan("lan", "127.0.0.1", group);
			var usb = new EMUsb("usb", "7", group);
			Assert.Same(lan, root.FindNode("L", "127.0.0.1"));
			Assert.Equal(new ArrayList { "lan" }, Program.Query("SELECT name FROM emonitor WHERE no=?", lan.No));

			lan.ChangeName("lan 2", "127.0.0.2");
			group.ChangeName("group 2", null);
			Assert.Equal(new ArrayList { "127.0.0.2" }, Program.Query("SELECT address FROM emonitor WHERE no=?", lan.No));
			Assert.Equal("group 2", group.Name);
			Assert.Same(lan, root.FindNode("L", "127.0.0.2"));

			group.RemoveNode();
			Assert.Equal(0, root.ChildCount);
			Assert.Empty(Program.Query("SELECT no FROM emonitor WHERE no IN (?,?)", lan.No, usb.No));
			Assert.Empty(Program.Query("SELECT no FROM timezone WHERE no=?", usb.No));

			Assert.NotNull(BulkNodeDialog.Validate("L", "meter ", "192.168.0.254", 3));
			Assert.Null(BulkNodeDialog.Validate("U", "usb ", "10", 3));
		}

		// The node dialogs refuse an empty name, a LAN address that is no IP address, a USB address
		// that is no number, and an address already registered (but not the unit's own).
		[Theory]
		[InlineData("G", "", null, null, false)]
		[InlineData("G", "group", null, null, true)]
		[InlineData("L", "lan", "192.168.0.300", null, false)]
		[InlineData("L", "lan", "10.1.2.3", null, true)]
		[InlineData("U", "usb", "x1", null, false)]
		[InlineData("U", "usb", "12", null, true)]
		[InlineData("L", "lan", "10.9.9.9", null, false)]
		[InlineData("L", "lan", "10.9.9.9", "10.9.9.9", true)]
		[InlineData("U", "usb", "0099", null, false)]
		public void NodeDialogRefusesBadInput(string type, string name, string address, string original, bool accepted)
		{
			var root = new EMRootGroup();
			var lan = new EMLan("registered", "10.9.9.9", root);
			var usb = new EMUsb("registered", "99", root);
			try {
				Assert.Equal(accepted, null == NodeDialog.Validate(root, type, name, address, original));
			} finally {
				lan.RemoveNode();
				usb.RemoveNode();
			}
		}

		// Price/CO2 table: OK writes the edited table back (the program reads the new prices) and
		// sends the prices in force now to the LAN units.
		[Fact]
		public void ConversionTableIsWrittenBackAndSentToLanUnits()
		{
			int port = Program.FreePort();
			var meter = new MeterStandIn.Meter(port);
			meter.Start();
			var root = new EMRootGroup();
			root.PortSetting.Port = port;
			var lan = new EMLan("lan", "127.0.0.1", root);
			DateTime month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			try {
				using (var dialog = new ConversionDialog(root)) {
					DataTable table = dialog.Table;
					DataRow row = table.Rows.Find(month) ?? table.Rows.Add(month);
					row["price"] = 31.5m; row["priceA"] = 32m; row["priceB"] = 20m; row["priceC"] = 18m; row["co2"] = 0.432m;
					DataRow next = dialog.AddRow();
					Assert.Equal(month.AddMonths(1), next["time"]);
					next["price"] = 99m;
					dialog.Apply();
				}
				Assert.Equal(31.5m, root.GetUnitPrice(DateTime.Now));
				Assert.Equal(0.432m, root.GetCo2Coefficient(DateTime.Now));
				Assert.Equal(new byte[] { 0x0C, 0x4E, 0x0C, 0x80, 0x07, 0xD0, 0x07, 0x08, 0x01, 0xB0 }, meter['I']);
			} finally {
				lan.RemoveNode();
				meter.Stop();
				Program.Query("DELETE FROM conversion WHERE time>=?", month.ToString("yyyy-MM-dd HH:mm:ss"));
			}
		}

		// Closing day dialog: 末日 stands for EndDay 0 (the backup and delete that follow a change are in UsbTests).
		[Fact]
		public void EndDayDialogShowsLastDayForZero()
		{
			using (var dialog = new EndDayDialog()) {
				dialog.EndDay = 0;
				Assert.Equal("末日", Program.Find<ComboBox>(dialog, "endDayComboBox").Text);
			}
		}

		// Toolbar look and full screen, through the window's own commands.
		[Fact]
		public void ToolbarLookAndFullScreenCommands()
		{
			MainWindow window = Program.Window;
			Program.Click(window, "iconAndTextCommand");
			Assert.Equal(ButtonLookFlags.Text | ButtonLookFlags.Image, Program.Root.ToolBarSettings.ButtonLook);
			Assert.True(Program.Get<C1Command>(window, "iconAndTextCommand").Checked);
			Program.Click(window, "smallIconCommand");
			Assert.Equal(24, Program.Root.ToolBarSettings.IconSize);
			Assert.True(Program.Get<C1Command>(window, "smallIconCommand").Checked);
			Program.Click(window, "iconOnlyCommand");
			Program.Click(window, "bigIconCommand");
			Assert.True(Program.Get<C1Command>(window, "iconOnlyCommand").Checked);

			// Leaving full screen needs the Maximized state back from a window manager, which bare
			// Xvfb lacks; entering it is checked here.
			Program.Click(window, "fullScreenCommand");
			Assert.Equal(FormBorderStyle.None, window.FormBorderStyle);
			Assert.False(Program.Get<StatusBar>(window, "statusBar1").SizingGrip);
			window.FormBorderStyle = FormBorderStyle.Sizable;
		}

		// Target, workday and time-zone views list each unit with its stored settings.
		[Fact]
		public void TargetViewsListEveryUnit()
		{
			var root = new EMRootGroup();
			var usb = new EMUsb("usb", "31", root);
			try {
				Program.Query("UPDATE timezone SET zoneA=1 WHERE no=? AND hour>=9 AND hour<17", usb.No);
				var models = new EMGridModel[] {
					new TargetConfigDialog.HourlyTargetModel(root), new TargetConfigDialog.MonthlyTargetModel(root),
					new TargetConfigDialog.WorkdayModel(root), new TargetConfigDialog.TimeZoneConfigModel(root) };
				foreach (EMGridModel model in models) {
					using (var dialog = new TargetConfigDialog()) {
						dialog.Model = model;
						dialog.Show();
						EMGrid grid = Program.Get<EMGrid>(dialog, "emGrid1");
						Assert.Contains(Enumerable.Range(0, grid.Rows.Count), r => grid.Rows[r].UserData == usb);
						if (model is TargetConfigDialog.TimeZoneConfigModel) {
							int row = Enumerable.Range(0, grid.Rows.Count).First(r => grid.Rows[r].UserData == usb);
							var zones = (TimeZoneConfig)grid.Rows[row][4];
							Assert.Equal(new[] { 9, 17 }, new[] { zones.ToZoneDataLan()[0, 0], zones.ToZoneDataLan()[0, 1] });
						}
					}
				}
			} finally {
				usb.RemoveNode();
			}
		}

		// Options: OK puts the chosen port and font into the settings the program reads.
		[Fact]
		public void OptionsEditPortAndFont()
		{
			var fonts = new FontSettings();
			var port = new PortSetting();
			using (var dialog = new OptionDialog()) {
				dialog.ServerSettings = new ServerSettings();
				dialog.FontSettings = fonts;
				dialog.PortSetting = port;
				dialog.Show();
				Program.Find<NumericUpDown>(dialog, "portNumericUpDown").Value = 10002;
				dialog.ChooseFont(new System.Drawing.Font(fonts.Family, 14f));
				Program.Find<Button>(dialog, "okButton").PerformClick();
				Assert.Equal(DialogResult.OK, dialog.DialogResult);
			}
			Assert.Equal(10002, port.Port);
			Assert.Equal(14f, fonts.Size);
		}
	}
}
