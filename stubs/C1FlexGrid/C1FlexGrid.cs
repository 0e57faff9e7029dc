// Stand-in for ComponentOne's C1.Win.C1FlexGrid.C1FlexGrid: an owner-drawn Windows Forms grid
// holding rows, columns and cell values, with fixed (header) rows and columns, the designer's
// ColumnInfo/StyleInfo strings, named and per-cell styles, outline tree rows, merged header
// cells, row selection, cell editing through a TextBox or a column's own editor control, and
// scrollbars. Only the members the program uses are here.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class C1FlexGrid : Control, ISupportInitialize
    {
        internal readonly object SyncRoot = new object();

        private readonly CellStyleCollection _styles;
        private readonly RowCollection _rows;
        private readonly ColumnCollection _cols;
        private readonly GridTree _tree;
        private readonly HScrollBar _hs = new HScrollBar();
        private readonly VScrollBar _vs = new VScrollBar();
        private readonly TextBox _textEditor = new TextBox();

        private int _sx, _sy;                 // scroll offsets of the non-fixed area, in pixels
        private bool _layoutDirty = true;
        private int _row = -1, _col = -1;     // current cell
        private Control _editor;
        private int _editRow, _editCol;
        private bool _finishing;
        private bool _allowEditing = true;
        private AllowMergingEnum _allowMerging = AllowMergingEnum.None;
        private SelectionModeEnum _selectionMode = SelectionModeEnum.Default;
        private DropModeEnum _dropMode = DropModeEnum.None;
        private string _columnInfo = "";
        private string _styleInfo = "";

        public event RowColEventHandler BeforeEdit;
        public event RowColEventHandler AfterEdit;
        public event ValidateEditEventHandler ValidateEdit;
        public event EventHandler EnterCell;

        public C1FlexGrid()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            _styles = new CellStyleCollection(this);
            _rows = new RowCollection(this);
            _cols = new ColumnCollection(this);
            _tree = new GridTree(this);
            _cols.Count = 10;
            _cols.Fixed = 1;
            _rows.Count = 50;
            _rows.Fixed = 1;
            _hs.Visible = false;
            _vs.Visible = false;
            _hs.Scroll += delegate { FinishEditing(); _sx = _hs.Value; Invalidate(); };
            _vs.Scroll += delegate { FinishEditing(); _sy = _vs.Value; Invalidate(); };
            _textEditor.BorderStyle = BorderStyle.None;
            _textEditor.Visible = false;
            Controls.Add(_hs);
            Controls.Add(_vs);
            Controls.Add(_textEditor);
        }

        // ---------------------------------------------------------------- collections, settings

        public RowCollection Rows => _rows;
        public ColumnCollection Cols => _cols;
        public CellStyleCollection Styles => _styles;
        public GridTree Tree => _tree;

        public AllowDraggingEnum AllowDragging { get; set; } = AllowDraggingEnum.None;
        public AllowSortingEnum AllowSorting { get; set; } = AllowSortingEnum.None;
        public bool ShowSort { get; set; }

        public bool AllowEditing
        {
            get { return _allowEditing; }
            set { _allowEditing = value; if (!value) FinishEditing(true); }
        }

        /// <summary>FixedOnly and Nodes both merge equal adjacent non-empty cells of the fixed rows.</summary>
        public AllowMergingEnum AllowMerging
        {
            get { return _allowMerging; }
            set { _allowMerging = value; Repaint(); }
        }

        public SelectionModeEnum SelectionMode
        {
            get { return _selectionMode; }
            set { _selectionMode = value; Repaint(); }
        }

        /// <summary>Manual lets the program handle the control's own DragDrop events.</summary>
        public DropModeEnum DropMode
        {
            get { return _dropMode; }
            set { _dropMode = value; AllowDrop = value != DropModeEnum.None; }
        }

        /// <summary>
        /// The designer's column string: "cols,fixedCols,0,0,0,defaultWidth,Columns:" followed by
        /// "index{Caption:"..";Style:"Format:""G"";";Width:n;}" entries separated by tabs.
        /// </summary>
        public string ColumnInfo
        {
            get { return _columnInfo; }
            set
            {
                _columnInfo = value;
                int colon = value.IndexOf("Columns:", StringComparison.Ordinal);
                string head = colon >= 0 ? value.Substring(0, colon) : value;
                string[] f = head.Split(',');
                _cols.Count = int.Parse(f[0], CultureInfo.InvariantCulture);
                if (f.Length > 1 && f[1].Trim().Length > 0) _cols.Fixed = int.Parse(f[1], CultureInfo.InvariantCulture);
                if (f.Length > 5 && f[5].Trim().Length > 0) _cols.DefaultSize = int.Parse(f[5], CultureInfo.InvariantCulture);
                if (colon < 0) return;
                string body = value.Substring(colon + "Columns:".Length);
                int i = 0;
                while (i < body.Length)
                {
                    int open = body.IndexOf('{', i);
                    if (open < 0) break;
                    int index = int.Parse(body.Substring(i, open - i).Trim(), CultureInfo.InvariantCulture);
                    int close = StyleParser.FindClose(body, open);
                    Column col = _cols[index];
                    foreach (KeyValuePair<string, string> kv in StyleParser.Pairs(body.Substring(open + 1, close - open - 1)))
                    {
                        switch (kv.Key)
                        {
                            case "Caption": col.Caption = kv.Value; break;
                            case "Name": col.Name = kv.Value; break;
                            case "Width": col.Width = int.Parse(kv.Value, CultureInfo.InvariantCulture); break;
                            case "Visible": col.Visible = bool.Parse(kv.Value); break;
                            case "AllowEditing": col.AllowEditing = bool.Parse(kv.Value); break;
                            case "Style": col.StyleNew.ParseString(kv.Value); break;
                        }
                    }
                    i = close + 1;
                }
            }
        }

        /// <summary>The designer's style string: "Name{Key:Value;...}" entries separated by tabs.</summary>
        public string StyleInfo
        {
            get { return _styleInfo; }
            set { _styleInfo = value; _styles.Parse(value); Repaint(); }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            _styles.Normal.Font = Font;
            base.OnFontChanged(e);
            LayoutChanged();
        }

        public void BeginInit() { }

        public void EndInit() { LayoutChanged(); }

        // ---------------------------------------------------------------- cells

        public object this[int row, int col]
        {
            get { return _rows[row][col]; }
            set { _rows[row][col] = value; }
        }

        public object GetData(int row, int col) => _rows[row][col];

        public bool SetData(int row, int col, object value)
        {
            _rows[row][col] = value;
            return true;
        }

        /// <summary>The cell's own style, or null.</summary>
        public CellStyle GetCellStyle(int row, int col) => _rows[row].GetCellStyle(_cols[col]);

        public void SetCellStyle(int row, int col, CellStyle style) => _rows[row].SetCellStyle(_cols[col], style);

        public void SetCellStyle(int row, int col, string styleName) => SetCellStyle(row, col, _styles[styleName]);

        /// <summary>The cell's value as shown: formatted through IFormattable with its format.</summary>
        public string GetDataDisplay(int row, int col)
        {
            object v = _rows[row][col];
            if (v == null) return "";
            string fmt = DisplayFormat(row, col);
            IFormattable f = v as IFormattable;
            if (!string.IsNullOrEmpty(fmt) && f != null)
            {
                try { return f.ToString(fmt, null) ?? ""; }
                catch (FormatException) { }   // e.g. "s" on a number: shown unformatted
            }
            return v.ToString() ?? "";
        }

        /// <summary>Format priority: cell style, row, then column and Normal (non-fixed rows) or Fixed (fixed rows).</summary>
        private string DisplayFormat(int row, int col)
        {
            Row r = _rows[row];
            Column c = _cols[col];
            CellStyle cs = r.GetCellStyle(c);
            if (cs != null && !string.IsNullOrEmpty(cs.Format)) return cs.Format;
            if (!string.IsNullOrEmpty(r.Format)) return r.Format;
            if (row < _rows.Fixed) return _styles.Fixed.Format;
            if (!string.IsNullOrEmpty(c.Format)) return c.Format;
            return _styles.Normal.Format;
        }

        /// <summary>
        /// The style the cell is drawn with: Normal, then Fixed for fixed cells, the column's
        /// style (non-fixed rows), the row's, the cell's own, and Highlight when selected.
        /// </summary>
        public CellStyle GetCellStyleDisplay(int row, int col)
        {
            Row r = _rows[row];
            Column c = _cols[col];
            CellStyle s = new CellStyle("");
            s.MergeWith(_styles.Normal);
            if (row < _rows.Fixed || col < _cols.Fixed) s.MergeWith(_styles.Fixed);
            if (row >= _rows.Fixed) s.MergeWith(c.Style);
            s.MergeWith(r.Style);
            s.MergeWith(r.GetCellStyle(c));
            if (IsSelected(row, col))
            {
                s.BackColor = _styles.Highlight.BackColor;
                s.ForeColor = _styles.Highlight.ForeColor;
            }
            if (!s.HasTextAlign && row < _rows.Fixed) s.TextAlign = TextAlignEnum.CenterCenter;
            if (s.Font == null) s.Font = Font;
            if (s.BackColor.IsEmpty) s.BackColor = BackColor;
            if (s.ForeColor.IsEmpty) s.ForeColor = ForeColor;
            return s;
        }

        private bool IsSelected(int row, int col)
        {
            if (row != _row || row < _rows.Fixed || col < _cols.Fixed) return false;
            return _selectionMode == SelectionModeEnum.Row || col == _col;
        }

        /// <summary>The block of equal header cells (row, col) belongs to; a single cell elsewhere.</summary>
        public CellRange GetMergedRange(int row, int col)
        {
            CellRange rg = new CellRange(row, col, row, col);
            if (_allowMerging == AllowMergingEnum.None || row >= _rows.Fixed) return rg;
            string text = GetDataDisplay(row, col);
            if (text.Length == 0) return rg;
            int lo = col < _cols.Fixed ? 0 : _cols.Fixed;
            int hi = col < _cols.Fixed ? Math.Min(_cols.Fixed, _cols.Count) - 1 : _cols.Count - 1;
            while (rg.c1 > lo && GetDataDisplay(row, rg.c1 - 1) == text) rg.c1--;
            while (rg.c2 < hi && GetDataDisplay(row, rg.c2 + 1) == text) rg.c2++;
            while (rg.r1 > 0 && SameRun(rg.r1 - 1, rg, text, lo, hi)) rg.r1--;
            while (rg.r2 < Math.Min(_rows.Fixed, _rows.Count) - 1 && SameRun(rg.r2 + 1, rg, text, lo, hi)) rg.r2++;
            return rg;
        }

        // Row r has exactly the same run of equal cells over rg's columns.
        private bool SameRun(int r, CellRange rg, string text, int lo, int hi)
        {
            for (int c = rg.c1; c <= rg.c2; c++)
                if (GetDataDisplay(r, c) != text) return false;
            if (rg.c1 > lo && GetDataDisplay(r, rg.c1 - 1) == text) return false;
            if (rg.c2 < hi && GetDataDisplay(r, rg.c2 + 1) == text) return false;
            return true;
        }

        // ---------------------------------------------------------------- current cell

        /// <summary>Current row (-1 when none).</summary>
        public int Row
        {
            get { return _row; }
            set { SetCurrent(value, _col); }
        }

        /// <summary>Current column (-1 when none).</summary>
        public int Col
        {
            get { return _col; }
            set { SetCurrent(_row, value); }
        }

        /// <summary>Makes (row, col) the current cell and scrolls it into view.</summary>
        public void Select(int row, int col)
        {
            SetCurrent(row, col);
            ShowCell(row, col);
        }

        private void SetCurrent(int row, int col)
        {
            row = Math.Min(row, _rows.Count - 1);
            col = Math.Min(col, _cols.Count - 1);
            if (row == _row && col == _col) return;
            FinishEditing();
            _row = row;
            _col = col;
            Repaint();
            OnEnterCell(EventArgs.Empty);
        }

        protected virtual void OnEnterCell(EventArgs e) => EnterCell?.Invoke(this, e);

        /// <summary>Scrolls so that (row, col) is visible.</summary>
        public void ShowCell(int row, int col)
        {
            lock (SyncRoot)
            {
                Geometry g = new Geometry(this);
                if (row >= _rows.Fixed && row < _rows.Count)
                {
                    int top = g.RowPos[row] - g.FixedH;
                    int bottom = top + _rows[row].HeightDisplay;
                    if (bottom > _sy + g.PageH) _sy = bottom - g.PageH;
                    if (top < _sy) _sy = top;
                }
                if (col >= _cols.Fixed && col < _cols.Count)
                {
                    int left = g.ColPos[col] - g.FixedW;
                    int right = left + _cols[col].WidthDisplay;
                    if (right > _sx + g.PageW) _sx = right - g.PageW;
                    if (left < _sx) _sx = left;
                }
            }
            LayoutChanged();
        }

        // ---------------------------------------------------------------- sizing

        public void AutoSizeCols() => AutoSizeCols(0, _cols.Count - 1, 0);

        /// <summary>Fits columns col1..col2 to their widest text (cells merged across columns aside), plus extraSpace.</summary>
        public void AutoSizeCols(int col1, int col2, int extraSpace)
        {
            lock (SyncRoot)
            {
                using (Bitmap bmp = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(bmp))
                using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
                {
                    for (int c = Math.Max(0, col1); c <= col2 && c < _cols.Count; c++)
                    {
                        float w = 0;
                        for (int r = 0; r < _rows.Count; r++)
                        {
                            string text = GetDataDisplay(r, c);
                            float indent = TreeIndent(r, c);
                            if (text.Length == 0 && indent == 0) continue;
                            CellRange rg = GetMergedRange(r, c);
                            if (rg.c1 != rg.c2) continue;
                            Font font = GetCellStyleDisplay(r, c).Font;
                            w = Math.Max(w, indent + g.MeasureString(text, font, PointF.Empty, sf).Width);
                        }
                        if (w > 0) _cols[c].Width = (int)Math.Ceiling(w) + 6 + extraSpace;
                    }
                }
            }
            LayoutChanged();
        }

        private int TreeIndent(int row, int col)
        {
            if (col != _tree.Column || row < _rows.Fixed || !_rows[row].IsNode) return 0;
            return _rows[row].Node.Level * _tree.Indent;
        }

        // ---------------------------------------------------------------- hit testing

        public HitTestInfo HitTest(Point pt) => HitTest(pt.X, pt.Y);

        /// <summary>The cell under a client point (Row/Col -1 where there is none).</summary>
        public HitTestInfo HitTest(int x, int y)
        {
            lock (SyncRoot)
            {
                Geometry g = new Geometry(this);
                return new HitTestInfo(g.RowAt(y), g.ColAt(x));
            }
        }

        /// <summary>Row under the mouse (-1 when none).</summary>
        public int MouseRow { get; private set; } = -1;

        /// <summary>Column under the mouse (-1 when none).</summary>
        public int MouseCol { get; private set; } = -1;

        /// <summary>The cell's rectangle in client coordinates.</summary>
        public Rectangle GetCellRect(int row, int col)
        {
            lock (SyncRoot)
            {
                Geometry g = new Geometry(this);
                return new Rectangle(g.X(col), g.Y(row), _cols[col].WidthDisplay, _rows[row].HeightDisplay);
            }
        }

        /// <summary>Positions of rows and columns for one layout pass.</summary>
        private class Geometry
        {
            public int[] RowPos, ColPos;
            public int FixedW, FixedH, TotalW, TotalH, ViewW, ViewH, PageW, PageH;
            public bool NeedH, NeedV;
            private readonly C1FlexGrid _g;

            public Geometry(C1FlexGrid grid)
            {
                _g = grid;
                RowCollection rows = grid._rows;
                ColumnCollection cols = grid._cols;
                RowPos = new int[rows.Count + 1];
                ColPos = new int[cols.Count + 1];
                for (int r = 0; r < rows.Count; r++)
                {
                    RowPos[r + 1] = RowPos[r] + rows[r].HeightDisplay;
                }
                for (int c = 0; c < cols.Count; c++)
                {
                    ColPos[c + 1] = ColPos[c] + cols[c].WidthDisplay;
                }
                FixedH = RowPos[Math.Min(rows.Fixed, rows.Count)];
                FixedW = ColPos[Math.Min(cols.Fixed, cols.Count)];
                TotalH = RowPos[rows.Count];
                TotalW = ColPos[cols.Count];
                Size client = grid.ClientSize;
                int sbw = SystemInformation.VerticalScrollBarWidth, sbh = SystemInformation.HorizontalScrollBarHeight;
                for (int pass = 0; pass < 2; pass++)
                {
                    ViewW = client.Width - (NeedV ? sbw : 0);
                    ViewH = client.Height - (NeedH ? sbh : 0);
                    NeedH = TotalW > ViewW;
                    NeedV = TotalH > ViewH;
                }
                ViewW = client.Width - (NeedV ? sbw : 0);
                ViewH = client.Height - (NeedH ? sbh : 0);
                PageW = Math.Max(1, ViewW - FixedW);
                PageH = Math.Max(1, ViewH - FixedH);
            }

            public int X(int c) => ColPos[c] - (c >= _g._cols.Fixed ? _g._sx : 0);
            public int Y(int r) => RowPos[r] - (r >= _g._rows.Fixed ? _g._sy : 0);

            public int ColAt(int x)
            {
                if (x < 0 || x >= ViewW) return -1;
                for (int c = 0; c < _g._cols.Count; c++)
                {
                    if (c >= _g._cols.Fixed && x < FixedW) return -1;
                    int w = _g._cols[c].WidthDisplay;
                    if (w > 0 && x >= X(c) && x < X(c) + w) return c;
                }
                return -1;
            }

            public int RowAt(int y)
            {
                if (y < 0 || y >= ViewH) return -1;
                for (int r = 0; r < _g._rows.Count; r++)
                {
                    if (r >= _g._rows.Fixed && y < FixedH) return -1;
                    int h = _g._rows[r].HeightDisplay;
                    if (h > 0 && y >= Y(r) && y < Y(r) + h) return r;
                }
                return -1;
            }
        }

        // ---------------------------------------------------------------- repainting

        /// <summary>Redraws, from any thread.</summary>
        internal void Repaint()
        {
            if (!IsHandleCreated || IsDisposed) return;
            if (InvokeRequired) BeginInvoke(new MethodInvoker(Invalidate));
            else Invalidate();
        }

        /// <summary>Sizes changed: scrollbars are recomputed before the next paint.</summary>
        internal void LayoutChanged()
        {
            _layoutDirty = true;
            Repaint();
        }

        /// <summary>Rows or columns were added or removed: keeps the current cell inside the grid.</summary>
        internal void StructureChanged()
        {
            if (_row >= _rows.Count) _row = _rows.Count - 1;
            if (_row < _rows.Fixed) _row = _rows.Count > _rows.Fixed ? _rows.Fixed : -1;
            if (_col >= _cols.Count) _col = _cols.Count - 1;
            if (_col < _cols.Fixed) _col = _cols.Count > _cols.Fixed ? _cols.Fixed : -1;
            if (_editor != null && (_editRow >= _rows.Count || _editCol >= _cols.Count)) FinishEditing(true);
            LayoutChanged();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutChanged();
        }

        private void UpdateScrollBars(Geometry g)
        {
            _layoutDirty = false;
            int maxX = Math.Max(0, g.TotalW - g.FixedW - g.PageW);
            int maxY = Math.Max(0, g.TotalH - g.FixedH - g.PageH);
            _sx = Math.Max(0, Math.Min(_sx, maxX));
            _sy = Math.Max(0, Math.Min(_sy, maxY));
            Size client = ClientSize;
            SetBar(_hs, g.NeedH, new Rectangle(0, g.ViewH, g.ViewW, client.Height - g.ViewH), g.TotalW - g.FixedW, g.PageW, _sx);
            SetBar(_vs, g.NeedV, new Rectangle(g.ViewW, 0, client.Width - g.ViewW, g.ViewH), g.TotalH - g.FixedH, g.PageH, _sy);
        }

        private void SetBar(ScrollBar bar, bool need, Rectangle bounds, int total, int page, int value)
        {
            if (need)
            {
                bar.Bounds = bounds;
                bar.Minimum = 0;
                bar.Maximum = Math.Max(0, total - 1);
                bar.LargeChange = Math.Max(1, page);
                bar.SmallChange = _rows.DefaultSize;
                bar.Value = Math.Min(value, bar.Maximum);
            }
            if (bar.Visible != need) bar.Visible = need;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (SyncRoot)
            {
                Graphics gr = e.Graphics;
                Geometry g = new Geometry(this);
                if (_layoutDirty) { UpdateScrollBars(g); g = new Geometry(this); }
                Color empty = _styles.EmptyArea.BackColor.IsEmpty ? SystemColors.AppWorkspace : _styles.EmptyArea.BackColor;
                using (SolidBrush b = new SolidBrush(empty)) gr.FillRectangle(b, ClientRectangle);
                int fr = Math.Min(_rows.Fixed, _rows.Count), fc = Math.Min(_cols.Fixed, _cols.Count);
                HashSet<CellRange> drawn = new HashSet<CellRange>();
                // Scrolling cells first, then the fixed bands over them.
                PaintArea(gr, g, new Rectangle(g.FixedW, g.FixedH, g.ViewW - g.FixedW, g.ViewH - g.FixedH), fr, _rows.Count, fc, _cols.Count, drawn);
                PaintArea(gr, g, new Rectangle(g.FixedW, 0, g.ViewW - g.FixedW, g.FixedH), 0, fr, fc, _cols.Count, drawn);
                PaintArea(gr, g, new Rectangle(0, g.FixedH, g.FixedW, g.ViewH - g.FixedH), fr, _rows.Count, 0, fc, drawn);
                PaintArea(gr, g, new Rectangle(0, 0, g.FixedW, g.FixedH), 0, fr, 0, fc, drawn);
                gr.ResetClip();
            }
            base.OnPaint(e);
        }

        private void PaintArea(Graphics gr, Geometry g, Rectangle clip, int r1, int r2, int c1, int c2, HashSet<CellRange> drawn)
        {
            if (clip.Width <= 0 || clip.Height <= 0) return;
            gr.SetClip(clip);
            for (int r = r1; r < r2; r++)
            {
                int h = _rows[r].HeightDisplay;
                int y = g.Y(r);
                if (h == 0 || y + h <= clip.Top) continue;
                if (y >= clip.Bottom) break;
                for (int c = c1; c < c2; c++)
                {
                    int w = _cols[c].WidthDisplay;
                    int x = g.X(c);
                    if (w == 0 || x + w <= clip.Left) continue;
                    if (x >= clip.Right) break;
                    CellRange rg = GetMergedRange(r, c);
                    Rectangle rc = new Rectangle(x, y, w, h);
                    if (!rg.IsSingleCell)
                    {
                        if (!drawn.Add(rg)) continue;
                        rc = Rectangle.FromLTRB(g.X(rg.c1), g.Y(rg.r1), g.X(rg.c2) + _cols[rg.c2].WidthDisplay, g.Y(rg.r2) + _rows[rg.r2].HeightDisplay);
                    }
                    DrawCell(gr, r, c, rc, rg.IsSingleCell ? rc : Rectangle.Intersect(rc, clip));
                }
            }
        }

        // rc is the cell or merged block; a merged block's text is placed in its part that is in view.
        private void DrawCell(Graphics gr, int row, int col, Rectangle rc, Rectangle inView)
        {
            CellStyle s = GetCellStyleDisplay(row, col);
            bool isFixed = row < _rows.Fixed || col < _cols.Fixed;
            using (SolidBrush back = new SolidBrush(s.BackColor)) gr.FillRectangle(back, rc);
            using (Pen line = new Pen(isFixed ? SystemColors.ControlDark : Color.FromArgb(0xC0, 0xC0, 0xC0)))
            {
                gr.DrawLine(line, rc.Right - 1, rc.Top, rc.Right - 1, rc.Bottom - 1);
                gr.DrawLine(line, rc.Left, rc.Bottom - 1, rc.Right - 1, rc.Bottom - 1);
            }
            Rectangle text = Rectangle.FromLTRB(inView.Left + 2, inView.Top + 1, inView.Right - 3, inView.Bottom - 2);
            int indent = TreeIndent(row, col);
            if (indent > 0 || (col == _tree.Column && row >= _rows.Fixed && _rows[row].IsNode))
            {
                DrawTreeLines(gr, row, rc);
                text = Rectangle.FromLTRB(text.Left + indent, text.Top, text.Right, text.Bottom);
            }
            object value = _rows[row][col];
            using (StringFormat sf = ToStringFormat(s.TextAlign, value))
            using (SolidBrush fore = new SolidBrush(s.ForeColor))
                gr.DrawString(GetDataDisplay(row, col), s.Font, fore, text, sf);
            if (row == _row && col == _col && Focused && _editor == null && _selectionMode != SelectionModeEnum.Row)
                ControlPaint.DrawFocusRectangle(gr, Rectangle.FromLTRB(rc.Left, rc.Top, rc.Right - 1, rc.Bottom - 1));
        }

        // Dotted outline lines: an elbow to the node from its parent's line, and the parent lines
        // of ancestors that have more children below.
        private void DrawTreeLines(Graphics gr, int row, Rectangle rc)
        {
            Node node = _rows[row].Node;
            int level = node.Level;
            if (level == 0) return;
            int half = _tree.Indent / 2;
            int mid = rc.Top + rc.Height / 2;
            using (Pen pen = new Pen(SystemColors.ControlDark) { DashStyle = DashStyle.Dot })
            {
                int x = rc.Left + 2 + (level - 1) * _tree.Indent + half;
                bool more = node.GetNode(NodeTypeEnum.NextSibling) != null;
                gr.DrawLine(pen, x, rc.Top, x, more ? rc.Bottom : mid);
                gr.DrawLine(pen, x, mid, x + half, mid);
                for (Node p = node.GetNode(NodeTypeEnum.Parent); p != null && p.Level > 0; p = p.GetNode(NodeTypeEnum.Parent))
                {
                    if (p.GetNode(NodeTypeEnum.NextSibling) == null) continue;
                    int px = rc.Left + 2 + (p.Level - 1) * _tree.Indent + half;
                    gr.DrawLine(pen, px, rc.Top, px, rc.Bottom);
                }
            }
        }

        private static StringFormat ToStringFormat(TextAlignEnum align, object value)
        {
            StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
            sf.Trimming = StringTrimming.Character;
            string name = align.ToString();
            if (name.StartsWith("Left")) sf.Alignment = StringAlignment.Near;
            else if (name.StartsWith("Center")) sf.Alignment = StringAlignment.Center;
            else if (name.StartsWith("Right")) sf.Alignment = StringAlignment.Far;
            else sf.Alignment = IsNumber(value) ? StringAlignment.Far : StringAlignment.Near;
            if (name.EndsWith("Top")) sf.LineAlignment = StringAlignment.Near;
            else if (name.EndsWith("Bottom")) sf.LineAlignment = StringAlignment.Far;
            else sf.LineAlignment = StringAlignment.Center;
            return sf;
        }

        private static bool IsNumber(object value)
        {
            IConvertible c = value as IConvertible;
            if (c == null) return false;
            TypeCode t = c.GetTypeCode();
            return t >= TypeCode.SByte && t <= TypeCode.Decimal;
        }

        // ---------------------------------------------------------------- mouse and keyboard

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (_editor != null && !FinishEditing()) return;
            Focus();
            HitTestInfo hit = HitTest(e.X, e.Y);
            if (hit.Row >= _rows.Fixed && hit.Col >= 0)
                Select(hit.Row, Math.Max(hit.Col, Math.Min(_cols.Fixed, _cols.Count - 1)));
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            HitTestInfo hit = HitTest(e.X, e.Y);
            MouseRow = hit.Row;
            MouseCol = hit.Col;
            base.OnMouseMove(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (MouseRow == _row && MouseCol == _col) StartEditing();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            FinishEditing();
            _sy -= e.Delta / 120 * 3 * _rows.DefaultSize;
            LayoutChanged();
            base.OnMouseWheel(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right:
                case Keys.PageUp: case Keys.PageDown: case Keys.Home: case Keys.End: case Keys.Enter:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        // Enter commits and Escape cancels an edit, whichever child control has the focus.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (_editor != null)
            {
                if (keyData == Keys.Enter) { FinishEditing(); return true; }
                if (keyData == Keys.Escape) { FinishEditing(true); return true; }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || _row < 0) return;
            Geometry g;
            lock (SyncRoot) g = new Geometry(this);
            int page = Math.Max(1, g.PageH / Math.Max(1, _rows.DefaultSize));
            int r = _row, c = _col;
            switch (e.KeyCode)
            {
                case Keys.Up: r--; break;
                case Keys.Down: case Keys.Enter: r++; break;
                case Keys.Left: c--; break;
                case Keys.Right: c++; break;
                case Keys.PageUp: r -= page; break;
                case Keys.PageDown: r += page; break;
                case Keys.Home: r = _rows.Fixed; break;
                case Keys.End: r = _rows.Count - 1; break;
                case Keys.F2: StartEditing(); e.Handled = true; return;
                default: return;
            }
            r = Math.Max(_rows.Fixed, Math.Min(r, _rows.Count - 1));
            c = Math.Max(_cols.Fixed, Math.Min(c, _cols.Count - 1));
            Select(r, c);
            e.Handled = true;
        }

        // Typing into a cell starts editing it with the typed character.
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || _editor != null || e.KeyChar < ' ' || !StartEditing()) return;
            if (_editor is TextBoxBase tb)
            {
                tb.Text = e.KeyChar.ToString();
                tb.SelectionStart = tb.Text.Length;
            }
            else if (_editor is UpDownBase ud)
            {
                ud.Text = e.KeyChar.ToString();
            }
            e.Handled = true;
        }

        // ---------------------------------------------------------------- editing

        /// <summary>The editor control while a cell is being edited, else null.</summary>
        public Control Editor => _editor;

        protected virtual void OnBeforeEdit(RowColEventArgs e) => BeforeEdit?.Invoke(this, e);
        protected virtual void OnAfterEdit(RowColEventArgs e) => AfterEdit?.Invoke(this, e);
        protected virtual void OnValidateEdit(ValidateEditEventArgs e) => ValidateEdit?.Invoke(this, e);

        public bool StartEditing() => StartEditing(_row, _col);

        /// <summary>
        /// Opens the editor on (row, col) when editing is allowed there and BeforeEdit does not
        /// cancel: the column's Editor, or a TextBox, placed over the cell.
        /// </summary>
        public bool StartEditing(int row, int col)
        {
            if (_editor != null && !FinishEditing()) return false;
            if (!_allowEditing || row < _rows.Fixed || col < _cols.Fixed || row >= _rows.Count || col >= _cols.Count) return false;
            if (!_cols[col].AllowEditing || !_rows[row].AllowEditing) return false;
            if (row != _row || col != _col) Select(row, col);
            else ShowCell(row, col);
            RowColEventArgs be = new RowColEventArgs(row, col);
            OnBeforeEdit(be);
            if (be.Cancel) return false;

            Control ed = _cols[col].Editor ?? _textEditor;
            object value = _rows[row][col];
            PropertyInfo valueProperty = ValueProperty(ed);
            if (ed is NumericUpDown nud) nud.Value = Math.Max(nud.Minimum, Math.Min(nud.Maximum, ToDecimal(value)));
            else if (valueProperty != null) valueProperty.SetValue(ed, value, null);
            else ed.Text = value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);

            _editor = ed;
            _editRow = row;
            _editCol = col;
            if (ed.Parent != this) Controls.Add(ed);
            ed.Bounds = GetCellRect(row, col);
            ed.Font = GetCellStyleDisplay(row, col).Font;
            ed.Visible = true;
            ed.BringToFront();
            ed.Focus();
            if (ed is TextBoxBase tb) tb.SelectAll();
            ed.Leave += Editor_Leave;
            Repaint();
            return true;
        }

        private void Editor_Leave(object sender, EventArgs e) => FinishEditing();

        // A custom editor control that has a public object-typed Value property (get and set)
        // takes and gives back the cell value through it; others go through Text.
        private static PropertyInfo ValueProperty(Control ed)
        {
            PropertyInfo p = ed.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance, null, typeof(object), Type.EmptyTypes, null);
            return p != null && p.CanRead && p.CanWrite ? p : null;
        }

        private static decimal ToDecimal(object value)
        {
            if (value == null) return 0;
            try { return Convert.ToDecimal(value, CultureInfo.CurrentCulture); }
            catch (FormatException) { return 0; }
            catch (InvalidCastException) { return 0; }
        }

        public bool FinishEditing() => FinishEditing(false);

        /// <summary>
        /// Ends the edit. Unless cancelled: ValidateEdit (cancelling keeps the editor open),
        /// the editor's value is stored, then AfterEdit.
        /// </summary>
        public bool FinishEditing(bool cancel)
        {
            if (_editor == null || _finishing) return true;
            _finishing = true;
            try
            {
                Control ed = _editor;
                int row = _editRow, col = _editCol;
                if (!cancel)
                {
                    ValidateEditEventArgs ve = new ValidateEditEventArgs(row, col);
                    OnValidateEdit(ve);
                    if (ve.Cancel)
                    {
                        ed.Focus();
                        return false;
                    }
                    _rows[row][col] = EditorValue(ed, row, col);
                }
                ed.Leave -= Editor_Leave;
                _editor = null;
                bool hadFocus = ed.ContainsFocus;
                ed.Visible = false;
                if (hadFocus) Focus();
                // A column's editor belongs to the program (often shared), so the grid lets go of it.
                if (ed != _textEditor) Controls.Remove(ed);
                Repaint();
                if (!cancel) OnAfterEdit(new RowColEventArgs(row, col));
                return true;
            }
            finally
            {
                _finishing = false;
            }
        }

        // NumericUpDown's Value, a custom editor's Value, or the text converted to the column's
        // DataType (or to the type of the value it replaces).
        private object EditorValue(Control ed, int row, int col)
        {
            if (ed is NumericUpDown nud) return nud.Value;
            PropertyInfo valueProperty = ValueProperty(ed);
            if (valueProperty != null) return valueProperty.GetValue(ed, null);
            string text = ed.Text;
            object old = _rows[row][col];
            Type type = _cols[col].DataType ?? (old is IConvertible && !(old is string) ? old.GetType() : null);
            if (type == null) return text;
            if (text.Length == 0) return null;
            try { return Convert.ChangeType(text, type, CultureInfo.CurrentCulture); }
            catch (FormatException) { return text; }
            catch (InvalidCastException) { return text; }
            catch (OverflowException) { return text; }
        }
    }
}
