/*
 * Builds grid rows, header rows and C1Chart series of energy figures for a node tree, over a time
 * window split into steps of a month, day, hour or half hour. A base model keeps the start time
 * and the chosen count item. Each step-size subclass says how to snap a start time to a window
 * start (NormalizeDateTime) and how to step forward (AddDateTime). Each leaf subclass supplies the
 * title through ToString and the node query behind GetData. Grid and chart code both normalize the
 * start, set the end GetDataCount steps later, fetch a Hashtable keyed by step time, then walk the
 * steps reading values.
 */
using System;
using System.Collections;

using TELRALOR.EMML.Node;
using TELRALOR.EMML.Controls;
using C1.Win.C1Chart;
using System.Windows.Forms;

namespace TELRALOR.EMML.Controls
{
    /// <summary>
    /// Shared base for the step-size models: the window starts at NormalizeDateTime(StartTime),
    /// spans GetDataCount steps of one AddDateTime unit each, and its data columns follow the fixed
    /// columns of the base grid model.
    /// </summary>
    public abstract class NodeDataModel : EMGridModel
    {
	    /// <summary>
	    /// Count item in effect; its Duration and GetDataCount decide how far back the default
	    /// window reaches and how many steps it spans. Each step-size subclass constructor sets it
	    /// to the first entry of _countItem.
	    /// </summary>
	    protected DataCountItem _selectedCount;
        /// <summary>
        /// Choices exposed through DataCountItems; each step-size subclass constructor fills it
        /// with five items built from 1 to 5.
        /// </summary>
        protected DataCountItem[] _countItem;
        /// <summary>
        /// Lets the first SelectedCount assignment through even when it passes the same instance
        /// the constructor already set.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// DateTime.MaxValue marks "no start chosen": every NormalizeDateTime override in this file
        /// checks for it and then derives the window from the root group's LastDataTime.
        /// </summary>
        private DateTime _startTime = DateTime.MaxValue;
	
	    #region Constructors
	
        public NodeDataModel(EMNodeBase rootGroup) : base(rootGroup)
        {
        }
	
	    #endregion Constructors
	
	    #region Functions

        /// <summary>
        /// Setting this back to DateTime.MaxValue makes the next NormalizeDateTime derive the
        /// window from LastDataTime again.
        /// </summary>
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// Returns values for the node between from and to, keyed by step DateTime (by
        /// DateTimeWithZone in the time-zone model); a missing key reads back as null from the
        /// Hashtable, which callers show as a gap.
        /// </summary>
        public abstract Hashtable GetData(EMNodeBase node, DateTime from, DateTime to);

        /// <summary>
        /// Monthly models narrow this to the year and daily models to year and month; hourly and
        /// half-hourly models keep this full day format.
        /// </summary>
        public virtual string EndTimeFormat
        {
            get { return "yyyy年M月d日"; }
        }

        /// <summary>
        /// Returns the subclass-built array itself through array covariance, so callers get the
        /// same instances that SelectedCount compares by reference.
        /// </summary>
        public object[] DataCountItems
        {
            get { return _countItem; }
        }

        public DataCountItem SelectedCount
        {
            get { return _selectedCount; }
            set
            {
                // Compares by reference, so a distinct count item with equal contents still
                // replaces the current one.
                if (!object.ReferenceEquals(this._selectedCount, value) || !initialized)
                {
                    this._selectedCount = value;
                    initialized = true;
                }
            }
        }

        /// <summary>
        /// True only in MonthlyDataItem and its subclasses.
        /// </summary>
        public virtual bool IsMonthly
        {
            get
            {
                return false;
            }
        }

        protected virtual string Format
        {
            get { return "#,#0.0"; }
        }

        public virtual bool IsChartAvailable
        {
            get { return true; }
        }

        public virtual bool IsEditable
        {
            get { return false; }
        }

        public virtual string HelpString
        {
            get { return "空欄:データなし"; }
        }

        /// <summary>
        /// Data columns equal GetDataCount for the raw start time plus four fixed columns; while
        /// StartTime is still MaxValue, the count item receives that marker rather than a
        /// normalized date.
        /// </summary>
        public override int GetColumnCount(EMNodeBase node)
        {
            return SelectedCount.GetDataCount(_startTime) + 4;
        }

        /// <summary>
        /// Appends one header cell per step after the fixed header cells, with integer keys
        /// continuing from ht.Count, so the fixed header must occupy keys 0 to Count-1. Example:
        /// with 4 fixed cells and three monthly steps from April, keys 4, 5 and 6 hold April, May
        /// and June.
        /// </summary>
        public override Hashtable GetHeaderData(int row)
        {
            Hashtable ht = GetFixedHeaderData(row);

            int ci = ht.Count;

            DateTime dt = NormalizeDateTime(_startTime);
            for (int c = 0; c < SelectedCount.GetDataCount(_startTime); c++)
            {
                ht[ci] = dt;
                dt = AddDateTime(dt, 1);
                ci++;
            }

            return ht;
        }

