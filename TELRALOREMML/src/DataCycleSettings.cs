using System;

namespace TELRALOR.EMML
{
	/// <summary>
	/// AbstractDataCycleSettings の概要の説明です。
	/// </summary>

	[System.Xml.Serialization.XmlInclude(typeof(DailyDataCycleSettings))]
	[System.Xml.Serialization.XmlInclude(typeof(WeeklyDataCycleSettings))]
	[System.Xml.Serialization.XmlInclude(typeof(HourlyDataCycleSettings))]
	[System.Xml.Serialization.XmlInclude(typeof(HalfDailyDataCycleSettings))]
	[System.Xml.Serialization.XmlInclude(typeof(MinutelyDataCycleSettings))]
	[System.Xml.Serialization.XmlInclude(typeof(MonthlyDataCycleSettings))]
	[System.Xml.Serialization.XmlInclude(typeof(TwoWeeklyDataCycleSettings))]
	[Serializable]
	public abstract class AbstractDataCycleSettings
	{
		/// <summary>
		/// Every field is public through a property and not marked XmlIgnore, so all five are
		/// written to and read back from the XML settings; renaming a property changes the stored
		/// format.
		/// </summary>
		private int _duration = 0;
		private int _hour = 0;
		private int _weekday = 0;
		private int _day = 1;
		/// <summary>
		/// Default for schedules that have no fixed start; only the two-week cycle reads it as its
		/// anchor date.
		/// </summary>
		private DateTime _date = DateTime.Now;

		public AbstractDataCycleSettings()
		{
		}

		public AbstractDataCycleSettings(int duration)
		{
			_duration = duration;
		}

		/// <summary>
		/// 時 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public abstract bool IsHourEditable
		{
			get;
		}

		/// <summary>
		/// 曜日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public abstract bool IsWeekDayEditable
		{
			get;
		}

		/// <summary>
		/// 日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public abstract bool IsDayEditable
		{
			get;
		}

		/// <summary>
		/// 日付 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public abstract bool IsDateEditable
		{
			get;
		}

		/// <summary>
		/// 周期
		/// </summary>
		/// <seealso cref="Hour"/>
		public int Duration
		{
			get
			{
				return _duration;
			}
			set
			{
				_duration = value;
			}
		}

		/// <summary>
		/// 時
		/// </summary>
		public int Hour
		{
			get
			{
				return _hour;
			}
			set
			{
				_hour = value;
			}
		}

		/// <summary>
		/// 曜日
		/// </summary>
		/// <seealso cref="Day"/>
		public int WeekDay
		{
			get
			{
				return _weekday;
			}
			set
			{
				_weekday = value;
			}
		}
		
		/// <summary>
		/// 日
		/// </summary>
		/// <seealso cref="WeekDay"/>
		public int Day
		{
			get
			{
				return _day;
			}
			set
			{
				_day = value;
			}
		}
		
		/// <summary>
		/// 日付
		/// </summary>
		public DateTime Date
		{
			get
			{
				return _date;
			}
			set
			{
				_date = value;
			}
		}

		/// <summary>
		/// 次回実行日時を返します
		/// </summary>
		/// <param name="dateTime">基準日時</param>
		/// <returns></returns>
		public abstract DateTime GetNextDateTime(DateTime dateTime);
	}

	/// <summary>
	/// D-call専用の分単位データ周期設定
	/// </summary>
	[Serializable]
	public class MinutelyDataCycleSettings : AbstractDataCycleSettings
	{
		public MinutelyDataCycleSettings()
		{
		}

		public MinutelyDataCycleSettings(int duration) : base (duration)
		{
		}

		/// <summary>
		/// 時 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsHourEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 曜日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsWeekDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日付 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDateEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 次回実行日時を返します
		/// </summary>
		/// <param name="dateTime">基準日時</param>
		/// <returns></returns>
		public override DateTime GetNextDateTime(DateTime dateTime)
		{
			// Step forward one period, then truncate the minute down to a multiple of Duration.
			// With Duration 15 and 10:07 in, 10:22 becomes 10:15. A Duration of zero throws
			// DivideByZeroException.
			DateTime nextDateTime = dateTime.AddMinutes(Duration);

			nextDateTime = new DateTime(
				nextDateTime.Year,
				nextDateTime.Month,
				nextDateTime.Day,
				nextDateTime.Hour,
				nextDateTime.Minute / Duration * Duration,
				0
				);

			return nextDateTime;
		}

