using System;
using System.Collections;
using System.Xml.Serialization;

namespace TELRALOR.EMML.Node
{
    /// <summary>
    /// 管理データのノードは、全てこのクラスから派生させます
    /// </summary>
    public abstract class EMNodeBase
    {
        #region イベント定義の宣言

        /// <summary>
        /// イベントハンドラのデリゲートを表します
        /// </summary>
        /// <param name="sender">ノードオブジェクト</param>
        /// <param name="e">イベントの情報 </param>
        public delegate void NodeEventHandler(object sender, NodeEventArgs e);

        /// <summary>
        /// ノード追加イベント
        /// </summary>
        public static event NodeEventHandler AddNodeEvent;

        /// <summary>
        /// ノード削除イベント
        /// </summary>
        public static event NodeEventHandler RemoveNodeEvent;

        /// <summary>
        /// ノード変更イベント
        /// </summary>
        public static event NodeEventHandler UpdateNodeEvent;

        /// <summary>
        /// ノードからのお知らせイベント
        /// </summary>
        public static event NodeEventHandler NotifyNodeEvent;

        /// <summary>
        /// ノードからのエラー報告イベント
        /// </summary>
        public static event NodeEventHandler ErrorNodeEvent;

        /// <summary>
        /// ノードのステート変更報告イベント
        /// </summary>
        public static event NodeEventHandler ChangeStateEvent;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// 親ノードを指定してインスタンスを初期化し、親ノードへ追加します
        /// </summary>
        /// <param name="tag">タグ</param>
        /// <param name="name">ノード名</param>
        /// <param name="type">ノードの型</param>
        /// <param name="address">アドレス</param>
        /// <param name="parent">親ノード</param>
        public EMNodeBase(string tag, string name, string type, string address, EMNodeBase parent)
        {
            // The parent must be non-null; the next line dereferences it, so this constructor
            // cannot create a root.
            _parent = parent;
            // The node joins the parent's list before Name and Address are set, so AddNodeEvent
            // handlers see a fully named node only because the event is raised afterwards.
            _parent._children.Add(this);
            Name = name;
            // A null address leaves Address at whatever the derived class initialises.
            if (address != null)
            {
                Address = address;
            }

            if (AddNodeEvent != null)
            {
                // Handlers receive the new node as sender and its parent in the arguments.
                AddNodeEvent(this, new NodeEventArgs(Parent, null));
            }

            // Only group parents get an update notice, so totals shown for a group can refresh
            // after a child is added.
            if (Parent.Type == "G" && UpdateNodeEvent != null)
            {
                UpdateNodeEvent(Parent, new NodeEventArgs(Parent, null));
            }
        }

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        protected EMNodeBase()
        {
        }
        #endregion

        #region メソッドの宣言

        /// <summary>
        /// ノード名を変更します
        /// </summary>
        /// <param name="name">ノード名</param>
        /// <param name="address">アドレス</param>
        public abstract void ChangeName(string name, string address);

        /// <summary>
        /// 積算電力量の月間データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>積算電力量の月間データ</returns>
        public abstract Hashtable GetIntegralityMonthlyData(DateTime from, DateTime to);

        /// <summary>
        /// 電力量の月間データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>電力量の月間データ</returns>
        public abstract Hashtable GetEnergyMonthlyData(DateTime from, DateTime to);

        /// <summary>
        /// 日平均電力量データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>日平均電力量の月間データ</returns>
        public abstract Hashtable GetEnergyAverageByDaysData(DateTime from, DateTime to);

        /// <summary>
        /// 就業日平均電力量データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>就業日平均電力量の月間データ</returns>
        public abstract Hashtable GetEnergyAverageByWorkdaysData(DateTime from, DateTime to);

        /// <summary>
        /// 電力量前年比データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>電力量の月間データ</returns>
        public abstract Hashtable GetEnergyLastYearRatioData(DateTime from, DateTime to);

        /// <summary>
        /// 電力量の日間データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>電力量の日間データ</returns>
        public abstract Hashtable GetEnergyDailyData(DateTime from, DateTime to);

        /// <summary>
        /// 電力量の時間帯データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>電力量の時間帯データ</returns>
        public abstract Hashtable GetEnergyHourlyData(DateTime from, DateTime to);