        /// <summary>
        /// Data cells come from GetData for the window, and fixed cells are copied over them
        /// afterwards, so on a key clash the fixed value wins.
        /// </summary>
        public override Hashtable GetRowData(EMNodeBase node)
        {            
            DateTime from = NormalizeDateTime(_startTime);
            // The end is a step count after the normalized start, so it moves with the step size:
            // three steps are three months in a monthly model and three hours in an hourly one.
            DateTime to = AddDateTime(from, SelectedCount.GetDataCount(_startTime));

            Hashtable dataHash = GetData(node, from, to);
            Hashtable fixedHash = GetFixedRowData(node);
            foreach (object key in fixedHash.Keys)
            {
                dataHash[key] = fixedHash[key];
            }
            return dataHash;
        }

        /// <summary>
        /// Always refuses edits, matching IsEditable returning false; making cells editable needs
        /// both overridden.
        /// </summary>
        public override bool SetData(EMNodeBase node, object key, object editor)
        {
            return false;
        }

        public virtual string Unit
        {
            get
            {
                return "単位: kWh";
            }
        }

        /// <summary>
        /// Monthly models override this to overlay year periods; the other step sizes leave the
        /// chart untouched.
        /// </summary>
        public virtual void AddChartDataByPeriod(C1Chart chart, EMNodeBase node)
        {
        }
        
        /// <summary>
        /// Grid columns taken by each step; the time-zone model returns 4.
        /// </summary>
        public virtual int ColumnPerDateTime
        {
            get { return 1; }
        }

        /// <summary>
        /// Adds one series per direct child first and the node itself last, all over the same
        /// window, then titles the chart with ToString and the unit.
        /// </summary>
        protected virtual void AddChartData(C1Chart chart, EMNodeBase node, bool monthly)
        {
            DateTime from = NormalizeDateTime(_startTime);
            DateTime to = AddDateTime(from, _selectedCount.GetDataCount(from));

            foreach (EMNodeBase child in node.Children)
            {
                AddChartSeries(chart, child, from, to, monthly);
            }
            AddChartSeries(chart, node, from, to, monthly);
            chart.Header.Text = this.ToString() + "(" + Unit + ")";
        }

        public abstract void AddChartData(C1Chart chart, EMNodeBase node);

        public abstract DateTime AddDateTime(DateTime dateTime, int unit);

        public abstract DateTime NormalizeDateTime(DateTime dateTime);

        /// <summary>
        /// Walks steps from from up to but not including to. Monthly charts use the step index as X
        /// so value labels can be placed later; other charts use the DateTime itself.
        /// </summary>
        protected void AddChartSeries(C1Chart chart, EMNodeBase node, DateTime from, DateTime to, bool monthly)
        {
            Hashtable dataHash = GetData(node, from, to);

            ChartDataSeries series = chart.ChartGroups[0].ChartData.SeriesList.AddNewSeries();
            series.LineStyle.Thickness = 2;

            DateTime dTime = from;

            int index = 0;

            for (; dTime < to; dTime = AddDateTime(dTime, 1))
            {
                if (monthly)
                {
                    series.X.Add(index);
                }
                else
                {
                    series.X.Add(dTime);
                }
                try
                {
                    // The Hashtable returns null for a missing key, so the as-cast yields null and
                    // ToDecimal throws; a value that does not convert throws too. Either way the
                    // catch records NaN and the point shows as a gap.
                    object obj = dataHash[dTime];

                    IConvertible conv = obj as IConvertible;

                    series.Y.Add(conv.ToDecimal(Application.CurrentCulture.NumberFormat));
                }
                catch (Exception)
                {
                    // Keeps Y aligned with X: appends NaN when no Y value was added for this index
                    // yet, otherwise overwrites the slot. Example: at index 3 with three Y values
                    // so far, NaN becomes the fourth.
                    if (series.Y.Length <= index)
                        series.Y.Add(double.NaN);
                    else
                        series.Y[index] = double.NaN;

                }

                index++;
            }
            series.Label = node.Name;
        }
        #endregion Functions
    }

    /// <summary>
    /// Monthly step model: windows start at a month boundary derived from the end-month settings,
    /// steps are calendar months, and Duration counts years back from LastDataTime.
    /// </summary>
    public abstract class MonthlyDataItem : NodeDataModel
    {
        
        public MonthlyDataItem(EMNodeBase rootGroup) : base(rootGroup) 
        {
            // Five choices built from 1 to 5; the first is the default selection.
            _countItem = new DataCountItem[]
            {
                new MonthlyDataCountItem(1)
                , new MonthlyDataCountItem(2)
                , new MonthlyDataCountItem(3)
                , new MonthlyDataCountItem(4)
                , new MonthlyDataCountItem(5)
            };

            _selectedCount = _countItem[0];
        }

