namespace TELRALOR.EMML.Node
{
    /// <summary>
    /// 基本設定管理クラス
    /// </summary>
    public class BasicConfigData
    {
        /// <summary>
        /// PT比
        /// </summary>
        private int _pt;

        /// <summary>
        /// CT比(使用CT1)
        /// </summary>
        private int _ct1;

        /// <summary>
        /// CT比(使用CT2)
        /// </summary>
        private int _ct2;

        /// <summary>
        /// 積算倍率
        /// </summary>
        private int _puls;

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        public BasicConfigData()
        {
        }

        /// <summary>
        /// PT比を取得または設定します
        /// </summary>
        public int PT
        {
            // The setter stores any value unchecked, so zero or negative ratios reach callers
            // unchanged.
            get { return _pt; }
            set { _pt = value; }
        }

        /// <summary>
        /// CT比(使用CT1)を取得または設定します
        /// </summary>
        public int CT1
        {
            // Like PT, no range is enforced here; callers must validate ratios before use.
            get { return _ct1; }
            set { _ct1 = value; }
        }

        /// <summary>
        /// CT比(使用CT2)を取得または設定します
        /// </summary>
        public int CT2
        {
            // CT2 is held independently of CT1 with no check that both agree.
            get { return _ct2; }
            set { _ct2 = value; }
        }

        /// <summary>
        /// 積算倍率を取得または設定します
        /// </summary>
        public int Puls
        {
            // Puls is stored unchanged; zero passes through, so any division by it must be guarded
            // by the caller.
            get { return _puls; }
            set { _puls = value; }
        }
    }
}