        /// <summary>
        /// 電力量の半時間帯データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>電力量の半時間帯データ</returns>
        public abstract Hashtable GetEnergyHalfHourlyData(DateTime from, DateTime to);

        /// <summary>
        /// 電力量に対する時間帯区分データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>電力量の時間帯区分データ</returns>
        public abstract Hashtable GetEnergyMonthlyTimeZoneData(DateTime from, DateTime to);

        /// <summary>
        /// 電力量に対する時間帯区分データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>電力量の時間帯区分データ</returns>
        public abstract Hashtable GetEnergyDailyTimeZoneData(DateTime from, DateTime to);

        /// <summary>
        /// 瞬時値の30秒データを取得する
        /// </summary>
        /// <returns>瞬時値</returns>
        public abstract Hashtable GetInstantaneousData();

        /// <summary>
        /// デマンドのデータを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>デマンドデータ</returns>
        public abstract Hashtable GetDemandData(DateTime from, DateTime to);

        /// <summary>
        /// デマンドの月間データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>デマンドの月間データ</returns>
        public abstract Hashtable GetDemandMonthlyData(DateTime from, DateTime to);

        /// <summary>
        /// 時刻目標比(時間指針比)のデータを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>時刻目標比のデータ</returns>
        public abstract Hashtable GetHourlyTargetRatioData(DateTime from, DateTime to);

        /// <summary>
        /// 月間目標比のデータを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>月間目標比のデータ</returns>
        public abstract Hashtable GetMonthlyTargetRatioData(DateTime from, DateTime to);

        /// <summary>
        /// 月間固定料金のデータを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>月間固定料金のデータ</returns>
        public abstract Hashtable GetMonthlyFixedChargeData(DateTime from, DateTime to);

        /// <summary>
        /// 固定料金(基本料金)前年比データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>固定料金(基本料金)前年比のデータ</returns>
        public abstract Hashtable GetFixedChargeLastYearRatioData(DateTime from, DateTime to);

        /// <summary>
        /// 月毎概算料金データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>月間概算料金データ</returns>
        public abstract Hashtable GetMonthlyRoughlyChargeData(DateTime from, DateTime to);

        /// <summary>
        /// 月毎ゾーン別概算料金データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>月間ゾーン別概算料金データ</returns>
        public abstract Hashtable GetMonthlyZoneRoughlyChargeData(DateTime from, DateTime to);

        /// <summary>
        /// 日毎ゾーン別概算料金データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>日間ゾーン別概算料金データ</returns>
        public abstract Hashtable GetDailyZoneRoughlyChargeData(DateTime from, DateTime to);

        /// <summary>
        /// 日毎概算料金データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>日間概算料金データ</returns>
        public abstract Hashtable GetDailyRoughlyChargeData(DateTime from, DateTime to);

        /// <summary>
        /// 時間帯別概算料金データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>時間帯別概算料金データ</returns>
        public abstract Hashtable GetHourlyRoughlyChargeData(DateTime from, DateTime to);

        /// <summary>
        /// 概算料金前年比データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>概算料金前年比のデータ</returns>
        public abstract Hashtable GetRoughlyChargeLastYearRatioData(DateTime from, DateTime to);

        /// <summary>
        /// 月間CO2排出量データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>月間CO2排出量のデータ</returns>
        public abstract Hashtable GetMonthlyCo2Data(DateTime from, DateTime to);

        /// <summary>
        /// 日間CO2排出量データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>日間CO2排出量データ</returns>
        public abstract Hashtable GetDailyCo2Data(DateTime from, DateTime to);

        /// <summary>
        /// 時間帯別CO2排出量のデータを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>時間帯別CO2排出量のデータ</returns>
        public abstract Hashtable GetHourlyCo2Data(DateTime from, DateTime to);

        /// <summary>
        /// CO2排出量前年比データを取得する
        /// </summary>
        /// <param name="from">開始日時</param>
        /// <param name="to">終了日時</param>
        /// <returns>CO2排出量前年比のデータ</returns>
        public abstract Hashtable GetCo2LastYearRatioData(DateTime from, DateTime to);

        /// <summary>
        /// 指定した時刻における単価を返す
        /// </summary>
        /// <param name="time"></param>
        /// <returns>単価</returns>
        public abstract decimal GetUnitPrice(DateTime time);

