/*
 * Shows one node's data as a chart in a maximized window, with a File menu and a toolbar for
 * saving the chart as an image, page setup, printing and closing. The caller sets DataModel, Node,
 * IsByYear and PageSettings before the form loads. The Load handler then asks the data model to
 * fill the chart, either by period or plainly. Page setup and printing share _pageSettings, so
 * settings accepted in the dialog are the ones printing uses. While bars are drawn, each series
 * gets a hatch brush chosen by its index from two fixed tables.
 */
using System;
using System.IO;
using System.Globalization;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using C1.Win.C1Chart;
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;

using TELRALOR.EMML.Node;

using ColumnType = C1.Win.C1FlexGrid.DataTypeEnum;

namespace TELRALOR.EMML.Controls
{
	public class ChartWindow : System.Windows.Forms.Form
	{
		private C1.Win.C1Chart.C1Chart c1Chart1;
		private C1.Win.C1Command.C1MainMenu c1MainMenu1;
		private C1.Win.C1Command.C1CommandHolder c1CommandHolder1;
		private C1.Win.C1Command.C1CommandLink c1CommandLink1;
		private C1.Win.C1Command.C1CommandLink c1CommandLink3;
		private C1.Win.C1Command.C1CommandLink c1CommandLink2;
		private C1.Win.C1Command.C1CommandLink c1CommandLink5;
		private C1.Win.C1Command.C1CommandLink c1CommandLink6;
		private C1.Win.C1Command.C1CommandMenu fileCommandMenu;
		private C1.Win.C1Command.C1Command saveAsCommand;
		private C1.Win.C1Command.C1Command pageSetupCommand;
		private C1.Win.C1Command.C1Command printCommand;
		private C1.Win.C1Command.C1Command closeCommand;
		private C1.Win.C1Command.C1CommandDock c1CommandDock1;
		private C1.Win.C1Command.C1ToolBar c1ToolBar1;
		private C1.Win.C1Command.C1CommandLink c1CommandLink7;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private C1.Win.C1Command.C1CommandLink c1CommandLink4;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Read only in Load, so it must be set before the form is shown.
		/// </summary>
		private EMNodeBase _node = null;
		private NodeDataModel _dataModel = null;
		/// <summary>
		/// Chooses between AddChartDataByPeriod and AddChartData when the form loads.
		/// </summary>
		private bool _isByYear = false;
		/// <summary>
		/// Used as the print settings and edited by the page setup dialog, which expects it to be
		/// non-null.
		/// </summary>
		private PageSettings _pageSettings = null;

		/// <summary>
		/// Backgrounds of bar hatch brushes, indexed by series modulo 21.
		/// </summary>
		private Color[] _seriesColors = new Color[]
		{
			Color.DarkMagenta , Color.DarkOrange,
			Color.DarkOliveGreen, Color.DarkOrchid,
			Color.DarkRed , Color.DarkSalmon,
			Color.DarkSeaGreen, Color.DarkSlateBlue, 
			Color.DarkSlateGray , Color.DarkTurquoise,
			Color.DarkViolet,  Color.DeepPink, 
			Color.DeepSkyBlue, Color.DimGray,
			Color.DodgerBlue, Color.Firebrick, 
			Color.FloralWhite, Color.ForestGreen,
			Color.Fuchsia, Color.Gainsboro, 
			Color.GhostWhite
		};

		/// <summary>
		/// Hatch patterns for bars, indexed by series modulo 8, so both tables cycle independently.
		/// </summary>
		private HatchStyle[] _seriesStyles = new HatchStyle[]
		{
			HatchStyle.Percent05 , HatchStyle.ForwardDiagonal,
			HatchStyle.BackwardDiagonal, HatchStyle.DiagonalCross ,
			HatchStyle.Percent25, HatchStyle.ZigZag,
			HatchStyle.HorizontalBrick, HatchStyle.SmallGrid
		};

