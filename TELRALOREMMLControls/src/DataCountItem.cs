namespace TELRALOR.EMML.Controls
{
	using System;

	/// <summary>
	/// 期間単位の基底クラス
	/// </summary>
	public abstract class DataCountItem
	{
		/// <summary>
		/// 期間単位を取得する
		/// </summary>
		/// <param name="startDateTime">開始日時</param>
		/// <returns> 指定した期間単位のデータ数</returns>
		public abstract int GetDataCount(DateTime startDateTime);

		/// <summary>
		///  期間に対するデータ数を取得する
		///</summary>
		/// <param name="startDateTime">開始日時</param>
		/// <param name="period">期間</param>
		/// <returns>指定期間のデータ数</returns>
		public abstract int GetDataCountInPeriod(DateTime startDateTime, int period);

		/// <summary>
		/// 指定した日時にについて日時単位で時間を進めて返す
		///</summary>
		///<param name="dateTime">指定した日時</param>
		/// <param name="period">時間を足す日にち</param>
		/// <returns>指定した日時加算して返還して時間</returns>
		public abstract DateTime AddDateTime(DateTime dateTime, int period);

		/// <summary>
		/// 新しいインスタンス
		///</summary>
		/// <param name="text">内容を示す文字</param>
		/// <param name="duration">表示単位場合</param>
		public DataCountItem(string text, int duration)
		{
			// Duration is the number of display units chosen by the subclass: years, months or
			// days, or 1 for the current value.
			_duration = duration;
			_text = text;
		}

		/// <summary>
		/// 表示単位を取得します
		/// </summary>
		public int Duration
		{
			get { return _duration; }
		}

		/// <summary>
		/// 内容を示す文字列を取得します
		/// </summary>
		/// <returns>日時を文字列にしたデータ</returns>
		public override string ToString()
		{
			return _text;
		}

		private int _duration;
		private string _text;
	}

	/// <summary>
	/// 月データー年単位による期間単位
	/// </summary>
	public class MonthlyDataCountItem : DataCountItem
	{
		public MonthlyDataCountItem(int period)
			: base(string.Format("{0}年", period), period)
		{
		}

		///<summary>
		/// 表示単位年毎の月データー数を取得する
		///</summary>
		/// <param name="startDateTime">データ収集開始日時</param>
		/// <returns>表示単位年毎の月データー</returns>
		public override int GetDataCount(DateTime startDateTime)
		{
			// Ignores the start date because every year has 12 months. Example: a 3-year period
			// gives 36 points.
			return this.Duration * 12;
		}

		/// <summary>
		/// 表示単位期間月毎のデータ収集開始日時
		///</summary>
		/// <param name="startDateTime">開始日時</param>
		/// <param name="period">表示単位(年)</param>
		/// <returns>表示単位期間月毎の月データー</returns>
		public override int GetDataCountInPeriod(DateTime startDateTime, int period)
		{
			// Each year of a monthly display always has 12 points, whatever the start date or
			// index.
			return 12;
		}

		/// <summary>
		///指定した日時に年数を足して返します
		/// </summary>
		/// <param name="dateTime">指定した日時</param>
		/// <param name="period">表示単位(年)</param>
		public override DateTime AddDateTime(DateTime dateTime, int period)
		{
			return dateTime.AddYears(period);
		}
	}
	/// <summary>
	/// 日データー月単位にによる期間単位
	/// </summary>
	public class DailyDataCountItem : DataCountItem
	{
		public DailyDataCountItem(int period)
			: base(string.Format("{0}ヶ月", period), period)
		{
		}

		/// <summary>
		/// 表示単位月毎の開始日時から表示単位月にて日数を取得する
		///</summary>
		///<param name="startDateTime">データ収集開始日時</param>
		/// <returns>表示単位月毎の開始日時から表示単位月にて日数</returns>
		public override int GetDataCount(DateTime startDateTime)
		{
			int count = 0;
			DateTime dateTime = startDateTime;
			// Counts actual calendar days, one month at a time from the start. Example: a start in
			// January 2024 with a Duration of 2 gives 31 + 29 = 60.
			for (int i = 0; i < Duration; i++)
			{
				count += DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
				// AddMonths clamps to the end of a shorter month. That is harmless here because
				// only the year and month are read.
				dateTime = dateTime.AddMonths(1);
			}
			return count;
		}

		/// <summary>
		/// 指定期間の月の日数を取得する
		///</summary>
		/// <param name="startDateTime">開始日時</param>
		/// <param name="period">表示単位(月)</param>
		public override int GetDataCountInPeriod(DateTime startDateTime, int period)
		{
			// Returns the length of the period-th month after the start. Example: a start in
			// January with period 1 gives February's day count.
			DateTime dateTime = AddDateTime(startDateTime, period);
			return DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
		}

		/// <summary>
		///指定した日時に月数を足して返します
		/// </summary>
		///<param name="dateTime">指定した日時</param>
		/// <param name="period">表示単位(月)</param>
		public override DateTime AddDateTime(DateTime dateTime, int period)
		{
			return dateTime.AddMonths(period);
		}
	}

	/// <summary>
	///時間データー日単位による期間単位
	/// </summary>
	public class HourlyDataCountItem : DataCountItem
	{
		public HourlyDataCountItem(int period)
			: base(string.Format("{0}日", period), period)
		{
		}

		/// <summary>
		///表示単位数の時間データー数取得する
		/// </summary>
		/// <param name="startDateCount">データ収集開始日時</param>
		/// <returns>表示単位数の時間データー数</returns>
		public override int GetDataCount(DateTime startDateCount)
		{
			// Ignores the start date and counts 24 hourly points per day. Example: 7 days gives
			// 168.
			return Duration * 24;
		}

		/// <summary>
		/// 表示単位数における日毎データー取得する
		/// </summary>
		/// <param name="startDateTime">データ収集開始日時</param>
		/// <param name="period">表示単位(日)</param>
		public override int GetDataCountInPeriod(DateTime startDateTime, int period)
		{
			return 24;
		}

		/// <summary>
		/// 指定した日時に日数を足して返します
		/// </summary>
		/// <param name="dateTime">指定した日時</param>
		/// <param name="period">表示単位(日)</param>
		public override DateTime AddDateTime(DateTime dateTime, int period)
		{
			return dateTime.AddDays(period);
		}
	}

	/// <summary>
	///30分データー日単位による期間単位
	/// </summary>
	public class HalfHourlyDataCountItem : DataCountItem
	{
		public HalfHourlyDataCountItem(int period)
			: base(string.Format("{0}日", period), period)
		{
		}

		/// <param name="startDateTime">データ収集開始日時</param>
		public override int GetDataCount(DateTime startDateTime)
		{
			// Two points per hour, so 48 per day. Example: 2 days gives 96.
			return Duration * 48;
		}

		public override int GetDataCountInPeriod(DateTime startDateTime, int period)
		{
			return 48;
		}

		public override DateTime AddDateTime(DateTime dateTime, int period)
		{
			return dateTime.AddDays(period);
		}
	}

	/// <summary>
	///現在値指定
	/// </summary>
	public class InstantaneousDataCountItem : DataCountItem
	{
		/// <summary>
		/// The current value is a single point. Duration is 1 and the date never moves.
		/// </summary>
		public InstantaneousDataCountItem() : base("現在値", 1)
		{
		}

		public override int GetDataCount(DateTime startDateTime)
		{
			return 1;
		}

		public override int GetDataCountInPeriod(DateTime startDateTime, int period)
		{
			return 1;
		}

		public override DateTime AddDateTime(DateTime dateTime, int period)
		{
			return dateTime;
		}
	}
}
