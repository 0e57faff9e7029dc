/*
 * Holds time bands as six hour ranges, two for each of three zones, where zone i owns elements i*2
 * and i*2+1. It converts them to and from a 3×24 table of 0/1 hour flags and a 3×4 table of raw
 * start and end hours. Reading a flag table in and writing it back gives the same flags as long as
 * each zone has at most two runs of set hours.
 */
using System;

namespace TELRALOR.EMML.Node
{
    /// <summary>
    /// 時間帯区分の設定 0:00～24:00の時間を指定するクラス
    /// </summary>
    public class TimeZoneElement : ICloneable
    {
        /// <summary>
        /// 開始時間
        /// </summary>
        private int _startHour = 0;

        /// <summary>
        /// 終了時間
        /// </summary>
        private int _endHour = 0;

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        public TimeZoneElement()
        {
        }

        /// <summary>
        /// 開始時間を取得／設定します
        /// </summary>
        public int StartHour
        {
            get { return _startHour; }
            set { _startHour = value; }
        }

        /// <summary>
        /// 終了時間を取得／設定します
        /// </summary>
        public int EndHour
        {
            get { return _endHour; }
            set { _endHour = value; }
        }

        /// <summary>
        /// このクラスを文字列形式に変換します
        /// </summary>
        /// <returns>文字列形式のTimeZoneElement</returns>
        public override string ToString()
        {
            // Both hours at zero are treated as an unused range and give null rather than "0～0"; a
            // range from 8 to 12 prints as "8～12".
            if (_startHour == 0 && _endHour == 0)
            {
                return null;
            }

            return string.Format("{0}～{1}", _startHour, _endHour);
        }

        /// <summary>
        /// このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製インスタンス</returns>
        public object Clone()
        {
            TimeZoneElement clone = new TimeZoneElement();

            clone.StartHour = _startHour;
            clone.EndHour = _endHour;

            return clone;
        }
    }

    /// <summary>
    /// デマンドをはじめとした各種時間帯区分の設定を行います
    /// (注) 以前はデマンド専用時間帯だったが、全般に拡張しました。
    /// </summary>
    public class TimeZoneConfig : IFormattable, ICloneable
    {
        /// <summary>
        /// 時間帯区分を6つ保持
        /// </summary>
        private TimeZoneElement[] _timezone = new TimeZoneElement[6];

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        public TimeZoneConfig()
        {
            // Every slot is filled, so the indexer and the conversions see no null element unless
            // a caller stores one through the indexer.
            for (int i = 0; i < 6; i++)
            {
                _timezone[i] = new TimeZoneElement();
            }
        }

        /// <summary>
        /// ゾーンに応じて時間帯区分を取得または設定する
        /// </summary>
        /// <param name="index">ゾーンの種類を指定</param>
        /// <returns>時間帯区分(TimeZoneElement)</returns>
        public TimeZoneElement this[int index]
        {
            // The setter keeps the given element reference, so later changes to that object show
            // up in this configuration.
            set { _timezone[index] = value; }
            get { return _timezone[index]; }
        }

        /// <summary>
        /// 2次配列のint型配列を受取り、時間帯区分の開始・終了時間へ代入する
        /// </summary>
        /// <param name="zone">[0,n]へゾーン1、[1,n]へゾーン2、[2,n]へゾーン3と代入する</param>
        public void FromZoneData(int[,] zone)
        {
            for (int i = 0; i < 3; i++)
            {
                int[] startEnd = new int[4];
                int index = 0;

                int flag = 0;

                // Each change of flag between neighbouring hours records the hour where it
                // happens, so starts and ends alternate in startEnd. For example, flags set at
                // hours 8–11 and 13–16 change at 8, 12, 13 and 17, which gives the ranges 8–12 and
                // 13–17.
                for (int j = 0; j < 24; j++)
                {
                    if (flag != zone[i, j])
                    {
                        startEnd[index++] = j;
                        flag = zone[i, j];
                    }
                }

                // A run still set at hour 23 has no closing change, so its end becomes 24; flags
                // at 22 and 23 give start 22 and end 24. A third run overflows the four slots and
                // throws IndexOutOfRangeException.
                if (zone[i, 23] == 1)
                {
                    startEnd[index] = 24;
                }

                _timezone[i * 2].StartHour = startEnd[0];
                _timezone[i * 2].EndHour = startEnd[1];

                _timezone[i * 2 + 1].StartHour = startEnd[2];
                _timezone[i * 2 + 1].EndHour = startEnd[3];
            }
        }

        /// <summary>
        /// 時間帯区分の開始・終了時間の情報を、2次配列の時刻帯に反映する
        /// </summary>
        /// <returns>int型の2次配列の時刻帯(該当する時刻に1を格納)</returns>
        public int[,] ToZoneData()
        {
            int[,] zone = new int[3, 24];
            for (int i = 0; i < 3; i++)
            {
                // Ranges are half-open: hours from StartHour up to but not including EndHour are
                // flagged. An EndHour of 24 therefore flags hour 23 last, and equal start and end
                // hours flag nothing.
                for (int j = _timezone[i * 2].StartHour; j < _timezone[i * 2].EndHour; j++)
                {
                    zone[i, j] = 1;
                }

                for (int j = _timezone[i * 2 + 1].StartHour; j < _timezone[i * 2 + 1].EndHour; j++)
                {
                    zone[i, j] = 1;
                }
            }

            return zone;
        }

        /// <summary>
        /// 時間帯区分の開始・終了時間の情報を、2次配列に格納する
        /// </summary>
        /// <returns>int型の2次配列(ゾーンごとに開始・終了時間を2組格納)</returns>
        public int[,] ToZoneDataLan()
        {
            int[,] zone = new int[3, 4];
            for (int i = 0; i < 3; i++)
            {
                // Copies the hours as stored, without the flag expansion, so unused ranges appear
                // as pairs of zeros.
                zone[i, 0] = _timezone[i * 2].StartHour;
                zone[i, 1] = _timezone[i * 2].EndHour;

                zone[i, 2] = _timezone[i * 2 + 1].StartHour;
                zone[i, 3] = _timezone[i * 2 + 1].EndHour;
            }

            return zone;
        }

        /// <summary>
        /// このインスタンスから時間帯区分の文字列表現を返します
        /// </summary>
        /// <param name="format">文字列化のためのフォーマット</param>
        /// <param name="formatProvider">ここでは利用しないので必ずnullを指定して下さい</param>
        /// <returns>文字列表現した時間帯区分</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The expected format is "tz" plus one digit giving the element index, so "tz3"
            // returns the second range of zone 1. A null format, a format shorter than two
            // characters, or a bare "tz" throws. Any other format falls back to the type name.
            if (format.Substring(0, 2) == "tz")
            {
                int zone = int.Parse(format.Substring(2, 1));
                return _timezone[zone].ToString();
            }
            return base.ToString();
        }

        /// <summary>
        /// このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製インスタンス</returns>
        public object Clone()
        {
            TimeZoneConfig clone = new TimeZoneConfig();

            for (int i = 0; i < _timezone.Length; i++)
            {
                // Each element is cloned, so editing the copy's ranges leaves this configuration
                // unchanged.
                clone[i] = _timezone[i].Clone() as TimeZoneElement;
            }

            return clone;
        }
    }
}