        /// <summary>
        /// 指定した時刻におけるCO2原単位を返す
        /// </summary>
        /// <param name="time"></param>
        /// <returns>CO2係数</returns>
        public abstract decimal GetCo2Coefficient(DateTime time);

        /// <summary>
        /// 指定した時刻で指定した料金を分配する
        /// </summary>
        /// <param name="time"></param>
        /// <param name="charge"></param>
        public abstract void DivideCharge(DateTime time, decimal charge);
        #endregion

        #region EMonitor制御用メソッド

        /// <summary>
        /// EMonitorからのデータ取得を開始する
        /// </summary>
        /// <param name="parameter">EMonitorからのデータ取得開始告知用パラメータ</param>
        public abstract void GetDataFromEMonitor(object parameter);

        /// <summary>
        /// EMonitorへ料金を送信する
        /// </summary>
        /// <param name="time">料金</param>
        public abstract void SetChargeForEMonitor(DateTime time);

        /// <summary>
        /// EMonitorの料金をリセットする
        /// </summary>
        /// <param name="time"></param>
        public abstract void ResetChargeForEMonitor(DateTime time);

        /// <summary>
        /// EMonitorの電力データ積算値をリセットする
        /// </summary>
        /// <param name="dummy"></param>
        public abstract void ResetIntegralityForEMonitor(int dummy);

        /// <summary>
        /// EMonitorの時刻合わせを行う
        /// </summary>
        /// <param name="time">サーバ側の現在時刻</param>
        public abstract void SendTimeForEMonitor(DateTime time);

        /// <summary>
        /// EMonitorへ料金、CO2排出係数を送信する
        /// </summary>
        public abstract void SetPriceDataForEMonitor(decimal price, decimal priceA, decimal priceB, decimal priceC, decimal co2);
        #endregion

        /// <summary>
        /// タグを取得する
        /// </summary>
        public abstract string Type { get; }

        /// <summary>
        /// 名称を取得または設定する
        /// </summary>
        private string name = null;

        /// <summary>
        /// アドレスを取得または設定する
        /// </summary>
        [XmlIgnore]
        public abstract string Address { get; set; }

        /// <summary>
        /// 最終送信日時を返す
        /// </summary>
        [XmlIgnore]
        public abstract DateTime LastDataTime { get; }

        /// <summary>
        /// 親ノードを取得する
        /// </summary>
        [XmlIgnore]
        public EMNodeBase Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// 子ノードを取得する
        /// </summary>
        [XmlArray]
        public ArrayList Children
        {
            get { return _children; }
        }

        /// <summary>
        /// 親ノードあるいはツリー内における自身のインデックスを返します
        /// </summary>
        public int IndexOf
        {
            get
            {
                // A root has no list to search, so it reports index 0.
                if (_parent == null)
                {
                    return 0;
                }
                // Returns -1 if the parent's list no longer contains this node.
                return _parent._children.IndexOf(this);
            }
        }

        /// <summary>
        /// 名前を取得または設定します
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 最上位ノードを返す
        /// </summary>
        [XmlIgnore]
        public EMNodeBase Root
        {
            get
            {
                // Recursion ends at the node whose parent is null; a cycle in parents would
                // recurse without end.
                if (_parent == null)
                {
                    return this;
                }

                return _parent.Root;
            }
        }

        /// <summary>
        /// 子ノード数を返す
        /// </summary>
        [XmlIgnore]
        public int ChildCount
        {
            get
            {
                // Counts all descendants, not only direct children; e.g. two children with three
                // grandchildren gives 5.
                int count = _children.Count;
                foreach (EMNodeBase node in _children)
                {
                    count += node.ChildCount;
                }

                return count;
            }
        }

        /// <summary>
        /// ルートノードのレベルを1として、階層レベルを返す
        /// </summary>
        [XmlIgnore]
        public int Level
        {
            get
            {
                // The root is level 1, its children level 2, and so on.
                if (Parent == null)
                {
                    return 1;
                }
                else
                {
                    return Parent.Level + 1;
                }
            }
        }

        /// <summary>
        /// 子ノードを子ノードのIndexで取得する
        /// </summary>
        /// <param name="row">子ノードのIndex</param>
        /// <returns>子ノード</returns>
        public EMNodeBase GetChild(int row)
        {
            // Only the upper bound is checked; a negative row throws from the list indexer.
            if (row < _children.Count)
            {
                return _children[row] as EMNodeBase;
            }

            return null;
        }

