using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.BarCode.ValueType;

namespace GrapeCity.BarCode {
    [LicenseProvider(typeof(syrarexLicense.syrarexBarCodeLicenseProvider))]
    [ToolboxBitmap(typeof(BarCodeWin), "Images.BarCode.ico")]
    [DefaultProperty("Value")]
    public class BarCodeWin : System.Windows.Forms.Control, INotify
    {

        private Image      m_Image = null;
        private BarCode    m_BarCode;
        private bool       m_NewSize = false;
        private string     m_Error = null;

        public BarCodeWin()
        {
            m_BarCode = new BarCode(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // At design time a build error is drawn in place of the barcode. No rebuild is tried
            // until a property setter runs UpdateBarcode again.
            if(m_Error != null) {
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                e.Graphics.DrawString(m_Error, new Font("MS UI GOTHIC", 10), Brushes.Black, new Rectangle(0, 0, Size.Width, Size.Height), sf);
                return;
            }

            // The image is built lazily on first paint, because setters that run before the handle
            // exists return early from UpdateBarcode.
            if(m_Image == null) {
                UpdateBarcode(false);
            }

            if(m_Image != null) {
                // The image is stretched to the client size. It normally matches already, because
                // UpdateBarcode resizes the control to the image.
                e.Graphics.DrawImage(m_Image, new Rectangle(0, 0, Size.Width, Size.Height));
            }
        }

        /// <summary>
        /// m_NewSize is true while this control calls SetBounds itself. The check stops that resize
        /// from being treated as a user resize.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if(m_NewSize == false) {
                // With AdjustSize on, the user's new pixel size becomes the barcode's BarSize.
                // With it off, the control snaps back to the image size.
                if(m_BarCode.AdjustSize == true) {
                    Point dpi = m_BarCode.Dpi;
                    // -1 means no DPI is set, so screen pixels are taken as 96 dpi. Size * 25400 /
                    // dpi gives thousandths of a millimetre, e.g. 192 px at 96 dpi gives 50800,
                    // which is 2 inches.
                    if(dpi.X == -1) dpi.X = dpi.Y = 96;
                    string tmpWidth  = BarCodeBase.ConvertUnit(Size.Width * 25400 / dpi.X, m_BarCode.Unit);
                    string tmpHeight = BarCodeBase.ConvertUnit(Size.Height * 25400 / dpi.Y, m_BarCode.Unit);
                    // BarSize is measured along the unrotated barcode. At 90 or 270 degrees the
                    // control's width and height are swapped before they are stored.
                    if( (m_BarCode.Rotate == GrapeCity.BarCode.ValueType.Rotate.Rotate0) || (m_BarCode.Rotate == GrapeCity.BarCode.ValueType.Rotate.Rotate180)) {
                        m_BarCode.BarSize = new BarSize(tmpWidth, tmpHeight);
                    } else {
                        m_BarCode.BarSize = new BarSize(tmpHeight, tmpWidth);
                    }

                    UpdateBarcode(false);
                } else {
                    // The size is pinned to the image's 96-dpi pixel size. m_NewSize guards the
                    // nested OnResize that SetBounds raises.
                    if(m_Image != null) {
                        m_NewSize = true;
                        GraphicsUnit unit = GraphicsUnit.Pixel;
                        RectangleF rect = m_Image.GetBounds(ref unit);
                        Point dpi = m_BarCode.Dpi;
                        if(dpi.X != -1) {
                            rect.Width  = rect.Width * (float)96 / dpi.X;
                            rect.Height = rect.Height * (float)96 / dpi.Y;
                        }
                        SetBounds(0, 0, (int)rect.Width, (int)rect.Height, BoundsSpecified.Size);
                        m_NewSize = false;
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the cached image from the current settings, then resizes the control to fit it
        /// and writes the resulting size back into BarSize. Pass true when the encoded content
        /// changes, so the cached m_BarCodeBase is dropped and rebuilt. Pass false when only the
        /// drawing changes. It does nothing until the window handle exists, but the cache is still
        /// cleared when flg is true.
        /// </summary>
        private void UpdateBarcode(bool flg)
        {
            BarCodeBase baseObj = null;
            if(flg == true) {
                m_BarCode.m_BarCodeBase = null;
            }
            if(Created == false) return;

            // m_NewSize stays true while SetBounds and the BarSize write-back run. Without it,
            // OnResize would recompute BarSize from the control size, and the BarSize setter would
            // call back into this method.
            m_NewSize = true;
            m_Error = null;
            m_Image = null;
            //デザイン時は例外がキャッチされるのでエラー時はエラー文字を表示
            if(this.DesignMode == true) {
                //例外キャッチ
                try {
                    baseObj = m_BarCode.CreateBarcode();
                    m_Image = baseObj.CreateMetafile(true);
                } catch(Exception eee) {
                    m_Error = eee.Message;
                }
            } else {
                    // Outside design time, exceptions from building the barcode reach the caller
                    // of the property setter. m_Image stays null, so OnPaint will try again on the
                    // next paint.
                    baseObj = m_BarCode.CreateBarcode();
                    m_Image = baseObj.CreateMetafile(true);
            }

            // Reached when design-time building failed and m_Error was set. The flag is reset and
            // the control repainted so the error text shows. The control keeps its current size.
            if(m_Image == null) {
                m_NewSize = false;
                Refresh();
                return;
            }

            // m_AllSize (with the evaluation band) is in device pixels at the barcode's own DPI. When a DPI is set, it is
            // converted to thousandths of a millimetre, e.g. 300 px at 300 dpi becomes 25400. The
            // image bounds are scaled to 96-dpi screen pixels, e.g. 300 px at 300 dpi becomes 96.
            Size size = baseObj.m_AllSize;
            GraphicsUnit unit = GraphicsUnit.Pixel;
            RectangleF rect = m_Image.GetBounds(ref unit);
            if(baseObj.DpiX != -1) {
                size.Width  = size.Width * 25400 / baseObj.DpiX;
                size.Height = size.Height * 25400 / baseObj.DpiY;
                rect.Width  = rect.Width  * (float)96 / baseObj.DpiX;
                rect.Height = rect.Height * (float)96 / baseObj.DpiY;
            }

            SetBounds(0, 0, (int)rect.Width, (int)rect.Height, BoundsSpecified.Size);

            // This stores the rendered size back in the chosen unit, so BarSize shows the actual
            // result. The BarSize setter does not rebuild here because m_NewSize is still true.
            m_BarCode.BarSize = new BarSize(BarCodeBase.ConvertUnit(size.Width, m_BarCode.Unit), BarCodeBase.ConvertUnit(size.Height, m_BarCode.Unit));

            m_NewSize = false;
            Refresh();
        }

        #region Property
        //タブ 外観
        [Category("BarCode"), ResDescription("Type"), Browsable(true)]
        public BarType Type
        {
            get { return m_BarCode.Type; }
            set
            {
                m_BarCode.Type = value;
                // The fixed length is reset only after creation, so a design-time load keeps its
                // serialized FixLength. PostNet defaults to 12 digits, and other types default to
                // -1, meaning no fixed length.
                if(Created) {
                    switch(m_BarCode.Type) {
                        case BarType.PostNet:
                            FixLength = 12;
                            break;
                        default:
                            FixLength = -1;
                            break;
                    }
                }
                UpdateBarcode(true);
            }
        }

        [Category("BarCode"), Browsable(true), ResDescription("Value"), Bindable(true)]
        public string Value
        {
            get { return m_BarCode.Value; }
            set
            {
                m_BarCode.Value = value;
                UpdateBarcode(true);
            }
        }

        [Browsable(false), Bindable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] ValueBinary
        {
            get { return m_BarCode.ValueBinary; }
            set
            {
                m_BarCode.ValueBinary = value;
                UpdateBarcode(true);
            }
        }


        //タブ その他
        [Category("BarCode"), Browsable(true), ResDescription("FixLength"), DefaultValue(-1), TypeConverter(typeof(NumberConverterAuto))]
        public int FixLength
        {
            get { return m_BarCode.FixLength; }
            set
            {
                // Before the control is created, any value is stored without checking, so
                // serialized values can load whatever Type comes first. After creation only Code39
                // and ITF accept any value. PostNet accepts only 5, 10 or 12. Other types are
                // forced to -1 and skip the rebuild.
                if(Created) {
                    switch(m_BarCode.Type) {
                        case BarType.Code39:
                        case BarType.ITF:
                            break;
                        case BarType.PostNet:
                            if((value != 5) && (value != 10) && (value != 12)) {
                                throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError, "PostNetの場合は、5, 10, 12のみの値を指定して下さい");
                            }
                            break;
                        default:
                            m_BarCode.FixLength = -1;
                            return;
                    }
                }
                m_BarCode.FixLength = value;
                UpdateBarcode(true);
            }
        }


        [Category("BarCode"), Browsable(true), ResDescription("Rotate"), DefaultValue(GrapeCity.BarCode.ValueType.Rotate.Rotate0)]
        public Rotate Rotate
        {
            get { return m_BarCode.Rotate; }
            set
            {
                m_BarCode.Rotate = value;
                UpdateBarcode(false);
            }
        }

        [Category("BarCode"), Browsable(true), ResDescription("BackColor"), DefaultValue(typeof(Color), "White")]
        public override Color BackColor
        {
            get { return m_BarCode.BackColor; }
            set
            {
                m_BarCode.BackColor = value;
                UpdateBarcode(false);
            }
        }

        [Category("BarCode"), Browsable(true), ResDescription("ForeColor"), DefaultValue(typeof(Color), "Black")]
        public override Color ForeColor
        {
            get { return m_BarCode.ForeColor; }
            set
            {
                m_BarCode.ForeColor = value;
                UpdateBarcode(false);
            }
        }

        [Category("BarCode"), Browsable(true), ResDescription("CheckDigit"), DefaultValue(true)]
        public bool CheckDigit
        {
            get { return m_BarCode.CheckDigit; }
            set
            {
                m_BarCode.CheckDigit = value;
                UpdateBarcode(true);
            }
        }

        //タブ サイズ
        [Category("BarCode.Size"), Browsable(true), ResDescription("AdjustSize"), DefaultValue(true)]
        public bool AdjustSize
        {
            get { return m_BarCode.AdjustSize; }
            set
            {
                m_BarCode.AdjustSize = value;
                UpdateBarcode(false);
            }
        }

        [Category("BarCode.Size"), Browsable(true), ResDescription("Unit"), DefaultValue(GrapeCity.BarCode.ValueType.Unit.MilliMetric)]
        public Unit Unit
        {
            get { return m_BarCode.Unit; }
            // Changing Unit causes no rebuild, and values already stored keep their text. It
            // affects only how later sizes are converted and corrected.
            set { m_BarCode.Unit = value; }
        }

        [Category("BarCode.Size"), Browsable(true), ResDescription("Quiet"), DefaultValue(typeof(Quiet), "(標準)")]
        public Quiet Quiet
        {
            get { return m_BarCode.Quiet; }
            set
            {
                // Both margins are normalized with CorrectParam against the current Unit before
                // they are stored.
                m_BarCode.Quiet = new Quiet(BarCodeBase.CorrectParam(value.Left, m_BarCode.Unit),
                                            BarCodeBase.CorrectParam(value.Right, m_BarCode.Unit));
                UpdateBarcode(false);
            }
        }

        [Category("BarCode.Size"), Browsable(true), ResDescription("BarSize"), DefaultValue(typeof(BarSize), "")]
        public BarSize BarSize
        {
            get { return m_BarCode.BarSize; }
            set
            {
                m_BarCode.BarSize = value;
                // This skips the rebuild while UpdateBarcode or OnResize is writing the computed
                // size back, which would otherwise recurse.
                if(m_NewSize == false) {
                    UpdateBarcode(false);
                }
            }
        }

        [Category("BarCode.Size"), Browsable(true), ResDescription("ModuleSize"), DefaultValue(typeof(ModuleSize), "(標準)")]
        public ModuleSize ModuleSize
        {
            get { return m_BarCode.ModuleSize; }
            set
            {
                m_BarCode.ModuleSize = new ModuleSize(BarCodeBase.CorrectParam(value.Narrow, m_BarCode.Unit), BarCodeBase.CorrectParam(value.Broad, m_BarCode.Unit));
                UpdateBarcode(false);
            }
        }

        [Category("BarCode.Size"), Browsable(true), ResDescription("Dpi"), DefaultValue(typeof(Dpi), "(指定なし)")]
        public Dpi Dpi
        {
            get { return m_BarCode.Dpi; }
            set
            {
                m_BarCode.Dpi = value;
                UpdateBarcode(false);
            }
        }

        [Category("BarCode.Size"), Browsable(true), ResDescription("MinHeight"), DefaultValue(""), TypeConverter(typeof(DimensionType))]
        public string MinHeight
        {
            get { return m_BarCode.MinHeight; }
            set
            {
                m_BarCode.MinHeight = BarCodeBase.CorrectParam(value, m_BarCode.Unit);
                UpdateBarcode(false);
            }
        }


        //タブ Message
        [Category("BarCode.Message"), Browsable(true), ResDescription("Message"), DefaultValue(true)]
        public bool Message
        {
            get { return m_BarCode.Message; }
            set
            {
                m_BarCode.Message = value;
                UpdateBarcode(false);
            }
        }

        [Category("BarCode.Message"), Browsable(true), ResDescription("MessageFont"), DefaultValue(null)]
        public Font MessageFont
        {
            get { return m_BarCode.MessageFont; }
            set
            {
                m_BarCode.MessageFont = value;
                UpdateBarcode(false);
            }
        }

        [Category("BarCode.Message"), Browsable(true), ResDescription("MessagePos"), DefaultValue(MessagePos.Default)]
        public MessagePos MessagePos
        {
            get { return m_BarCode.MessagePos; }
            set
            {
                m_BarCode.MessagePos = value;
                UpdateBarcode(false);
            }
        }

        [Category("BarCode.Message"), Browsable(true), ResDescription("MessageVal"), DefaultValue("")]
        public string MessageVal
        {
            get { return m_BarCode.MessageVal; }
            set
            {
                m_BarCode.MessageVal = value;
                UpdateBarcode(true);
            }
        }


        //タブ オプション
        [Category("BarCode.Option"), Browsable(true), ResDescription("PDF417"), DefaultValue(typeof(GrapeCity.BarCode.Options.PDF417), "")]
        public Options.PDF417 PDF417
        {
            get { return m_BarCode.PDF417; }
            set
            {
                m_BarCode.PDF417 = value;
                UpdateBarcode(true);
            }
        }

        [Category("BarCode.Option"), Browsable(true), ResDescription("Code49"), DefaultValue(typeof(GrapeCity.BarCode.Options.Code49), "")]
        public Options.Code49 Code49
        {
            get { return m_BarCode.Code49; }
            set
            {
                m_BarCode.Code49 = value;
                UpdateBarcode(true);
            }
        }

        [Category("BarCode.Option"), Browsable(true), ResDescription("ITF"), DefaultValue(typeof(GrapeCity.BarCode.Options.ITF), "")]
        public Options.ITF ITF
        {
            get { return m_BarCode.ITF; }
            set
            {
                m_BarCode.ITF = value;
                UpdateBarcode(true);
            }
        }

        [Category("BarCode.Option"), Browsable(true), ResDescription("UPC"), DefaultValue(typeof(GrapeCity.BarCode.Options.UPC), "")]
        public Options.UPC UPC
        {
            get { return m_BarCode.UPC; }
            set
            {
                m_BarCode.UPC = value;
                UpdateBarcode(true);
            }
        }

        [Category("BarCode.Option"), Browsable(true), ResDescription("QRCode"), DefaultValue(typeof(GrapeCity.BarCode.Options.QRCode), "")]
        public Options.QRCode QRCode
        {
            get { return m_BarCode.QRCode; }
            set
            {
                m_BarCode.QRCode = value;
                UpdateBarcode(true);
            }
        }

        [Category("BarCode.Option"), Browsable(true), ResDescription("Code39"), DefaultValue(typeof(GrapeCity.BarCode.Options.Code39), "")]
        public Options.Code39 Code39
        {
            get { return m_BarCode.Code39; }
            set
            {
                m_BarCode.Code39 = value;
                UpdateBarcode(true);
            }
        }
        #endregion

        #region Notify

        /// <summary>
        /// Called back by BarCode when a nested value object changes. It reassigns the matching
        /// property so its setter runs the right kind of rebuild. Unknown names are ignored.
        /// </summary>
        void INotify.ChangeValue(string propName, object sender)
        {
            switch(propName)
            {
                case "BarSize" : BarSize = (BarSize)sender; break;
                case "Dpi" : Dpi = (Dpi)sender; break;
                case "ModuleSize" : ModuleSize = (ModuleSize)sender; break;
                case "Quiet" : Quiet = (Quiet)sender; break;
                case "PDF417" : this.PDF417 = (Options.PDF417)sender; break;
                case "Code49" : this.Code49 = (Options.Code49)sender; break;
                case "ITF" : this.ITF = (Options.ITF)sender; break;
                case "UPC" : UPC = (Options.UPC)sender; break;
                case "QRCode" : this.QRCode = (Options.QRCode)sender; break;
                case "Code39" : this.Code39 = (Options.Code39)sender; break;
            }
        }

        #endregion

        #region Event
        //Control private
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            KeyDown { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            KeyUp { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            KeyPress { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            Click { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            DoubleClick { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            DragDrop { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            DragEnter { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            DragLeave { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            DragOver { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            GiveFeedback { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            QueryContinueDrag { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            Enter { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            Leave { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            BackColorChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            BackgroundImageChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            BindingContextChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            CausesValidationChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            DockChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            EnabledChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            FontChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            ForeColorChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            RightToLeftChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            TabIndexChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            TabStopChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            TextChanged { add {} remove {} }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public event EventHandler            ImeModeChanged { add {} remove {} }

        //serialize not available
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(false)]
        new public bool TabStop
        {
            get {return base.TabStop;}
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(false)]
        new public int TabIndex
        {
            get {return base.TabIndex;}
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(false)]
        public override string Text
        {
            get {return base.Text;}
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(false)]
        new public bool Enabled
        {
            get {return base.Enabled;}
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(false)]
        new public ImeMode ImeMode
        {
            get {return base.ImeMode;}
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(false)]
        public override DockStyle Dock
        {
            get {return base.Dock;}
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(false)]
        public override Image BackgroundImage
        {
            get {return base.BackgroundImage;}
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(false)]
        public override RightToLeft RightToLeft
        {
            get {return base.RightToLeft;}
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(false)]
        public override Font Font
        {
            get {return base.Font;}
        }
        #endregion

        #region プロパティ関連
        /// <summary>
        /// Imageを作成して返却
        /// </summary>
        public Image CreateMetafile()
        {
            return m_BarCode.CreateBarcode().CreateMetafile(true);
        }
        /// <summary>
        /// Imageを作成して返却
        /// </summary>
        /// <param name="dpi">イメージ解像度</param>
        public Image CreateMetafile(int dpi)
        {
            // One resolution is used for both axes.
            return m_BarCode.CreateBarcode().CreateMetafile(dpi, dpi);
        }
        /// <summary>
        /// Imageを作成して返却
        /// </summary>
        /// <param name="dpiX">横解像度</param>
        /// <param name="dpiY">縦解像度</param>
        public Image CreateMetafile(int dpiX, int dpiY)
        {
            return m_BarCode.CreateBarcode().CreateMetafile(dpiX, dpiY);
        }
        /// <summary>
        /// Imageを作成して返却
        /// </summary>
        /// <param name="dpi">イメージ解像度</param>
        public Image CreateBitmap(int dpi)
        {
            // Unlike the displayed metafile, this returns a raster image at the given DPI.
            return m_BarCode.CreateBarcode().CreateBitmap(dpi, dpi);
        }
        /// <summary>
        /// Imageを作成して返却
        /// </summary>
        /// <param name="dpiX">横解像度</param>
        /// <param name="dpiY">縦解像度</param>
        public Image CreateBitmap(int dpiX, int dpiY)
        {
            return m_BarCode.CreateBarcode().CreateBitmap(dpiX, dpiY);
        }
        #endregion // プロパティ関連

    }//Class end

}//NameSpace end
