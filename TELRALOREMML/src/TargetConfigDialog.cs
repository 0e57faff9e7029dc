/*
 * Shows an EMGridModel in an EMGrid tree grid so the user can edit hourly demand targets, monthly
 * targets, workdays, time zones or holidays for each node, then writes the values back to the
 * nodes. The caller assigns Model before the form loads, because the Load handler reads the
 * TargetModel kept by that setter to set the title and font and to build the grid. During editing,
 * ValidateEdit asks the model to check the editor text. AfterEdit copies a value typed on a group
 * ("G") row to that row's direct non-group children. On OK, the cells from column 4 onward of each
 * data row go into a Hashtable keyed by column minus 3 and are handed to the model's SetHashData.
 * The three static flags on the dialog control key filtering and range checks in every model's
 * editor handlers, so the most recently constructed model's settings apply to all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.C1FlexGrid;
using C1.Win.C1Command;

using TELRALOR.EMML.Controls;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML
{
    /// <summary>
    /// Modal form. The Cancel button closes it through its DialogResult, and the OK handler sets
    /// DialogResult.OK after saving.
    /// </summary>
    public class TargetConfigDialog : Form
    {
        private C1.Win.C1Sizer.C1Sizer c1Sizer1;
        private TELRALOR.EMML.Controls.EMGrid emGrid1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// Typed view of the assigned model, used by Load, the edit handlers and OK, so the
        /// assigned model is expected to derive from TargetModel.
        /// </summary>
        private TargetModel _model;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Remembers the last boolean pushed down from a group cell in AfterEdit, so repeated
        /// checks on a group cell alternate between true and false for the children.
        /// </summary>
        private bool SetBoolData = false;

        public TargetConfigDialog()
        {
            InitializeComponent();
        }

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose call, not from the
			// finalizer path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region プロパティ
        /// <summary>
        /// 表示する内容
        /// </summary>
        public EMGridModel Model
        {
            set
            {
                // The grid gets the model first; the cast result is kept separately so the dialog
                // can call TargetModel-only members.
                this.emGrid1.SetModel(value);
                _model = value as TargetModel;
            }
        }
        #endregion

        #region デザインモードサポートメソッド
        /// <summary>
        /// デザイナのサポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TargetConfigDialog));
      this.c1Sizer1 = new C1.Win.C1Sizer.C1Sizer();
      this.label1 = new System.Windows.Forms.Label();
      this.emGrid1 = new TELRALOR.EMML.Controls.EMGrid();
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.c1Sizer1)).BeginInit();
      this.c1Sizer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.emGrid1)).BeginInit();
      this.SuspendLayout();
      // 
      // c1Sizer1
      // 
      this.c1Sizer1.Controls.Add(this.label1);
      this.c1Sizer1.Controls.Add(this.emGrid1);
      this.c1Sizer1.Controls.Add(this.okButton);
      this.c1Sizer1.Controls.Add(this.cancelButton);
      this.c1Sizer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.c1Sizer1.GridDefinition = "93.6395759717314:False:False;4.24028268551237:False:True;\t78.2828282828283:False:" +
          "False;9.84848484848485:False:True;9.84848484848485:False:True;";
      this.c1Sizer1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.c1Sizer1.Location = new System.Drawing.Point(0, 0);
      this.c1Sizer1.Name = "c1Sizer1";
      this.c1Sizer1.Size = new System.Drawing.Size(792, 566);
      this.c1Sizer1.TabIndex = 0;
      this.c1Sizer1.TabStop = false;
      // 
      // label1
      // 
      this.label1.ForeColor = System.Drawing.Color.Red;
      this.label1.Location = new System.Drawing.Point(4, 538);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(620, 24);
      this.label1.TabIndex = 3;
      this.label1.Text = "注）変更後は過去のデータも新しい設定値で計算されます。過去の設定値のままのデータが必要な場合は、ＣＳＶ\nファイルを移動させるか" +
          "ファイル名を変更して、ＣＳＶファイルで確認してください。";
      this.label1.Visible = false;
      // 
      // emGrid1
      // 
      this.emGrid1.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
      this.emGrid1.AllowEditing = false;
      this.emGrid1.AllowMerging = C1.Win.C1FlexGrid.AllowMergingEnum.Nodes;
      this.emGrid1.ColumnInfo = "4,1,0,0,0,80,Columns:";
      this.emGrid1.CurrentNode = null;
      this.emGrid1.DisPlaySize = 0;
      this.emGrid1.DragEnabled = false;
      this.emGrid1.DropMode = C1.Win.C1FlexGrid.DropModeEnum.Manual;
      this.emGrid1.ImeMode = System.Windows.Forms.ImeMode.Disable;
      this.emGrid1.Location = new System.Drawing.Point(4, 4);
      this.emGrid1.Name = "emGrid1";
      this.emGrid1.Rows.Count = 1;
      this.emGrid1.Rows.DefaultSize = 16;
      this.emGrid1.Rows.Fixed = 0;
      this.emGrid1.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
      this.emGrid1.ShowSort = false;
      this.emGrid1.Size = new System.Drawing.Size(784, 530);
      this.emGrid1.StyleInfo = "Normal{Font:MS UI Gothic, 9pt;}\tAlternate{}\tFixed{BackColor:Control;ForeColor:ControlText;Border:Flat,1,ControlDark,Both;}\t" +
          "Highlight{BackColor:Highlight;ForeColor:HighlightText;}\tFocus{}\tEditor{}\tSearch{BackColor:Highlight;ForeColor:HighlightText;}\t" +
          "Frozen{BackColor:Beige;}\tNewRow{}\tEmptyArea{BackColor:AppWorkspace;Border:Flat,1,ControlDarkDark,Both;}\tSelectedColumnHeader{}\t" +
          "SelectedRowHeader{}\tGrandTotal{BackColor:Black;ForeColor:White;}\tSubtotal0{BackColor:ControlDarkDark;ForeColor:White;}\t" +
          "Subtotal1{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal2{BackColor:ControlDarkDark;ForeColor:White;}\t" +
          "Subtotal3{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal4{BackColor:ControlDarkDark;ForeColor:White;}\t" +
          "Subtotal5{BackColor:ControlDarkDark;ForeColor:White;}\tCustomStyle1{ForeColor:Blue;}\t";
      this.emGrid1.TabIndex = 0;
      this.emGrid1.Tree.Column = 0;
      this.emGrid1.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.emGrid1_BeforeEdit);
      this.emGrid1.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.emGrid1_AfterEdit);
      this.emGrid1.ValidateEdit += new C1.Win.C1FlexGrid.ValidateEditEventHandler(this.emGrid1_ValidateEdit);
      this.emGrid1.EnterCell += new System.EventHandler(this.emGrid1_EnterCell);
      // 
      // okButton
      // 
      this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.okButton.Location = new System.Drawing.Point(628, 538);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(78, 24);
      this.okButton.TabIndex = 1;
      this.okButton.Text = "OK";
      this.okButton.Visible = false;
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // cancelButton
      // 
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cancelButton.Location = new System.Drawing.Point(710, 538);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(78, 24);
      this.cancelButton.TabIndex = 2;
      this.cancelButton.Text = "閉じる";
      // 
      // TargetConfigDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
      this.ClientSize = new System.Drawing.Size(792, 566);
      this.Controls.Add(this.c1Sizer1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "TargetConfigDialog";
      this.Text = "デマンド、時間別目標値の設定";
      this.Load += new System.EventHandler(this.TargetConfigDialog_Load);
      ((System.ComponentModel.ISupportInitialize)(this.c1Sizer1)).EndInit();
      this.c1Sizer1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.emGrid1)).EndInit();
      this.ResumeLayout(false);

        }
        #endregion

        #region メンバ
        /// <summary>
        /// Base for every settings model in this dialog. It owns one NumericUpDown used as the cell
        /// editor, filters keystrokes and clamps values using the dialog's static flags, pushes
        /// group values to children, and range-checks edits.
        /// </summary>
        public abstract class TargetModel : EMGridModel
        {
            /// <summary>
            /// 数値の編集コントロール
            /// </summary>
            public System.Windows.Forms.NumericUpDown editor;

            public TargetModel(EMNode root)
                : base(root)
            {
                // Default editor range is 0 to 5999.9 with one decimal; derived constructors run
                // after this and may change Maximum or DecimalPlaces.
                this.editor = new System.Windows.Forms.NumericUpDown();
                this.editor.Minimum = 0;
                this.editor.Maximum = (decimal)5999.9;
                this.editor.DecimalPlaces = 1;
                this.editor.ImeMode = System.Windows.Forms.ImeMode.Disable;
                this.editor.KeyPress += new KeyPressEventHandler(editor_KeyPress);
                this.editor.KeyUp += new KeyEventHandler(editor_KeyUp);
            }

            /// <summary>
            /// Rejects '.' when decimals are off, a second '.' when they are on, ',' in workday
            /// mode, and '-' always. Backspace always passes. Any other key is blocked once the
            /// comma-free text is already one character longer than Maximum's string: with Maximum
            /// 5999.9 ("5999.9", 6 chars), input stops at 7 characters. The text checked is the
            /// text before the key is applied.
            /// </summary>
            private void editor_KeyPress(object sender, KeyPressEventArgs e)
            {
                NumericUpDown ne = (NumericUpDown)sender;
                string info = ne.Text;
                if (((pointflg) && (e.KeyChar == '.') && (ne.Text.IndexOf(".", 0, ne.Text.Length) >= 0))
                    || ((!pointflg) && (e.KeyChar == '.'))
                    || ((workdayflg) && (e.KeyChar == ','))
                    || (e.KeyChar == '-'))
                {
                    e.Handled = true;
                    return;
                }
                if (e.KeyChar == '\b')
                {
                    return;
                }
                else
                {
                    if (info.Replace(",", "").Length >= ne.Maximum.ToString().Length + 1)
                    {
                        e.Handled = true;
                    }
                }
            }
            /// <summary>
            /// Runs after the key has changed the text. Unparseable text is left alone so the user
            /// can keep typing.
            /// </summary>
            private void editor_KeyUp(object sender, KeyEventArgs e)
            {
                NumericUpDown ne = (NumericUpDown)sender;
                string info = ne.Text;
                double value;
                if (!double.TryParse(ne.Text, System.Globalization.NumberStyles.Any, null, out value))
                {
                    return;
                }
                // Without decimals, everything from the first '.' onward is dropped, e.g. "12.5"
                // becomes "12".
                if (!pointflg)
                {
                    if (ne.Text.IndexOf(".", 0, ne.Text.Length) >= 0)
                    {
                        ne.Text = ne.Text.Remove(ne.Text.IndexOf(".", 0, ne.Text.Length), ne.Text.Length - ne.Text.IndexOf(".", 0, ne.Text.Length));
                    }
                }
                // `info` is the text from before the truncation. Text longer than
                // decimal.MaxValue's digit string is skipped so decimal.Parse below does not see
                // it.
                if (info.Replace(",", "").Length > decimal.MaxValue.ToString().Length)
                {
                    return;
                }
                if (ne.Text.Length > 0)
                {
                    // Clamps at the top: with Maximum 5999.9, typing 6000 turns the text into
                    // "5999.9". Values equal to Maximum are rewritten to the same text.
                    if (decimal.Parse(ne.Text) >= ne.Maximum)
                    {
                        e.Handled = true;
                        ne.Text = ne.Maximum.ToString();
                    }
                }
            }
            /// <summary>
            /// Two fixed header rows: row 0 carries the group label and row 1 the per-column label,
            /// as produced by the derived GetHeaderData overrides.
            /// </summary>
            public override int FixedRowCount
            {
                get
                {
                    return 2;
                }
            }

            /// <summary>
            /// Columns below 4 use the base grid editor. From column 4 on, the shared numeric
            /// editor is returned, except in workday mode.
            /// </summary>
            public override Control GetColumnEditor(int col)
            {
                if (col < 4)
                {
                    return base.GetColumnEditor(col);
                }
                else
                {
                    // In workday mode each call builds a new editor whose Maximum is the day count
                    // of month col-3 in the current year: column 4 is month 1 and column 5 is
                    // month 2 (28 or 29). The new editor replaces the shared field, so
                    // ValidateEdit's later Minimum checks read it.
                    if (workdayflg)
                    {
                        this.editor = new System.Windows.Forms.NumericUpDown();
                        this.editor.Minimum = 0;
                        this.editor.Maximum = System.DateTime.DaysInMonth(DateTime.Now.Year, col - 3);
                        this.editor.DecimalPlaces = 0;
                        this.editor.ImeMode = System.Windows.Forms.ImeMode.Disable;
                        this.editor.KeyPress += new KeyPressEventHandler(editor_KeyPress);
                        this.editor.KeyUp += new KeyEventHandler(editor_KeyUp);
                    }
                    return editor;
                }
            }

            /// <summary>
            /// Base stores nothing and reports false; each concrete model overrides it to write the
            /// row table back to its node.
            /// </summary>
            public override bool SetHashData(EMNodeBase node, Hashtable data)
            {
                return false;
            }

            /// <summary>
            /// Same propagation as the dialog's AfterEdit handler, without the boolean toggle. It
            /// returns false for non-group rows.
            /// </summary>
            public virtual bool SetEditValue(EMGrid grid,int row,int col)
            {
                Row gridrow = grid.Rows[row];
                EMNode rownode = gridrow.UserData as EMNode;
                if (rownode.Type != "G")
                {
                    return false;
                }
                object val = gridrow[col];
                // Walks only the direct children of the group row's tree node. Nested group
                // children are skipped, not descended into.
                for (C1.Win.C1FlexGrid.Node node = gridrow.Node.GetNode(NodeTypeEnum.FirstChild); node != null;
                    node = node.GetNode(NodeTypeEnum.NextSibling))
                {
                    EMNode child = node.Key as EMNode;
                    if (child.Type != "G")
                    {
                        // ICloneable values are cloned so each child row holds its own instance
                        // instead of sharing the group's object.
                        ICloneable clone = val as ICloneable;
                        if (clone != null)
                        {
                            node.Row[col] = clone.Clone();
                        }
                        else
                        {
                            node.Row[col] = val;
                        }
                    }
                }
                // The group cell itself is replaced by the model's group value, which the base
                // sets to null.
                gridrow[col] = GetGroupValue(val);
                return true;
            }
            /// <summary>
            /// Value left in a group cell after its edit has been pushed to the children; null
            /// clears the cell.
            /// </summary>
            public virtual object GetGroupValue(object value)
            {
                return null;
            }

            /// <summary>
            /// 有効な値かを検証
            /// </summary>
            /// <param name="column"></param>
            /// <param name="control"></param>
            /// <returns></returns>
            public virtual bool ValidateEdit(int column, Control control)
            {
                double value;
                // Only NumericUpDown editors are checked; any other editor control is accepted as
                // is.
                NumericUpDown nume = control as NumericUpDown;
                if (nume != null)
                {
                    if (control.Text == null || control.Text == string.Empty)
                    {
                        return false;
                    }
                    if (control.Text.Length > decimal.MaxValue.ToString().Length)
                    {
                        return false;
                    }
                    // Rejects text made only of dots, or with two or more dots: "1..2" is 4
                    // characters against 2 without dots, and 4 > 3 fails, while "1.2" passes
                    // because 3 > 3 is false.
                    if ((control.Text.Replace(".", "").Length == 0) || (control.Text.Length > control.Text.Replace(".", "").Length + 1))
                    {
                        return false;
                    }
                    if (!double.TryParse(control.Text, System.Globalization.NumberStyles.Any, null, out value))
                    {
                        return false;
                    }
                    decimal txtval = decimal.Parse(control.Text);
                    // Workday mode bounds columns from 4 on by the day count of month column-3 in
                    // the current year. Time mode checks only column 4 and columns from 6 on,
                    // leaving column 5 unchecked. Every other model uses the editor's Minimum and
                    // Maximum for all columns.
                    if (workdayflg)
                    {
                        if (column >= 4)
                        {

                            if ((txtval < editor.Minimum) || (txtval > System.DateTime.DaysInMonth(DateTime.Now.Year, column - 3)))
                            { 
                            return false;
                            }
                        }
                    }
                    else if (timeflg)
                    {
                        if ((column == 4) || (column >= 6))
                        {
                            if ((txtval < editor.Minimum) || (txtval > editor.Maximum))
                            {
                                return false;
                            }
                        }
                    }
                    else if ((txtval < editor.Minimum) || (txtval > editor.Maximum))
                    {
                        return false;
                    }
                    // Writes the parsed decimal back, so the committed text is normalized, e.g.
                    // "007" becomes "7".
                    control.Text = txtval.ToString();
                }
                return true;
            }
        }

        /// <summary>
        /// 時通計量目標設定
        /// </summary>
        public class HourlyTargetModel : TargetModel
        {
            /// <summary>
            /// Hourly targets allow one decimal and use time-mode range checks.
            /// </summary>
            public HourlyTargetModel(EMNode root) : base(root)
            {
                workdayflg = false;
                pointflg = true;
                timeflg = true;

            }

            public override int GetColumnCount(EMNodeBase node)
            {
                return 5;
            }
            /// <summary>
            /// Adds one value column after the fixed header entries, keyed by the count of fixed
            /// entries.
            /// </summary>
            public override Hashtable GetHeaderData(int row)
            {
                System.Collections.Hashtable header = base.GetFixedHeaderData(row);
                int col = header.Count;
                header[col++] = "デマンド目標";

                return header;
            }

            /// <summary>
            /// Column 5 has no editor. Column 4 goes through TargetModel.GetColumnEditor. All other
            /// columns get the shared numeric editor directly.
            /// </summary>
            public override System.Windows.Forms.Control GetColumnEditor(int col)
            {
                if (col == 5)
                {
                    return null;
                }
                if (col == 4)
                {
                    return base.GetColumnEditor(col);
                }
                return editor;
            }

            /// <summary>
            /// Row 0 labels are plain strings; row 1 values are numbers shown with an hour suffix.
            /// </summary>
            public override string GetHeaderFormat(int row)
            {
                if (row == 0)
                {
                    return "s";
                }
                return "#0 時";
            }

            /// <summary>
            /// Value columns show one decimal with thousands separators, e.g. 1234.5 is shown as
            /// "1,234.5". Column 5 uses the "b" format.
            /// </summary>
            public override string GetColumnFormat(int col)
            {
                if (col < 3)
                {
                    return "s";
                }
                if (col == 3)
                {
                    return "g";
                }
                if (col == 5)
                {
                    return "b";
                }
                return "#,#0.0";
            }
            /// <summary>
            /// Fixed-column values are merged into the table returned by HourlyTargetData and
            /// overwrite any entries with the same keys.
            /// </summary>
            public override Hashtable GetRowData(EMNodeBase node)
            {
                System.Collections.Hashtable rowdata = node.HourlyTargetData;

                System.Collections.Hashtable basedata = base.GetFixedRowData(node);
                foreach (object fixeddata in basedata.Keys)
                {
                    rowdata[fixeddata] = basedata[fixeddata];
                }
                // For "U" nodes, keys 0 through 23 are replaced with "---".
                if (node.Type == "U")
                {
                    for (int i = 0; i <= 23; i++)
                    {
                        rowdata[i] = "---";
                    }
                }
                return rowdata;
            }
            public override bool SetHashData(EMNodeBase node, Hashtable data)
            {
                // The whole table built by the OK handler is stored on the node.
                node.HourlyTargetData = data;
                return true;
            }
            public override object GetGroupValue(object value)
            {
                return null;
            }

            public override string ToString()
            {
                return ("デマンド目標値設定");
            }
        }

        /// <summary>
        /// 月別計量目標設定
        /// </summary>
        public class MonthlyTargetModel : TargetModel
        {
            /// <summary>
            /// The base editor is created first; this widens its Maximum to 9999999.9, which raises
            /// the KeyPress length limit to 10 characters.
            /// </summary>
            public MonthlyTargetModel(EMNode root)
                : base(root)
            {
                workdayflg = false;
                pointflg = true;
                timeflg = false;

                this.editor.Maximum = (decimal)9999999.9;
                this.editor.DecimalPlaces = 1;
            }

            public override int GetColumnCount(EMNodeBase node)
            {
                // Four fixed columns plus one column per month.
                return 4 + 12;
            }

            public override string GetColumnFormat(int col)
            {
                if (col < 3)
                {
                    return "s";
                }
                if (col == 3)
                {
                    return "g";
                }
                return "#,#0.0";
            }
            /// <summary>
            /// Row 0 repeats the same label across all twelve month columns; row 1 holds the month
            /// numbers 1 to 12, which GetHeaderFormat shows with a month suffix.
            /// </summary>
            public override Hashtable GetHeaderData(int row)
            {
                System.Collections.Hashtable header = base.GetFixedHeaderData(row);
                int col = header.Count;
                for (int i = 0; i < 12; i++)
                {
                    if (row == 0)
                    {
                        header[col++] = "月目標";
                    }
                    else
                    {
                        header[col++] = (i + 1);
                    }
                }

                return header;
            }

            public override string GetHeaderFormat(int row)
            {
                if (row == 0)
                {
                    return "s";
                }
                return "#0 月";
            }
            /// <summary>
            /// Same merge as the hourly model, starting from the node's MonthlyTargetData table.
            /// </summary>
            public override Hashtable GetRowData(EMNodeBase node)
            {
                System.Collections.Hashtable rowdata = node.MonthlyTargetData;

                System.Collections.Hashtable basedata = base.GetFixedRowData(node);
                foreach (object fixeddata in basedata.Keys)
                {
                    rowdata[fixeddata] = basedata[fixeddata];
                }
                return rowdata;
            }

            public override bool SetHashData(EMNodeBase node, Hashtable data)
            {
                node.MonthlyTargetData = data;
                return true;
            }

            public override string ToString()
            {
                return ("月別目標値設定");
            }
        }
        /// <summary>
        /// 稼働日設定
        /// </summary>
        public class WorkdayModel : TargetModel
        {
            /// <summary>
            /// Workday counts are integers. Setting workdayflg makes GetColumnEditor and
            /// ValidateEdit use per-month day limits and makes KeyPress reject '.' and ','.
            /// </summary>
            public WorkdayModel(EMNode root)
                : base(root)
            {
                this.editor.DecimalPlaces = 0;
                workdayflg = true;
                pointflg = false;
                timeflg = false;
            }
            public override int GetColumnCount(EMNodeBase node)
            {
                return 4 + 12;
            }
            /// <summary>
            /// Same two-row header layout as the monthly model, with twelve month columns.
            /// </summary>
            public override Hashtable GetHeaderData(int row)
            {
                System.Collections.Hashtable header = base.GetFixedHeaderData(row);
                int col = header.Count;
                for (int i = 0; i < 12; i++)
                {
                    if (row == 0)
                    {
                        header[col++] = "稼働日";
                    }
                    else
                    {
                        header[col++] = (i + 1);
                    }
                }

                return header;
            }

            public override string GetHeaderFormat(int row)
            {
                if (row == 0)
                {
                    return "s";
                }
                return "#0 月";
            }
            public override string GetColumnFormat(int col)
            {
                if (col < 4)
                {
                    return base.GetColumnFormat(col);
                }
                // Day counts are shown as whole numbers with the "#" format.
                return "#";
            }
            /// <summary>
            /// Fixed-column values are merged into the node's WorkdayData table, overwriting same
            /// keys.
            /// </summary>
            public override Hashtable GetRowData(EMNodeBase node)
            {
                System.Collections.Hashtable rowdata = node.WorkdayData;

                System.Collections.Hashtable basedata = base.GetFixedRowData(node);
                foreach (object fixeddata in basedata.Keys)
                {
                    rowdata[fixeddata] = basedata[fixeddata];
                }
                return rowdata;
            }
            public override bool SetHashData(EMNodeBase node, Hashtable data)
            {
                // The whole table from the OK handler becomes the node's workday data.
                node.WorkdayData = data;
                return true;
            }

            public override string ToString()
            {
                return ("稼働日設定");
            }
        }
        /// <summary>
        /// 時間帯設定
        /// </summary>
        public class TimeZoneConfigModel : TargetModel
        {
            /// <summary>
            /// One dropdown editor wrapping TimeZoneConfigEditor is shared by all six time-zone
            /// columns.
            /// </summary>
            CustomEditors.UITypeEditorControl _editor = new CustomEditors.UITypeEditorControl(new TELRALOR.EMML.Controls.TimeZoneConfigEditor(), false);
            public TimeZoneConfigModel(EMNode root)
                : base(root)
            {
                workdayflg = false;
                pointflg = false;
                timeflg = false;
            }
            public override int GetColumnCount(EMNodeBase node)
            {
                // Four fixed columns plus six time-zone columns.
                return 4 + 6;
            }

            /// <summary>
            /// After a group edit, the group cell gets a fresh, empty TimeZoneConfig.
            /// </summary>
            public override object GetGroupValue(object value)
            {
                return new TELRALOR.EMML.Node.TimeZoneConfig();
            }
            /// <summary>
            /// Row 0 repeats each zone letter over its two columns; row 1 names the six sub-columns
            /// A-1 to C-2.
            /// </summary>
            public override Hashtable GetHeaderData(int row)
            {
                System.Collections.Hashtable header = base.GetFixedHeaderData(row);
                int col = header.Count;
                if (row == 0)
                {
                    header[col++] = "時間帯A";
                    header[col++] = "時間帯A";
                    header[col++] = "時間帯B";
                    header[col++] = "時間帯B";
                    header[col++] = "時間帯C";
                    header[col++] = "時間帯C";
                }
                else
                {
                    header[col++] = "時間帯A-1";
                    header[col++] = "時間帯A-2";
                    header[col++] = "時間帯B-1";
                    header[col++] = "時間帯B-2";
                    header[col++] = "時間帯C-1";
                    header[col++] = "時間帯C-2";


                }
                return header;
            }

            /// <summary>
            /// Puts the node's single TimeZoneConfig under six keys: i/2 picks the letter and i%2+1
            /// the suffix, so i=0 gives A-1, i=1 gives A-2, i=2 gives B-1 and i=5 gives C-2.
            /// </summary>
            public override Hashtable GetRowData(EMNodeBase node)
            {
                System.Collections.Hashtable rowdata = base.GetFixedRowData(node);
                TELRALOR.EMML.Node.TimeZoneConfig data = node.TimeZoneData;
                for (int i = 0; i <= 5; i++)
                {
                    rowdata[string.Format("時間帯{0}-{1}", (char)('A' + i / 2), i%2 + 1)] = data;
                }
                return rowdata;
            }

            /// <summary>
            /// Each zone column gets its own format code: column 4 uses "tz0" and column 9 uses
            /// "tz5".
            /// </summary>
            public override string GetColumnFormat(int col)
            {
                if (col < 4)
                {
                    return base.GetColumnFormat(col);
                }
                return string.Format("tz{0}", col - 4);
            }
            public override TextAlignEnum GetColumnTextAlign(int col)
            {
                return TextAlignEnum.LeftCenter;
            }
            /// <summary>
            /// Columns from 4 on use the shared time-zone editor.
            /// </summary>
            public override Control GetColumnEditor(int col)
            {
                if (col < 4)
                {
                    return base.GetColumnEditor(col);
                }
                return _editor;
            }

            /// <summary>
            /// The OK handler keys columns as column-3, so key 4 comes from grid column 7. The
            /// time-zone edit handlers write one value into every column from 4 on, so any of the
            /// six columns would give the same configuration.
            /// </summary>
            public override bool SetHashData(EMNodeBase node, Hashtable data)
            {
                node.TimeZoneData = data[4] as TELRALOR.EMML.Node.TimeZoneConfig;
                return true;
            }
            public override string ToString()
            {
                return ("時間帯設定");
            }
        }
        /// <summary>
        /// 休日設定
        /// </summary>
        public class HolidayConfigModel : TargetModel
        {
            /// <summary>
            /// One dropdown editor wrapping HolidayConfigEditor is shared by all month columns.
            /// </summary>
            CustomEditors.UITypeEditorControl _editor = new CustomEditors.UITypeEditorControl(new TELRALOR.EMML.Controls.HolidayConfigEditor(), false);

            public HolidayConfigModel(EMNode root)
                : base(root)
            {
                workdayflg = false;
                pointflg = false;
                timeflg = false;
            }
            public override int FixedRowCount
            {
                get
                {
                    // Holiday settings use a single header row of month dates.
                    return 1;
                }
            }

            public override int GetColumnCount(EMNodeBase node)
            {
                // Four fixed columns plus 13 month columns.
                return 17;
            }
            public override string GetHeaderFormat(int row)
            {
                return "y";
            }
            /// <summary>
            /// Resets every holiday entry of the passed object to 0 in place and returns that same
            /// object as the group cell's new value.
            /// </summary>
            public override object GetGroupValue(object value)
            {
                HolidayConfig holiday = value as HolidayConfig;
                for (int i = 0; i < holiday.Holidays; i++)
                {
                    holiday[i] = 0;
                }
                return holiday;
            }
            public override Hashtable GetHeaderData(int row)
            {
                Hashtable headerdata = base.GetFixedHeaderData(row);
                // The month headers start on the first day of the month containing the root
                // group's LastDataTime. Columns 4 to 16 hold that date and the first days of the
                // twelve following months.
                System.DateTime start = this._rootGroup.LastDataTime;
                start = new DateTime(start.Year, start.Month, 1);
                for (int col = 4; col < 4 + 13; col++)
                {
                    headerdata[col] = start;
                    start = start.AddMonths(1);
                }
                return headerdata;
            }
            public override Hashtable GetRowData(EMNodeBase node)
            {
                Hashtable rowdata = base.GetFixedRowData(node);
                System.DateTime start = this._rootGroup.LastDataTime;
                start = new DateTime(start.Year, start.Month, 1);
                // Holiday data is read for a 14-month window starting on that first day, then the
                // fixed-column values are copied over the matching keys.
                Hashtable holidaydata = node.GetHolidayData(start,start.AddMonths(14));
                foreach(object key in rowdata.Keys)
                {
                    holidaydata[key] =  rowdata[key];
                }
                return holidaydata;
            }

            public override System.Windows.Forms.Control GetColumnEditor(int col)
            {
                if (col < 4)
                {
                    return base.GetColumnEditor(col);
                }
                return _editor;
            }

            public override C1.Win.C1FlexGrid.TextAlignEnum GetColumnTextAlign(int col)
            {
                return C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
            }

            public override bool SetHashData(EMNodeBase node, Hashtable data)
            {
                // The window is recomputed exactly as in GetRowData, so data read for display is
                // written back over the same span.
                System.DateTime start = this._rootGroup.LastDataTime;
                start = new DateTime(start.Year, start.Month, 1);
                node.SetHolidayData(start, start.AddMonths(14),data);
                return true;
            }
            public override string ToString()
            {
                return ("休日設定");
            }
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 稼働日設定の使用
        /// </summary>
        private static bool workdayflg = false;

        /// <summary>
        /// 小数点の使用
        /// </summary>
        private static bool pointflg = false;

        /// <summary>
        /// 終了時間の判定
        /// </summary>
        private static bool timeflg = false;
        #endregion
        #region メソッド

        /// <summary>
        /// ダイアログ表示時に呼ばれます
        /// フォントの設定
        /// カラムの定義・データをセットします
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TargetConfigDialog_Load(object sender, EventArgs e)
        {
            // Requires the model's RootNode to be an EMRootGroup, because the grid font comes from
            // its FontSettings.
            this.Text = this._model.ToString();
            this.emGrid1.Font = (this._model.RootNode as EMRootGroup).FontSettings.Font;

            // Builds the rows and columns from the model; the column settings below need the
            // columns it creates.
            this.emGrid1.UpdateGrid();

            // Grid-wide editing is switched on, then the four fixed columns are locked
            // individually, leaving only the value columns editable.
            this.emGrid1.AllowEditing = true;
            for (int col = 0; col < 4; col++)
            {
                this.emGrid1.Cols[col].AllowEditing = false;
            }
            // Column 3 stays in the data but is hidden.
            this.emGrid1.Cols[3].Visible = false;
            this.emGrid1.Cols[4].AllowMerging = true;
            // Only some models have a column 5, so it is checked for before its merging is
            // changed.
            if (this.emGrid1.Cols.Count > 5)
            {
                this.emGrid1.Cols[5].AllowMerging = true;
            }

            // Exact type match, so a class derived from TimeZoneConfigModel would keep the numeric
            // AfterEdit handler. Removing a freshly created delegate works because delegates
            // compare equal by target and method.
            if (this._model.GetType() == typeof(TimeZoneConfigModel))
            {
                // カラムを数字入力ではなく、時間帯設定のエディタを使うように変更
                this.emGrid1.AfterEdit -= new RowColEventHandler(this.emGrid1_AfterEdit);
                this.emGrid1.AfterEdit += new RowColEventHandler(this.emGrid1_TimeZoneAfterEdit);
            }
            if (this._model.GetType() == typeof(HolidayConfigModel))
            {
                this.label1.Visible = false;
            }
            // Sizes the value columns from 4 to the last to fit their content, adding 16 of extra
            // space.
            this.emGrid1.AutoSizeCols(4, this.emGrid1.Cols.Count - 1, 16);
        }

        /// <summary>
        /// グリッドを変更した後に呼び出されるイベント
        /// 値の変更を反映し、子供に継承させます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void emGrid1_AfterEdit(object sender, RowColEventArgs e)
        {
            // Only group rows propagate; edits on other rows stay in their own cell.
            Row gridrow = this.emGrid1.Rows[e.Row];
            EMNode rownode = gridrow.UserData as EMNode;
            if (rownode.Type != "G")
            {
                return;
            }
            object val = gridrow[e.Col];
            // Toggle for boolean group cells: the first check sends true and sets SetBoolData, so
            // the next check sends false and clears it again.
            if ((val is bool) && (SetBoolData == true))
            {
                val = (!SetBoolData);
            }
            // Direct non-group children get the value, cloned when it is ICloneable; nested groups
            // are skipped.
            for (C1.Win.C1FlexGrid.Node node = gridrow.Node.GetNode(NodeTypeEnum.FirstChild); node != null;
                node = node.GetNode(NodeTypeEnum.NextSibling))
            {
                EMNode child = node.Key as EMNode;
                if (child.Type != "G")
                {
                    ICloneable clone = val as ICloneable;
                    if (clone != null)
                    {
                        node.Row[e.Col] = clone.Clone();
                    }
                    else
                    {
                        node.Row[e.Col] = val;
                    }
                }
            }
            // A boolean group cell is reset to unchecked so the next click registers again. Other
            // values become the model's group value.
            if (val is bool)
            {
                gridrow[e.Col] = false;
                SetBoolData = (bool)val;
            }
            else
            {
                gridrow[e.Col] = this._model.GetGroupValue(val);
            }
        }

        /// <summary>
        /// カラムを数字入力ではなく、時間帯設定のエディタを使うように変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void emGrid1_TimeZoneAfterEdit(object sender, RowColEventArgs e)
        {
            // Time-zone edits always fill the whole row, because the node stores one configuration
            // shown in all six columns.
            Row gridrow = this.emGrid1.Rows[e.Row];
            EMNode rownode = gridrow.UserData as EMNode;
            object val = gridrow[e.Col];
            // For a non-group row, the edited configuration is written to all its value columns.
            if (rownode.Type != "G")
            {
                this.SetRowData(e.Row, val);
                return;
            }
            for (C1.Win.C1FlexGrid.Node node = gridrow.Node.GetNode(NodeTypeEnum.FirstChild); node != null;
                node = node.GetNode(NodeTypeEnum.NextSibling))
            {
                EMNode child = node.Key as EMNode;
                if (child.Type != "G")
                {
                    ICloneable clone = val as ICloneable;
                    // Each direct non-group child gets its own clone across all value columns.
                    // This handler relies on the value implementing ICloneable.
                    this.SetRowData(node.Row.Index, clone.Clone());
                }
            }
            // The group row itself is reset to an empty configuration.
            this.SetRowData(gridrow.Index, new TimeZoneConfig());
        }

        /// <summary>
        /// OKクリック処理
        /// 編集した値のデータ送信。
        /// 送信中プログレスバー表示。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, EventArgs e)
        {
            int val = 0;
            ProgressDialog progress = new ProgressDialog();
            // Every non-fixed row is saved, group rows included.
            for (int row = this.emGrid1.Rows.Fixed; row < this.emGrid1.Rows.Count; row++)
            {
                EMNode node = this.emGrid1.Rows[row].UserData as EMNode;
                Hashtable data = new Hashtable();
                for (int col = 4; col < this.emGrid1.Cols.Count; col++)
                {
                    // Keys start at 1: column 4 maps to 1, so a monthly row with 16 columns yields
                    // keys 1 to 12.
                    data[col - 3] = this.emGrid1.Rows[row][col];
                }
                progress.Title = this._model.ToString() + "送信";
                progress.Msg = this._model.ToString() + "送信中です";
                // The progress range is the root's child count, and the position advances by one
                // per saved row.
                progress.Max = this._model.RootNode.ChildCount;
                progress.Min = 0;
                progress.Show();
                progress.Val = val;
                progress.Update();

                // The model decides where the row table goes on the node; the base TargetModel
                // stores nothing.
                this._model.SetHashData(node, data);
                val++;
            }
            progress.Close();
            // Setting DialogResult closes the modal dialog with OK.
            this.DialogResult = DialogResult.OK;
            
        }

        /// <summary>
        /// Writes the same object reference into every value column from 4 on.
        /// </summary>
        private void SetRowData(int row, object data)
        {
            for (int col = 4; col < this.emGrid1.Cols.Count; col++)
            {
                this.emGrid1.Rows[row][col] = data;
            }
        }

        /// <summary>
        /// 入力されたデータの検証
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void emGrid1_ValidateEdit(object sender, ValidateEditEventArgs e)
        {
            // The model checks the active editor control; a false result cancels the edit and
            // keeps the editor open.
            e.Cancel = !this._model.ValidateEdit(e.Col, this.emGrid1.Editor);
        }

        /// <summary>
        /// グループ、ユーザは入力不可にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void emGrid1_BeforeEdit(object sender, RowColEventArgs e)
        {
            // Editing is blocked whenever the current node is a group or a "U" node; with no
            // current node, the edit proceeds.
            if (((EMGrid)sender).CurrentNode != null)
            {
                if (((EMGrid)sender).CurrentNode.Type == "G" || ((EMGrid)sender).CurrentNode.Type == "U")//グループを自由に編集できないように
                {
                    e.Cancel = true;
                }
            }
        }

        private void emGrid1_EnterCell(object sender, EventArgs e)
        {
        }
        #endregion

    }
}
