using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MeterStandIn;
using TELRALOR.EMML;
using TELRALOR.EMML.Node;
using Xunit;

namespace EMML.Tests
{
	/// <summary>
	/// LAN units: the run's main window (Program.Window, shown, so its alarm listener runs) and one
	/// stand-in unit on a free loopback port; each test adds its own unit at 127.0.0.1 under the
	/// window's root and removes it.
	/// </summary>
	[Collection("NodeEvents")]
	public class LanTests : IDisposable
	{
		static readonly int Port = Program.FreePort();
		static readonly Meter Unit = StartUnit();
		readonly EMLan _unit;
		readonly int _oldPort;

		static Meter StartUnit()
		{
			// As Main's crash trap: an exception on the forms' thread is reported, not Mono's
			// default (Application.Exit, which would close the run's main window for later tests).
			System.Windows.Forms.Application.ThreadException += (s, e) => Console.WriteLine(e.Exception);
			Meter meter = new Meter(Port);
			meter.Start();
			return meter;
		}

		public LanTests()
		{
			Program.Init();
			_oldPort = Root.PortSetting.Port;
			Root.PortSetting.Port = Port;
			Unit.Refuse = '\0';
			_unit = new EMLan("LAN 1", "127.0.0.1", Root);
		}

		// Downloads leave price rows for this month and the next (monthly rows' trigger); other tests add their own.
		public void Dispose()
		{
			_unit.RemoveNode();
			Root.PortSetting.Port = _oldPort;
			Program.Query("DELETE FROM conversion WHERE time>=?", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("yyyy-MM-dd HH:mm:ss"));
		}

		static MainWindow Window
		{
			get { return Program.Window; }
		}

		static EMRootGroup Root
		{
			get { return Program.Root; }
		}

		System.Windows.Forms.StatusBarPanel Status
		{
			get { return Program.Get<System.Windows.Forms.StatusBarPanel>(Window, "statusBarPanel1"); }
		}

		// Waits for the download's end (OnLanDownloadDone shows "ダウンロード完了").
		void WaitDownloadDone()
		{
			for (int i = 0; i < 600 && Status.Text != "ダウンロード完了"; i++) { System.Windows.Forms.Application.DoEvents(); Thread.Sleep(50); }
			Assert.Equal("ダウンロード完了", Status.Text);
		}

		// As the menu's LAN download does.
		void Download()
		{
			Status.Text = "";
			Program.Call(Window, "lanDownloadCommand_Click", null, null);
			WaitDownloadDone();
		}

		[Fact]
		public void ManualDownloadFillsTheDataTabsWithTheUnitsValues()
		{
			Download();

			DateTime day = DateTime.Today.AddDays(-1);
			Hashtable halfHours = _unit.GetEnergyHalfHourlyData(day, day.AddMinutes(23 * 60 + 30));
			Assert.Equal(48, halfHours.Count);
			decimal dayTotal = 0;
			for (DateTime t = day; t < day.AddDays(1); t = t.AddMinutes(30))
			{
				Assert.Equal(Unit.Slot(t) / 10m, (decimal)halfHours[t]);
				dayTotal += Unit.Slot(t) / 10m;
			}
			Assert.Equal(dayTotal, (decimal)_unit.GetEnergyDailyData(day, day)[day]);

			DateTime month = new DateTime(day.Year, day.Month, 1).AddMonths(-3);
			decimal monthTotal = 0;
			for (DateTime t = month; t < month.AddMonths(1); t = t.AddMinutes(30)) monthTotal += Unit.Slot(t) / 10m;
			Assert.Equal(monthTotal, (decimal)_unit.GetEnergyMonthlyData(month, month)[month]);

			byte[] basic = Unit['1'];
			Assert.Equal("EWM 1LN", _unit.ProductCode);
			Assert.Equal(new[] { (int)basic[12], basic[13], basic[14], basic[15] },
				new[] { _unit.BasicConfig.PT, _unit.BasicConfig.CT1, _unit.BasicConfig.CT2, _unit.BasicConfig.Puls });
			// time zones (command '6'): the stand-in's A 8-22 h and B 22-24 and 0-8 h, stored as hourly flags
			Assert.Equal(new[] { 8, 22, 0, 0, 0, 8, 22, 24, 0, 0, 0, 0 }, _unit.TimeZoneData.ToZoneDataLan().Cast<int>());
		}