		public ChartWindow()
		{
			InitializeComponent();

			// Clears the sample series stored in the designer PropBag, so the chart holds only
			// what the data model adds in Load.
			this.c1Chart1.ChartGroups[0].ChartData.SeriesList.RemoveAll();

			this.c1Chart1.Legend.Visible = true;
			this.c1Chart1.Legend.Compass = CompassEnum.North;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード 
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ChartWindow));
			this.c1Chart1 = new C1.Win.C1Chart.C1Chart();
			this.c1MainMenu1 = new C1.Win.C1Command.C1MainMenu();
			this.c1CommandHolder1 = new C1.Win.C1Command.C1CommandHolder();
			this.fileCommandMenu = new C1.Win.C1Command.C1CommandMenu();
			this.c1CommandLink3 = new C1.Win.C1Command.C1CommandLink();
			this.saveAsCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink2 = new C1.Win.C1Command.C1CommandLink();
			this.pageSetupCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink5 = new C1.Win.C1Command.C1CommandLink();
			this.printCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink6 = new C1.Win.C1Command.C1CommandLink();
			this.closeCommand = new C1.Win.C1Command.C1Command();
			this.c1CommandLink1 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandDock1 = new C1.Win.C1Command.C1CommandDock();
			this.c1ToolBar1 = new C1.Win.C1Command.C1ToolBar();
			this.c1CommandLink4 = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink7 = new C1.Win.C1Command.C1CommandLink();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.c1Chart1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.c1CommandHolder1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.c1CommandDock1)).BeginInit();
			this.c1CommandDock1.SuspendLayout();
			this.SuspendLayout();
			// 
			// c1Chart1
			// 
			this.c1Chart1.BackColor = System.Drawing.SystemColors.Window;
			this.c1Chart1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c1Chart1.Location = new System.Drawing.Point(0, 0);
			this.c1Chart1.Name = "c1Chart1";
			this.c1Chart1.PropBag = "<?xml version=\"1.0\"?><Chart2DPropBag Version=\"1.0.20062.16205\"><StyleCollection>" +
				"<NamedStyle Name=\"Area.default\" ParentName=\"Control\" StyleData=\"Border=None,Tran" +
				"sparent,1;AlignVert=Top;\" /><NamedStyle Name=\"Control\" ParentName=\"Control.defaul" +
				"t\" StyleData=\"Border=None,Transparent,1;BackColor=Window;\" /><NamedStyle Name=\"Ax" +
				"isY2\" ParentName=\"Area\" StyleData=\"Rotation=Rotate90;AlignHorz=Far;AlignVert=Cent" +
				"er;\" /><NamedStyle Name=\"Footer\" ParentName=\"Control\" StyleData=\"Border=None,Tra" +
				"nsparent,1;\" /><NamedStyle Name=\"Header\" ParentName=\"Control\" StyleData=\"Border=N" +
				"one,Transparent,1;Font=MS UI Gothic, 10pt, style=Bold;\" /><NamedStyle Name=\"Legend" +
				"\" ParentName=\"Legend.default\" /><NamedStyle Name=\"Area\" ParentName=\"Area.default\" " +
				"/><NamedStyle Name=\"LabelStyleDefault\" ParentName=\"LabelStyleDefault.default\" /><" +
				"NamedStyle Name=\"LabelStyleDefault.default\" ParentName=\"Control\" StyleData=\"Bord" +
				"er=None,Transparent,1;BackColor=Transparent;\" /><NamedStyle Name=\"PlotArea\" ParentN" +
				"ame=\"Area\" StyleData=\"Border=None,Transparent,1;\" /><NamedStyle Name=\"Control.defa" +
				"ult\" ParentName=\"\" StyleData=\"ForeColor=ControlText;Border=None,Transparent,1;Back" +
				"Color=Control;\" /><NamedStyle Name=\"Legend.default\" ParentName=\"Control\" StyleData" +
				"=\"Border=None,Transparent,1;Wrap=False;AlignVert=Top;\" /><NamedStyle Name=\"AxisY\" P" +
				"arentName=\"Area\" StyleData=\"Rotation=Rotate270;AlignHorz=Near;AlignVert=Center;\" /><" +
				"NamedStyle Name=\"AxisX\" ParentName=\"Area\" StyleData=\"Rotation=Rotate0;AlignHorz=Cen" +
				"ter;AlignVert=Bottom;\" /></StyleCollection><ChartGroupsCollection><ChartGroup Name=" +
				"\"Group1\" ChartType=\"Bar\" Use3D=\"False\"><DataSerializer DefaultSet=\"True\"><DataSeri" +
				"esCollection><DataSeriesSerializer><LineStyle Color=\"LightPink\" /><SymbolStyle Colo" +
				"r=\"LightPink\" OutlineColor=\"DeepPink\" Shape=\"Box\" /><SeriesLabel>series 0</SeriesLab" +
				"el><X>1;2;3;4;5</X><Y>20;22;19;24;25</Y><DataTypes>Single;Single;Double;Double;Dou" +
				"ble</DataTypes></DataSeriesSerializer><DataSeriesSerializer><LineStyle Color=\"Light" +
				"Blue\" /><SymbolStyle Color=\"LightBlue\" OutlineColor=\"DarkBlue\" Shape=\"Dot\" /><Series" +
				"Label>series 1</SeriesLabel><X>1;2;3;4;5</X><Y>8;12;10;12;15</Y><DataTypes>Single" +
				";Single;Double;Double;Double</DataTypes></DataSeriesSerializer><DataSeriesSerializ" +
				"er><LineStyle Color=\"LightGreen\" /><SymbolStyle Color=\"LightGreen\" OutlineColor=\"Da" +
				"rkGreen\" Shape=\"Tri\" /><SeriesLabel>series 2</SeriesLabel><X>1;2;3;4;5</X><Y>10;16" +
				";17;15;23</Y><DataTypes>Single;Single;Double;Double;Double</DataTypes></DataSeries" +
				"Serializer><DataSeriesSerializer><LineStyle Color=\"Orchid\" /><SymbolStyle Color=\"Or" +
				"chid\" OutlineColor=\"DarkOrchid\" Shape=\"Diamond\" /><SeriesLabel>series 3</SeriesLabel>" +
				"<X>1;2;3;4;5</X><Y>16;19;15;22;18</Y><DataTypes>Single;Single;Double;Double;Doubl" +
				"e</DataTypes></DataSeriesSerializer></DataSeriesCollection></DataSerializer></Char" +
				"tGroup><ChartGroup Name=\"Group2\"><DataSerializer /></ChartGroup></ChartGroupsColle" +
				"ction><Header Compass=\"North\" /><Footer Compass=\"South\" Visible=\"False\" /><Legend Com" +
				"pass=\"East\" Visible=\"False\" /><ChartArea /><Axes><Axis Max=\"5.5\" Min=\"0.5\" UnitMajo" +
				"r=\"1\" UnitMinor=\"1\" AutoMajor=\"True\" AutoMinor=\"False\" AutoMax=\"True\" AutoMin=\"Tr" +
				"ue\" Compass=\"South\"><GridMajor Visible=\"True\" Spacing=\"1\" /></Axis><Axis Max=\"26\" " +
				"Min=\"0\" UnitMajor=\"2\" UnitMinor=\"1\" AutoMajor=\"True\" AutoMinor=\"True\" AutoMax=\"Tr" +
				"ue\" AutoMin=\"False\" Compass=\"West\"><GridMajor Visible=\"True\" Spacing=\"2\" /></Axis>" +
				"<Axis Max=\"0\" Min=\"0\" UnitMajor=\"0\" UnitMinor=\"0\" AutoMajor=\"True\" AutoMinor=\"Tr" +
				"ue\" AutoMax=\"True\" AutoMin=\"True\" Compass=\"East\" /></Axes></Chart2DPropBag>";
			this.c1Chart1.Size = new System.Drawing.Size(792, 566);
			this.c1Chart1.TabIndex = 0;
			this.c1Chart1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.c1Chart1_MouseDown);
			this.c1Chart1.DrawDataSeries += new C1.Win.C1Chart.DrawDataSeriesEventHandler(this.c1Chart1_DrawDataSeries);
			// 
			// c1MainMenu1
			// 
			this.c1MainMenu1.CommandHolder = this.c1CommandHolder1;
			this.c1MainMenu1.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																						   this.c1CommandLink1});
			this.c1MainMenu1.Dock = System.Windows.Forms.DockStyle.Top;
			this.c1MainMenu1.Location = new System.Drawing.Point(0, 0);
			this.c1MainMenu1.Name = "c1MainMenu1";
			this.c1MainMenu1.Size = new System.Drawing.Size(792, 17);
			// 
			// c1CommandHolder1
			// 
			this.c1CommandHolder1.Commands.Add(this.fileCommandMenu);
			this.c1CommandHolder1.Commands.Add(this.saveAsCommand);
			this.c1CommandHolder1.Commands.Add(this.pageSetupCommand);
			this.c1CommandHolder1.Commands.Add(this.printCommand);
			this.c1CommandHolder1.Commands.Add(this.closeCommand);
			this.c1CommandHolder1.Owner = this;
			// 
			// fileCommandMenu
			// 
			this.fileCommandMenu.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																								this.c1CommandLink3,
																								this.c1CommandLink2,
																								this.c1CommandLink5,
																								this.c1CommandLink6});
			this.fileCommandMenu.Name = "fileCommandMenu";
			this.fileCommandMenu.Text = "ファイル(&F)";
			// 
			// c1CommandLink3
			// 
			this.c1CommandLink3.Command = this.saveAsCommand;
			// 
			// saveAsCommand
			// 
			this.saveAsCommand.Image = ((System.Drawing.Image)(resources.GetObject("saveAsCommand.Image")));
			this.saveAsCommand.Name = "saveAsCommand";
			this.saveAsCommand.Text = "名前をつけて保存(&A)...";
			this.saveAsCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.saveAsCommand_Click);
			// 
			// c1CommandLink2
			// 
			this.c1CommandLink2.Command = this.pageSetupCommand;
			this.c1CommandLink2.Delimiter = true;
			this.c1CommandLink2.SortOrder = 1;
			// 
			// pageSetupCommand
			// 
			this.pageSetupCommand.Name = "pageSetupCommand";
			this.pageSetupCommand.Text = "ページ設定(&S)...";
			this.pageSetupCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.pageSetupCommand_Click);
			// 
			// c1CommandLink5
			// 
			this.c1CommandLink5.Command = this.printCommand;
			this.c1CommandLink5.SortOrder = 2;
			// 
			// printCommand
			// 
			this.printCommand.Image = ((System.Drawing.Image)(resources.GetObject("printCommand.Image")));
			this.printCommand.Name = "printCommand";
			this.printCommand.Text = "印刷(&P)...";
			this.printCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.printCommand_Click);
			// 
			// c1CommandLink6
			// 
			this.c1CommandLink6.Command = this.closeCommand;
			this.c1CommandLink6.Delimiter = true;
			this.c1CommandLink6.SortOrder = 3;
			// 
			// closeCommand
			// 
			this.closeCommand.Name = "closeCommand";
			this.closeCommand.Text = "閉じる(&C)";
			this.closeCommand.Click += new C1.Win.C1Command.ClickEventHandler(this.closeCommand_Click);
			// 
			// c1CommandLink1
			// 
			this.c1CommandLink1.Command = this.fileCommandMenu;
			// 
			// c1CommandDock1
			// 
			this.c1CommandDock1.Controls.Add(this.c1ToolBar1);
			this.c1CommandDock1.Id = 9137506;
			this.c1CommandDock1.Location = new System.Drawing.Point(0, 17);
			this.c1CommandDock1.Name = "c1CommandDock1";
			this.c1CommandDock1.Size = new System.Drawing.Size(792, 32);
			// 
			// c1ToolBar1
			// 
			this.c1ToolBar1.CommandHolder = this.c1CommandHolder1;
			this.c1ToolBar1.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																						   this.c1CommandLink4,
																						   this.c1CommandLink7});
			this.c1ToolBar1.Location = new System.Drawing.Point(0, 0);
			this.c1ToolBar1.Name = "c1ToolBar1";
			this.c1ToolBar1.Size = new System.Drawing.Size(56, 24);
			this.c1ToolBar1.Text = "c1ToolBar1";
			// 
			// c1CommandLink4
			// 
			this.c1CommandLink4.Command = this.saveAsCommand;
			this.c1CommandLink4.Text = "名前をつけて保存";
			this.c1CommandLink4.ToolTipText = "名前をつけて保存";
			// 
			// c1CommandLink7
			// 
			this.c1CommandLink7.Command = this.printCommand;
			this.c1CommandLink7.Delimiter = true;
			this.c1CommandLink7.SortOrder = 1;
			this.c1CommandLink7.Text = "印刷";
			this.c1CommandLink7.ToolTipText = "印刷";
			// 
			// ChartWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.c1CommandDock1);
			this.Controls.Add(this.c1MainMenu1);
			this.Controls.Add(this.c1Chart1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ChartWindow";
			this.Text = "グラフ表示";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.ChartWindow_Load);
			((System.ComponentModel.ISupportInitialize)(this.c1Chart1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.c1CommandHolder1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.c1CommandDock1)).EndInit();
			this.c1CommandDock1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Saves the cursor so the wait cursor is shown only while the data model fills the chart.
		/// </summary>
		private void ChartWindow_Load(object sender, System.EventArgs e)
		{
			Cursor old = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			if (this._isByYear)
				_dataModel.AddChartDataByPeriod( c1Chart1, _node);
			else
				_dataModel.AddChartData( c1Chart1, _node);

			// Applied after the data is added, and only to chart group 0.
			c1Chart1.ChartGroups[0].Bar.ClusterWidth = 80;
			c1Chart1.ChartArea.Margins.SetMargins(0, 0, 0, 0);
			
			Cursor.Current = old;
		}

		/// <summary>
		/// 表示されているグラフの種類
		/// </summary>
		public Chart2DTypeEnum ChartType
		{
			get { return this.c1Chart1.ChartGroups.Group0.ChartType; }
			set { c1Chart1.ChartGroups.Group0.ChartType = value; }
		}

		/// <summary>
		/// TITLE
		/// </summary>
		public string Title
		{
			get { return this.c1Chart1.Header.Text; }
			set
			{
				this.c1Chart1.Header.Text = value;
			}
		}

		public NodeDataModel DataModel
		{
			get { return this._dataModel;}
			set 
			{
				this._dataModel = value;
				// Calls ToString on the new model for the header text, so a null model throws
				// here.
				this.Title = _dataModel.ToString(); 
			}
		}

		public EMNodeBase Node
		{
			get { return this._node; }
			set { this._node = value; }

		}

		public bool IsByYear
		{
			get { return this._isByYear; }
			set { this._isByYear = value; }

		}

		/// <summary>
		/// ページ設定
		/// </summary>
		public PageSettings PageSettings
		{
			get { return _pageSettings; }
			set { _pageSettings = value; }
		}


		private void closeCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			this.Close();//閉じる
		}

		private void printCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			// Scales the chart to one page using _pageSettings as last accepted in page setup.
			c1Chart1.PrintChart(
				PrintScaleEnum.FitToOnePage, Rectangle.Empty, _pageSettings);
		}

		private void pageSetupCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			try
			{
				//ページ設定ダイアログの作成
				PageSetupDialog setupDialog = new PageSetupDialog();
				// The dialog edits the shared PageSettings object directly, so the margin changes
				// below act on _pageSettings itself.
				setupDialog.PageSettings = this._pageSettings;
				setupDialog.PrinterSettings = new PrinterSettings();

				//pag.set.のメジャメントのを元に戻す
				// Mono's dialog takes and returns the margins unconverted, so there the scaling is
				// skipped; it would grow the margins on every OK.
				bool scaleMargins = RegionInfo.CurrentRegion.IsMetric && null == Type.GetType("Mono.Runtime");
				// Margins are stored in hundredths of an inch and scaled by 2.54 before display.
				// For example, a Top of 100 becomes 254.
				if (scaleMargins)
				{
					setupDialog.PageSettings.Margins.Top = 
						(int)Math.Round(setupDialog.PageSettings.Margins.Top * 2.54);
					setupDialog.PageSettings.Margins.Bottom = 
						(int)Math.Round(setupDialog.PageSettings.Margins.Bottom * 2.54);
					setupDialog.PageSettings.Margins.Left = 
						(int)Math.Round(setupDialog.PageSettings.Margins.Left * 2.54);
					setupDialog.PageSettings.Margins.Right = 
						(int)Math.Round(setupDialog.PageSettings.Margins.Right * 2.54);
				}

				// Replaces the fresh PrinterSettings assigned above with the ones carried by the
				// current page settings.
				setupDialog.PrinterSettings = this._pageSettings.PrinterSettings;

				//表示
				if (setupDialog.ShowDialog() == DialogResult.OK)
				{
					//設定を保存
					this._pageSettings = setupDialog.PageSettings;
					// On OK, the scaled values are not divided back; the dialog's result is kept
					// as is.
					this._pageSettings.PrinterSettings = setupDialog.PrinterSettings;
				}
					//元に戻す
				else if (scaleMargins)
				{
					setupDialog.PageSettings.Margins.Top = 
						(int)Math.Round(setupDialog.PageSettings.Margins.Top / 2.54);
					setupDialog.PageSettings.Margins.Bottom = 
						(int)Math.Round(setupDialog.PageSettings.Margins.Bottom / 2.54);
					setupDialog.PageSettings.Margins.Left = 
						(int)Math.Round(setupDialog.PageSettings.Margins.Left / 2.54);
					setupDialog.PageSettings.Margins.Right = 
						(int)Math.Round(setupDialog.PageSettings.Margins.Right / 2.54);
				}
			}
			catch (Exception ex)
			{
				// Any failure, including missing page settings, is reported in a message box
				// instead of propagating.
				MessageBox.Show(this, ex.Message, 
					Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void saveAsCommand_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			ImageCodecInfo[] info  = ImageCodecInfo.GetImageEncoders();
			Hashtable codecTable = new Hashtable( );	 
			int j=0;
			string[] filterArray = new string[info.Length];
			foreach (ImageCodecInfo ici in info)
			{
				// Only the first pattern of each encoder's list is used, such as "*.BMP" from
				// "*.BMP;*.DIB;*.RLE".
				filterArray[j] = ici.FilenameExtension.Split(';')[0];
				// Keys are upper-cased so the lookup after the dialog ignores the case of the
				// typed extension.
				codecTable.Add(filterArray[j].ToUpper(), ici);
				j++;
			}

			this.saveFileDialog1.Filter
				= "画像ファイル (" + string.Join( ", ", filterArray) + ")|"
				+ string.Join(";", filterArray) 
				+ "|全てのファイル (*.*)|*.*";

			this.saveFileDialog1.FilterIndex = 0;

			if ( this.saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// Builds the key as "*" plus the extension, so "chart.png" looks up "*.PNG". An
				// extension that is not the first one of its encoder finds nothing.
				ImageCodecInfo info2 = 
					codecTable["*" + Path.GetExtension( this.saveFileDialog1.FileName).ToUpper()] as ImageCodecInfo;
				if (info2 == null)
				{
					MessageBox.Show(this,
						"指定されたファイル形式には対応していません。", 
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);				
					return;
				}
				
				// The format comes from the matched encoder's FormatID, not from the filter the
				// user picked.
				c1Chart1.SaveImage(
					this.saveFileDialog1.FileName ,
					new ImageFormat(info2.FormatID) );
			}
		}

		private void c1Chart1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void c1Chart1_DrawDataSeries(
			object sender, C1.Win.C1Chart.DrawDataSeriesEventArgs e)
		{
			// Only bar charts are restyled. Series 9, for example, gets ForwardDiagonal (9 % 8 =
			// 1) drawn in white over DarkTurquoise (9 % 21 = 9).
			if ( this.c1Chart1.ChartGroups[0].ChartType != Chart2DTypeEnum.Bar)
				return;
			
			//新型のブラシに塗り替えちゃう
			e.Brush = new HatchBrush(
				this._seriesStyles[e.SeriesIndex % _seriesStyles.Length],
				Color.White, this._seriesColors[e.SeriesIndex % _seriesColors.Length]);
		}

	}
}
