using System;

namespace TELRALOR.EMML.Node
{
    /// <summary>
    /// ノードイベントの情報を格納する
    /// </summary>
	public class NodeEventArgs : EventArgs
	{
        /// <summary>
        /// 親ノードを保持します
        /// </summary>
        private EMNodeBase parent = null;

        /// <summary>
        /// メッセージ文字列を保持します
        /// </summary>
        private string message = null;

        /// <summary>
        /// 親ノードも更新するかどうか決定するためのプロパティを保持します
        /// </summary>
        private bool updateParent = true;

        /// <summary>
        /// 親ノードとメッセージ文字列からインスタンスを初期化します
        /// </summary>
        /// <param name="parent">親ノード</param>
        /// <param name="msg">メッセージ文字列</param>
		public NodeEventArgs(EMNodeBase parent, string msg)
		{
			this.parent = parent;
			message = msg;
		}

        /// <summary>
        /// 親ノードとメッセージ文字列およびフィールド変数の更新有無からインスタンスを初期化します
        /// </summary>
        /// <param name="parent">親ノード</param>
        /// <param name="msg">メッセージ文字列</param>
        /// <param name="updateParent">フィールド変数の更新有無</param>
		public NodeEventArgs(EMNodeBase parent, string msg, bool updateParent)
		{
			this.parent = parent;
			message = msg;
            // Only this overload can set false; the two-argument form defaults to true.
            this.updateParent = updateParent;
		}

        /// <summary>
        /// 親ノードを取得します
        /// </summary>
		public EMNodeBase Parent
		{
			get { return parent; }
		}

        /// <summary>
        /// メッセージ文字列を取得します
        /// </summary>
		public string Message
		{
			get { return message; }
		}

        /// <summary>
        /// 親ノードを更新するかどうかを取得します
        /// </summary>
        public bool IsUpdateParent
        {
            get { return updateParent; }
        }
	}
}
