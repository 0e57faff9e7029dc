using System;

namespace TELRALOR.EMML.Node
{
    /// <summary>
    /// データエクスポートのヘッダに使用する日時とゾーンを格納するためのクラスです
    /// </summary>
    public class DateTimeWithZone : IFormattable
    {
        /// <summary>
        /// ゾーンを設定します
        /// </summary>
        public enum Zone { ZoneA, ZoneB, ZoneC, Total };

        /// <summary>
        /// 日時を保持します
        /// </summary>
        private DateTime _dateTime;

        /// <summary>
        /// 時間帯を保持します
        /// </summary>
        private Zone _zone;

        /// <summary>
        /// 日時とタイムゾーンを指定してインスタンスを初期化します
        /// </summary>
        /// <param name="dateTime">日時</param>
        /// <param name="zone">ゾーン</param>
        public DateTimeWithZone(DateTime dateTime, Zone zone)
        {
            _dateTime = dateTime;
            _zone = zone;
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
        /// 引数 format が "tz" の場合、ゾーン名を返します。
        /// </summary>
        /// <param name="format"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        public string ToString(string format, IFormatProvider provider)
        {
            // The comparison is exact and case-sensitive, so "TZ" or "tz " falls through to
            // DateTime formatting.
            if (format == "tz")
            {
                // The cast indexes a four-entry table in enum order; adding a Zone member without
                // extending _zoneString throws IndexOutOfRangeException.
                return _zoneString[(int)_zone];
            }

            // The provider is ignored, so the date text follows the current thread culture.
            return _dateTime.ToString(format);
        }

        /// <summary>
        /// 等価演算子
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            DateTimeWithZone d = obj as DateTimeWithZone;

            // Both date and zone must match, so the same instant in ZoneA and Total is not equal.
            return d != null && d._dateTime == _dateTime && d._zone == _zone;
        }

        /// <summary>
        /// ハッシュコードを返します
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            int hash = _dateTime.GetHashCode();

            // Multiplying by 4 leaves room for the four Zone values; e.g. hash 10 with ZoneC gives
            // 42. Overflow wraps silently in an unchecked context.
            hash = (hash * 4) + (int)_zone;

            return hash;
        }

        /// <summary>
        /// タイムゾーンに対応する文字列を返します
        /// </summary>
        /// <param name="zone"></param>
        /// <returns></returns>
        public static string ZoneString(Zone zone)
        {
            // Same table as the "tz" format, so export headers and this method stay consistent.
            return _zoneString[(int)zone];
        }

        /// <summary>
        /// タイムゾーンに対応する文字列の配列
        /// </summary>
        private static string[] _zoneString = new string[] { "記録A", "記録B", "記録C", "合計" };
    }
}
