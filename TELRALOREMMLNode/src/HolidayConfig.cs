using System;

namespace TELRALOR.EMML.Node
{
	/// <summary>
	/// 月ごとの祝日の管理を行います
	/// </summary>
	public class HolidayConfig : ICloneable
	{
		/// <summary>
		/// 対象とする年月を保持
		/// </summary>
		private DateTime _yearMonth = DateTime.MinValue;

		/// <summary>
		/// 週末判定用文字列
		/// </summary>
		private string[] _weekEnd = new string[] { "", "土", "日", "土日" };

		/// <summary>
		/// 祭日を保持
		/// </summary>
		private int[] _holiday = new int[6];

		/// <summary>
		/// インスタンスを初期化します
		/// </summary>
		public HolidayConfig()
		{
		}

		/// <summary>
		/// 対象年月を取得または設定します
		/// </summary>
		public DateTime YearMonth
		{
			set { _yearMonth = value; }
			get { return _yearMonth; }
		}

		/// <summary>
		/// 休日の数を返します
		/// </summary>
		public int Holidays
		{
			// Always 6: slot 0 holds the weekend code, slots 1 to 5 day numbers.
			get { return _holiday.Length; }
		}

		/// <summary>
		/// 指定したインデックスの休日を返します
		/// </summary>
		/// <param name="index">休日を格納しているインデックス</param>
		/// <returns></returns>
		public int this[int index]
		{
			get { return _holiday[index]; }
			set { _holiday[index] = value; }
		}

		/// <summary>
		/// 祭日区分を文字列表記にし、可読性を高める
		/// </summary>
		/// <returns>祭日区分を文字列表記</returns>
		public override string ToString()
		{
			// Slot 0 must be 0 to 3; it selects none, Saturday, Sunday or both, and any other
			// value throws.
			string holidays = _weekEnd[_holiday[0]];

			for (int i = 1; i < _holiday.Length; i++)
			{
				// Zero means an empty slot and is skipped; e.g. {3,5,0,20,0,0} becomes "土日,5,20".
				if (_holiday[i] != 0)
				{
					if (holidays.Length != 0)
					{
						holidays += ",";
					}

					holidays += _holiday[i];
				}
			}

			return holidays;
		}

		/// <summary>
		/// このインスタンスの複製を作成します。
		/// </summary>
		/// <returns>複製インスタンス</returns>
		public object Clone()
		{
			HolidayConfig clone = new HolidayConfig();

			clone.YearMonth = _yearMonth;
			// Copying element by element gives the clone its own array.
			for (int i = 0; i < _holiday.Length; i++)
			{
				clone[i] = _holiday[i];
			}

			return clone;
		}
	}
}
