/*
 * Base for a chart data item. A subclass fills _dataModels with the models it offers and picks one
 * as _selectedModel. Callers read that list, change the selection, and point every model at a new
 * root node through SetRootGroup.
 */
using TELRALOR.EMML.Node;
using TELRALOR.EMML.Controls;

namespace TELRALOR.EMML.Controls
{
    /// <summary>
    /// DataViewPanel に表示される表示項目
    /// </summary>
    public abstract class DataViewItem
    {
        /// <summary>使用可能な基底データモデル配列</summary>
        protected NodeDataModel[] _dataModels;
        /// <summary>
        /// Stays null until a subclass constructor or the SelectedModel setter assigns it.
        /// </summary>
        protected NodeDataModel _selectedModel = null;

        /// <summary>
        /// DataViewItem クラスのインスタンスを初期化します
        /// </summary>
        public DataViewItem()
        {

        }

        /// <summary>
        /// データ項目で使用可能な基底データモデルの配列を取得します
        /// </summary>
        public NodeDataModel[] AvailableModels
        {
            get
            {
                return _dataModels;
            }
        }

        /// <summary>
        /// グラフに表示するデータを参照するための基底データモデルを取得・設定します
        /// </summary>
        public NodeDataModel SelectedModel
        {
            get
            {
                return _selectedModel;
            }
            set
            {
                // Any model is accepted, including null or one that is not in AvailableModels.
                _selectedModel = value;
            }
        }

        /// <summary>
        /// データ収集開始のルートノードをセットします
        /// </summary>
        /// <param name="node"></param>
        public void SetRootGroup(EMNodeBase node)
        {
            // Every model gets the new root, not just the selected one. _dataModels must already
            // be set, or this throws.
            foreach (NodeDataModel model in _dataModels)
            {
                model.SetRootGroup(node);
            }
        }

    }
}