		/// <summary>
		/// 文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("{0}分", this.Duration);
		}
	}

	/// <summary>
	/// D-call 専用の時間単位のデータ周期設定
	/// </summary>
	[Serializable]
	public class HourlyDataCycleSettings : AbstractDataCycleSettings
	{
		public HourlyDataCycleSettings()
		{
		}

		public HourlyDataCycleSettings(int duration) : base (duration)
		{
		}

		/// <summary>
		/// 時 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsHourEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 曜日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsWeekDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日付 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDateEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 次回実行日時を返します
		/// </summary>
		/// <param name="dateTime">基準日時</param>
		/// <returns></returns>
		public override DateTime GetNextDateTime(DateTime dateTime)
		{
			// Same approach in hours: with Duration 6 and 13:40 in, 19:40 becomes 18:00. The grid
			// restarts at midnight each day.
			DateTime nextDateTime = dateTime.AddHours(Duration);

			nextDateTime = new DateTime(
				nextDateTime.Year,
				nextDateTime.Month,
				nextDateTime.Day,
				nextDateTime.Hour / Duration * Duration,
				0,
				0
				);

			return nextDateTime;
		}

		/// <summary>
		/// 文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("{0}時間", this.Duration);
		}
	}

	/// <summary>
	/// D-call 専用の半日単位(12時間)のデータ周期設定
	/// </summary>
	[Serializable]
	public class HalfDailyDataCycleSettings : AbstractDataCycleSettings
	{
		public HalfDailyDataCycleSettings() : base (1)
		{
		}

		/// <summary>
		/// 時 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsHourEditable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 曜日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsWeekDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日付 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDateEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 次回実行日時を返します
		/// </summary>
		/// <param name="dateTime">基準日時</param>
		/// <returns></returns>
		public override DateTime GetNextDateTime(DateTime dateTime)
		{
			// Hour % 12 folds the chosen hour into the morning slot, so 15 and 3 both give 03:00
			// and 15:00. The loop then adds 12 hours until the result is not earlier than the
			// reference time, so the result can equal dateTime.
			DateTime nextDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, Hour % 12, 0, 0);

			for(;nextDateTime < dateTime; nextDateTime = nextDateTime.AddHours(12))
			{
			}

			return nextDateTime;
		}

		/// <summary>
		/// 文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "12時間";
		}
	}

	/// <summary>
	/// D-call 専用の日単位のデータ周期設定
	/// </summary>
	[Serializable]
	public class DailyDataCycleSettings : AbstractDataCycleSettings
	{
		public DailyDataCycleSettings()
		{
		}

		public DailyDataCycleSettings(int duration) : base (duration)
		{
		}

		/// <summary>
		/// 時 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsHourEditable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 曜日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsWeekDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日付 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDateEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 次回実行日時を返します
		/// </summary>
		/// <param name="dateTime">基準日時</param>
		/// <returns></returns>
		public override DateTime GetNextDateTime(DateTime dateTime)
		{
			// Days are grouped from day 1 of the month: with Duration 3 and day 8, (8-1)/3*3+1
			// gives day 7. Only one period is added when the slot has passed, and the grid
			// restarts each month.
			DateTime nextDateTime = new DateTime(dateTime.Year, dateTime.Month, (dateTime.Day - 1) / Duration * Duration + 1, Hour, 0, 0);

			// AddDays may carry the result into the next month, where the grid does not start from
			// day 1.
			if(nextDateTime < dateTime) nextDateTime = nextDateTime.AddDays(Duration);

			return nextDateTime;
		}

		/// <summary>
		/// 文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("{0}日", this.Duration);
		}
	}

	/// <summary>
	/// D-call 専用の週単位のデータ周期設定
	/// </summary>
	[Serializable]
	public class WeeklyDataCycleSettings : AbstractDataCycleSettings
	{
		public WeeklyDataCycleSettings()
		{
		}

		public WeeklyDataCycleSettings(int duration) : base (duration)
		{
		}

		/// <summary>
		/// 時 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsHourEditable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 曜日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsWeekDayEditable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日付 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDateEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 次回実行日時を返します
		/// </summary>
		/// <param name="dateTime">基準日時</param>
		/// <returns></returns>
		public override DateTime GetNextDateTime(DateTime dateTime)
		{
			// i is the number of days to the chosen weekday, in the range 1..2*Duration*7,
			// counting DayOfWeek from Sunday as 0. The first adjustment brings a later weekday in
			// the same week down to within one period.
			int i = Duration * 7 + WeekDay - (int)dateTime.DayOfWeek;
			// This compares the hour with dateTime; it is non-negative
			// only when the run hour comes after the reference hour.
			int j = Hour - (dateTime.TimeOfDay.Hours + 1);

			if(i > Duration * 7)
				i -= Duration * 7;

			// Same weekday as today: if the hour is still ahead, run today rather than a full
			// period later.
			if(i >= Duration * 7 && j >= 0)
				i -= Duration * 7;

			DateTime nextDateTime = dateTime.AddDays(i);
			nextDateTime = new DateTime(nextDateTime.Year, nextDateTime.Month, nextDateTime.Day, Hour, 0, 0);

			return nextDateTime;
		}

		/// <summary>
		/// 文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("{0}週間", this.Duration);
		}
	}

	/// <summary>
	/// D-call 専用の2週間に一度のデータ周期設定
	/// </summary>
	[Serializable]
	public class TwoWeeklyDataCycleSettings : AbstractDataCycleSettings
	{
		public TwoWeeklyDataCycleSettings() : base (1)
		{
		}

		/// <summary>
		/// 時 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsHourEditable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 曜日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsWeekDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日付 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDateEditable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 次回実行日時を返します
		/// </summary>
		/// <param name="dateTime">基準日時</param>
		/// <returns></returns>
		public override DateTime GetNextDateTime(DateTime dateTime)
		{
			// Anchored at Date, the 14-day grid has a fixed phase whatever the reference time. The
			// loop runs once per 14 days from Date, so an old Date costs many iterations.
			DateTime nextDateTime = this.Date;
			nextDateTime = new DateTime(nextDateTime.Year, nextDateTime.Month, nextDateTime.Day, Hour, 0, 0);
			
			for(;nextDateTime < dateTime; nextDateTime = nextDateTime.AddDays(14))
			{
			}

			return nextDateTime;
		}

		/// <summary>
		/// 文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "2週間";
		}
	}

	/// <summary>
	/// D-call 専用の月周期のデータ周期設定
	/// </summary>
	[Serializable]
	public class MonthlyDataCycleSettings : AbstractDataCycleSettings
	{
		public MonthlyDataCycleSettings()
		{
		}

		public MonthlyDataCycleSettings(int duration) : base (duration)
		{
		}

		/// <summary>
		/// 時 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsHourEditable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 曜日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsWeekDayEditable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 日 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDayEditable
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// 日付 を編集可能かどうか
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsDateEditable
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// 次回実行日時を返します
		/// </summary>
		/// <param name="dateTime">基準日時</param>
		/// <returns></returns>
		public override DateTime GetNextDateTime(DateTime dateTime)
		{
			// Months are grouped from January: with Duration 3 and May, (5-1)/3*3+1 gives April. A
			// Day past the month's length, such as 31 in April, falls on the month's last day.
			int month = (dateTime.Month - 1) / Duration * Duration + 1;
			DateTime nextDateTime = new DateTime(dateTime.Year, month, Math.Min(Day, DateTime.DaysInMonth(dateTime.Year, month)), Hour, 0, 0);

			if(nextDateTime < dateTime)
			{
				nextDateTime = nextDateTime.AddMonths(Duration);
				nextDateTime = new DateTime(nextDateTime.Year, nextDateTime.Month, Math.Min(Day, DateTime.DaysInMonth(nextDateTime.Year, nextDateTime.Month)), Hour, 0, 0);
			}
			
			return nextDateTime;
		}

		/// <summary>
		/// 文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("{0}ヶ月", this.Duration);
		}
	}
}
