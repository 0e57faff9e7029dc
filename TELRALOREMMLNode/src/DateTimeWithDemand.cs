using System;

namespace TELRALOR.EMML.Node
{
    /// <summary>
    /// デマンドとその時刻
    /// </summary>
    public class DateTimeWithDemand : IFormattable
    {
        /// <summary>
        /// フィールドを表す列挙型
        /// </summary>
        public enum Field { PeekValue, PeekTime, Demand = PeekValue, Value = PeekValue, PEEK = PeekValue, Date = PeekTime, TIME = PeekTime };

        /// <summary>
        /// 日時
        /// </summary>
        private DateTime _dateTime;

        /// <summary>
        /// フィールド
        /// </summary>
        private Field _field;

        /// <summary>
        /// 日時とフィールドを指定してインスタンスを初期化します
        /// </summary>
        /// <param name="dateTime">日時</param>
        /// <param name="field">フィールド</param>
        public DateTimeWithDemand(DateTime dateTime, Field field)
        {
            _dateTime = dateTime;
            _field = field;
        }

        /// <summary>
        /// 文字列へ変換します
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return _dateTime.ToString();
        }

        /// <summary>
        /// 引数 format で指定された書式による文字列に変換します。
        /// 引数 format が "fd" の場合、フィールド名を返します。
        /// </summary>
        /// <param name="format"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        public string ToString(string format, IFormatProvider provider)
        {
            // Only the exact string "fd" selects the field name; anything else formats the date.
            if (format == "fd")
            {
                // Field values index a two-entry table; a new Field member needs a matching entry.
                return _fieldString[(int)_field];
            }

            // The provider argument is not passed on, so current culture applies.
            return _dateTime.ToString(format);
        }

        /// <summary>
        /// 等価演算子
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            DateTimeWithDemand d = obj as DateTimeWithDemand;

            // Equality requires both the timestamp and the field, so peak value and peak time at
            // one instant differ.
            return d != null && d._dateTime == _dateTime && d._field == _field;
        }

        /// <summary>
        /// ハッシュコードを返します
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            int hash = _dateTime.GetHashCode();

            // Doubling leaves one bit for the two Field values; e.g. hash 7 with PeekTime gives
            // 15.
            hash = (hash * 2) + (int)_field;

            return hash;
        }

        /// <summary>
        /// フィールドに対応する文字列の配列
        /// </summary>
        private static string[] _fieldString = new string[] { "最大値", "時刻" };
    }
}
