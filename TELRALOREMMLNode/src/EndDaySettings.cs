using System.Xml.Serialization;

namespace TELRALOR.EMML.Node
{
    /// <summary>
    /// 締日の設定を行う
    /// </summary>
    [XmlRoot("EndDay")]
    public class EndDaySettings
    {
        /// <summary>
        /// 集計日を指定する
        /// </summary>
        private int _endDay = 0;

        /// <summary>
        /// 当月扱いとする
        /// </summary>
        private bool _asThisMonth = true;

        /// <summary>
        /// 年度区切り月
        /// </summary>
        private int _endMonth = 3;

        /// <summary>
        /// 当年度扱いとする
        /// </summary>
        private bool _asThisYear = false;

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        public EndDaySettings()
        {

        }

        /// <summary>
        /// 集計日
        /// </summary>
        public int EndDay
        {
            // 0 is the default; the meaning of 0 is left to callers of this class.
            get { return _endDay; }
            set { _endDay = value; }
        }

        /// <summary>
        /// 当月とするか? (true:当月,false:前月)
        /// </summary>
        public bool AsThisMonth
        {
            // true counts the closing period as the current month, false as the previous one.
            get { return _asThisMonth; }
            set { _asThisMonth = value; }
        }

        /// <summary>
        /// 年度(区切り月)
        /// </summary>
        public int EndMonth
        {
            // Defaults to 3; no check keeps it within 1 to 12.
            get { return _endMonth; }
            set { _endMonth = value; }
        }

        /// <summary>
        /// 当年度か? (true:当年度,false:前年度)
        /// </summary>
        public bool AsThisYear
        {
            // Defaults to false, so the fiscal year is labelled by the previous year unless set.
            get { return _asThisYear; }
            set { _asThisYear = value; }
        }
    }
}