        /// <summary>
        /// ノードを初期化します
        /// </summary>
        public virtual void Initialize()
        {
            // XML deserialisation fills Children without parent links, so this restores _parent
            // for the whole subtree top-down.
            foreach (EMNodeBase child in _children)
            {
                child._parent = this;
                child.Initialize();
            }
        }

        /// <summary>
        /// ノードを移動します
        /// </summary>
        /// <param name="node">移動したいノード</param>
        public virtual void MoveNode(EMNodeBase node)
        {
            // The old parent is captured first because node._parent is overwritten below.
            EMNodeBase parent = node.Parent;

            // The remove notice is raised while the node is still in its old parent, so handlers
            // can still locate it.
            if (RemoveNodeEvent != null)
            {
                RemoveNodeEvent(node, new NodeEventArgs(parent, null));
            }
            
            parent._children.Remove(node);

            // Group totals depend on membership, so the old group is told it changed.
            if (parent.Type == "G")
            {
                if (UpdateNodeEvent != null)
                {
                    UpdateNodeEvent(parent, new NodeEventArgs(parent, null));
                }
            }

            // The node is attached here without checking for cycles; callers should use
            // IsAscendant to refuse moving a node under its own descendant.
            _children.Add(node);
            node._parent = this;
            if (AddNodeEvent != null)
            {
                AddNodeEvent(node, new NodeEventArgs(this, null));
            }

            if (Type == "G")
            {
                if (UpdateNodeEvent != null)
                {
                    UpdateNodeEvent(this, new NodeEventArgs(this, null));
                }
            }
        }

        /// <summary>
        /// ノードを削除します
        /// </summary>
        public virtual void RemoveNode()
        {

            // A copy is iterated because each child's RemoveNode removes it from _children, which
            // would break enumeration of the live list.
            ArrayList children = (ArrayList)_children.Clone();

            if (RemoveNodeEvent != null)
            {
                // The notice for this node precedes those of its children, so handlers see parents
                // removed before descendants.
                RemoveNodeEvent(this, new NodeEventArgs(_parent, null));
            }

            foreach (EMNodeBase child in children)
            {
                child.RemoveNode();
            }

            // _parent is dereferenced, so calling this on the root throws.
            _parent._children.Remove(this);

            // The removed node keeps its _parent reference, so Parent still names the former group
            // here.
            if (Parent.Type == "G")
            {
                if (UpdateNodeEvent != null)
                {
                    UpdateNodeEvent(_parent, new NodeEventArgs(_parent, null));
                }
            }
        }

        /// <summary>
        /// ノードが呼び出し側ノードの上位に存在する場合、trueを返す
        /// </summary>
        /// <param name="node">呼び出し側</param>
        /// <returns>上位の場合、true</returns>
        public bool IsAscendant(EMNodeBase node)
        {
            // True when node is this node's parent or any further ancestor; a node is not its own
            // ascendant.
            if (node == _parent)
            {
                return true;
            }

            // この_parentは、ルートノードなら、null
            if (_parent == null)
            {
                return false;
            }

            return _parent.IsAscendant(node);
        }