        public override string GetHeaderFormat(int row)
        {
            return "y";
        }

        /// <summary>
        /// Plots at integer X positions, then labels the axis every Duration positions, moving the
        /// label date by Duration months so each label matches its position. Example: Duration 2,
        /// MinX 0, window from April: labels at 0, 2, 4 read April, June, August.
        /// </summary>
        public override void AddChartData(C1Chart chart, EMNodeBase node)
        {
            DateTime from = NormalizeDateTime(StartTime);

            DateTime to = AddDateTime(from, _selectedCount.GetDataCount(from));
            
            AddChartData(chart, node, true);
            


            DateTime dTime = from;
            int duration = _selectedCount.Duration;

            for (int i = (int)chart.ChartGroups.Group0.ChartData.MinX;
                i <= chart.ChartGroups.Group0.ChartData.MaxX; i += duration)
            {
                chart.ChartArea.AxisX.ValueLabels.Add(i, dTime.ToString("y"));
                dTime = dTime.AddMonths(duration);
            }
            chart.ChartArea.AxisX.AnnoMethod = AnnotationMethodEnum.ValueLabels;
        }

        /// <summary>
        /// Overlays periods: one series per Duration period, each with X starting at 0, so the same
        /// month of different years lines up. dTime keeps advancing across periods, so period i
        /// reads the months right after period i-1.
        /// </summary>
        public override void AddChartDataByPeriod(C1Chart chart, EMNodeBase node)
        {
            DateTime from = NormalizeDateTime(StartTime);
            DateTime to = AddDateTime(from, _selectedCount.GetDataCount(from));

            Hashtable dataHash = GetData(node, from, to);


            DateTime dTime = from;
            for (int i = 0; i < _selectedCount.Duration; i++)
            {
                ChartDataSeries series = chart.ChartGroups[0].ChartData.SeriesList.AddNewSeries();
                // With AsThisYear true and EndMonth not 12, the label is the year after the
                // period's first month; otherwise it is that month's year. Example: a period
                // starting 2019-04 with EndMonth 3 and AsThisYear true is labeled 2020年.
                if ((_rootGroup.EndDaySettings.AsThisYear != true) || 12 == _rootGroup.EndDaySettings.EndMonth )
                {
                    series.Label = dTime.ToString("yyyy年");
                }
                else
                {
                    series.Label = dTime.AddYears(1).ToString("yyyy年");
                }


                for (int j = 0; j < _selectedCount.GetDataCountInPeriod(StartTime,i); j++)
                {
                    series.X.Add(j);
                    try
                    {

                        object obj = dataHash[dTime];

                        IConvertible conv = obj as IConvertible;

                        series.Y.Add(conv.ToDecimal(Application.CurrentCulture.NumberFormat));
                    }
                    catch (Exception)
                    {
                        if (series.Y.Length <= j)
                            series.Y.Add(double.NaN);
                        else
                            series.Y[j] = double.NaN;

                    }
                    dTime = AddDateTime(dTime, 1);
                }
            }

            dTime = from;
            // Labels twelve axis positions with month names starting at the window's first month,
            // since every period series begins at X 0 on that month.
            for (int i = 0; i < 12; i++)
            {
                chart.ChartArea.AxisX.ValueLabels.Add(i, dTime.ToString("M月"));
                dTime = dTime.AddMonths(1);
            }
            chart.ChartArea.AxisX.AnnoMethod = AnnotationMethodEnum.ValueLabels;
            chart.Header.Text = node.Name + ":" + this.ToString() + "(" + Unit + ")";
        }


        public override DateTime AddDateTime(DateTime dateTime, int unit)
        {
            return dateTime.AddMonths(unit);
        }

