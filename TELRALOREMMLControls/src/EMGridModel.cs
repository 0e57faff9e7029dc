// EMGridModel.cs : EM フレキシブルグリッド MVC モデル

using System;
using System.Collections;

using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
    public abstract class EMGridModel
    {
        /// <summary>
        /// Root node that GetNode returns for a null parent; SetRootGroup can replace it after
        /// construction.
        /// </summary>
        protected EMNodeBase _rootGroup = null;
        /// <summary>
        /// The four captions serve as values indexed 0 to 3 in GetFixedHeaderData and as keys in
        /// GetFixedRowData, so their order decides which node property appears under which caption.
        /// </summary>
        protected string[] _headerData = { "名称", "機種", "アドレス", "最終データ時刻" };

        /// <summary>
        /// Handlers get the node and a Start/End pair whose meaning depends on which node event
        /// raised it.
        /// </summary>
        public delegate void ModelEventHandler(object sender, ModelEventArgs e);
        public event ModelEventHandler RowInsertedEvent;
        public event ModelEventHandler RowRemovedEvent;
        public event ModelEventHandler RowUpdatedEvent;
        public event EventHandler DataChangedEvent;
        public event ModelEventHandler ChangeNodeStateEvent;

        public EMGridModel(EMNodeBase rootGroup)
        {
            _rootGroup = rootGroup;
            // These are static events on EMNodeBase, so each model instance hears changes from
            // every node, not only those under _rootGroup.
            EMNodeBase.AddNodeEvent += new EMNodeBase.NodeEventHandler(OnAddNode);
            EMNodeBase.RemoveNodeEvent += new EMNodeBase.NodeEventHandler(OnRemoveNode);
            EMNodeBase.UpdateNodeEvent += new EMNodeBase.NodeEventHandler(OnUpdateNode);
            EMNodeBase.ChangeStateEvent += new EMNodeBase.NodeEventHandler(OnChangeNodeState);
        }

        public EMNodeBase RootNode
        {
            get { return _rootGroup; }
        }

        public class ModelEventArgs : EventArgs
        {
            private EMNodeBase _node;
            private int _start;
            private int _end;

            public ModelEventArgs(EMNodeBase node, int start, int end)
            {
                _node = node;
                _start = start;
                _end = end;
            }

            public EMNodeBase Node
            {
                get { return _node; }
            }

            public int Start
            {
                get { return _start; }
            }

            public int End
            {
                get { return _end; }
            }
        }

        // サブクラスでオーバーライド

        public virtual int FixedRowCount
        {
            get { return 1; }
        }

        public virtual int FixedColumnCount
        {
            get { return 1; }
        }

        // パブリック関数
        public void SetRootGroup(EMNodeBase node)
        {
            _rootGroup = node;
        }

        // サブクラスでオーバーライド
        public virtual int GetRowCount(EMNodeBase node)
        {
            // A null node stands for the level above the root, which holds exactly one row, the
            // root itself, matching GetNode with a null parent.
            if (node == null)
            {
                return 1;
            }

            return node.Children.Count;
        }

        // サブクラスでオーバーライド
        public virtual int GetColumnCount(EMNodeBase node)
        {
            // The base model reports ten columns for any node.
            return 10;
        }

        // サブクラスでオーバーライド
        public abstract Hashtable GetHeaderData(int row);

        // サブクラスでオーバーライド
        public virtual bool SetData(EMNodeBase node, object key, object editor)
        {
            // The base model accepts no edits and returns false.
            return false;
        }

        public virtual bool SetHashData(EMNodeBase node, Hashtable data)
        {
            return false;
        }

        // サブクラスでオーバーライド
        public abstract Hashtable GetRowData(EMNodeBase node);

        // サブクラスでオーバーライド
        public virtual string GetHeaderFormat(int row)
        {
            return null;
        }

        // サブクラスでオーバーライド
        public virtual string GetColumnFormat(int col)
        {
            // Columns 0 to 2 are plain text, column 3 lines up with the last-data-time caption,
            // and later columns use one-decimal grouping, e.g. 12345.67 shows as "12,345.7".
            if (col < 3)
            {
                return "s";
            }

            if (col == 3)
            {
                return "G";
            }

            return "#,#0.0";
        }

        // サブクラスでオーバーライド
        public virtual C1.Win.C1FlexGrid.TextAlignEnum GetColumnTextAlign(int col)
        {
            // The first four text columns align left and the numeric columns align right.
            if (col < 4)
            {
                return C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
            }

            return C1.Win.C1FlexGrid.TextAlignEnum.RightCenter;
        }

        // サブクラスでオーバーライド
        public virtual EMNodeBase GetNode(EMNodeBase parent, int row)
        {
            // A null parent denotes the top level, whose single row is the root.
            if (parent == null)
            {
                return _rootGroup;
            }

            return parent.GetChild(row);
        }

        // サブクラスでオーバーライド
        public virtual System.Windows.Forms.Control GetColumnEditor(int col)
        {
            return null;
        }

        // プライベートイベントハンドラ
        private void OnAddNode(object sender, NodeEventArgs e)
        {
            if (RowInsertedEvent != null)
            {
                // The row is the node's position among its siblings, giving a one-row range;
                // IndexOf 2 yields Start 2 and End 3 under e.Parent.
                int index = (sender as EMNodeBase).IndexOf;
                RowInsertedEvent(this, new ModelEventArgs(e.Parent, index, index + 1));
            }
        }

        private void OnRemoveNode(object sender, NodeEventArgs e)
        {
            if (RowRemovedEvent != null)
            {
                // The index is read when the event arrives, so it reflects the node's position at
                // that moment.
                int index = (sender as EMNodeBase).IndexOf;
                RowRemovedEvent(this, new ModelEventArgs(e.Parent, index, index + 1));
            }
        }

        private void OnUpdateNode(object sender, NodeEventArgs e)
        {
            if (RowUpdatedEvent != null)
            {
                // Start is 0, and End is 1 when the parent also needs refreshing, otherwise 0.
                RowUpdatedEvent(this,
                    new ModelEventArgs(sender as EMNodeBase,0,e.IsUpdateParent?1:0));
            }
        }

        /// <summary>
        /// Subclasses call this to announce a change that is not tied to a single row.
        /// </summary>
        protected void OnDataChanged()
        {
            if (DataChangedEvent != null)
            {
                DataChangedEvent(this, EventArgs.Empty);
            }
        }

        private void OnChangeNodeState(object sender, NodeEventArgs e)
        {
            if (ChangeNodeStateEvent != null)
            {
                ChangeNodeStateEvent(this,
                    new ModelEventArgs(sender as EMNodeBase, 0, 1));
            }
        }

        // プロテクテッド共通関数

        protected Hashtable GetFixedHeaderData(int row)
        {
            // Keys are the integer column indexes 0 to 3 and values are the captions; the row
            // argument is not used.
            Hashtable data = new Hashtable();

            for (int i = 0; i < _headerData.Length; i++)
            {
                data[i] = _headerData[i];
            }

            return data;
        }

        protected Hashtable GetFixedRowData(EMNodeBase node)
        {
            // Keys here are the caption strings, unlike the integer keys of GetFixedHeaderData.
            Hashtable data = new Hashtable();

            data[_headerData[0]] = node.Name;
            data[_headerData[1]] = node.ProductCode;
            data[_headerData[2]] = node.Address;

            // Nodes of type "G" get no last-data-time entry, so that cell has no value for them.
            if (node.Type != "G")
            {
                data[_headerData[3]] = node.LastDataTime;
            }

            return data;
        }
    }
}