		[Fact]
		public void AutoDownloadStartsWhenCycleTimePassesThenSetsTheNext()
		{
			var auto = Program.Get<C1.Win.C1Command.C1Command>(Window, "lanAutoDownloadCommand");
			auto.Checked = true;
			try
			{
				DateTime now = DateTime.Now;
				Program.Call(Window, "lanAutoDownloadCommand_Click", auto, null);
				// Hourly by default: the next full hour.
				DateTime next = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddHours(1);
				Assert.Equal(next, Program.Get<DateTime>(Window, "CycleTime"));

				Program.Call(Window, "OnCycleTimerTick", null, EventArgs.Empty);
				Assert.False(MainWindow.OnDownload);
				Assert.Equal(DateTime.MinValue, _unit.LastDataTime);

				Window.GetType().GetField("CycleTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Window, now.AddMinutes(-1));
				Status.Text = "";
				Program.Call(Window, "OnCycleTimerTick", null, EventArgs.Empty);
				Assert.Equal(next, Program.Get<DateTime>(Window, "CycleTime"));
				WaitDownloadDone();
				Assert.NotEqual(DateTime.MinValue, _unit.LastDataTime);
			}
			finally
			{
				auto.Checked = false;
			}
		}

		// A monthly cycle on day 31 falls on the last day of a shorter month and on the 31st again in
		// the month after it; the next run time could not be computed in a shorter month.
		[Theory]
		[InlineData("2027-04-10 08:00", "2027-04-30 00:00")]
		[InlineData("2027-02-28 12:00", "2027-03-31 00:00")]
		public void MonthlyCycleOnDay31FallsOnTheLastDayOfShorterMonths(string now, string next)
		{
			MonthlyDataCycleSettings cycle = new MonthlyDataCycleSettings(1);
			cycle.Day = 31;
			cycle.Hour = 0;
			Assert.Equal(DateTime.Parse(next), cycle.GetNextDateTime(DateTime.Parse(now)));
		}

		[Fact]
		public void BasicConfigSentChangesTheUnit()
		{
			Download();
			_unit.BasicConfig = new BasicConfigData { PT = 2, CT1 = 3, CT2 = 9, Puls = 0x13 };
			byte[] basic = Unit['1'];
			Assert.Equal(new byte[] { 2, 3, 9, 0x13 }, new[] { basic[12], basic[13], basic[14], basic[15] });
			Assert.Equal(3, _unit.BasicConfig.CT1);
		}

		[Fact]
		public void DemandAlarmIsAnsweredAndLoggedForThatUnit()
		{
			object from = null;
			string message = null;
			EMNodeBase.NodeEventHandler handler = (s, e) => { from = s; message = e.Message; };
			EMNodeBase.NotifyNodeEvent += handler;
			try
			{
				byte[] answer = null;
				for (int i = 0; answer == null; i++)
				{
					try { answer = Meter.SendAlarm(MainWindow._emonitorPort, 3); }
					catch (SocketException) { if (i > 50) throw; Thread.Sleep(100); }
				}
				for (int i = 0; i < 50 && from == null; i++) { System.Windows.Forms.Application.DoEvents(); Thread.Sleep(20); }
				Assert.Equal("G1", "" + (char)answer[7] + (char)answer[8]);
				Assert.Equal(3, answer[11]);
				Assert.Same(_unit, from);
				Assert.Contains("3", message);
				var log = Program.Get<C1.Win.C1FlexGrid.C1FlexGrid>(Window, "logGrid");
				Assert.Equal(new object[] { "LAN 1", "127.0.0.1", message }, new[] { log[1, 1], log[1, 3], log[1, 4] });
				// a unit that resets its connection mid-frame leaves the listener answering the next alarm
				using (TcpClient dropped = new TcpClient("127.0.0.1", MainWindow._emonitorPort))
				{
					dropped.GetStream().Write(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x30, 0x30, 0x47, 0x30, 0x00, 0x01, 0x05, 0x73 }, 0, 13);
					dropped.LingerState = new LingerOption(true, 0);
				}
				Assert.Equal(4, Meter.SendAlarm(MainWindow._emonitorPort, 4)[11]);
			}
			finally
			{
				EMNodeBase.NotifyNodeEvent -= handler;
			}
		}

		[Fact]
		public void HolidayWeekdayRuleComesBackAsSent()
		{
			Download();
			DateTime start = new DateTime(_unit.LastDataTime.Year, _unit.LastDataTime.Month, 1);
			// As the holiday dialog hands them on: months under keys 1..13, from the unit's month on.
			Hashtable data = new Hashtable();
			for (int key = 1; key <= 13; key++)
			{
				HolidayConfig month = new HolidayConfig();
				month.YearMonth = start.AddMonths(key - 1);
				month[0] = key % 4;		// none, Saturday, Sunday, both
				month[1] = key;
				data[key] = month;
			}
			_unit.SetHolidayData(start, start.AddMonths(14), data);
			Assert.Equal(2, Unit['H'][0]);	// the unit's own code for Saturday

			Download();
			Hashtable read = _unit.GetHolidayData(start, start.AddMonths(13));
			for (int key = 1; key <= 13; key++)
			{
				HolidayConfig month = (HolidayConfig)read[start.AddMonths(key - 1)];
				Assert.Equal(key % 4, month[0]);
				Assert.Equal(key, month[1]);
			}
		}

		[Theory]
		[InlineData('\0', "")]			// no unit answers at that address and port
		[InlineData('I', "通信異常発生。通信中断")]	// the unit answers the price read with 'G0'
		public void FailedDownloadIsLoggedAndKeepsNothing(char refuse, string error)
		{
			if (refuse == '\0') Root.PortSetting.Port = Program.FreePort();
			Unit.Refuse = refuse;
			object from = null;
			string message = null;
			EMNodeBase.NodeEventHandler handler = (s, e) => { from = s; message = e.Message; };
			EMNodeBase.ErrorNodeEvent += handler;
			try
			{
				Download();
			}
			finally
			{
				EMNodeBase.ErrorNodeEvent -= handler;
			}
			Assert.Same(_unit, from);
			Assert.Contains(error, message);
			var log = Program.Get<C1.Win.C1FlexGrid.C1FlexGrid>(Window, "logGrid");
			Assert.Equal(new object[] { "LAN 1", "127.0.0.1", message }, new[] { log[1, 1], log[1, 3], log[1, 4] });
			Assert.Null(_unit.BasicConfig);
			Assert.Empty(_unit.GetEnergyHalfHourlyData(DateTime.Today.AddDays(-40), DateTime.Now));
			Assert.Equal(DateTime.MinValue, _unit.LastDataTime);
		}
	}
}