        /// <summary>
        /// Resolves the monthly window start. With no start chosen, it goes Duration years back
        /// from LastDataTime, shifts by a month according to the end-day setting, and moves to the
        /// first of the following month. With a chosen start, it uses the month after EndMonth in
        /// that year.
        /// </summary>
        public override DateTime NormalizeDateTime(DateTime dateTime)
        {
            int lastDay;
            DateTime dTime;

            EndDaySettings endDaySetting = RootNode.EndDaySettings;
            lastDay = _rootGroup.LastDataTime.Day;

            if (dateTime == DateTime.MaxValue)
            {

                if (endDaySetting != null)
                {
                    // End day set, before the last data day, and AsThisMonth true: one month
                    // later. Example: LastDataTime 2020-03-25, EndDay 20, Duration 1 gives
                    // 2019-04-25, which becomes 2019-05-01 below.
                    if (endDaySetting.EndDay != 0 && endDaySetting.EndDay < lastDay && endDaySetting.AsThisMonth == true)
                    {
                        dTime = _rootGroup.LastDataTime;                        
                        dTime = dTime.AddYears(-_selectedCount.Duration);
                        dTime = dTime.AddMonths(1);
                    }
                    else
                        if (endDaySetting.EndDay >= lastDay && 0 != endDaySetting.EndDay && endDaySetting.AsThisMonth != true)
                        {
                            // End day set, on or after the last data day, and AsThisMonth not
                            // true: one month earlier. Example: LastDataTime 2020-03-10, EndDay
                            // 20, Duration 1 gives 2019-02-10, which becomes 2019-03-01 below.
                            dTime = _rootGroup.LastDataTime;
                            dTime = dTime.AddYears(-_selectedCount.Duration);
                            dTime = dTime.AddMonths(-1);
                        }
                        else
                        {
                            dTime = _rootGroup.LastDataTime;
                            dTime = dTime.AddYears(-_selectedCount.Duration);
                        }
                }
                else
                {
                    dTime = _rootGroup.LastDataTime;                    
                    dTime = dTime.AddYears(-_selectedCount.Duration);

                }
                // Truncates to the first of the month, then steps one month on. Example: no
                // settings, LastDataTime 2020-03-15, Duration 1: 2019-03-15, then 2019-03-01, then
                // 2019-04-01.
                dTime = new DateTime(dTime.Year, dTime.Month, 1);
                dTime = dTime.AddMonths(1);

            }
            else
            {   dTime = new DateTime(dateTime.Year, _rootGroup.EndDaySettings.EndMonth, 1);
                // The year starts the month after EndMonth. Example: year 2020 with EndMonth 3
                // gives 2020-04-01, or 2019-04-01 when AsThisYear is true.
                dTime = dTime.AddMonths(1);
                if (_rootGroup.EndDaySettings.AsThisYear == true)
                {
                    dTime = dTime.AddYears(-1);
                }
            }

            return dTime;
        }

        public override bool IsMonthly
        {
            get
            {
                return true;
            }
        }
        public override string EndTimeFormat
        {
            get { return "yyyy年"; }
        }

    }

    /// <summary>
    /// Daily step model: steps are days, Duration counts months back from LastDataTime, and a
    /// chosen start begins after the configured end day.
    /// </summary>
    public abstract class DailyDataItem : NodeDataModel
    {
        public DailyDataItem(EMNodeBase rootGroup) : base(rootGroup) 
        {
            _countItem = new DataCountItem[]
            {
                new DailyDataCountItem(1)
                , new DailyDataCountItem(2)
                , new DailyDataCountItem(3)
                , new DailyDataCountItem(4)
                , new DailyDataCountItem(5)
            };

            _selectedCount = _countItem[0];

        }

        public override string GetHeaderFormat(int row)
        {
            return "d";
        }

        /// <summary>
        /// Same order as the base overload: children first, then the node, over one shared window.
        /// </summary>
        protected override void AddChartData(C1Chart chart, EMNodeBase node, bool monthly)
        {
            DateTime from = NormalizeDateTime(StartTime);
            DateTime to = AddDateTime(from, _selectedCount.GetDataCount(from));

            foreach (EMNodeBase child in node.Children)
            {
                AddChartSeries(chart, child, from, to, monthly);
            }
            AddChartSeries(chart, node, from, to, monthly);
            chart.Header.Text = this.ToString() + "(" + Unit + ")";
        }

        /// <summary>
        /// Daily charts use DateTime X values, so the axis is annotated as custom dates instead of
        /// value labels.
        /// </summary>
        public override void AddChartData(C1Chart chart, EMNodeBase node)
        {
            AddChartData(chart, node, false);
            chart.ChartArea.AxisX.AnnoFormat = FormatEnum.DateCustom;
        }

        /// <summary>
        /// Unlike the base, the count item receives the normalized start rather than the MaxValue
        /// marker.
        /// </summary>
        public override int GetColumnCount(EMNodeBase node)
        {
            DateTime dt = NormalizeDateTime(StartTime);
            
            return SelectedCount.GetDataCount(dt) + 4;
        }

        /// <summary>
        /// Writes GetColumnCount(null) consecutive days after the fixed cells, starting at the
        /// normalized start, with integer keys continuing from ht.Count as in the base.
        /// </summary>
        public override Hashtable GetHeaderData(int row)
        {
            Hashtable ht = GetFixedHeaderData(row);
            DateTime dt = NormalizeDateTime(StartTime);

            int columns = GetColumnCount(null);
            int ci = ht.Count;

            for (int c = 0; c < columns; c++)
            {
                ht[ci] = dt;
                dt = AddDateTime(dt, 1);
                ci++;
            }

            return ht;
        }