        /// <summary>
        /// 指定したタグ、アドレスのノードを検索し、ノードを返す
        /// </summary>
        /// <param name="type">タグ</param>
        /// <param name="address">アドレス(メータ番号)</param>
        /// <returns>指定したノード</returns>
        public EMNodeBase FindNode(string type, string address)
        {
            // このノードかどうか
            if (Type == type && Address == address)
            {
                return this;
            }

            EMNodeBase node = null;
            foreach (EMNodeBase child in _children)
            {
                node = child.FindNode(type, address);
                if (node != null)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// 指定したノードの深さを返します
        /// </summary>
        /// <returns>深さ</returns>
        public int GetDepth()
        {
            // A leaf has depth 1; a node with one child leaf has 2.
            int depth = 1;

            foreach (EMNodeBase child in _children)
            {
                depth = Math.Max(depth, child.GetDepth() + 1);
            }

            return depth;
        }

        /// <summary>
        /// 基本設定を取得、設定する
        /// </summary>
        [XmlIgnore]
        public virtual BasicConfigData BasicConfig
        {
            // The base gives a fresh default each call and drops assignments; only overriding
            // nodes keep settings.
            get { return new BasicConfigData(); }
            set { }
        }

        /// <summary>
        /// 時刻目標比を取得、設定する
        /// </summary>
        [XmlIgnore]
        public virtual Hashtable HourlyTargetData
        {
            // A fresh empty table each time, so edits to the returned table are lost unless a
            // derived class overrides.
            get { return new Hashtable(); }
            set { }
        }

        /// <summary>
        /// 月間目標比を取得、設定する
        /// </summary>
        [XmlIgnore]
        public virtual Hashtable MonthlyTargetData
        {
            get { return new Hashtable(); }
            set { }
        }

        /// <summary>
        /// 就業日を取得、設定する
        /// </summary>
        [XmlIgnore]
        public virtual Hashtable WorkdayData
        {
            get { return new Hashtable(); }
            set { }
        }

        /// <summary>
        /// 締日を取得、設定する
        /// </summary>
        [XmlIgnore]
        public abstract EndDaySettings EndDaySettings { get; set; }

        /// <summary>
        /// ゾーン区分を取得、設定する
        /// </summary>
        [XmlIgnore]
        public virtual TimeZoneConfig TimeZoneData
        {
            // Default config has all six ranges 0 to 0, i.e. no hours in any zone.
            get { return new TimeZoneConfig(); }
            set { }
        }

        /// <summary>
        /// 休日・祭日を取得する
        /// </summary>
        /// <param name="from">開始年月</param>
        /// <param name="to">終了年月</param>
        /// <returns></returns>
        public virtual Hashtable GetHolidayData(DateTime from, DateTime to)
        {
            // The base node has no holidays; the matching setter discards data.
            return new Hashtable();
        }

        /// <summary>
        /// 休日・祭日を設定する
        /// </summary>
        /// <param name="from">開始年月</param>
        /// <param name="to">終了年月</param>
        /// <param name="data">休日・祭日を格納している連想配列</param>
        public virtual void SetHolidayData(DateTime from, DateTime to, Hashtable data)
        {
        }

        /// <summary>
        /// AddNodeイベントを発生させるメソッド
        /// </summary>
        /// <param name="e">NodeEventArgsのインスタンス</param>
        protected virtual void OnAddNode(NodeEventArgs e)
        {
            if (AddNodeEvent != null)
            {
                AddNodeEvent(this, e);
            }
        }

        /// <summary>
        /// UpdateNodeイベントを発生させるメソッド
        /// </summary>
        /// <param name="e">NodeEventArgsのインスタンス</param>
        protected virtual void OnUpdate(NodeEventArgs e)
        {
            if (UpdateNodeEvent != null)
            {
                UpdateNodeEvent(this, e);
            }
        }

        /// <summary>
        /// NotifyNodeイベントを発生させるメソッド
        /// </summary>
        /// <param name="e">NodeEventArgsのインスタンス</param>
        protected virtual void OnNotify(NodeEventArgs e)
        {
            if (NotifyNodeEvent != null)
            {
                NotifyNodeEvent(this, e);
            }
        }

        /// <summary>
        /// ErrorNodeイベントを発生させるメソッド
        /// </summary>
        /// <param name="e">NodeEventArgsのインスタンス</param>
        protected virtual void OnError(NodeEventArgs e)
        {
            if (ErrorNodeEvent != null)
            {
                ErrorNodeEvent(this, e);
            }
        }

        /// <summary>
        /// ChangeStateイベントを発生させるメソッド
        /// </summary>
        /// <param name="e">NodeEventArgsのインスタンス</param>
        protected virtual void OnChangeState(NodeEventArgs e)
        {
            if (ChangeStateEvent != null)
            {
                ChangeStateEvent(this, e);
            }
        }

        /// <summary>
        /// 上位ノードへの参照
        /// </summary>
        protected EMNodeBase _parent = null;

        /// <summary>
        /// 下位ノードへの参照
        /// </summary>
        protected ArrayList _children = ArrayList.Synchronized(new ArrayList());

        /// <summary>
        /// 時間の形式を表す
        /// </summary>
        protected const string TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 状態を取得または設定する
        /// </summary>
        [XmlIgnore]
        public abstract int State { get; set; }

        /// <summary>
        /// 製品コードを取得する
        /// </summary>
        [XmlIgnore]
        public abstract string ProductCode { get; }

        /// <summary>
        /// 製品バージョンを取得する
        /// </summary>
        [XmlIgnore]
        public abstract string ProductVersion { get; }
    }
}
