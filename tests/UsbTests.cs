using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Finisar.SQLite;
using TELRALOR.EMML;
using TELRALOR.EMML.Node;
using Xunit;

namespace EMML.Tests
{
	/// <summary>
	/// Tool › USB download (DownloadWorker.DownloadFromUsbMemory → EMUsb.ReadDataFromFile) over the
	/// D-callⅢ sample files in tests/data/usb (units 31 and 32), the CSV log files, data deletion
	/// and the backup made before a closing-day change. All tests share the run's data folder
	/// (Program.DataPath), so each uses its own unit addresses (the sample copied with the address
	/// rewritten).
	/// </summary>
	[Collection("NodeEvents")]
	public class UsbTests : IDisposable
	{
		static readonly Encoding Sjis = Encoding.GetEncoding("Shift-JIS");
		static readonly DateTime Nov1 = new DateTime(2026, 11, 1);
		static readonly string Sample;

		static UsbTests()
		{
			Program.Init();
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "tests", "data", "usb")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
			Sample = Path.Combine(dir, "tests", "data", "usb");
		}

		readonly System.Collections.Generic.List<string> _dirs = new System.Collections.Generic.List<string>();

		public void Dispose()
		{
			foreach (string dir in _dirs) Directory.Delete(dir, true);
		}