        public override Hashtable GetRowData(EMNodeBase node)
        {
            DateTime from = NormalizeDateTime(StartTime);
            // The upper bound is Duration months after the start instead of a step count, so it
            // spans whole months whatever their length.
            DateTime to = from.AddMonths(SelectedCount.Duration);

            Hashtable dataHash = GetData(node,from, to);
            Hashtable fixedHash = GetFixedRowData(node);
            foreach (object key in fixedHash.Keys)
            {
                dataHash[key] = fixedHash[key];
            }
            return dataHash;
        }

        public override DateTime AddDateTime(DateTime dateTime, int unit)
        {
            return dateTime.AddDays(unit);
        }

        public override DateTime NormalizeDateTime(DateTime dateTime)
        {
            DateTime dTime;
            if (dateTime == DateTime.MaxValue)
            {
                // Goes Duration months back from LastDataTime, one day on, and drops the time of
                // day. Example: 2020-03-15 10:00 with Duration 1 gives 2020-02-15 10:00, then
                // 2020-02-16 10:00, then 2020-02-16.
                dTime = _rootGroup.LastDataTime.AddMonths(-_selectedCount.Duration);
                
                dTime = dTime.AddDays(1);
                dTime = new DateTime(dTime.Year, dTime.Month, dTime.Day);



            }
            else
            {
                
                int endDay = RootNode.EndDaySettings.EndDay;
                // No end day with AsThisMonth true means calendar months: the window starts on the
                // first of the chosen month.
                if (endDay == 0 && RootNode.EndDaySettings.AsThisMonth == true)
                {
                    dTime = new DateTime(dateTime.Year, dateTime.Month, 1);
                }
                else
                {
                    // The period starts the day after the closing day; a closing day past the end
                    // of the month is taken as the last day of that month.
                    dTime = new DateTime(dateTime.Year, dateTime.Month, 1);

                    // With AsThisMonth true, the end day is counted in the previous month.
                    // Example: chosen March 2020 with end day 20 gives 2020-03-21 when false and
                    // 2020-02-21 when true; with end day 31 and true, February 2020 clamps it to
                    // 29, giving 2020-03-01.
                    if (RootNode.EndDaySettings.AsThisMonth == true)
                    {
                        dTime = dTime.AddMonths(-1);
                    }
                    dTime = dTime.AddDays(Math.Min(endDay, DateTime.DaysInMonth(dTime.Year, dTime.Month)));
                }
            }

            return dTime;
        }
        public override string EndTimeFormat
        {
            get { return "yyyy年M月"; }
        }

    }


    /// <summary>
    /// Hourly step model: steps are hours, Duration counts days back, and the grid has two header
    /// rows, the date above the hour.
    /// </summary>
    public abstract class HourlyDataItem : NodeDataModel
    {
        public HourlyDataItem(EMNodeBase rootGroup) : base(rootGroup) 
        {
            _countItem = new DataCountItem[]
            {
                new HourlyDataCountItem(1)
                , new HourlyDataCountItem(2)
                , new HourlyDataCountItem(3)
                , new HourlyDataCountItem(4)
                , new HourlyDataCountItem(5)
            };

            _selectedCount = _countItem[0];
        }

        public override int FixedRowCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Row 0 keeps only the date part of each DateTime cell and row 1 keeps the full hour;
        /// fixed cells that are not DateTime stay as they are. Reading by i assumes integer keys 0
        /// to Count-1.
        /// </summary>
        public override Hashtable GetHeaderData(int row)
        {
            Hashtable ht = base.GetHeaderData(row);

            if (row == 0)
            {
                for (int i = 0; i < ht.Count; i++)
                {
                    if (ht[i] is DateTime)
                    {
                        DateTime val = (DateTime)ht[i];
                        ht[i] = val.Date;
                    }
                }
            }
            return ht;
        }
        public override string GetHeaderFormat(int row)
        {
            if (row == 0)
            {
                return "d";
            }
            else
            {
                return "t";
            }
        }

        public override void AddChartData(C1Chart chart, EMNodeBase node)
        {
            AddChartData(chart, node, false);
            chart.ChartArea.AxisX.AnnoFormat = FormatEnum.TimeCustom;
        }

        public override DateTime AddDateTime(DateTime dateTime, int unit)
        {
            return dateTime.AddHours(unit);
        }

        /// <summary>
        /// With no start chosen, it goes Duration days back from LastDataTime, truncates to the
        /// hour and steps one hour on. Example: 2020-03-15 10:40 with Duration 2 gives 2020-03-13
        /// 10:00, then 11:00. A chosen start begins at its midnight.
        /// </summary>
        public override DateTime NormalizeDateTime(DateTime dateTime)
        {
            DateTime dTime;
            if (dateTime == DateTime.MaxValue)
            {
                dTime = _rootGroup.LastDataTime.AddDays(-_selectedCount.Duration);
                dTime = new DateTime(dTime.Year, dTime.Month, dTime.Day, dTime.Hour, 0, 0);
                dTime = dTime.AddHours(1);
            }
            else
            {
                dTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0);
            }

