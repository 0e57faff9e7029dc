/*
 * A form that shows a print preview control filling its client area, with toolbar buttons for
 * printing, page setup, reflow, page navigation and zoom, and it opens maximized. The Document and
 * PageSettings properties read and write straight through to the preview control. When the print
 * button is pressed, the handler copies the page settings into the document and then shows a
 * PrintDialog. It reads both properties, so set both before that button is used.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.C1PrintPreview;
using System.Drawing.Printing;

namespace TELRALOR.EMML.Controls
{
    public class DataViewGridPreview : System.Windows.Forms.Form
    {
        private C1.Win.C1PrintPreview.C1PrintPreview c1PrintPreview1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnFilePrint1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnPageSetup1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnReflow1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnStop1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnSeparator3;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnGoFirst1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnGoPrev1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnGoNext1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnGoLast1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnSeparator4;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnViewActualSize1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnViewFullPage1;
        private C1.Win.C1PrintPreview.PreviewToolBarButton c1pBtnViewPageWidth1;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        public DataViewGridPreview()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
        }

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.c1PrintPreview1 = new C1.Win.C1PrintPreview.C1PrintPreview();
            this.c1pBtnFilePrint1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnPageSetup1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnReflow1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnStop1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnSeparator3 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnGoFirst1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnGoPrev1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnGoNext1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnGoLast1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnSeparator4 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnViewActualSize1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnViewFullPage1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            this.c1pBtnViewPageWidth1 = new C1.Win.C1PrintPreview.PreviewToolBarButton();
            ((System.ComponentModel.ISupportInitialize)(this.c1PrintPreview1)).BeginInit();
            this.SuspendLayout();
            // 
            // c1PrintPreview1
            // 
            this.c1PrintPreview1.C1DPageSettings = "color:False;landscape:False;margins:100,100,100,100;papersize:827,1169,QQA0ACAAMgAxADAAIAB4ACAAMgA5ADcAIABtAG0A";
            this.c1PrintPreview1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1PrintPreview1.Location = new System.Drawing.Point(0, 0);
            this.c1PrintPreview1.Name = "c1PrintPreview1";
            this.c1PrintPreview1.NavigationBar.Cursor = System.Windows.Forms.Cursors.Default;
            this.c1PrintPreview1.NavigationBar.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.c1PrintPreview1.NavigationBar.OutlineView.Cursor = System.Windows.Forms.Cursors.Default;
            this.c1PrintPreview1.NavigationBar.OutlineView.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.c1PrintPreview1.NavigationBar.OutlineView.Indent = 19;
            this.c1PrintPreview1.NavigationBar.OutlineView.ItemHeight = 15;
            this.c1PrintPreview1.NavigationBar.OutlineView.TabIndex = 0;
            this.c1PrintPreview1.NavigationBar.OutlineView.Text = "アウトライン";
            this.c1PrintPreview1.NavigationBar.OutlineView.Visible = false;
            this.c1PrintPreview1.NavigationBar.Padding = new System.Drawing.Point(6, 3);
            this.c1PrintPreview1.NavigationBar.TabIndex = 2;
            this.c1PrintPreview1.NavigationBar.ThumbnailsView.AutoArrange = true;
            this.c1PrintPreview1.NavigationBar.ThumbnailsView.Cursor = System.Windows.Forms.Cursors.Default;
            this.c1PrintPreview1.NavigationBar.ThumbnailsView.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.c1PrintPreview1.NavigationBar.ThumbnailsView.TabIndex = 0;
            this.c1PrintPreview1.NavigationBar.ThumbnailsView.Text = "サムネイル";
            this.c1PrintPreview1.NavigationBar.ThumbnailsView.Visible = false;
            this.c1PrintPreview1.NavigationBar.Visible = false;
            this.c1PrintPreview1.NavigationBar.Width = 160;
            this.c1PrintPreview1.Size = new System.Drawing.Size(592, 414);
            this.c1PrintPreview1.Splitter.Cursor = System.Windows.Forms.Cursors.VSplit;
            this.c1PrintPreview1.Splitter.Width = 3;
            this.c1PrintPreview1.StatusBar.Cursor = System.Windows.Forms.Cursors.Default;
            this.c1PrintPreview1.StatusBar.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.c1PrintPreview1.StatusBar.TabIndex = 4;
            this.c1PrintPreview1.TabIndex = 0;
            this.c1PrintPreview1.ToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                                       this.c1pBtnFilePrint1,
                                                                                                       this.c1pBtnPageSetup1,
                                                                                                       this.c1pBtnReflow1,
                                                                                                       this.c1pBtnStop1,
                                                                                                       this.c1pBtnSeparator3,
                                                                                                       this.c1pBtnGoFirst1,
                                                                                                       this.c1pBtnGoPrev1,
                                                                                                       this.c1pBtnGoNext1,
                                                                                                       this.c1pBtnGoLast1,
                                                                                                       this.c1pBtnSeparator4,
                                                                                                       this.c1pBtnViewActualSize1,
                                                                                                       this.c1pBtnViewFullPage1,
                                                                                                       this.c1pBtnViewPageWidth1});
            this.c1PrintPreview1.ToolBar.Cursor = System.Windows.Forms.Cursors.Default;
            this.c1PrintPreview1.ToolBar.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.c1PrintPreview1.PreviewButtonClick += new C1.Win.C1PrintPreview.PreviewToolBarButtonClickEventHandler(this.c1PrintPreview1_PreviewButtonClick);
            // 
            // c1pBtnFilePrint1
            // 
            this.c1pBtnFilePrint1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.PrintCommand;
            this.c1pBtnFilePrint1.ImageIndex = 2;
            this.c1pBtnFilePrint1.ToolTipText = "印刷";
            // 
            // c1pBtnPageSetup1
            // 
            this.c1pBtnPageSetup1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.PageSetupCommand;
            this.c1pBtnPageSetup1.ImageIndex = 3;
            this.c1pBtnPageSetup1.ToolTipText = "ページ設定";
            // 
            // c1pBtnReflow1
            // 
            this.c1pBtnReflow1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.ReflowCommand;
            this.c1pBtnReflow1.ImageIndex = 4;
            this.c1pBtnReflow1.ToolTipText = "リフロー";
            // 
            // c1pBtnStop1
            // 
            this.c1pBtnStop1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.StopDocumentCommand;
            this.c1pBtnStop1.ImageIndex = 5;
            this.c1pBtnStop1.ToolTipText = "中断";
            this.c1pBtnStop1.Visible = false;
            // 
            // c1pBtnSeparator3
            // 
            this.c1pBtnSeparator3.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.PrintCommand;
            this.c1pBtnSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // c1pBtnGoFirst1
            // 
            this.c1pBtnGoFirst1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.FirstPageCommand;
            this.c1pBtnGoFirst1.Enabled = false;
            this.c1pBtnGoFirst1.ImageIndex = 11;
            this.c1pBtnGoFirst1.ToolTipText = "最初のページ";
            // 
            // c1pBtnGoPrev1
            // 
            this.c1pBtnGoPrev1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.PreviousPageCommand;
            this.c1pBtnGoPrev1.Enabled = false;
            this.c1pBtnGoPrev1.ImageIndex = 12;
            this.c1pBtnGoPrev1.ToolTipText = "前のページ";
            // 
            // c1pBtnGoNext1
            // 
            this.c1pBtnGoNext1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.NextPageCommand;
            this.c1pBtnGoNext1.ImageIndex = 13;
            this.c1pBtnGoNext1.ToolTipText = "次のページ";
            // 
            // c1pBtnGoLast1
            // 
            this.c1pBtnGoLast1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.LastPageCommand;
            this.c1pBtnGoLast1.ImageIndex = 14;
            this.c1pBtnGoLast1.ToolTipText = "最後のページ";
            // 
            // c1pBtnSeparator4
            // 
            this.c1pBtnSeparator4.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.PrintCommand;
            this.c1pBtnSeparator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // c1pBtnViewActualSize1
            // 
            this.c1pBtnViewActualSize1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.ViewActualSizeCommand;
            this.c1pBtnViewActualSize1.ImageIndex = 19;
            this.c1pBtnViewActualSize1.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.c1pBtnViewActualSize1.ToolTipText = "実際のサイズ";
            // 
            // c1pBtnViewFullPage1
            // 
            this.c1pBtnViewFullPage1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.ViewFullPageCommand;
            this.c1pBtnViewFullPage1.ImageIndex = 20;
            this.c1pBtnViewFullPage1.Pushed = true;
            this.c1pBtnViewFullPage1.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.c1pBtnViewFullPage1.ToolTipText = "ページ全体";
            // 
            // c1pBtnViewPageWidth1
            // 
            this.c1pBtnViewPageWidth1.Action = C1.Win.C1PrintPreview.ToolBarButtonActionEnum.ViewPageWidthCommand;
            this.c1pBtnViewPageWidth1.ImageIndex = 21;
            this.c1pBtnViewPageWidth1.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.c1pBtnViewPageWidth1.ToolTipText = "ページ幅";
            // 
            // DataViewGridPreview
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(592, 414);
            this.Controls.Add(this.c1PrintPreview1);
            this.Name = "DataViewGridPreview";
            this.Text = "プレビュー";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.c1PrintPreview1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Runs for every toolbar button. Only the print command gets extra handling here.
        /// </summary>
        private void c1PrintPreview1_PreviewButtonClick(object sender, C1.Win.C1PrintPreview.PreviewToolBarButtonClickEventArgs e)
        {
			if (e.Action == ToolBarButtonActionEnum.PrintCommand)
			{
                PrintDialog printDialog = new PrintDialog();
                // Drawing coordinates start at the page margins rather than at the paper edge.
                Document.OriginAtMargins = true;
                // The document takes its printer, colour, collation and copy count from the page
                // settings, so the dialog opens showing them.
                Document.PrinterSettings = PageSettings.PrinterSettings;
                Document.DefaultPageSettings.Color = PageSettings.Color;
                // Duplex is copied only when the chosen printer reports that it can print
                // two-sided.
                if (Document.PrinterSettings.CanDuplex)
                    Document.DefaultPageSettings.PrinterSettings.Duplex = PageSettings.PrinterSettings.Duplex;
                Document.PrinterSettings.Collate = PageSettings.PrinterSettings.Collate;
                Document.PrinterSettings.Copies = PageSettings.PrinterSettings.Copies;

                printDialog.Document = Document;
            
                // Printing happens only on OK. Cancelling leaves the document unprinted, and an
                // exception from Print ends in the empty catch.
                if (printDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Document.Print();
                    }
                    catch
                    {
                        //エラー処理
                    }
                }
			}
        }

        public PrintDocument Document
        {
            get
            {
                // Returns null if the preview holds a document that is not a PrintDocument.
                return c1PrintPreview1.Document as PrintDocument;
            }
            set
            {
                c1PrintPreview1.Document = value;
            }
        }

        public PageSettings PageSettings
        {
            get
            {
                return c1PrintPreview1.PageSettings;
            }
            set
            {
                c1PrintPreview1.PageSettings = value;
                // The printer settings follow the page settings' own. A null value throws here
                // because its PrinterSettings is read.
                c1PrintPreview1.PrinterSettings = value.PrinterSettings;
            }
        }
    }
}
