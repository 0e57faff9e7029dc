/*
 * A user control that shows one NodeDataModel in an EMGrid, chosen from a combo box, along with an
 * end-date picker and a period combo box, and that prints the grid. Picking a model in
 * dataComboBox loads it into the grid, works out the picker's MaxDate from the model's last data
 * time and the EndDaySettings, refills the period list and raises BeforeUpdating and then
 * ModelChanged. Picking a period writes the count and start time back into the model and redraws
 * the grid. Printing shares the print* fields: OnBeginPrint resets them, and each OnPrintPage call
 * draws one page and moves them forward, first by row and then by period.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

using TELRALOR.EMML.Node;
using C1.Win.C1FlexGrid;

namespace TELRALOR.EMML.Controls
{
	/// <summary>
	/// DataViewGrid の概容の説明です。
	/// </summary>
	public class DataViewGrid : System.Windows.Forms.UserControl
	{
		private C1.Win.C1Sizer.C1Sizer c1Sizer1;
		private System.Windows.Forms.Label dataLabel;
		private System.Windows.Forms.Label periodLabel;
		private System.Windows.Forms.Label unitLabel;
		public System.Windows.Forms.Label fromLabel;
		private System.Windows.Forms.ComboBox dataComboBox;
		private System.Windows.Forms.ComboBox periodComboBox;
		private EMGrid emGrid;
		/// <summary>
		/// Public so the host can reach the picker; the data combo handler gives it the
		/// EndDaySettings through endset.
		/// </summary>
		public DateTimePickerEx dateTimePickerEx;

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Used by both Preview and Print, whose OriginAtMargins values control how OnPrintPage
		/// places its origin.
		/// </summary>
		private System.Drawing.Printing.PrintDocument printDocument;
//	<20090410_追加>
		private TELRALOR.EMML.Node.EndDaySettings eday = new TELRALOR.EMML.Node.EndDaySettings();
//	</20090410_追加>
		private DataViewItem viewItem = null;

		/// <summary>
		/// Set only while dateTimePickerExUpdate replays the data combo handler. When true, the
		/// picker goes to its MaxDate rather than the model's StartTime.
		/// </summary>
		bool first = false;

		// 印刷用
		private const int COLUMN_RANGE = 4;
		/// <summary>
		/// Widest page over all periods, in grid pixels with 2 added per column, so OnPrintPage can
		/// pick a single scale for every page.
		/// </summary>
		private float printWidth = 0;
		/// <summary>
		/// Grid index of the first data column of the period being printed. It starts after the
		/// COLUMN_RANGE title columns and moves forward by one period's width each time.
		/// </summary>
		private int printCol = 0;
		/// <summary>
		/// Index of the period being printed. Printing ends once it reaches SelectedCount.Duration.
		/// </summary>
		private int printPeriod = 0;
		/// <summary>
		/// First body row for the next page. It is reset to the fixed row count at the start of
		/// each period.
		/// </summary>
		private int startRow = 0;
		/// <summary>
		/// Multiplier applied to the font height plus 2 to get the printed row height.
		/// </summary>
		private float cellMargin = 1;
		private int printPageNumber = 1;

		public DataViewGrid()
		{
			//
			// 必要な初期化を行います。
			//
			InitializeComponent();
			printDocument.DocumentName = Application.ProductName;
			printDocument.PrintController = new PrinterPageController();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。コード エディタを使って内容を
		/// 変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			#region 初期化
			this.emGrid = new EMGrid();
			this.c1Sizer1 = new C1.Win.C1Sizer.C1Sizer();
			this.dateTimePickerEx = new DateTimePickerEx();
			this.periodComboBox = new System.Windows.Forms.ComboBox();
			this.dataComboBox = new System.Windows.Forms.ComboBox();
			this.fromLabel = new System.Windows.Forms.Label();
			this.unitLabel = new System.Windows.Forms.Label();
			this.periodLabel = new System.Windows.Forms.Label();
			this.dataLabel = new System.Windows.Forms.Label();
			this.printDocument = new System.Drawing.Printing.PrintDocument();
			((System.ComponentModel.ISupportInitialize)(this.emGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.c1Sizer1)).BeginInit();
			this.c1Sizer1.SuspendLayout();
			this.SuspendLayout();
			#endregion
			// 
			// emGrid
			// 
			#region emGrid
			this.emGrid.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.emGrid.AllowEditing = false;
			this.emGrid.AllowMerging = C1.Win.C1FlexGrid.AllowMergingEnum.FixedOnly;
			this.emGrid.ColumnInfo = "1,1,0,0,0,80,Columns:0{Style:\"Format:\"\"#,#0.0\"\";\";}\t";
			this.emGrid.CurrentNode = null;
			this.emGrid.DragEnabled = true;
			this.emGrid.DropMode = C1.Win.C1FlexGrid.DropModeEnum.Manual;
			this.emGrid.Location = new System.Drawing.Point(4, 26);
			this.emGrid.Name = "emGrid";
			this.emGrid.Rows.Count = 1;
			this.emGrid.Rows.DefaultSize = 16;
			this.emGrid.Rows.Fixed = 0;
			this.emGrid.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
			this.emGrid.ShowSort = false;
			this.emGrid.Size = new System.Drawing.Size(632, 378);
			this.emGrid.StyleInfo = "Normal{Format:\"#,#0.0\";Font:MS UI Gothic, 9pt;}\tAlternate{}\tFixed{BackColor:Cont" +
				"rol;ForeColor:ControlText;Border:Flat,1,ControlDark,Both;}\tHighlight{BackColor" +
				":Highlight;ForeColor:HighlightText;}\tFocus{}\tEditor{}\tSearch{BackColor:Highlig" +
				"ht;ForeColor:HighlightText;}\tFrozen{BackColor:Beige;}\tNewRow{}\tEmptyArea{BackC" +
				"olor:AppWorkspace;Border:Flat,1,ControlDarkDark,Both;}\tSelectedColumnHeader{}\tS" +
				"electedRowHeader{}\tGrandTotal{BackColor:Black;ForeColor:White;}\tSubtotal0{BackC" +
				"olor:ControlDarkDark;ForeColor:White;}\tSubtotal1{BackColor:ControlDarkDark;Fore" +
				"Color:White;}\tSubtotal2{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal3{B" +
				"ackColor:ControlDarkDark;ForeColor:White;}\tSubtotal4{BackColor:ControlDarkDark;F" +
				"oreColor:White;}\tSubtotal5{BackColor:ControlDarkDark;ForeColor:White;}\tOpened{F" +
				"ormat:\"#,#0.0\";ForeColor:Black;}\tUnopened{Format:\"#,#0.0\";ForeColor:Blue;}\tCal" +
				"culated{Format:\"*#,#0.0\";ForeColor:Black;TextAlign:RightCenter;}\tUnopenedAndCal" +
				"culated{Format:\"*#,#0.0\";ForeColor:Blue;TextAlign:RightCenter;}\tOver{ForeColor:" +
				"Red;}\troughcharge{Format:\"#,##0\";ForeColor:Black;TextAlign:RightCenter;}\t";
			this.emGrid.TabIndex = 7;
			this.emGrid.Tree.Column = 0;
			#endregion
			// 
			// c1Sizer1
			// 
			#region c1Sizer1
			this.c1Sizer1.Controls.Add(this.dateTimePickerEx);
			this.c1Sizer1.Controls.Add(this.periodComboBox);
			this.c1Sizer1.Controls.Add(this.dataComboBox);
			this.c1Sizer1.Controls.Add(this.fromLabel);
			this.c1Sizer1.Controls.Add(this.unitLabel);
			this.c1Sizer1.Controls.Add(this.periodLabel);
			this.c1Sizer1.Controls.Add(this.dataLabel);
			this.c1Sizer1.Controls.Add(this.emGrid);
			this.c1Sizer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c1Sizer1.GridDefinition = "4.41176470588235:False:True;92.6470588235294:False:False;\t9.375:False:True;26.56" +
				"25:False:True;8.75:False:True;17.34375:False:True;3.75:False:True;17.03125:False" +
				":True;12.1875:False:False;";
			this.c1Sizer1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.c1Sizer1.Location = new System.Drawing.Point(0, 0);
			this.c1Sizer1.Name = "c1Sizer1";
			this.c1Sizer1.Size = new System.Drawing.Size(640, 408);
			this.c1Sizer1.TabIndex = 1;
			this.c1Sizer1.TabStop = false;
			#endregion
			// 
			// dateTimePickerEx
			// 
			#region dateTimePickerEx
			this.dateTimePickerEx.CustomFormat = "yyyy年";
			this.dateTimePickerEx.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePickerEx.Location = new System.Drawing.Point(302, 4);
			this.dateTimePickerEx.MaxDate = new System.DateTime(2006, 6, 30, 23, 59, 59, 0);
			this.dateTimePickerEx.Name = "dateTimePickerEx";
			this.dateTimePickerEx.ShowUpDown = true;
			this.dateTimePickerEx.Size = new System.Drawing.Size(111, 19);
			this.dateTimePickerEx.TabIndex = 9;
			this.dateTimePickerEx.Value = new System.DateTime(2006, 6, 6, 10, 26, 50, 906);
			this.dateTimePickerEx.ValueChanged += new System.EventHandler(this.dateTimePickerEx_ValueChanged);
			#endregion
			// 
			// periodComboBox
			// 
			#region periodComboBox
			this.periodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.periodComboBox.Location = new System.Drawing.Point(445, 4);
			this.periodComboBox.Name = "periodComboBox";
			this.periodComboBox.Size = new System.Drawing.Size(109, 20);
			this.periodComboBox.TabIndex = 8;
			this.periodComboBox.SelectedIndexChanged += new System.EventHandler(this.periodComboBox_SelectedIndexChanged);
			#endregion
			// 
			// dataComboBox
			// 
			#region dataComboBox
			this.dataComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.dataComboBox.Location = new System.Drawing.Point(68, 4);
			this.dataComboBox.Name = "dataComboBox";
			this.dataComboBox.Size = new System.Drawing.Size(170, 20);
			this.dataComboBox.TabIndex = 1;
			this.dataComboBox.SelectedIndexChanged += new System.EventHandler(this.dataComboBox_SelectedIndexChanged);
			#endregion
			// 
			// fromLabel
			// 
			#region fromLabel
			this.fromLabel.Location = new System.Drawing.Point(417, 4);
			this.fromLabel.Name = "fromLabel";
			this.fromLabel.Size = new System.Drawing.Size(24, 18);
			this.fromLabel.TabIndex = 4;
			this.fromLabel.Text = "まで";
			this.fromLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			#endregion
			// 
			// unitLabel
			// 
			#region unitLabel
			this.unitLabel.Location = new System.Drawing.Point(558, 4);
			this.unitLabel.Name = "unitLabel";
			this.unitLabel.Size = new System.Drawing.Size(78, 18);
			this.unitLabel.TabIndex = 6;
			this.unitLabel.Text = "単価";
			this.unitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			#endregion
			// 
			// periodLabel
			// 
			#region periodLabel
			this.periodLabel.Location = new System.Drawing.Point(242, 4);
			this.periodLabel.Name = "periodLabel";
			this.periodLabel.Size = new System.Drawing.Size(56, 18);
			this.periodLabel.TabIndex = 2;
			this.periodLabel.Text = "表示期間:";
			this.periodLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			#endregion
			// 
			// dataLabel
			// 
			#region dataLabel
			this.dataLabel.Location = new System.Drawing.Point(4, 4);
			this.dataLabel.Name = "dataLabel";
			this.dataLabel.Size = new System.Drawing.Size(60, 18);
			this.dataLabel.TabIndex = 0;
			this.dataLabel.Text = "表示データ:";
			this.dataLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			#endregion
			// 
			// printDocument
			// 
			#region printDocument
			this.printDocument.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.OnBeginPrint);
			this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.OnPrintPage);
			#endregion
			// 
			// DataViewGrid
			// 
			#region DataViewGrid
			this.Controls.Add(this.c1Sizer1);
			this.Name = "DataViewGrid";
			this.Size = new System.Drawing.Size(640, 408);
			((System.ComponentModel.ISupportInitialize)(this.emGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.c1Sizer1)).EndInit();
			this.c1Sizer1.ResumeLayout(false);
			this.ResumeLayout(false);
			#endregion
		}
		#endregion

		public PageSettings PageSettings
		{
			get { return printDocument.DefaultPageSettings; }
			set { printDocument.DefaultPageSettings = value; }
		}

		#region 表示中データ取得　--s--
		public NodeDataModel CurrentModel
		{
			get { return dataComboBox.SelectedItem as NodeDataModel; }
		}
		public EMNodeBase CurrentNode
		{
			get { return emGrid.CurrentNode; }
		}
		#endregion
		
	#region "Font変更 --s--"
		/// <summary>
		/// Hides the base Font and forwards it to the grid. The cast to int truncates, so 15.9pt
		/// counts as 15 and gives DisPlaySize 1, 20pt gives 2, and 38pt gives 4. Sizes above 40
		/// leave DisPlaySize unchanged. Columns are then refitted and the grid redrawn.
		/// </summary>
		public Font Font
		{
			get { return emGrid.Font; }
			set
			{
				emGrid.Font = value;
				////	DisPlaySizeをセットする
				if ((int)this.Font.Size <= 15)	{
					this.emGrid.DisPlaySize = 1;
				}
				else if ((int)this.Font.Size <= 25 && (int)this.Font.Size > 15) {
					this.emGrid.DisPlaySize = 2;
				}
				else if ((int)this.Font.Size <= 35 && (int)this.Font.Size > 25)	{
					this.emGrid.DisPlaySize = 3;
				}
				else if ((int)this.Font.Size <= 40 && (int)this.Font.Size > 35) {
					this.emGrid.DisPlaySize = 4;
				}

				emGrid.AutoSizeCols();	//':この関数を使って表示項目列のｻｲｽﾞを自動的にﾌｨｯﾄさせている
				emGrid.UpdateGrid();
			}
		}
	#endregion
	/// <summary>
	/// dragをセットするメソッド
	/// </summary>
		public bool drag
		{
			set
			{
				emGrid.DragEnabled = value;
			}
		}

		public bool AllowEditing
		{
			get { return emGrid.AllowEditing; }
			// The first four columns (the same count as COLUMN_RANGE) are read-only whatever the
			// value. This applies only to columns that exist when the setter runs.
			set	{
				emGrid.AllowEditing = value;
				// ユーザが編集可能にビューのタイトル部分は除外
				for (int i=0; i<4 && i<emGrid.Cols.Count; i++) {
					emGrid.Cols[i].AllowEditing = false;
				}
			}
		}
		public AllowDraggingEnum AllowDragging
		{
			get { return emGrid.AllowDragging; }
			set { emGrid.AllowDragging = value; }
		}

		public DataViewItem DataViewItem
		{
			get { return viewItem; }
			// Available models are appended, not replaced, so setting this twice lists them twice.
			// Selecting SelectedModel fires dataComboBox_SelectedIndexChanged, which loads the
			// grid.
			set
			{
				viewItem = value;
				if (viewItem != null)
				{
					dataComboBox.Items.AddRange(viewItem.AvailableModels);
					dataComboBox.SelectedItem = viewItem.SelectedModel;
				}
			}
		}

		public NodeDataModel SelectedModel
		{
			get { return dataComboBox.SelectedItem as NodeDataModel; }
			// Assigning a model that differs from the current one runs the full reload in
			// dataComboBox_SelectedIndexChanged.
			set { dataComboBox.SelectedItem = value; }
		}

		/// <summary>
		/// With OriginAtMargins false, OnPrintPage itself offsets drawing by the margin bounds.
		/// </summary>
		public void Preview()
		{
			DataViewGridPreview pv = new DataViewGridPreview();
			printDocument.OriginAtMargins = false;
			pv.Width = 800;
			pv.Height = 600;
			pv.PageSettings = printDocument.DefaultPageSettings;
			pv.Document = printDocument;
			pv.ShowDialog();
		}

//		<20090410 編集>
		public TELRALOR.EMML.Node.EndDaySettings EndDay
		{
			set { eday = value; }
		}
//		</20090410>
		public void Print()
		{
			// With OriginAtMargins true, OnPrintPage draws from 0,0 because the graphics origin
			// already sits at the margins. Printer, colour, duplex (only where supported), collate
			// and copies are copied from PageSettings before the dialog opens.
			PrintDialog	printDialog = new PrintDialog();
			printDocument.OriginAtMargins = true;
			printDocument.PrinterSettings = PageSettings.PrinterSettings;
			printDocument.DefaultPageSettings.Color = PageSettings.Color;
			if (printDocument.PrinterSettings.CanDuplex) {
				printDocument.DefaultPageSettings.PrinterSettings.Duplex = PageSettings.PrinterSettings.Duplex;
			}
			printDocument.PrinterSettings.Collate = PageSettings.PrinterSettings.Collate;
			printDocument.PrinterSettings.Copies = PageSettings.PrinterSettings.Copies;

			printDialog.Document = printDocument;
			if (printDialog.ShowDialog() == DialogResult.OK)
			{
				try 
				{
					printDocument.Print();
				}
				catch
				{}
			}
		}

		public void UpdateGrid()
		{
			emGrid.UpdateGrid();
		}

		/// <summary>
		/// Expects SelectedItem to be a NodeDataModel; a null model throws at model.Unit. Steps run
		/// in this order: BeforeUpdating, then SetModel on the grid, then picker limits and value,
		/// then the period list, then ModelChanged, so subscribers see the grid already reloaded.
		/// </summary>
		private void dataComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			NodeDataModel model = dataComboBox.SelectedItem as NodeDataModel;
			unitLabel.Text = model.Unit;
//<20090212 集約と日次の表示期間追加中>

			#region dateTimePickerに多重代入していた処理を集約した
		
			System.OperatingSystem os = System.Environment.OSVersion;
			OnBeforeUpdating(this);
			emGrid.SetModel(model);
			System.DateTime maxDateTime;

			dateTimePickerEx.endset = eday;
			dateTimePickerEx.MinDate = new DateTime(2000, 1, 1, 0, 0, 0);
			dateTimePickerEx.CustomFormat = model.EndTimeFormat;

			// Yearly view. Worked case: EndMonth 3, AsThisYear true, last data in month 5. Since 5
			// > 3, the picker is pushed to the MaxValue date and MaxDate becomes one year after
			// the last data time. When AsThisYear is false and the month is at or before EndMonth,
			// MaxDate moves back one year instead.
			if (model.EndTimeFormat == "yyyy年") {
				if (eday.AsThisYear) {
					if (model.RootNode.LastDataTime.Month > eday.EndMonth) {
						dateTimePickerEx.Value = Convert.ToDateTime(
												DateTime.MaxValue.ToString("yyyy/MM/dd"));
						dateTimePickerEx.MaxDate = model.RootNode.LastDataTime.AddYears(1);
					} else {
						dateTimePickerEx.MaxDate = model.RootNode.LastDataTime;
					}
				} else if (!eday.AsThisYear) {
					if (model.RootNode.LastDataTime.Month <= eday.EndMonth) {
						dateTimePickerEx.Value = Convert.ToDateTime(
												DateTime.MaxValue.ToString("yyyy/MM/dd"));
						dateTimePickerEx.MaxDate = model.RootNode.LastDataTime.AddYears(-1);
					} else {
						dateTimePickerEx.MaxDate = model.RootNode.LastDataTime;
					}
				}
			} else if (model.EndTimeFormat == "yyyy年M月") {
				maxDateTime = model.RootNode.LastDataTime;
				maxDateTime = new DateTime(maxDateTime.Year, maxDateTime.Month, 1);
				if (eday.EndDay < model.RootNode.LastDataTime.Day && eday.EndDay != 0 && eday.AsThisMonth) {
					dateTimePickerEx.Value = Convert.ToDateTime(
											DateTime.MaxValue.ToString("yyyy/MM/dd"));
					dateTimePickerEx.MaxDate = maxDateTime.AddMonths(1);
				} else if (eday.EndDay >= model.RootNode.LastDataTime.Day && eday.EndDay != 0 && !eday.AsThisMonth) {
					dateTimePickerEx.Value = Convert.ToDateTime(
											DateTime.MaxValue.ToString("yyyy/MM/dd"));
					dateTimePickerEx.MaxDate = maxDateTime.AddMonths(-1);
				} else {
					dateTimePickerEx.MaxDate = new DateTime(model.RootNode.LastDataTime.Year, 
														model.RootNode.LastDataTime.Month, 1);
				}
			} else {
				dateTimePickerEx.MaxDate = model.RootNode.LastDataTime;
			}

			// In a replay from dateTimePickerExUpdate, a model whose StartTime is MaxValue keeps
			// it, and any other model jumps to MaxDate. A normal selection restores the model's
			// own StartTime.
			if (first) {
				if (model.StartTime == DateTime.MaxValue) {
					dateTimePickerEx.Value = model.StartTime;
				} else {
					dateTimePickerEx.Value = dateTimePickerEx.MaxDate;
				}
			} else {
				dateTimePickerEx.Value = model.StartTime;
			}
			// firstClick is set only on Win32NT with a major version of 6 or higher.
			if (os.Platform == PlatformID.Win32NT && os.Version.Major >= 6) {
				dateTimePickerEx.firstClick = true;
			}

			// Clear sets the index to -1, which the period handler ignores. Setting SelectedItem
			// then fires that handler, which stores the picker value as StartTime and redraws the
			// grid.
			periodComboBox.Items.Clear();
			periodComboBox.Items.AddRange(model.DataCountItems);
			periodComboBox.SelectedItem = model.SelectedCount;
			#endregion
			// When showing the latest data, the selection moves to the first body row and the last
			// column.
			if (dateTimePickerEx.Value == DateTime.MaxValue) {
				emGrid.Select(emGrid.Rows.Fixed, emGrid.Cols.Count - 1);
			}

			OnModelChanged(this);

			// Empty picker text leaves fromLabel as it was.
			if (dateTimePickerEx.Text == "最新") {
				fromLabel.Text = "まで";
			} else if (dateTimePickerEx.Text.Length > 0) {
				fromLabel.Text = "から";
			}
//</20090212>
			// 瞬時選択時は、表示期間をさわれなくする
			if (dataComboBox.SelectedItem.ToString() == "瞬時電力") {
				dateTimePickerEx.Enabled = false;
				periodComboBox.Enabled = false;
			}
			else {
				dateTimePickerEx.Enabled = true;
				periodComboBox.Enabled = true;
			}
		}

		#region Event --s--
		/// <summary>
		/// Raised after the grid has the new model and the picker and period list have been set.
		/// </summary>
		public event System.EventHandler ModelChanged;

		/// <summary>
		/// Raised just before the grid is reloaded or redrawn, both on model change and on period
		/// change.
		/// </summary>
		public event System.EventHandler BeforeUpdating;

		protected virtual void OnModelChanged(object sender)
		{
			if (ModelChanged != null) {
				ModelChanged(sender, EventArgs.Empty);
			}
		}

		protected virtual void OnBeforeUpdating(object sender)
		{
			if (BeforeUpdating != null) {
				BeforeUpdating(sender, EventArgs.Empty);
			}
		}
		#endregion

		/// <summary>
		/// first is true only when AsThisYear is false. It is cleared right after the replay so
		/// that later user selections follow the normal StartTime path.
		/// </summary>
		public void dateTimePickerExUpdate()
		{
			///	<20090330>
			if (eday.AsThisYear == false) {
				first = true;
			} else {
				first = false;
			}
			///	</20090330>
			dataComboBox_SelectedIndexChanged(dataComboBox, null);
			first = false;
		}

		/// <summary>
		/// Clearing the period selection means the grid is not refreshed until a period is picked
		/// again, at which point the new picker value becomes StartTime.
		/// </summary>
		private void dateTimePickerEx_ValueChanged(object sender, System.EventArgs e)
		{
			///	<20090212 集約と日次の表示期間追加中>
			periodComboBox.SelectedIndex = -1;
			if (dateTimePickerEx.ShowUpDown == false) {
				if (dateTimePickerEx.Value > dateTimePickerEx.MaxDate) {
					this.fromLabel.Text = "まで";
				} else {
					this.fromLabel.Text = "から";
				}
			}
			///	</20090212>
		}

		/// <summary>
		/// An index of -1, whether from Clear or from a date change, is ignored.
		/// </summary>
		private void periodComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (periodComboBox.SelectedIndex != -1)
			{
				NodeDataModel model = dataComboBox.SelectedItem as NodeDataModel;
				model.SelectedCount = periodComboBox.SelectedItem as DataCountItem;
				model.StartTime = dateTimePickerEx.Value;
				OnBeforeUpdating(this);
				emGrid.UpdateGrid();
				if (dateTimePickerEx.Value == DateTime.MaxValue) {
					emGrid.Select(emGrid.Rows.Fixed, emGrid.Cols.Count - 1);
				}
			}
		}

//		<20090127>
		public void UpdateLastDataTime()
		{
			NodeDataModel model = dataComboBox.SelectedItem as NodeDataModel;
			dateTimePickerEx.CustomFormat = model.EndTimeFormat;
			System.DateTime maxDateTime;

			if (model.EndTimeFormat == "yyyy年") {
				if (eday.AsThisYear) {
					if (model.RootNode.LastDataTime.Month > eday.EndMonth) {
						dateTimePickerEx.MaxDate = model.RootNode.LastDataTime.AddYears(1);
						return;
					}
				} 
				if (!eday.AsThisYear) {
					if (model.RootNode.LastDataTime.Month <= eday.EndMonth) {
						dateTimePickerEx.MaxDate = model.RootNode.LastDataTime.AddYears(-1);
						return;
					}
				}
				dateTimePickerEx.MaxDate = model.RootNode.LastDataTime;
			} else if (model.EndTimeFormat == "yyyy年M月") {
				maxDateTime = model.RootNode.LastDataTime;
				maxDateTime = new DateTime(maxDateTime.Year, maxDateTime.Month, 1);
				if (eday.EndDay < model.RootNode.LastDataTime.Day && eday.EndDay != 0 && eday.AsThisMonth) {
					dateTimePickerEx.MaxDate = maxDateTime.AddMonths(1);
					return;
				} 
				if (eday.EndDay >= model.RootNode.LastDataTime.Day && eday.EndDay != 0 && !eday.AsThisMonth) {
					dateTimePickerEx.MaxDate = maxDateTime.AddMonths(-1);
					return;
				} 
				dateTimePickerEx.MaxDate = new DateTime(model.RootNode.LastDataTime.Year, 
														model.RootNode.LastDataTime.Month, 1);
			} else {
				dateTimePickerEx.MaxDate = model.RootNode.LastDataTime;
			}
		}
//		</20090127>

		private void OnBeginPrint(object sender, PrintEventArgs args)
		{	//':期間ごとの印刷幅を求め、その最大値を取っている

			// Runs once before the first page. For each period it adds up the four title columns
			// and that period's data columns, each plus 2. col is carried across periods so each
			// period starts where the last ended. Worked case: 3 data points with
			// ColumnPerDateTime 2 add 6 columns. The largest total becomes printWidth.
			NodeDataModel model = dataComboBox.SelectedItem as NodeDataModel;

			printWidth = 0;
			printCol = COLUMN_RANGE;
			printPeriod = 0;
			printPageNumber = 1;
			startRow = model.FixedRowCount;

			DataCountItem dCount = model.SelectedCount;
			for (int period = 0, col = COLUMN_RANGE;
				period < dCount.Duration; 
				period++
			)	{
				float pageWidth = 0;

				for (int c=0; c<COLUMN_RANGE; c++) {
					pageWidth += (emGrid.Cols[c].Width + 2);
				}

				for (int n = 0; n < dCount.GetDataCountInPeriod(model.NormalizeDateTime(model.StartTime), period) * model.ColumnPerDateTime; n++) {
					pageWidth += (emGrid.Cols[col].Width + 2);
					col++;
				}
				Console.WriteLine("pageWidth = {0}", pageWidth);

				if (printWidth < pageWidth) {
					printWidth = pageWidth;
				}
			}
			Console.WriteLine("printWidth = {0}", printWidth);
		}

		/// <summary>
		/// Draws one page: title and unit, header rows, then body rows from startRow for the period
		/// at printCol. It updates the state fields to say what the next page holds.
		/// </summary>
		private void OnPrintPage(object sender, PrintPageEventArgs args)
		{	//	印刷は括りに分割して印刷

			//<20090216_追加>
			System.Drawing.Graphics g = args.Graphics;

			NodeDataModel model = dataComboBox.SelectedItem as NodeDataModel;

			float	left;
			float	top;
			float	right;
			float	bottom;

			float x = 0;
			float y = 0;
			float w = 1;
			float h = (emGrid.Font.Height + 2) * cellMargin;

			// Shrinks the page to fit. Worked case: printWidth 1000 and margin width 750 give w
			// 0.75. All page coordinates are divided by w, so right becomes 1000 in grid units.
			if (printWidth > args.MarginBounds.Width)	{
				w = args.MarginBounds.Width / printWidth;
				g.ScaleTransform(w, w, MatrixOrder.Append);
			}

			if (printDocument.OriginAtMargins)	{
				left	= x = 0;
				top		= y = 0;
			}
			else	{
				left	= x = args.MarginBounds.Left / w;
				top		= y = args.MarginBounds.Top / w;
			}
			right	= args.MarginBounds.Width / w;
			bottom	= args.MarginBounds.Height / w;

			int row;
			int fRow = model.FixedRowCount;	//':ﾏﾙﾁｽﾍﾟﾝに伴うﾍｯﾀﾞ行
			Row rw;

			StringFormat format = new StringFormat();

			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;

			// Number of grid columns in the current period, the same count OnBeginPrint used.
			int width = 
				model.SelectedCount.GetDataCountInPeriod(model.NormalizeDateTime(model.StartTime), printPeriod) * model.ColumnPerDateTime;

			#region region 1
			// 名称
			g.DrawString(model.ToString(), emGrid.Font, Brushes.Black,
				new RectangleF(left, top + 1, right, h -1), format);

			StringFormat format2 = new StringFormat();
			format2.Alignment = StringAlignment.Far;
			format2.LineAlignment = StringAlignment.Center;

			g.DrawString(model.Unit, emGrid.Font, Brushes.Black, new RectangleF(left, top + 1, right, h -1), format2);

			// The title line takes one row height; the header rows start below it.
			top += h;
			for (row = 0; row < fRow; row++)
			{
				x = left;
				for (int type = 0; type < COLUMN_RANGE; type++) {
					// The four title cells are drawn once, on row 0, with the height of all fixed
					// rows so they read as merged.
					if (row == 0) {		// 1行目だけ表示
						g.DrawLine(Pens.Black, x, top, x, top + h * fRow);
						StringFormat fmt = CellStyleToStringFormat(
							emGrid.GetCellStyleDisplay(row, type), emGrid.Rows[row][type].GetType()
						);
						g.DrawString(
							emGrid.GetDataDisplay(row, type),
							emGrid.Font,
							Brushes.Black,
							new RectangleF(x+1, top + 1, emGrid.Cols[type].Width, h * fRow - 1),
							fmt
						);
					}
					x += emGrid.Cols[type].Width + 2;
				}
				float x1 = x;
					
				///	<20080510>
				float x2 = (fRow > 1 && row != (fRow -1)) ? x : left;
				///	</20080510>

				for (int col = printCol; col < printCol + width; col++) {
					// A header cell is drawn only where its text differs from the next column or
					// at the period's last column, so equal neighbours print as one wide cell.
					// Worked case: "A","A","B" print as one cell two columns wide followed by "B".
					if ( col == printCol + width -1 ||
						emGrid.GetDataDisplay(row, col) != emGrid.GetDataDisplay(row, col+1) )	{
						g.DrawLine(Pens.Black, x1, top, x1, top + h);
						x += emGrid.Cols[col].Width + 2;
						StringFormat fmt = CellStyleToStringFormat(
							emGrid.GetCellStyleDisplay(row, col), emGrid.Rows[row][col].GetType()
						);
						g.DrawString(
							emGrid.GetDataDisplay(row, col),
							emGrid.Font,
							Brushes.Black,
							new RectangleF(x1 + 1, top + 1, x - x1, h - 1),
							fmt
						);
						x1 = x;
					} else	{
						x += emGrid.Cols[col].Width + 2;
					}
				}
				if (row == 0) {
					g.DrawLine(Pens.Black, left, top, x, top);
				}
				g.DrawLine(Pens.Black, x, top, x, top + h);
				top += h;

				g.DrawLine(Pens.Black, x2, top, x, top);
			}
			#endregion

			for (row = startRow; row < emGrid.Rows.Count; row++)
			{
				x = left;
				rw = emGrid.Rows[row];
				g.DrawLine(Pens.Black, left, top, left, top + h);
				// One vertical line per tree level draws the indent gutter for the row's node.
				for (int level = 0; level < rw.Node.Level; level++)
				{
					x += emGrid.Tree.Indent;
					g.DrawLine(Pens.Black, x, top, x, top + h);
				}
				g.DrawString(
					emGrid.GetDataDisplay(row, 0),
					emGrid.Font,
					Brushes.Black,
					x + 1,
					top + 1
				);
				x = (left + emGrid.Cols[0].Width + 2);
				g.DrawLine(Pens.Black, x, top, x, top + h);

				for (int col = 1; col < COLUMN_RANGE; col++)
				{
					if (rw[col] != null)
					{
						StringFormat fmt = CellStyleToStringFormat(
							emGrid.GetCellStyleDisplay(row, col), rw[col].GetType()
						);
						
						g.DrawString(
							emGrid.GetDataDisplay(row, col),
							emGrid.Font,
							Brushes.Black,
							new RectangleF(x + 1, top + 1, emGrid.Cols[col].Width, h - 1),
							fmt
						);
					}
					x += emGrid.Cols[col].Width + 2;
					g.DrawLine(Pens.Black, x, top, x, top + h);
				}
				// Data cells are offset by printCol so that only this period's columns are
				// printed.
				for (int col = 0; col < width; col++)
				{
					if (rw[col + printCol] != null)
					{
						StringFormat fmt = CellStyleToStringFormat(
							emGrid.GetCellStyleDisplay(row, col + printCol),
							rw[col + printCol].GetType()
						);
						g.DrawString(
							emGrid.GetDataDisplay(row, col + printCol),
							emGrid.Font,
							Brushes.Black,
							new RectangleF(
								x + 1, top + 1, 
								emGrid.Cols[col + printCol].Width, h - 1
							),
							fmt
						);
					}
					x += emGrid.Cols[col + printCol].Width + 2;
					g.DrawLine(Pens.Black, x, top, x, top + h);
				}
				top += h;
				g.DrawLine(Pens.Black, left + (GetBottomLineLevel(rw) * emGrid.Tree.Indent), top, x, top);
				// Stops once fewer than about two rows of space remain, leaving room for the
				// page-number line. The row just drawn counts as printed.
				if (top + h * 2 - left > bottom) {
					break;
				}
			}

			g.DrawLine(Pens.Black, left, top, x, top);
			g.DrawString(
				String.Format("ページ {0}", printPageNumber++),
				emGrid.Font,
				Brushes.Black,
				new RectangleF(left, y + bottom - h + 1, right, h-1),
				format
			);
			// All rows fit, so the next page starts the next period from the first body row.
			// HasMorePages stays false only after the last period.
			if (row == emGrid.Rows.Count)
			{
				printCol += width;
				printPeriod++;
				if (printPeriod < model.SelectedCount.Duration)
				{
					args.HasMorePages = true;
				}
				startRow = fRow;
			}
			else
			{
				// The rows were cut short, so the same period continues on the next page from the
				// row after the last one printed.
				startRow = row + 1;
				args.HasMorePages =  true;
			}
			//<20090216_追加>

		}

		/// <summary>
		/// Maps a grid cell's TextAlign to a StringFormat. The General* values right-align Decimal
		/// and StyledGridData and left-align everything else. Any unlisted value is logged and gets
		/// a default StringFormat.
		/// </summary>
		StringFormat CellStyleToStringFormat(CellStyle cs, Type type)
		{
			StringFormat sf = new StringFormat();
			switch (cs.TextAlign)
			{
				case TextAlignEnum.CenterBottom:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Far;
					break;
				case TextAlignEnum.CenterCenter:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case TextAlignEnum.CenterTop:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Near;
					break;
				case TextAlignEnum.LeftBottom:
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Far;
					break;
				case TextAlignEnum.LeftCenter:
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case TextAlignEnum.LeftTop:
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Near;
					break;
				case TextAlignEnum.RightBottom:
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Far;
					break;
				case TextAlignEnum.RightCenter:
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case TextAlignEnum.RightTop:
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Near;
					break;
				case TextAlignEnum.GeneralBottom:
					sf.Alignment = ((type == typeof(Decimal)) || (type == typeof(StyledGridData))) ? StringAlignment.Far : StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Far;
					break;
				case TextAlignEnum.GeneralCenter:
					sf.Alignment = ((type == typeof(Decimal)) || (type == typeof(StyledGridData))) ? StringAlignment.Far : StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case TextAlignEnum.GeneralTop:
					sf.Alignment = ((type == typeof(Decimal)) || (type == typeof(StyledGridData))) ? StringAlignment.Far : StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Near;
					break;
				default:
					Console.WriteLine("TextAlign = {0}", cs.TextAlign);
					break;
			}
			return sf;
		}

		/// <summary>
		/// Returns the tree level where a row's bottom line begins. Worked cases: a parent at level
		/// 1 gives 2, so the line starts past its children's gutter; a node with a next sibling
		/// gives its own level; a last child gives the next row's level, or 0 at the end of the
		/// grid.
		/// </summary>
		int GetBottomLineLevel(Row row)
		{
			int level = 0;
			if (row.Node.Children > 0)
			{
				level = row.Node.Level + 1;
			}
			else
			{
				C1.Win.C1FlexGrid.Node node = row.Node.GetNode(NodeTypeEnum.NextSibling);
				if (node == null)
				{
					if (row.Index == emGrid.Rows.Count - 1)
					{
						level = 0;
					}
					else
					{
						level = emGrid.Rows[row.Index + 1].Node.Level;
					}
				}
				else
				{
					level = row.Node.Level;
				}
			}
			return level;
		}
	}
}