            return dTime;
        }
    }
	/// <summary>
	/// Half-hour step model built like the hourly one: AddDateTime moves unit times thirty minutes,
	/// and Duration counts days back.
	/// </summary>
	public abstract class HalfHourlyDataItem : NodeDataModel
	{
		public HalfHourlyDataItem(EMNodeBase rootGroup) : base(rootGroup) 
		{
			_countItem = new DataCountItem[]
				{
					new HalfHourlyDataCountItem(1)
					, new HalfHourlyDataCountItem(2)
					, new HalfHourlyDataCountItem(3)
					, new HalfHourlyDataCountItem(4)
					, new HalfHourlyDataCountItem(5)
				};

			_selectedCount = _countItem[0];
		}

		public override int FixedRowCount
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// As in the hourly model, row 0 reduces each DateTime cell to its date, and row 1 keeps
		/// the half-hour time.
		/// </summary>
		public override Hashtable GetHeaderData(int row)
		{
			Hashtable ht = base.GetHeaderData(row);

			if (row == 0)
			{
				for (int i = 0; i < ht.Count; i++)
				{
					if (ht[i] is DateTime)
					{
						DateTime val = (DateTime)ht[i];
						ht[i] = val.Date;
					}
				}
			}
			return ht;
		}
		public override string GetHeaderFormat(int row)
		{
			if (row == 0)
			{
				return "d";
			}
			else
			{
				return "t";
			}
		}

		public override void AddChartData(C1Chart chart, EMNodeBase node)
		{
			AddChartData(chart, node, false);
			chart.ChartArea.AxisX.AnnoFormat = FormatEnum.TimeCustom;
		}

		public override DateTime AddDateTime(DateTime dateTime, int unit)
		{
			return dateTime.AddMinutes(unit * 30);
		}

		public override DateTime NormalizeDateTime(DateTime dateTime)
		{
            DateTime dTime;
			if (dateTime == DateTime.MaxValue)
			{
				dTime = _rootGroup.LastDataTime.AddDays(-_selectedCount.Duration);
				// Rounds down to :00 or :30, then steps one half hour on. Example: 10:40 becomes
				// 10:30, then 11:00; 10:10 becomes 10:00, then 10:30.
				dTime = new DateTime(dTime.Year, dTime.Month,dTime.Day,dTime.Hour, dTime.Minute>=30?30:0,0);
				dTime = dTime.AddMinutes(30);
			}
			else
			{
				dTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0);
			}

			return dTime;
		}
	}

    #region Integrality
    /// <summary>
    /// Monthly model over node.GetIntegralityMonthlyData; only its default window start differs
    /// from MonthlyDataItem.
    /// </summary>
    public class IntegralityMonthlyDataItem : MonthlyDataItem
    {
        public IntegralityMonthlyDataItem(EMNodeBase rootGroup) : base(rootGroup) { }

        public override string ToString()
        {
            return "月別積算電力量";
        }

        public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
        {
            return node.GetIntegralityMonthlyData(from, to);
        }

        /// <summary>
        /// Default start: Duration years back from LastDataTime, to the first of that month, then
        /// one month on, with no end-day shift. Example: 2020-03-15 with Duration 1 gives
        /// 2019-04-01. A chosen start follows the same EndMonth rule as the base.
        /// </summary>
        public override DateTime NormalizeDateTime(DateTime dateTime)
        {
            EndDaySettings endDaySetting = RootNode.EndDaySettings;
            int lastDay = _rootGroup.LastDataTime.Day;
            DateTime dTime;
            if (dateTime == DateTime.MaxValue)
            {
                dTime = _rootGroup.LastDataTime.AddYears(-_selectedCount.Duration);
                dTime = new DateTime(dTime.Year, dTime.Month, 1);
                dTime = dTime.AddMonths(1);
            }
            else
            {
                dTime = new DateTime(dateTime.Year, _rootGroup.EndDaySettings.EndMonth, 1);
                dTime = dTime.AddMonths(1);
                if (_rootGroup.EndDaySettings.AsThisYear == true)
                {
                    dTime = dTime.AddYears(-1);
                }
            }
            return dTime;
        }
    }
    #endregion Integrality

    #region Energy
    /// <summary>
    /// Monthly model over node.GetEnergyMonthlyData; as in every model below, ToString is the title
    /// used in chart headers.
    /// </summary>
    public class EnergyMonthlyDataItem : MonthlyDataItem
    {
        public EnergyMonthlyDataItem(EMNodeBase rootGroup) : base(rootGroup) { }

        public override string ToString()
        {
            return "月別電力使用量";
        }

        public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
        {
            return node.GetEnergyMonthlyData(from, to);
        }
    }

    public class EnergyAverageByDaysDataItem : MonthlyDataItem
    {
        public EnergyAverageByDaysDataItem(EMNodeBase rootGroup) : base(rootGroup) { }

        public override string ToString()
        {
            return "月別日平均電力使用量";
        }

        public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
        {
            return node.GetEnergyAverageByDaysData(from, to);
        }
    }

    public class EnergyAverageByWorkdaysDataItem : MonthlyDataItem
    {
        public EnergyAverageByWorkdaysDataItem(EMNodeBase rootGroup) : base(rootGroup) { }

        public override string ToString()
        {
            return "月別稼動日平均電力使用量";
        }

        public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
        {
            return node.GetEnergyAverageByWorkdaysData(from, to);
        }

        /// <summary>
        /// Appends a second legend entry to the base help text.
        /// </summary>
        public override string HelpString
        {
            get
            {
                return base.HelpString + ", ----:稼働日設定なし";
            }
        }

    }

    public class EnergyLastYearRatioDataItem : MonthlyDataItem
    {
        public EnergyLastYearRatioDataItem(EMNodeBase rootGroup) : base(rootGroup) { }

        public override string ToString()
        {
            return "前年同月比";
        }

        public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
        {
            return node.GetEnergyLastYearRatioData(from, to);
        }

        /// <summary>
        /// A percent unit, which AddChartData also puts into the chart header.
        /// </summary>
        public override string Unit
        {
            get
            {
                return "単位: %";
            }
        }
    }

    public class EnergyDailyDataItem : DailyDataItem
    {
        public EnergyDailyDataItem(EMNodeBase rootGroup) : base(rootGroup) { }

        public override string ToString()
        {
            return "日別電力使用量";
        }

        public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
        {
            return node.GetEnergyDailyData(from, to);
        }
    }

    public class EnergyHourlyDataItem : HourlyDataItem
    {
        public EnergyHourlyDataItem(EMNodeBase rootGroup) : base(rootGroup) { }

        public override string ToString()
        {
            return "時間別電力使用量";
        }
        
        public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
        {
            return node.GetEnergyHourlyData(from, to);
        }
    }

	public class EnergyHalfHourlyDataItem : HalfHourlyDataItem
	{
		public EnergyHalfHourlyDataItem(EMNodeBase rootGroup) : base(rootGroup) { }

		public override string ToString()
		{
			return "30分別電力使用量";
		}

		public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
		{
			return node.GetEnergyHalfHourlyData(from, to);
		}
	}

    /// <summary>
    /// Monthly model with four zone values per month: each month takes four grid columns and four
    /// chart series per node, looked up by DateTimeWithZone keys.
    /// </summary>
    public class EnergyMonthlyTimeZoneDataItem : MonthlyDataItem
    {
        public EnergyMonthlyTimeZoneDataItem(EMNodeBase rootGroup) : base(rootGroup) { }
        public override string ToString()
        {
            return "月別時間帯電力使用量";
        }

        public override int FixedRowCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Four zone columns per month plus the four fixed columns. Example: 12 months give 52
        /// columns.
        /// </summary>
        public override int GetColumnCount(EMNodeBase node)
        {
            return 4 * SelectedCount.GetDataCount(StartTime) + 4;
        }

        /// <summary>
        /// Row 0 repeats each month four times and row 1 pairs it with zones 0 to 3, so both header
        /// rows line up over the four zone columns of each month.
        /// </summary>
        public override Hashtable GetHeaderData(int row)
        {
            Hashtable ht = GetFixedHeaderData(row);

            int ci = ht.Count;
            DateTime dt = NormalizeDateTime(StartTime);

            for (int c = 0; c < SelectedCount.GetDataCount(StartTime); c++)
            {
                for (int r = 0; r < 4; r++)
                {
                    if (row == 0)
                    {
                        ht[ci++] = dt;
                    }
                    else
                    {
                        ht[ci++] = new DateTimeWithZone(dt, (DateTimeWithZone.Zone)r);
                    }
                }
                dt = AddDateTime(dt, 1);
            }

            return ht;
        }

        public override string GetHeaderFormat(int row)
        {
            if (row == 0)
                return "y";
            else
                return "tz";
        }

        public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
        {
            return node.GetEnergyMonthlyTimeZoneData(from, to);
        }
        /// <summary>
        /// Uses the four-argument AddChartSeries below, so each node yields four zone series; axis
        /// labels follow the same every-Duration rule as MonthlyDataItem.
        /// </summary>
        public override void AddChartData(C1Chart chart, EMNodeBase node)
        {
            DateTime from = NormalizeDateTime(StartTime);
            DateTime to = AddDateTime(from, _selectedCount.GetDataCount(from));

            foreach (EMNodeBase child in node.Children)
            {
                AddChartSeries(chart, child, from, to);
            }
            AddChartSeries(chart, node, from, to);
            chart.Header.Text = this.ToString() + "(" + Unit + ")";
            {
                DateTime dTime = from;
                {
                    for (int i = (int)chart.ChartGroups.Group0.ChartData.MinX; i <= chart.ChartGroups.Group0.ChartData.MaxX; i += SelectedCount.Duration)
                    {
                        chart.ChartArea.AxisX.ValueLabels.Add(i, dTime.ToString("y"));
                        dTime = dTime.AddMonths(SelectedCount.Duration);
                    }
                    chart.ChartArea.AxisX.AnnoMethod = AnnotationMethodEnum.ValueLabels;
                }
            }
        }

        /// <summary>
        /// Creates four series per node for zone indexes 0 to 3, each labeled with the node name
        /// and zone name. A lookup hits only when a key from GetData compares equal to the
        /// DateTimeWithZone built here; a null value plots as NaN, and any other value is added to
        /// Y as is.
        /// </summary>
        protected void AddChartSeries(C1Chart chart, EMNodeBase node, DateTime from, DateTime to)
        {
            Hashtable dataHash = GetData(node, from, to);

            ChartDataSeries[] series = new ChartDataSeries[4];
            for (int i = 0; i < series.Length; i++)
            {
                series[i] = chart.ChartGroups[0].ChartData.SeriesList.AddNewSeries();
                series[i].Label = node.Name + ":" + DateTimeWithZone.ZoneString((DateTimeWithZone.Zone)i);
            }

            DateTime dTime = from;
            int index = 0;
            for (; dTime < to; dTime = AddDateTime(dTime, 1))
            {
                for (int i = 0; i < series.Length; i++)
                {
                    DateTimeWithZone dTimeWithZone = new DateTimeWithZone(dTime, (DateTimeWithZone.Zone)i);

                    series[i].X.Add(index);
                    try
                    {
                        object obj = dataHash[dTimeWithZone];
                        if (obj != null)
                            series[i].Y.Add(obj);
                        else
                            series[i].Y.Add(double.NaN);
                    }
                    catch (Exception)
                    {
                    }
                }

                index++;
            }
        }
        /// <summary>
        /// For each period, four zone series labeled with zone and year, each with X starting at 0,
        /// so the same month of each year lines up per zone.
        /// </summary>
        public override void AddChartDataByPeriod(C1Chart chart, EMNodeBase node)
        {
            DateTime from = NormalizeDateTime(StartTime);
            DateTime to = AddDateTime(from, _selectedCount.GetDataCount(from));

            Hashtable dataHash = GetData(node, from, to);


            DateTime dTime = from;
            for (int i = 0; i < _selectedCount.Duration; i++)
            {
                ChartDataSeries[] series = new ChartDataSeries[4];
                for (int j = 0; j < series.Length; j++)
                {
                    series[j] = chart.ChartGroups[0].ChartData.SeriesList.AddNewSeries();
                    series[j].Label = node.Name + ":" + DateTimeWithZone.ZoneString((DateTimeWithZone.Zone)j) + ":";
                    if ((_rootGroup.EndDaySettings.AsThisYear != true) || 12 == _rootGroup.EndDaySettings.EndMonth)
                    {
                        series[j].Label += dTime.ToString("yyyy年");
                    }
                    else
                    {
                        series[j].Label += dTime.AddYears(1).ToString("yyyy年");
                    }

                }

                for (int j = 0; j < _selectedCount.GetDataCountInPeriod(StartTime, i); j++)
                {
                    for (int k = 0; k < series.Length; k++)
                    {
                        series[k].X.Add(j);

                        DateTimeWithZone dTimeWithZone = new DateTimeWithZone(dTime, (DateTimeWithZone.Zone)k);
                        try
                        {

                            object obj = dataHash[dTimeWithZone];

                            if (obj != null)
                                series[k].Y.Add(obj);
                            else
                                series[k].Y.Add(double.NaN);
                        }
                        catch (Exception)
                        {
                            // Keeps each zone's Y aligned with its X at position j, appending NaN
                            // or overwriting as in the single-series version.
                            if (series[k].Y.Length <= j)
                                series[k].Y.Add(double.NaN);
                            else
                                series[k].Y[j] = double.NaN;

                        }
                    }
                    dTime = AddDateTime(dTime, 1);
                }
            }

            dTime = from;
            for (int i = 0; i < 12; i++)
            {
                chart.ChartArea.AxisX.ValueLabels.Add(i, dTime.ToString("M月"));
                dTime = dTime.AddMonths(1);
            }
            chart.ChartArea.AxisX.AnnoMethod = AnnotationMethodEnum.ValueLabels;
            chart.Header.Text = node.Name + ":" + this.ToString() + "(" + Unit + ")";
        }

        /// <summary>
        /// Each month spans four grid columns, one per zone.
        /// </summary>
        public override int ColumnPerDateTime
        {
            get { return 4; }
        }
    }
    #endregion Energy

}
