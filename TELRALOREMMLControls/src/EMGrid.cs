using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELRALOR.EMML.Node;
using C1.Win.C1FlexGrid;

namespace TELRALOR.EMML.Controls
{
	/// <summary>
	/// EMGridModel を表示するツリー付きグリッド。行はノードの木(深さ優先)、列はモデルの列。
	/// モデルのイベント(ノードの追加・削除・変更)に従って表示を作り直す。
	/// </summary>
	public class EMGrid : C1FlexGrid
	{
		private EMGridModel _model = null;
		private object[] _keys = new object[0];
		private bool _dragEnabled = false;
		private int _disPlaySize = 0;
		private EMNodeBase _dragNode = null;
		private Point _dragStart;

		private delegate void NodeInvoker(EMNodeBase node);

		public EMGrid()
		{
			this.AfterEdit += new RowColEventHandler(this.EMGrid_AfterEdit);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Unhook();
			}
			base.Dispose(disposing);
		}

		#region プロパティ
		/// <summary>
		/// 選択行のノード(ヘッダ行なら null)
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public EMNodeBase CurrentNode
		{
			get
			{
				if (Row < Rows.Fixed || Row >= Rows.Count)
				{
					return null;
				}
				return Rows[Row].UserData as EMNodeBase;
			}
			set
			{
				int row = FindRow(value);
				if (row >= 0)
				{
					Select(row, Col < 0 ? 0 : Col);
				}
			}
		}

		/// <summary>
		/// ノードをドラッグしてグループへ移動できるなら true
		/// </summary>
		public bool DragEnabled
		{
			get { return _dragEnabled; }
			set
			{
				_dragEnabled = value;
				AllowDrop = value;
			}
		}

		/// <summary>
		/// 表示サイズ段階(DataViewGrid がフォントの大きさから決める)。行の高さをフォントに合わせる
		/// </summary>
		public int DisPlaySize
		{
			get { return _disPlaySize; }
			set
			{
				_disPlaySize = value;
				if (value > 0)
				{
					Rows.DefaultSize = Font.Height + 2;
				}
			}
		}
		#endregion

		#region モデル
		public void SetModel(EMGridModel model)
		{
			Unhook();
			_model = model;
			if (_model != null)
			{
				_model.RowInsertedEvent += new EMGridModel.ModelEventHandler(OnModelChanged);
				_model.RowRemovedEvent += new EMGridModel.ModelEventHandler(OnRowRemoved);
				_model.RowUpdatedEvent += new EMGridModel.ModelEventHandler(OnModelChanged);
				_model.ChangeNodeStateEvent += new EMGridModel.ModelEventHandler(OnModelChanged);
				_model.DataChangedEvent += new EventHandler(OnDataChanged);
			}
			UpdateGrid();
		}

		private void Unhook()
		{
			if (_model != null)
			{
				_model.RowInsertedEvent -= new EMGridModel.ModelEventHandler(OnModelChanged);
				_model.RowRemovedEvent -= new EMGridModel.ModelEventHandler(OnRowRemoved);
				_model.RowUpdatedEvent -= new EMGridModel.ModelEventHandler(OnModelChanged);
				_model.ChangeNodeStateEvent -= new EMGridModel.ModelEventHandler(OnModelChanged);
				_model.DataChangedEvent -= new EventHandler(OnDataChanged);
			}
		}

		// イベントはワーカースレッドからも来るので、UI スレッドで作り直す
		private void OnModelChanged(object sender, EMGridModel.ModelEventArgs e)
		{
			UpdateGridSafe();
		}

		private void OnDataChanged(object sender, EventArgs e)
		{
			UpdateGridSafe();
		}

