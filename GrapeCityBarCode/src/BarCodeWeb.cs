/*
 * An ASP.NET control that wraps a BarCode object and exposes its settings as control properties,
 * almost all of them passed straight through the private BarCodeObj getter. Between requests the
 * settings live in view state as the object's parameter string under the key "prm": OnPreRender
 * writes it and BarCodeObj reads it back on first access. Render does not draw the barcode itself.
 * It test-builds the barcode, then writes an img tag whose src is "/_BarCode.aspx?" followed by
 * that same parameter string. The static Get method turns a page's query string back into a
 * BarCode and writes the image bytes as the response.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;

// ＢａｒＣｏｄｅ　－　バーコード作成用コンポーネント

namespace GrapeCity.BarCode
{
	/// <summary>
	/// <summary xml:lang="ja">
	/// BarCodeコンポーネントのWebページ対応バージョンです。
	/// </summary>
	[ToolboxBitmap(typeof(GrapeCity.BarCode.BarCodeWin),"Images.BarCode.ico")]
	[LicenseProvider(typeof(syrarexLicense.syrarexBarCodeLicenseProvider))]
	public class BarCodeWeb : WebControl
	{
		/// <summary>
		/// The wrapped barcode; code reads it only through BarCodeObj, which creates it on first
		/// use.
		/// </summary>
		BarCode m_BarCode = null;

		/// <summary>
		/// Becomes true only after a non-null "prm" entry has been loaded, so while view state
		/// holds nothing, every access checks it again.
		/// </summary>
		bool m_ViewState = false;

		#region オーバーライド用プロパティ群
		/// <summary>
		/// <summary xml:lang="ja">
		/// initial size from the stylesheet
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit Width
		{
			// Only the getter is overridden, so the base setter is still inherited; the attributes
			// hide the property from the designer, data binding, IntelliSense and serialization,
			// and the same pattern repeats for the other hidden members below.
			get{return base.Width;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// initial size from the stylesheet
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			EditorBrowsable(EditorBrowsableState.Never),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Unit Height
		{
			get{return base.Height;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// Whether controll is enabled
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			EditorBrowsable(EditorBrowsableState.Never),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool Enabled
		{
			get{return base.Enabled;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// Index for Tab key
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			EditorBrowsable(EditorBrowsableState.Never),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override short TabIndex
		{
			get{return base.TabIndex;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// Color of border
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			EditorBrowsable(EditorBrowsableState.Never),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Color BorderColor
		{
			get{return base.BorderColor;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// Style of border
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			EditorBrowsable(EditorBrowsableState.Never),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override BorderStyle BorderStyle
		{
			get{return base.BorderStyle;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// Width of border
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			EditorBrowsable(EditorBrowsableState.Never),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Unit BorderWidth
		{
			get{return base.BorderWidth;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// Stylesheet for label
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			EditorBrowsable(EditorBrowsableState.Never),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string CssClass
		{
			get{return base.CssClass;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// Font of label
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			EditorBrowsable(EditorBrowsableState.Never),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override FontInfo Font
		{
			get{return base.Font;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// Access Key
		/// </summary>
		[BrowsableAttribute(false),
			BindableAttribute(false),
			EditorBrowsable(EditorBrowsableState.Never),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string AccessKey
		{
			get{return base.AccessKey;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// ビューステートから取得した値か、
		/// 新規のBarCodeオブジェクトを返します
		/// </summary>
		private BarCode BarCodeObj
		{
			// Lazy loader: the first access that finds a "prm" string rebuilds the barcode from
			// it, replacing any object created earlier in the request.
			get {
				if(m_ViewState==false){
					// The same key that OnPreRender writes, so settings saved in one request come
					// back on the postback.
					object prm = ViewState["prm"];
					if(prm!=null){
						m_BarCode = new BarCode(prm.ToString());
						m_ViewState=true;
					}
				}

				// With no view state and no earlier object, a default barcode is created, so the
				// getter never returns null.
				if(m_BarCode==null)
					m_BarCode = new BarCode();

				return m_BarCode;
			}
		}

		#endregion

		#region プロパティ
		/// <summary>
		/// <summary xml:lang="ja">バーコードの種類
		/// </summary>
		[ResDescription("Type")]
		[Category("BarCode")]
		[Browsable(true)]
		public ValueType.BarType Type
		{
			get{return BarCodeObj.Type;}
			set {
				// Changing the type resets FixLength: PostNet gets 12 and every other type gets
				// -1, so in markup or code FixLength must be set after Type or it is overwritten.
				BarCodeObj.Type = value;
				if(Created){
					// Created is always true, so this reset runs on every assignment; 12 passes
					// the PostNet check in the FixLength setter.
					switch(BarCodeObj.Type){
						case ValueType.BarType.PostNet:
							FixLength = 12;
							break;
						default:
							FixLength = -1;
                            break;
					}
				}
			}
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// <para>バーコードに表示される値</para>
		/// </summary>
		[ResDescription("Value")]
		[Category("BarCode")]
		[Bindable(true)]
		[Browsable(true)]
		public string Value
		{
			// Value and ValueBinary both go to the wrapped object; which one wins when both are
			// set is decided there.
			get{return BarCodeObj.Value;}
			set{BarCodeObj.Value = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// バーコードに表示されるByte配列値
		/// </summary>	
		[BrowsableAttribute(false),
		Bindable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ValueBinary
		{
			get{return BarCodeObj.ValueBinary;}
			set{BarCodeObj.ValueBinary = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// <para>指定した桁数を固定します。
		/// （デフォルトは-1）</para>
		/// </summary>
		[ResDescription("FixLength")]
		[Category("BarCode")]
		[Browsable(true)]
		[DefaultValue(-1)]
		[TypeConverter(typeof(GrapeCity.BarCode.ValueType.NumberConverterAuto))]
		public int FixLength
		{
			get{return BarCodeObj.FixLength;}
			set
			{
				// The value is stored only for some types: Code39 and ITF accept any number,
				// PostNet accepts only 5, 10 or 12 and throws BarCodeException otherwise, and
				// every other type stores -1 whatever is passed, e.g. a QRCode type with FixLength
				// = 8 keeps -1.
				if(Created)
				{
					switch(BarCodeObj.Type)
					{
					case ValueType.BarType.Code39:
					case ValueType.BarType.ITF:
						break;
					case ValueType.BarType.PostNet:
						switch(value)
						{
							case 5:
							case 10:
							case 12:
								break;
							default:
								throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError,"PostNetの場合は、5, 10, 12のみの値を指定して下さい");
						}
						break;
					default:
						// Returns early so the requested value is never written for these types.
						BarCodeObj.FixLength = -1;
						return ;
					}
				}
				// Reached for Code39, ITF and valid PostNet lengths.
				BarCodeObj.FixLength = value;
			}
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// <para>回転方向の指定</para>
		/// </summary>
		[ResDescription("Rotate")]
		[Category("BarCode")]
		[Browsable(true)]
		[DefaultValue(ValueType.Rotate.Rotate0)]
		public ValueType.Rotate Rotate
		{
			get{return BarCodeObj.Rotate;}
			set{ BarCodeObj.Rotate = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">バックカラの指定</summary>
		[ResDescription("BackColor")]
		[Category("BarCode")]
		[Browsable(true)]
		[DefaultValue(typeof(Color),"White") ]
		public override System.Drawing.Color BackColor
		{
			// Overrides the WebControl color so the value lives on the barcode object rather than
			// in the control's style state; it therefore never appears in the rendered style
			// attribute.
			get{return BarCodeObj.BackColor;}
			set{BarCodeObj.BackColor = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">フォアカラの指定</summary>
		[ResDescription("ForeColor")]
		[Category("BarCode")]
		[Browsable(true)]
		[DefaultValue(typeof(Color),"Black") ]
		public override System.Drawing.Color ForeColor
		{
			get{return BarCodeObj.ForeColor;}
			set{BarCodeObj.ForeColor = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">チェックディジットの指定</summary>
		[ResDescription("CheckDigit")]
		[Category("BarCode")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool CheckDigit
		{
			get{return BarCodeObj.CheckDigit;}
			set{BarCodeObj.CheckDigit = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// <para>イメージの形式を指定します。</para>
		/// </summary>
        [ResDescription("ImageFormat")]
		[Category("BarCode")]
		[Browsable(true)]
        [DefaultValue(ValueType.ImageFormat.PNG)]
        public ValueType.ImageFormat ImageFormat
		{
			get{return BarCodeObj.ImageFormat;}
			set{BarCodeObj.ImageFormat = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">単位を設定します。</summary>
		[ResDescription("Unit")]
		[Category("BarCode.Size")]
		[Browsable(true)]
		[DefaultValue(ValueType.Unit.MilliMetric) ]
		public ValueType.Unit Unit
		{
			get{return BarCodeObj.Unit;}
			set {BarCodeObj.Unit = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">周囲の空白サイズ</summary>
		[ResDescription("Quiet")]
		[Category("BarCode.Size")]
		[Browsable(true)]
		[DefaultValue(typeof(ValueType.Quiet),"(標準)")]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		public ValueType.Quiet Quiet
		{
			// Quiet, ModuleSize and Dpi are persisted as inner elements in page markup, so their
			// sub-properties are written as child tags.
			get{ return BarCodeObj.Quiet;}
			set { BarCodeObj.Quiet = value;}
		}
		/// <summary>
		/// <summary xml:lang="ja">モジュールのサイズ</summary>
		[ResDescription("ModuleSize")]
		[Category("BarCode.Size")]
		[Browsable(true)]
		[DefaultValue(typeof(ValueType.ModuleSize),"(標準)")]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		public ValueType.ModuleSize ModuleSize
		{
			get{return BarCodeObj.ModuleSize;}
			set{BarCodeObj.ModuleSize = value;}
		}
		/// <summary>
		/// <summary xml:lang="ja">解像度</summary>
		[ResDescription("Dpi")]
		[Category("BarCode.Size")]
		[Browsable(true)]
		[DefaultValue(typeof(ValueType.Dpi),"(指定なし)")]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		public ValueType.Dpi Dpi
		{
			get{return BarCodeObj.Dpi;}
			set{BarCodeObj.Dpi = value;}
		}
		/// <summary>
		/// <summary xml:lang="ja">高さの最小サイズ</summary>
		[ResDescription("MinHeight")]
		[Category("BarCode.Size")]
		[Browsable(true)]
		[DefaultValue("")]
		[TypeConverter(typeof(GrapeCity.BarCode.DimensionType))]
		public string MinHeight
		{
			get{return BarCodeObj.MinHeight;}
			set{BarCodeObj.MinHeight = value;}
		}
		/// <summary>
		/// <summary xml:lang="ja">メッセージ表示</summary>
		[ResDescription("Message")]
		[Category("BarCode.Message")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool Message
		{
			get{return BarCodeObj.Message;}
			set{BarCodeObj.Message = value;}
		}
		/// <summary>
		/// <summary xml:lang="ja">メッセージ文字のフォント</summary>
		[ResDescription("MessageFont")]
		[Category("BarCode.Message")]
		[Browsable(true)]
		[DefaultValue((string)null)]
		public System.Drawing.Font MessageFont
		{
			// A System.Drawing.Font, not the WebControl FontInfo, because it is used when the
			// image is drawn on the server.
			get{return BarCodeObj.MessageFont;}
			set{BarCodeObj.MessageFont = value;}
		}
		/// <summary>
		/// <summary xml:lang="ja">メッセージの表示位置</summary>
		[ResDescription("MessagePos")]
		[Category("BarCode.Message")]
		[Browsable(true)]
		[DefaultValue(ValueType.MessagePos.Default)]
		public ValueType.MessagePos MessagePos
		{
			get{return BarCodeObj.MessagePos;}
			set{BarCodeObj.MessagePos = value;}
		}
		/// <summary>
		/// <summary xml:lang="ja">メッセージに表示する値</summary>
		[ResDescription("MessageVal")]
		[Category("BarCode.Message")]
		[Browsable(true)]
		[DefaultValue("")]
		public string MessageVal
		{
			get {return BarCodeObj.MessageVal;}
			set {BarCodeObj.MessageVal = value;}
		}
		#region オプション
		/// <summary>
		/// <summary xml:lang="ja">
		/// PDF417コード固有のオプションを設定します。
		/// </summary>
		[ResDescription("PDF417")]
		[Category("BarCode.Option")]
		[Browsable(true)]
		[DefaultValue(typeof(Options.PDF417),"")]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		public Options.PDF417 PDF417
		{
			// The option objects returned here belong to the wrapped barcode, so changing their
			// members changes it directly.
			get{return BarCodeObj.PDF417;}
			set{BarCodeObj.PDF417 = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// Code49固有のオプションを設定します。
		/// </summary>
		[ResDescription("Code49")]
		[Category("BarCode.Option")]
		[Browsable(true)]
		[DefaultValue(typeof(Options.Code49),"")]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		public Options.Code49 Code49
		{
			get{return BarCodeObj.Code49;}
			set{BarCodeObj.Code49 = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// ITF固有のオプションを設定します。
		/// </summary>
		[ResDescription("ITF")]
		[Category("BarCode.Option")]
		[Browsable(true)]
		[DefaultValue(typeof(Options.ITF),"")]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		public Options.ITF ITF
		{
			get{return BarCodeObj.ITF;}
			set{BarCodeObj.ITF = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// UPC固有のオプションを設定します。
		/// </summary>
		[ResDescription("UPC")]
		[Category("BarCode.Option")]
		[Browsable(true)]
		[DefaultValue(typeof(Options.UPC),"")]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		public Options.UPC UPC
		{
			get{return BarCodeObj.UPC;}
			set{BarCodeObj.UPC = value;}
		}

		/// <summary>
		/// <summary xml:lang="ja">QRコード固有のオプションを設定します。</summary>
		[ResDescription("QRCode")]
		[Category("BarCode.Option")]
		[Browsable(true)]
		[DefaultValue(typeof(Options.QRCode),"")]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		public Options.QRCode QRCode
		{
			get{return BarCodeObj.QRCode;}
			set{BarCodeObj.QRCode = value;}
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// <para>Code39固有のオプションを設定します。</para></summary>
		[ResDescription("Cpde39")]
		[Category("BarCode.Option")]
		[Browsable(true)]
		[DefaultValue(typeof(Options.Code39),"")]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		public Options.Code39 Code39
		{
			get{return BarCodeObj.Code39;}
			set{BarCodeObj.Code39 = value;}
		}
		#endregion//オプションここまで
		#endregion//プロパティ

		/// <summary>
		/// <summary xml:lang="ja">
		/// デザイナからプロパティを設定した直後
		/// </summary>
		private bool Created
		{
			// Always true, so the Created checks in Type and FixLength always take their
			// validating branches.
			get {  return true; }
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// ビューステートへの保存を行う
		/// </summary>
		protected override void OnPreRender( EventArgs e)
		{
			// With view state disabled nothing is saved, and on postback BarCodeObj starts from a
			// new default barcode unless the properties are set again.
			if(EnableViewState)
				ViewState["prm"] = BarCodeObj.GetParameterString();
		}

		/// <summary>
		/// <summary xml:lang="ja">
		/// 指定されたライターにテキストとしてHTMLを書き込みます
		/// </summary>
		protected override void Render( HtmlTextWriter output )
		{
			string strHtml="";

			// The whole parameter string goes in the URL and is only attribute-encoded; Get later
			// runs UrlDecode over the entire query string before parsing it.
			strHtml = strHtml + "<img src=\"" + System.Web.HttpUtility.HtmlAttributeEncode("/_BarCode.aspx?" + BarCodeObj.GetParameterString()) + "\"";

			System.Drawing.Image img = null;

			try
			{
				// 正しく作成できるか確認する
				BarCodeObj.m_BarCodeBase = null;
				// A test build that catches invalid settings before the tag is written, so the
				// page shows the error text instead of a broken image link.
				BarCodeBase bcBase = BarCodeObj.CreateBarcode();
				
				img = bcBase.CreateBitmap(100, 100);
			}
			catch(Exception ex)
			{
				// On any failure only the HTML-encoded exception message is written and no img tag
				// is produced.
				output.Write(System.Web.HttpUtility.HtmlEncode(ex.Message));
				return;
			}

			// The test bitmap supplies pixel width and height for the tag; Right and Bottom equal
			// the size because bitmap bounds start at the origin, e.g. a 200 by 80 bitmap gives
			// width=200 height=80.
			if(img!=null)
			{
				System.Drawing.GraphicsUnit gu = GraphicsUnit.Pixel;
				System.Drawing.RectangleF rc = img.GetBounds(ref gu);

				strHtml += " width=" + rc.Right + " height=" + rc.Bottom;
			}

			// Render does not call the base class, so only the attributes built here reach the
			// output: CssClass, AccessKey and similar settings are not written.
			if(this.ToolTip != "")
				strHtml += " title=\"" + System.Web.HttpUtility.HtmlAttributeEncode(ToolTip) + "\"";

			if(Style.Count > 0)
			{
				strHtml += " style=\"";
        
				// Each style entry becomes "key:value;", e.g. a single border entry gives
				// style="border:1px solid;".
				foreach(System.String skey in Style.Keys)
				{
					strHtml += System.Web.HttpUtility.HtmlAttributeEncode(skey + ":" + Style[skey] + ";"); 
				}
				strHtml += "\"";
			}

			strHtml += ">";

			output.Write(strHtml);
		}
		/// <summary>
		/// <summary xml:lang="ja">
		/// クエリー文字からバーコードオブジェクトを作成し）イメージを作成します
		/// </summary>
		public static void Get(System.Web.UI.Page page)
		{
			// The constructor parses the same parameter string that Render put in the URL, so
			// every setting travels in the query string and no view state or session is used.
			BarCode objBar = new BarCode(System.Web.HttpUtility.UrlDecode(page.Request.QueryString.ToString()));
            
			System.IO.MemoryStream mem = new System.IO.MemoryStream();

			// A format outside these three cases leaves the stream empty and the content type
			// unchanged, so an empty body is sent.
			switch(objBar.ImageFormat)
			{
				case ValueType.ImageFormat.GIF:
					objBar.CreateBitmap().Save(mem, System.Drawing.Imaging.ImageFormat.Gif);
					page.Response.ContentType = "image/GIF";
					break;
				case ValueType.ImageFormat.PNG:
					objBar.CreateBitmap().Save(mem, System.Drawing.Imaging.ImageFormat.Png);
					page.Response.ContentType = "image/PNG";
					break;
				case ValueType.ImageFormat.JPEG:
					objBar.CreateBitmap().Save(mem,System.Drawing.Imaging.ImageFormat.Jpeg);
					page.Response.ContentType = "image/JPEG";
					break;
			}

			// The whole image is buffered in memory and then written as the response body in one
			// call.
			page.Response.BinaryWrite(mem.ToArray());
			mem.Close();
			// Ends the response so no page markup is added after the image bytes.
			page.Response.End();
		}
	}
}
