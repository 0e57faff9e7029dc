using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;

using C1.Win.C1FlexGrid;
using TELRALOR.EMML.Controls;
using TELRALOR.EMML.Node;
using Xunit;

namespace EMML.Tests.Controls
{
    /// <summary>Test-only node: EMNodeBase is abstract and TELRALOREMML's EMNode needs SQLite.</summary>
    public abstract class TestNode : EMNodeBase
    {
        private readonly DateTime _last;
        private EndDaySettings _endDay = new EndDaySettings();
        /// <summary>What every Get*Data returns (copied: the models add their fixed cells to it).</summary>
        public Hashtable Data = new Hashtable();

        protected TestNode(string name, DateTime last) { Name = name; _last = last; }
        protected TestNode(string name, EMNodeBase parent) : base(null, name, null, null, parent) { }

        public override void ChangeName(string name, string address)
        {
            Name = name;
            OnUpdate(new NodeEventArgs(Parent, null));
        }

        private Hashtable D() { return (Hashtable)Data.Clone(); }
        public override Hashtable GetIntegralityMonthlyData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetEnergyMonthlyData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetEnergyAverageByDaysData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetEnergyAverageByWorkdaysData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetEnergyLastYearRatioData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetEnergyDailyData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetEnergyHourlyData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetEnergyHalfHourlyData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetEnergyMonthlyTimeZoneData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetEnergyDailyTimeZoneData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetInstantaneousData() { return D(); }
        public override Hashtable GetDemandData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetDemandMonthlyData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetHourlyTargetRatioData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetMonthlyTargetRatioData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetMonthlyFixedChargeData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetFixedChargeLastYearRatioData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetMonthlyRoughlyChargeData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetMonthlyZoneRoughlyChargeData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetDailyZoneRoughlyChargeData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetDailyRoughlyChargeData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetHourlyRoughlyChargeData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetRoughlyChargeLastYearRatioData(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetMonthlyCo2Data(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetDailyCo2Data(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetHourlyCo2Data(DateTime from, DateTime to) { return D(); }
        public override Hashtable GetCo2LastYearRatioData(DateTime from, DateTime to) { return D(); }
        public override decimal GetUnitPrice(DateTime time) { return 0; }
        public override decimal GetCo2Coefficient(DateTime time) { return 0; }
        public override void DivideCharge(DateTime time, decimal charge) { }
        public override void GetDataFromEMonitor(object parameter) { }
        public override void SetChargeForEMonitor(DateTime time) { }
        public override void ResetChargeForEMonitor(DateTime time) { }
        public override void ResetIntegralityForEMonitor(int dummy) { }
        public override void SendTimeForEMonitor(DateTime time) { }
        public override void SetPriceDataForEMonitor(decimal price, decimal priceA, decimal priceB, decimal priceC, decimal co2) { }
        public override string Address { get; set; }
        public override DateTime LastDataTime { get { return Parent == null ? _last : Root.LastDataTime; } }
        public override EndDaySettings EndDaySettings { get { return _endDay; } set { _endDay = value; } }
        public override int State { get; set; }
        public override string ProductCode { get { return Type == "G" ? null : "EM-1"; } }
        public override string ProductVersion { get { return "1"; } }
    }

    public class TestGroup : TestNode
    {
        public TestGroup(string name, DateTime last) : base(name, last) { }
        public TestGroup(string name, EMNodeBase parent) : base(name, parent) { }
        public override string Type { get { return "G"; } }
    }

    public class TestUnit : TestNode
    {
        public TestUnit(string name, EMNodeBase parent) : base(name, parent) { }
        public override string Type { get { return "U"; } }
    }

    public class ControlsTests
    {
        static readonly DateTime Last = new DateTime(2021, 6, 15, 14, 20, 0);

        static string Names(object[] items)
        {
            return string.Join(",", items.Select(i => i.ToString()));
        }

        // J1: each tab's type combo lists its models (the first is selected) and each model its lengths.
        [Theory]
        [InlineData(typeof(EnergyViewItem), "月別電力使用量,月別積算電力量,月別日平均電力使用量,月別稼動日平均電力使用量,前年同月比,日別電力使用量,時間別電力使用量,月別時間帯電力使用量,日別時間帯電力使用量,瞬時電力,月別最大デマンド電力,月別目標値比率",
            "1年,2年,3年,4年,5年|1年,2年,3年,4年,5年|1年,2年,3年,4年,5年|1年,2年,3年,4年,5年|1年,2年,3年,4年,5年|1ヶ月,2ヶ月,3ヶ月,4ヶ月,5ヶ月|1日,2日,3日,4日,5日|1年,2年,3年,4年,5年|1ヶ月,2ヶ月,3ヶ月,4ヶ月,5ヶ月|現在値|1年,2年,3年,4年,5年|1年,2年,3年,4年,5年")]
        [InlineData(typeof(CO2ViewItem), "月別CO2換算,日別CO2換算,時間別CO2換算,CO2換算前年同月比",
            "1年,2年,3年,4年,5年|1ヶ月,2ヶ月,3ヶ月,4ヶ月,5ヶ月|1日,2日,3日,4日,5日|1年,2年,3年,4年,5年")]
        [InlineData(typeof(RoughlyChargeViewItem), "月別概算料金,日別概算料金,時間別概算料金,月別時間帯概算料金,日別時間帯概算料金,概算料金前年同月比",
            "1年,2年,3年,4年,5年|1ヶ月,2ヶ月,3ヶ月,4ヶ月,5ヶ月|1日,2日,3日,4日,5日|1年,2年,3年,4年,5年|1ヶ月,2ヶ月,3ヶ月,4ヶ月,5ヶ月|1年,2年,3年,4年,5年")]
        [InlineData(typeof(FixedChargeViewItem), "月別確定料金,確定料金前年同月比", "1年,2年,3年,4年,5年|1年,2年,3年,4年,5年")]
        public void ViewItemOffersItsModelsAndLengths(Type viewType, string models, string lengths)
        {
            var root = new TestGroup("全体", Last);
            var item = (DataViewItem)Activator.CreateInstance(viewType, root);

            Assert.Equal(models, Names(item.AvailableModels));
            Assert.Equal(lengths, string.Join("|", item.AvailableModels.Select(m => Names(m.DataCountItems))));
            Assert.Same(item.AvailableModels[0], item.SelectedModel);
            Assert.True(item.AvailableModels.All(m => ReferenceEquals(m.SelectedCount, m.DataCountItems[0])));

            var other = new TestGroup("別", Last.AddYears(-3));
            item.SetRootGroup(other);
            Assert.True(item.AvailableModels.All(m => m.RootNode == other));
        }

        // J1: the first period shown and the column count follow the end period, the length and the closing day/month.
        [Theory]
        // latest: the 12 months up to the latest data's month
        [InlineData(typeof(EnergyMonthlyDataItem), 0, null, 0, true, false, "2020-07-01", 16)]
        // closing day passed and counted as this month: one month later; not passed, counted as last month: one earlier
        [InlineData(typeof(EnergyMonthlyDataItem), 0, null, 10, true, false, "2020-08-01", 16)]
        [InlineData(typeof(EnergyMonthlyDataItem), 0, null, 20, false, false, "2020-06-01", 16)]
        [InlineData(typeof(EnergyMonthlyDataItem), 2, null, 0, true, false, "2018-07-01", 40)]
        // a chosen year starts after the closing month (3), a year earlier when counted as this year
        [InlineData(typeof(EnergyMonthlyDataItem), 0, "2021-01-01", 0, true, false, "2021-04-01", 16)]
        [InlineData(typeof(EnergyMonthlyDataItem), 0, "2021-01-01", 0, true, true, "2020-04-01", 16)]
        // the integrated reading ignores the closing day
        [InlineData(typeof(IntegralityMonthlyDataItem), 0, null, 10, true, false, "2020-07-01", 16)]
        // two columns (peak, time) or four (zones) a month
        [InlineData(typeof(DemandMonthlyDataItem), 0, null, 0, true, false, "2020-07-01", 28)]
        [InlineData(typeof(EnergyMonthlyTimeZoneDataItem), 0, null, 0, true, false, "2020-07-01", 52)]
        // days: one month back from the latest day; a chosen month from the day after closing; real month lengths
        [InlineData(typeof(EnergyDailyDataItem), 0, null, 0, true, false, "2021-05-16", 35)]
        [InlineData(typeof(EnergyDailyDataItem), 0, "2021-06-01", 20, true, false, "2021-05-21", 35)]
        [InlineData(typeof(EnergyDailyDataItem), 1, "2024-02-01", 0, true, false, "2024-02-01", 64)]
        // hours: the 24 (48) hours up to the latest hour
        [InlineData(typeof(EnergyHourlyDataItem), 0, null, 0, true, false, "2021-06-14 15:00", 28)]
        [InlineData(typeof(EnergyHourlyDataItem), 1, "2021-06-10", 0, true, false, "2021-06-10 00:00", 52)]
        public void PeriodFollowsEndAndLength(Type modelType, int length, string start, int endDay, bool asThisMonth, bool asThisYear, string first, int columns)
        {
            var root = new TestGroup("全体", Last);
            root.EndDaySettings.EndDay = endDay;
            root.EndDaySettings.AsThisMonth = asThisMonth;
            root.EndDaySettings.AsThisYear = asThisYear;
            var model = (NodeDataModel)Activator.CreateInstance(modelType, root);
            model.SelectedCount = (DataCountItem)model.DataCountItems[length];
            if (start != null)
            {
                model.StartTime = DateTime.Parse(start);
            }

            Assert.Equal(DateTime.Parse(first), model.NormalizeDateTime(model.StartTime));
            Assert.Equal(columns, model.GetColumnCount(root));
        }

        class Picker : DateTimePickerEx
        {
            public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
        }

        // J1: the end-period up-down leaves "最新" at the latest period, steps by the view's unit and past the latest
        // returns to "最新" (under Mono, which sends it no scroll messages).
        [Theory]
        [InlineData("yyyy年", "2020-06-15 14:20")]
        [InlineData("yyyy年M月", "2021-05-15 14:20")]
        public void PickerStepsOutOfLatestAndBack(string format, string previous)
        {
            var panel = new Panel();
            var from = new Label { Name = "fromLabel" };
            var picker = new Picker();
            panel.Controls.Add(from);
            panel.Controls.Add(picker);
            picker.MinDate = new DateTime(2000, 1, 1);
            picker.CustomFormat = format;
            picker.MaxDate = Last;
            picker.Value = DateTime.MaxValue;

            picker.Key(Keys.Up);
            Assert.Equal(Last, picker.Value);
            Assert.Equal("から", from.Text);
            picker.Key(Keys.Down);
            Assert.Equal(DateTime.Parse(previous), picker.Value);
            picker.Key(Keys.Up);
            picker.Key(Keys.Up);
            Assert.Equal(DateTime.MaxValue, picker.Value);
            Assert.Equal("まで", from.Text);
        }

        static string Tree(EMGrid grid)
        {
            var rows = new string[grid.Rows.Count - grid.Rows.Fixed];
            for (int r = grid.Rows.Fixed; r < grid.Rows.Count; r++)
            {
                Assert.Equal(((EMNodeBase)grid.Rows[r].UserData).Name, grid.Rows[r][0]);
                rows[r - grid.Rows.Fixed] = grid.Rows[r][0] + "/" + grid.Rows[r].Node.Level;
            }
            return string.Join(" ", rows);
        }

        // J1/J9: the grid's rows are the node tree and follow adding, renaming, moving and removing nodes.
        [Fact]
        public void GridTreeFollowsNodeEvents()
        {
            var root = new TestGroup("全体", Last);
            var g1 = new TestGroup("工場", root);
            var u1 = new TestUnit("ライン1", g1);
            var u2 = new TestUnit("事務所", root);
            using (var grid = new EMGrid())
            {
                grid.SetModel(new EnergyMonthlyDataItem(root));
                Assert.Equal("全体/0 工場/1 ライン1/2 事務所/1", Tree(grid));
                Assert.Equal("名称,機種,アドレス,最終データ時刻", string.Join(",", Enumerable.Range(0, 4).Select(c => grid.Rows[0][c])));
                Assert.Equal(new DateTime(2020, 7, 1), grid.Rows[0][4]);
                Assert.Equal(16, grid.Cols.Count);

                grid.CurrentNode = u2;
                var u3 = new TestUnit("ライン2", g1);
                Assert.Equal("全体/0 工場/1 ライン1/2 ライン2/2 事務所/1", Tree(grid));
                Assert.Same(u2, grid.CurrentNode);

                u1.ChangeName("ライン1A", null);
                Assert.Equal("全体/0 工場/1 ライン1A/2 ライン2/2 事務所/1", Tree(grid));

                g1.MoveNode(u2);
                Assert.Equal("全体/0 工場/1 ライン1A/2 ライン2/2 事務所/2", Tree(grid));

                u3.RemoveNode();
                Assert.Equal("全体/0 工場/1 ライン1A/2 事務所/2", Tree(grid));
                // under a unit no update follows the remove notice, which comes while the node is still attached
                var ch = new TestUnit("CH1", u1);
                Assert.Equal("全体/0 工場/1 ライン1A/2 CH1/3 事務所/2", Tree(grid));
                ch.RemoveNode();
                Assert.Equal("全体/0 工場/1 ライン1A/2 事務所/2", Tree(grid));
                g1.RemoveNode();
                Assert.Equal("全体/0", Tree(grid));
            }
        }

        // J1: values land under their period; styled values take their style (blue unopened, "*" apportioned);
        // the demand table reads the peak and its time under the field names TELRALOREMML writes them with.
        [Fact]
        public void GridShowsValuesUnderTheirPeriods()
        {
            var root = new TestGroup("全体", Last);
            var u1 = new TestUnit("ライン1", root);
            u1.Data[new DateTime(2021, 6, 1)] = 12.5m;
            u1.Data[new DateTime(2021, 5, 1)] = new StyledGridData { Value = 1234.5m, Style = "Calculated" };
            u1.Data[new DateTime(2021, 4, 1)] = new StyledGridData { Value = 7m, Style = "Unopened" };
            using (var grid = new EMGrid())
            {
                grid.StyleInfo = "Normal{Format:\"#,#0.0\";}\tUnopened{Format:\"#,#0.0\";ForeColor:Blue;}\tCalculated{Format:\"*#,#0.0\";ForeColor:Black;TextAlign:RightCenter;}\t";
                grid.SetModel(new EnergyMonthlyDataItem(root));
                Assert.Equal("12.5", grid.GetDataDisplay(2, 15));
                Assert.Equal("*1,234.5", grid.GetDataDisplay(2, 14));
                Assert.Equal("7.0", grid.GetDataDisplay(2, 13));
                Assert.Equal(System.Drawing.Color.Blue, grid.GetCellStyleDisplay(2, 13).ForeColor);
                Assert.Equal("", grid.GetDataDisplay(2, 12));

                u1.Data[new DateTimeWithDemand(new DateTime(2021, 6, 1), DateTimeWithDemand.Field.PEEK)] = 80.5m;
                u1.Data[new DateTimeWithDemand(new DateTime(2021, 6, 1), DateTimeWithDemand.Field.TIME)] = new DateTime(2021, 6, 10, 13, 30, 0);
                grid.SetModel(new DemandMonthlyDataItem(root));
                Assert.Equal("最大値", grid.GetDataDisplay(1, 26));
                Assert.Equal("時刻", grid.GetDataDisplay(1, 27));
                Assert.Equal(80.5m, grid.Rows[3][26]);
                Assert.Equal(new DateTime(2021, 6, 10, 13, 30, 0), grid.Rows[3][27]);
            }
        }

        // J3: the chart window charts the node's and its children's values on load.
        [Theory]
        [InlineData(false, "月別電力使用量(単位: kWh)", new[] { 12.5, 20.0 })]
        [InlineData(true, "全体:月別電力使用量(単位: kWh)", new[] { 20.0 })]
        public void ChartWindowChartsNodeOnLoad(bool byYear, string title, double[] charted)
        {
            var root = new TestGroup("全体", Last);
            root.Data[new DateTime(2021, 6, 1)] = 20m;
            new TestUnit("ライン1", root).Data[new DateTime(2021, 6, 1)] = 12.5m;
            using (var window = new ChartWindow())
            {
                window.DataModel = new EnergyMonthlyDataItem(root);
                window.Node = root;
                window.IsByYear = byYear;
                Assert.Equal("月別電力使用量", window.Title);
                window.Show();
                Assert.Equal(title, window.Title);
                var chart = Program.Get<C1.Win.C1Chart.C1Chart>(window, "c1Chart1");
                var values = chart.ChartGroups[0].ChartData.SeriesList.Cast<C1.Win.C1Chart.ChartDataSeries>()
                    .SelectMany(series => Enumerable.Range(0, series.Y.Length).Select(i => Convert.ToDouble(series.Y[i])));
                Assert.Equal(charted, values.Where(v => !double.IsNaN(v)));
            }
        }

        class DropGrid : EMGrid
        {
            public void Drop(EMNodeBase node, int row)
            {
                var r = GetCellRect(row, 0);
                var p = PointToScreen(new System.Drawing.Point(r.X + r.Width / 2, r.Y + r.Height / 2));
                OnDragDrop(new DragEventArgs(new DataObject(node), 0, p.X, p.Y, DragDropEffects.Move, DragDropEffects.Move));
            }
        }

        // J4: a node dropped on a group moves into it; not onto a unit, its own group or its own descendant.
        [Fact]
        public void DropMovesNodeIntoGroup()
        {
            var root = new TestGroup("全体", Last);
            var g1 = new TestGroup("工場", root);
            var g2 = new TestGroup("棟", g1);
            var u1 = new TestUnit("ライン1", root);
            var u2 = new TestUnit("事務所", root);
            using (var grid = new DropGrid { Size = new System.Drawing.Size(600, 300), DragEnabled = true })
            {
                grid.CreateControl();
                grid.SetModel(new EnergyMonthlyDataItem(root));
                Assert.Equal("全体/0 工場/1 棟/2 ライン1/1 事務所/1", Tree(grid));
                grid.Drop(u2, 4);
                grid.Drop(g1, 3);
                grid.Drop(g1, 1);
                Assert.Equal("全体/0 工場/1 棟/2 ライン1/1 事務所/1", Tree(grid));
                grid.Drop(u2, 3);
                Assert.Equal("全体/0 工場/1 棟/2 事務所/3 ライン1/1", Tree(grid));
            }
        }

        class DropDownService : IServiceProvider, IWindowsFormsEditorService
        {
            public Action<Control> User;
            public object GetService(Type t) { return t == typeof(IWindowsFormsEditorService) ? this : null; }
            public void DropDownControl(Control c) { User(c); }
            public void CloseDropDown() { }
            public DialogResult ShowDialog(Form f) { return DialogResult.Cancel; }
        }

        // J6: the holiday drop-down loads the month's weekend code and days and writes the edits back.
        [Fact]
        public void HolidayEditorEditsConfig()
        {
            var config = new HolidayConfig { YearMonth = new DateTime(2021, 2, 1) };
            config[0] = 1;
            config[1] = 11;
            var service = new DropDownService();
            service.User = c =>
            {
                var box = (HolidayControl)c;
                Assert.Equal(1, box.dataGet(0));
                Assert.Equal(11, box.dataGet(1));
                c.Controls.OfType<ComboBox>().Single().SelectedIndex = 3;
                c.Controls.OfType<NumericUpDown>().ElementAt(1).Value = 23;
            };
            var result = (HolidayConfig)new HolidayConfigEditor().EditValue(null, service, config);
            Assert.Equal("土日,11,23", result.ToString());
        }

        // J6: the time-zone drop-down edits a copy, kept only after OK; each opening starts unanswered.
        [Theory]
        [InlineData("OK", 13)]
        [InlineData("キャンセル", 12)]
        [InlineData(null, 12)]
        public void TimeZoneEditorKeepsEditOnlyOnOk(string button, int endHour)
        {
            var editor = new TimeZoneConfigEditor();
            var config = new TimeZoneConfig();
            config[0].StartHour = 8;
            config[0].EndHour = 12;
            var service = new DropDownService();
            service.User = c => c.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            editor.EditValue(null, service, config.Clone());

            service.User = c =>
            {
                var hours = c.Controls.OfType<NumericUpDown>().ToArray();
                Assert.Equal(8, hours[0].Value);
                hours[1].Value = 13;
                if (button != null)
                {
                    c.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
                }
            };
            var result = (TimeZoneConfig)editor.EditValue(null, service, config);
            Assert.Equal(endHour, result[0].EndHour);
            Assert.Equal(12, config[0].EndHour);
        }
    }
}