		string TempDir(string name)
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"))).FullName;
			_dirs.Add(dir);
			return dir;
		}

		EMRootGroup NewRoot()
		{
			EMRootGroup root = new EMRootGroup();
			root.LogSettings.Folder = TempDir("emml-log");
			return root;
		}

		/// <summary>The sample's two units copied to a new folder as units a and b.</summary>
		string CopySample(int a, int b, Func<string, string> edit = null)
		{
			string dir = TempDir("emml-usb");
			foreach (int[] map in new[] { new[] { 31, a }, new[] { 32, b } })
			{
				string text = File.ReadAllText(Path.Combine(Sample, "DCALL." + map[0]), Sjis).Replace("D-callⅢ," + map[0] + ",", "D-callⅢ," + map[1] + ",");
				File.WriteAllText(Path.Combine(dir, "DCALL." + map[1]), edit == null ? text : edit(text), Sjis);
			}
			return dir;
		}

		static DataTable Import(EMRootGroup root, string folder, bool oldData)
		{
			return DownloadWorker.DownloadFromUsbMemory(root, folder, oldData);
		}

		static EMNode Unit(EMRootGroup root, int address)
		{
			return (EMNode)root.FindNode("U", address.ToString());
		}

		static decimal[] Daily(EMNode node)
		{
			Hashtable data = node.GetEnergyDailyData(new DateTime(2026, 10, 1), new DateTime(2026, 11, 30));
			return data.Keys.Cast<DateTime>().OrderBy(t => t).Select(t => (decimal)data[t]).ToArray();
		}

		[Fact]
		public void ImportOfTheSampleFolderShowsBothUnitsAndTheirValues()
		{
			EMRootGroup root = NewRoot();
			DataTable errors = Import(root, Sample, false);

			Assert.Empty(errors.Rows);
			Assert.Equal(new DirectoryInfo(Sample).FullName, errors.ExtendedProperties["Folder"]);
			Assert.Equal(new[] { "USB 31:U:31", "USB 32:U:32" }, root.Children.Cast<EMNode>().Select(n => n.Name + ":" + n.Type + ":" + n.Address).OrderBy(n => n));
			EMNode u31 = Unit(root, 31);
			Assert.Equal(new DateTime(2026, 11, 3, 10, 0, 0), u31.LastDataTime);
			Assert.Equal("D-callⅢ", u31.ProductCode);
			Assert.Equal(new DateTime(2026, 11, 3, 10, 0, 0), root.LastDataTime);

			// 設定: PT/CT, demand target, month targets and workdays
			Assert.Equal(new[] { 1, 100 }, new[] { u31.BasicConfig.PT, u31.BasicConfig.CT1 });
			Assert.Equal(150.0m, u31.HourlyTargetData["デマンド目標"]);
			Assert.Equal(1000m, u31.MonthlyTargetData[10]);
			Assert.Equal(21m, u31.WorkdayData[10]);

			// hourly (the date only on a day's first row, "-" = none), daily, monthly, integrated
			Hashtable hourly = u31.GetEnergyHourlyData(Nov1, new DateTime(2026, 11, 3, 23, 0, 0));
			Assert.Equal(1.01m, hourly[Nov1]);
			Assert.Equal(3.31m, hourly[Nov1.AddHours(23)]);
			Assert.Equal(1.93m, hourly[new DateTime(2026, 11, 3, 9, 0, 0)]);
			Assert.Null(hourly[new DateTime(2026, 11, 3, 10, 0, 0)]);
			Assert.Equal(58, hourly.Count);
			Assert.Equal(new[] { 58.04m, 59.04m, 51.84m, 52.08m, 14.8m }, Daily(u31));
			Hashtable monthly = u31.GetEnergyMonthlyData(new DateTime(2026, 9, 1), Nov1);
			Assert.Equal(new object[] { 731m, 781m, 118.72m }, new object[] { monthly[new DateTime(2026, 9, 1)], monthly[new DateTime(2026, 10, 1)], monthly[Nov1] });
			Assert.Equal(10930.72m, u31.GetIntegralityMonthlyData(Nov1, Nov1)[Nov1]);

			// 時間帯: zone A 8-22 h, zone B 22-24 and 0-8 h, summed from the hourly rows
			Hashtable zones = u31.GetEnergyDailyTimeZoneData(Nov1, Nov1);
			Assert.Equal(34.44m, zones[new DateTimeWithZone(Nov1, DateTimeWithZone.Zone.ZoneA)]);
			Assert.Equal(17.40m, zones[new DateTimeWithZone(Nov1, DateTimeWithZone.Zone.ZoneB)]);

			// peaks: the instantaneous maximum, and demand peaks stored 30 min back (24:00 → 23:30)
			Hashtable inst = u31.GetInstantaneousData();
			Assert.Equal(45.6m, inst["最大値"]);
			Assert.Equal(new DateTime(2026, 11, 2, 13, 30, 0), inst["最大値時刻"]);
			Hashtable demand = u31.GetDemandMonthlyData(new DateTime(2026, 9, 1), Nov1);
			Assert.Equal(40.2m, demand[new DateTimeWithDemand(Nov1, DateTimeWithDemand.Field.PEEK)]);
			Assert.Equal(new DateTime(2026, 11, 2, 13, 30, 0), demand[new DateTimeWithDemand(Nov1, DateTimeWithDemand.Field.TIME)]);
			Assert.Equal(new DateTime(2026, 10, 31, 23, 30, 0), demand[new DateTimeWithDemand(new DateTime(2026, 10, 1), DateTimeWithDemand.Field.TIME)]);

			// the total row adds both units
			Assert.Equal(51.84m + 75.84m, root.GetEnergyDailyData(Nov1, Nov1)[Nov1]);
		}

		[Fact]
		public void DataNotNewerThanTheLastImportIsSkippedUnlessOldDataIsAsked()
		{
			EMRootGroup root = NewRoot();
			Import(root, CopySample(81, 82), true);
			string changed = CopySample(81, 82, t => t.Replace("2026/11/01,51.84", "2026/11/01,99.99"));

			Assert.Empty(Import(root, changed, false).Rows);
			Assert.Equal(51.84m, Daily(Unit(root, 81))[2]);
			Assert.Empty(Import(root, changed, true).Rows);
			Assert.Equal(99.99m, Daily(Unit(root, 81))[2]);
			Assert.Equal(2, root.Children.Count);
		}

		// A day whose first hour has no reading ("-") still gives its date to the rows after it.
		[Fact]
		public void HoursAfterADayStartWithoutReadingKeepTheirDate()
		{
			EMRootGroup root = NewRoot();
			Import(root, CopySample(91, 92, t => t.Replace("2026/11/02,0:,1.02", "2026/11/02,0:,-")), true);
			Hashtable hourly = Unit(root, 91).GetEnergyHourlyData(Nov1, new DateTime(2026, 11, 2, 23, 0, 0));
			Assert.Equal(1.11m, hourly[Nov1.AddHours(1)]);
			Assert.Equal(1.12m, hourly[Nov1.AddHours(25)]);
			Assert.Null(hourly[Nov1.AddHours(24)]);
		}

		// The search for USB-memory drives hands this class to SetupAPI, which checks cbSize against
		// its native size (DevInst is a DWORD).
		[Fact]
		public void DeviceInfoDataHasSetupApisSize()
		{
			Assert.Equal(IntPtr.Size == 8 ? 32 : 28, new TELRALOR.Usb.Win32.SP_DEVINFO_DATA().cbSize);
		}

		[Fact]
		public void BadFilesAreListedAndLeaveNoDataWhileGoodFilesAreImported()
		{
			string dir = CopySample(70, 74);
			string good = File.ReadAllText(Path.Combine(dir, "DCALL.70"), Sjis);
			File.WriteAllText(Path.Combine(dir, "OLD.71"), good.Replace("D-callⅢ,70,", "D-callⅡ,71,"), Sjis);
			File.WriteAllText(Path.Combine(dir, "WRONG.72"), good.Replace("D-callⅢ,70,", "D-callⅢ,71,"), Sjis);
			File.WriteAllText(Path.Combine(dir, "BROKEN.73"), good.Replace("D-callⅢ,70,", "D-callⅢ,73,").Replace(",5:,1.51", ",5:,1.5x"), Sjis);
			File.WriteAllText(Path.Combine(dir, "CUT.75"), good.Replace("D-callⅢ,70,", "D-callⅢ,75,").TrimEnd(), Sjis);
			File.WriteAllText(Path.Combine(dir, "readme.txt"), "not a data file");
			EMRootGroup root = NewRoot();

			DataTable errors = Import(root, dir, true);

			string[] rows = errors.Rows.Cast<DataRow>().OrderBy(r => (string)r["Filename"]).Select(r => r["Filename"] + ": " + r["Message"]).ToArray();
			Assert.Equal(4, rows.Length);
			Assert.StartsWith("BROKEN.73: セクション[時間毎電力量]: ", rows[0]);
			Assert.StartsWith("CUT.75: セクション[デマンド過去記録]: ", rows[1]);
			Assert.Equal("OLD.71: セクション[品番,アドレス,日付,記録開始時刻]: D-callⅢのデータファイルではありません", rows[2]);
			Assert.Equal("WRONG.72: セクション[品番,アドレス,日付,記録開始時刻]: アドレスが拡張子と一致しません", rows[3]);
			Assert.Equal(dir, errors.ExtendedProperties["Folder"]);
			Assert.Equal("ファイル名", errors.Columns["Filename"].Caption);
			// a failed file is rolled back as a whole; the good ones are stored
			Assert.Empty(Daily(Unit(root, 73)));
			Assert.Equal(new DateTime(), Unit(root, 75).LastDataTime);
			Assert.Equal(51.84m, Daily(Unit(root, 70))[2]);
			Assert.Equal(75.84m, Daily(Unit(root, 74))[2]);
		}

		[Fact]
		public void LogFilesAreWrittenAfterTheDownloadAndFromTheToolMenuWithTheValues()
		{
			EMRootGroup root = NewRoot();
			LogSettings log = root.LogSettings;
			foreach (FieldInfo f in typeof(LogSettings).GetFields())
				((TELRALOR.EMML.Controls.LogFileSettings)f.GetValue(log)).Enabled = true;
			string folder = log.Folder;

			Import(root, CopySample(41, 42), true);
			string[] written = Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
			Assert.Equal(22, written.Select(n => n.Substring(0, n.LastIndexOf('-'))).Distinct().Count());

			foreach (string f in written) File.Delete(Path.Combine(folder, f));
			DownloadWorker.WriteLogFile(root);
			Assert.Equal(written.OrderBy(n => n), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));

			Func<string, string, string> line = (file, name) =>
				File.ReadAllLines(Path.Combine(folder, file), Encoding.Default).Single(l => l.StartsWith("\"" + name + "\","));
			Assert.StartsWith("\"名称\",\"種別\",\"アドレス\",", File.ReadLines(Path.Combine(folder, "月別電力使用量-2026.csv"), Encoding.Default).First());
			Assert.Equal("\"USB 41\",\"D-callⅢ\",\"41\",,,,,,731.0,781.0,118.7,,,,,", line("月別電力使用量-2026.csv", "USB 41"));
			Assert.Equal("\"合計\",\"\",\"\",,,,,,1463.0,1563.0,292.5,,,,,", line("月別電力使用量-2026.csv", "合計"));
			Assert.StartsWith("\"USB 42\",\"D-callⅢ\",\"42\",75.8,76.1,21.9,,", line("日別電力使用量-202611.csv", "USB 42"));
			Assert.StartsWith("\"USB 41\",\"D-callⅢ\",\"41\",1.0,1.1,1.2,", line("時間別電力使用量-20261101.csv", "USB 41"));
			Assert.Equal(string.Format("\"USB 41\",\"D-callⅢ\",\"41\",45.6,\"{0:g}\",", new DateTime(2026, 11, 2, 13, 30, 0)),
				line("瞬時電力-" + root.LastDataTime.ToString("yyyyMMdd") + ".csv", "USB 41"));
			Assert.Contains(string.Format(",38.0,\"{0:g}\",40.2,\"{1:g}\",", new DateTime(2026, 10, 31, 23, 30, 0), new DateTime(2026, 11, 2, 13, 30, 0)),
				line("月別最大デマンド電力-2026.csv", "USB 41"));
		}

		[Fact]
		public void LogSettingsDialogTakesAFolderOfThisSystem()
		{
			LogSettings settings = new LogSettings();
			using (LogSettingsDialog dialog = new LogSettingsDialog())
			{
				dialog.LogSettings = settings;
				dialog.Show();
				System.Windows.Forms.TextBox box = (System.Windows.Forms.TextBox)dialog.Controls.Find("folderBox", true)[0];
				box.Text = Path.Combine(Path.GetTempPath(), "emml-logs");
				System.ComponentModel.CancelEventArgs validating = new System.ComponentModel.CancelEventArgs();
				typeof(LogSettingsDialog).GetMethod("folderBox_Validating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { box, validating });
				Assert.False(validating.Cancel);
				typeof(LogSettingsDialog).GetMethod("okButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
				Assert.Equal(System.Windows.Forms.DialogResult.OK, dialog.DialogResult);
			}
			Assert.Equal(Path.Combine(Path.GetTempPath(), "emml-logs"), settings.Folder);
		}

		[Theory]
		[InlineData(0, true, "2026-11-01")]
		[InlineData(20, true, "2026-10-21")]
		[InlineData(20, false, "2026-11-21")]
		public void DeleteRemovesTheDataBeforeTheChosenClosingPeriod(int endDay, bool asThisMonth, string kept)
		{
			EMRootGroup root = NewRoot();
			root.EndDaySettings.EndDay = endDay;
			root.EndDaySettings.AsThisMonth = asThisMonth;
			Import(root, CopySample(51, 52), true);
			EMNode unit = Unit(root, 51);
			decimal[] before = Daily(unit);

			// as DataDeleteDialog hands it on: the picked month with today's day and time
			root.DeleteData(new DateTime(2026, 11, 17, 14, 25, 0));

			DateTime first = DateTime.Parse(kept);
			DateTime[] days = { new DateTime(2026, 10, 30), new DateTime(2026, 10, 31), Nov1, Nov1.AddDays(1), Nov1.AddDays(2) };
			Assert.Equal(days.Select((d, i) => d >= first ? before[i] : -1).Where(v => v >= 0), Daily(unit));
			Assert.Equal(first <= new DateTime(2026, 10, 31) ? 82 : first <= Nov1 ? 58 : 0, unit.GetEnergyHourlyData(new DateTime(2026, 10, 1), new DateTime(2026, 12, 1)).Count);
			Hashtable integrality = unit.GetIntegralityMonthlyData(new DateTime(2026, 9, 1), Nov1);
			Assert.Equal(new[] { Nov1 }, integrality.Keys.Cast<DateTime>());
		}

		[Fact]
		public void BackupBeforeAClosingDayChangeKeepsTheDataThatDeleteDataThenRemoves()
		{
			EMRootGroup root = NewRoot();
			Import(root, CopySample(61, 62), true);
			string data = EMNode.ApplicationDataPath;
			int no = ((EMonitor)Unit(root, 61)).No;
			int monthlyRows = Rows(Path.Combine(data, "D-call.db3"), "monthly", no);
			Assert.True(monthlyRows >= 3);
			foreach (string f in Directory.GetFiles(data, "D-call2*")) File.Delete(f);
			// six older generations over a week apart, named and dated as the program makes them
			for (int i = 0; i < 6; i++)
			{
				DateTime old = DateTime.Today.AddDays(-8 * (6 - i));
				foreach (string ext in new[] { ".xml", ".db3" })
				{
					string file = Path.Combine(data, "D-call" + old.ToString("yyyyMMdd") + ext);
					File.WriteAllText(file, "old");
					File.SetLastWriteTime(file, old);
				}
			}
			MainWindow window = (MainWindow)FormatterServices.GetUninitializedObject(typeof(MainWindow));
			GC.SuppressFinalize(window);
			typeof(MainWindow).GetField("rootGroup", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, root);

			typeof(MainWindow).GetMethod("CreateBackupFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, null);
			root.DeleteData();

			string today = DateTime.Today.ToString("yyyyMMdd");
			string[] names = Directory.GetFiles(data, "D-call2*.db3").Select(Path.GetFileName).OrderBy(n => n).ToArray();
			Assert.Equal(6, names.Length);
			Assert.Equal("D-call" + DateTime.Today.AddDays(-40).ToString("yyyyMMdd") + ".db3", names[0]);
			Assert.Equal("D-call" + today + ".db3", names[5]);
			Assert.False(File.Exists(Path.Combine(data, "D-call" + DateTime.Today.AddDays(-48).ToString("yyyyMMdd") + ".xml")));
			using (FileStream xml = File.OpenRead(Path.Combine(data, "D-call" + today + ".xml")))
				Assert.Equal(new[] { "USB 61", "USB 62" }, ((EMRootGroup)new XmlSerializer(typeof(EMRootGroup)).Deserialize(xml)).Children.Cast<EMNode>().Select(n => n.Name).OrderBy(n => n));

			Assert.Empty(Unit(root, 61).GetEnergyMonthlyData(new DateTime(2026, 9, 1), Nov1));
			Assert.Equal(0, Rows(Path.Combine(data, "D-call.db3"), "monthly", no));
			Assert.Equal(monthlyRows, Rows(Path.Combine(data, "D-call" + today + ".db3"), "monthly", no));
		}

		// The schema's rules (TELRALOREMML's App.config), through the program's calls: a removed unit takes
		// its rows in every table along, the others keep theirs.
		[Fact]
		public void RemovedUnitTakesItsRowsAlong()
		{
			EMRootGroup root = NewRoot();
			Import(root, CopySample(81, 82), true);
			EMonitor gone = (EMonitor)Unit(root, 81), kept = (EMonitor)Unit(root, 82);
			string db3 = Path.Combine(EMNode.ApplicationDataPath, "D-call.db3");
			string[] tables = { "config", "instantaneous", "monthly_target", "timezone", "hourly", "daily", "monthly" };
			int[] keptRows = tables.Select(t => Rows(db3, t, kept.No)).ToArray();
			Assert.All(tables, t => Assert.True(Rows(db3, t, gone.No) > 0, t));

			gone.RemoveNode();
			Assert.All(tables, t => Assert.Equal(0, Rows(db3, t, gone.No)));
			Assert.Equal(keptRows, tables.Select(t => Rows(db3, t, kept.No)));
		}

		// A month's first row takes the latest earlier prices, which the charge and CO2 views use.
		[Fact]
		public void NewMonthTakesTheLatestEarlierPricesForChargeAndCo2()
		{
			EMRootGroup root = NewRoot();
			DataTable prices = root.ConversionTable;
			prices.Rows.Add(new DateTime(2030, 1, 1), 20m, 30m, 20m, 10m, 0.5m);
			root.ConversionTable = prices;
			try
			{
				// the sample four years on
				Import(root, CopySample(83, 84, t => t.Replace("2026/", "2030/")), true);
				EMNode unit = Unit(root, 83);
				DateTime oct = new DateTime(2030, 10, 1);
				Assert.Equal(781m * 20m, Convert.ToDecimal(unit.GetMonthlyRoughlyChargeData(oct, oct)[oct]));
				Assert.Equal(781m * 0.5m, Convert.ToDecimal(unit.GetMonthlyCo2Data(oct, oct)[oct]));
			}
			finally
			{
				foreach (EMNode unit in root.Children.Cast<EMNode>().ToList()) unit.RemoveNode();
				Program.Query("DELETE FROM conversion WHERE time>=?", "2030-01-01 00:00:00");
			}
		}

		// Closing day 20: the import files the sample's days (30 Oct - 3 Nov) under one closing month,
		// and EMRootGroup.CalculateMonthlyData (the end-day queries) gives the same total.
		[Theory]
		[InlineData(true, 85, "2026-11-01")]
		[InlineData(false, 87, "2026-10-01")]
		public void ClosingDayFilesTheDaysUnderTheirClosingMonth(bool asThisMonth, int address, string month)
		{
			EMRootGroup root = NewRoot();
			root.EndDaySettings.EndDay = 20;
			root.EndDaySettings.AsThisMonth = asThisMonth;
			Import(root, CopySample(address, address + 1), true);
			EMNode unit = Unit(root, address);
			DateTime m = DateTime.Parse(month);
			Assert.Equal(235.8m, unit.GetEnergyMonthlyData(m, m)[m]);
			root.CalculateMonthlyData();
			Assert.Equal(235.8m, unit.GetEnergyMonthlyData(m, m)[m]);
		}

		static int Rows(string db3, string table, int no)
		{
			using (SQLiteConnection conn = new SQLiteConnection())
			{
				conn.ConnectionString = "Data Source=" + db3 + ";Version=3;FailIfMissing=True";
				conn.Open();
				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = "SELECT count(*) FROM " + table + " WHERE no=?";
					cmd.CreateAndAddUnnamedParameters();
					cmd.Parameters[0].Value = no;
					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						reader.Read();
						return reader.GetInt32(0);
					}
				}
			}
		}
	}
}