		private void UpdateGridSafe()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(UpdateGrid));
			}
			else
			{
				UpdateGrid();
			}
		}

		/// <summary>
		/// 削除の通知はノードが親から外される前に来るので、作り直さずにその行と子孫の行を消す
		/// </summary>
		private void OnRowRemoved(object sender, EMGridModel.ModelEventArgs e)
		{
			EMNodeBase node = (e.Node == null) ? null : e.Node.GetChild(e.Start);
			if (node == null)
			{
				return;
			}
			if (InvokeRequired)
			{
				BeginInvoke(new NodeInvoker(RemoveNodeRows), new object[] { node });
			}
			else
			{
				RemoveNodeRows(node);
			}
		}

		private void RemoveNodeRows(EMNodeBase node)
		{
			int row = FindRow(node);
			if (row < 0)
			{
				return;
			}
			int level = Rows[row].Node.Level;
			int end = row + 1;
			while (end < Rows.Count && Rows[end].Node.Level > level)
			{
				end++;
			}
			Rows.RemoveRange(row, end - row);
		}

		private int FindRow(EMNodeBase node)
		{
			if (node == null)
			{
				return -1;
			}
			for (int r = Rows.Fixed; r < Rows.Count; r++)
			{
				if (Rows[r].UserData == node)
				{
					return r;
				}
			}
			return -1;
		}
		#endregion

		#region 表示の作成
		/// <summary>
		/// モデルから列・ヘッダ・行(ノードの木)を作り直す
		/// </summary>
		public void UpdateGrid()
		{
			if (_model == null)
			{
				return;
			}

			EMNodeBase current = CurrentNode;
			EMNodeBase root = _model.GetNode(null, 0);
			int fixedRows = _model.FixedRowCount;

			Rows.Count = fixedRows;
			Rows.Fixed = fixedRows;
			Cols.Count = _model.GetColumnCount(root);
			Cols.Fixed = _model.FixedColumnCount;

			// ヘッダ行: キーは列番号、最後の固定行の値が各列のデータのキー
			_keys = new object[Cols.Count];
			for (int r = 0; r < fixedRows; r++)
			{
				Rows[r].Format = _model.GetHeaderFormat(r);
				Hashtable header = _model.GetHeaderData(r);
				for (int c = 0; c < Cols.Count; c++)
				{
					Rows[r][c] = header[c];
					if (r == fixedRows - 1)
					{
						_keys[c] = header[c];
					}
				}
			}

			for (int c = 0; c < Cols.Count; c++)
			{
				Cols[c].Format = _model.GetColumnFormat(c);
				Cols[c].TextAlign = _model.GetColumnTextAlign(c);
				Cols[c].Editor = _model.GetColumnEditor(c);
			}

			AddNodeRows(null, 0);

			int row = FindRow(current);
			if (row < 0 && Rows.Count > Rows.Fixed)
			{
				row = Rows.Fixed;
			}
			if (row >= 0)
			{
				Select(row, Col < Cols.Fixed ? Cols.Fixed : Col);
			}
		}

		private void AddNodeRows(EMNodeBase parent, int level)
		{
			int count = _model.GetRowCount(parent);
			for (int i = 0; i < count; i++)
			{
				EMNodeBase node = _model.GetNode(parent, i);
				if (node == null)
				{
					continue;
				}

				int r = Rows.Count;
				Rows.InsertNode(r, level);
				Row row = Rows[r];
				row.UserData = node;

				Hashtable data = _model.GetRowData(node);
				for (int c = 0; c < Cols.Count; c++)
				{
					if (_keys[c] == null)
					{
						continue;
					}
					object value = data[_keys[c]];
					row[c] = value;
					StyledGridData styled = value as StyledGridData;
					if (styled != null && styled.Style != null)
					{
						SetCellStyle(r, c, Styles[styled.Style]);
					}
				}

				AddNodeRows(node, level + 1);
			}
		}
		#endregion

		#region 編集
		private void EMGrid_AfterEdit(object sender, RowColEventArgs e)
		{
			EMNodeBase node = Rows[e.Row].UserData as EMNodeBase;
			if (_model == null || node == null || _keys[e.Col] == null)
			{
				return;
			}
			if (_model.SetData(node, _keys[e.Col], Cols[e.Col].Editor))
			{
				UpdateGrid();
			}
		}
		#endregion

		#region ドラッグ＆ドロップ(ノードの移動)
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			_dragNode = null;
			if (_dragEnabled && e.Button == MouseButtons.Left)
			{
				_dragNode = NodeAt(e.X, e.Y);
				_dragStart = new Point(e.X, e.Y);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_dragNode != null && e.Button == MouseButtons.Left)
			{
				Size drag = SystemInformation.DragSize;
				if (Math.Abs(e.X - _dragStart.X) > drag.Width || Math.Abs(e.Y - _dragStart.Y) > drag.Height)
				{
					EMNodeBase node = _dragNode;
					_dragNode = null;
					DoDragDrop(node, DragDropEffects.Move);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			_dragNode = null;
			base.OnMouseUp(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			e.Effect = (DropTarget(e) != null) ? DragDropEffects.Move : DragDropEffects.None;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			EMNodeBase target = DropTarget(e);
			if (target != null)
			{
				target.MoveNode(DraggedNode(e));
			}
		}

		private static EMNodeBase DraggedNode(DragEventArgs e)
		{
			foreach (string format in e.Data.GetFormats())
			{
				EMNodeBase node = e.Data.GetData(format) as EMNodeBase;
				if (node != null)
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// ドロップ先のグループ。自分自身・自分の子孫・今の親へは移動しない
		/// </summary>
		private EMNodeBase DropTarget(DragEventArgs e)
		{
			EMNodeBase node = DraggedNode(e);
			Point p = PointToClient(new Point(e.X, e.Y));
			EMNodeBase target = NodeAt(p.X, p.Y);
			if (node == null || target == null || target == node || target == node.Parent
				|| target.Type != "G" || target.IsAscendant(node))
			{
				return null;
			}
			return target;
		}

		private EMNodeBase NodeAt(int x, int y)
		{
			int row = HitTest(x, y).Row;
			if (row < Rows.Fixed || row >= Rows.Count)
			{
				return null;
			}
			return Rows[row].UserData as EMNodeBase;
		}
		#endregion
	}
}
