/*
 * Turns one set of barcode settings into a rendered image, and moves those settings to and from a
 * compact text form. Callers set properties, and each output method then calls CreateBarcode.
 * CreateBarcode builds or reuses a BarCodeBase for the chosen symbology and copies every common
 * setting onto it. The output method renders the image and clears the cached BarCodeBase.
 * GetParameterString and the string constructor write and read the same Base64 token list, so a
 * barcode can be rebuilt from that text. Option getters hand the object itself to their values, so
 * edits inside them are forwarded through INotify to an owner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.BarCode.ValueType;
using GrapeCity.BarCode.Options;
using syrarexLicense;
using System.ComponentModel.Design;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// The design-time licence provider named here is what LicenseManager.Validate consults in the
	/// constructor.
	/// </summary>
	[LicenseProvider(typeof(syrarexBarCodeLicenseProvider))]
    public class BarCode : INotify, IDisposable
    {
		/// <summary>
		/// Licence object returned by validation; it stays null when validation throws or returns
		/// nothing, and it is released in Dispose.
		/// </summary>
		private garretra.saLicense m_lic = null;
		/// <summary>
		/// True only when a licence was obtained that is valid and not expired; CreateBarcode
		/// copies it to each BarCodeBase as LicValid.
		/// </summary>
		private bool m_LicValid = false;
		/// <summary>
		/// Explicit interface implementation, so callers must cast to IDisposable; it nulls the
		/// field after disposing, so a second call does nothing.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (m_lic != null)
			{
				m_lic.Dispose();
				m_lic = null;
			}
		}

		/// <summary>
		/// Any exception from validation or from the cast is swallowed, so construction never fails
		/// for licensing reasons and the instance simply stays unlicensed.
		/// </summary>
		public BarCode()
        {
			try 
			{
				// Validate throws when the provider refuses a licence, and the cast throws if the
				// provider returns some other licence type; the catch below absorbs both.
				m_lic = (garretra.saLicense)LicenseManager.Validate(typeof(BarCode), this);
			}
			catch (Exception)
			{
			}
			// A null licence leaves m_LicValid at its false default.
			if (m_lic != null)
				m_LicValid = m_lic.Valid && !m_lic.Expired;
        }

		/// <summary>
		/// Chains to the default constructor first, so the licence check still runs; the owner
		/// given here receives every change forwarded by INotify.ChangeValue.
		/// </summary>
		internal BarCode(INotify notify) : this()
		{
			m_Notify = notify;
		}

		/// <summary>
		/// Reads the text made by GetParameterString: the whole text is Base64, and inside it are
		/// ';'-separated tokens, each a two-digit id followed by its payload. A token such as "07"
		/// plus a number sets Rotate, for example. Unknown ids are ignored, and a malformed token
		/// throws from int.Parse, Substring or the converters.
		/// </summary>
		internal BarCode(string prm) : this()
		{
			// Reverses the outer Base64 layer added at the end of GetParameterString.
			prm = FromBase64(prm);
			int i,r;
			string s;
			// Tokens are applied in order, so a repeated id keeps its last value.
			foreach (string value in prm.Split(';')) 
			{
				// This runs on every pass, so a parsed instance always leaves AdjustSize false,
				// and CreateBarcode then never copies BarSize into ClipSize.
				AdjustSize = false;
				// The first two characters must be the numeric id, so any token shorter than two
				// characters throws here.
				i = int.Parse(value.Substring(0,2));
				s = value.Substring(2);
				switch(i)
				{
					case 0:
						ImageFormat = (ImageFormat)int.Parse(s);
						break;
					case 1:
						Type = (BarType)int.Parse(s);
						break;
					case 2:
						Value = FromBase64(s);
						break;
					case 3:
						FixLength = int.Parse(s);
						break;
					case 4:
						BarSize = (BarSize)TypeDescriptor.GetConverter(typeof(BarSize)).ConvertFrom(s);
						break;
					case 5:
						r = int.Parse(s);
						// Unpacks a 24-bit RGB integer, for example 16711680 gives
						// (16711680>>16)&0xff = 255, (>>8)&0xff = 0 and &0xff = 0, which is pure
						// red; the alpha channel is always opaque.
						ForeColor = Color.FromArgb(r >> 16 & 0xff, r >> 8 & 0xff, r & 0xff);
						break;
					case 6:
						r = int.Parse(s);
						BackColor = Color.FromArgb(r >> 16 & 0xff, r >> 8 & 0xff, r & 0xff);
						break;
					case 7:
						Rotate = (Rotate)int.Parse(s);
						break;
					case 8:
						MessagePos = (MessagePos)int.Parse(s);
						break;
					case 9:
						MessageVal = FromBase64(s);
						break;
					case 10:
						string sz = s;
						// Character 1 separates name, size and style, matching how
						// GetParameterString writes the font; a name that contains that character
						// would shift the fields.
						string[] arr = sz.Split((char)1);
						MessageFont = new Font(arr[0], float.Parse(arr[1]), (FontStyle)int.Parse(arr[2]));
						break;
					case 11:
						Message = false;
						break;
					case 12:
						Dpi = (Dpi)TypeDescriptor.GetConverter(typeof(Dpi)).ConvertFrom(s);
						break;
					case 13:
						MinHeight = s;
						break;
					case 14:
						ModuleSize = (ModuleSize)TypeDescriptor.GetConverter(typeof(ModuleSize)).ConvertFrom(s);
						break;
					case 15:
						Quiet = (Quiet)TypeDescriptor.GetConverter(typeof(Quiet)).ConvertFrom(s);
						break;
					case 16:
						PDF417 = (Options.PDF417)TypeDescriptor.GetConverter(typeof(Options.PDF417)).ConvertFrom(s);
						break;
					case 17:
						Code49 = (Options.Code49)TypeDescriptor.GetConverter(typeof(Options.Code49)).ConvertFrom(s);
						break;
					case 18:
						ITF = (Options.ITF)TypeDescriptor.GetConverter(typeof(Options.ITF)).ConvertFrom(s);
						break;
					case 19:
						UPC = (Options.UPC)TypeDescriptor.GetConverter(typeof(Options.UPC)).ConvertFrom(s);
						break;
					case 20:
						QRCode = (Options.QRCode)TypeDescriptor.GetConverter(typeof(Options.QRCode)).ConvertFrom(s);
						break;
					case 21:
						Code39 = (Options.Code39)TypeDescriptor.GetConverter(typeof(Options.Code39)).ConvertFrom(s);
						break;
					case 22:
						// The licence comes from the provider only, never from the request.
						break;
					case 23:
						CheckDigit = false;
						break;
					case 24:
						// Binary data is plain Base64 with no text decoding, unlike Value, which
						// goes through FromBase64.
						ValueBinary = Convert.FromBase64String(s);
						break;
				}
			}
		}

		/// <summary>
		/// Encodes with the platform default code page, and FromBase64 decodes with the same one,
		/// so characters that page cannot represent do not survive the round trip.
		/// </summary>
		internal static string ToBase64(string val)
		{
			return Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(val));
		}

		/// <summary>
		/// Undoes URL-style damage before decoding: "%3d" becomes "=", "%2f" becomes "/", and
		/// spaces go back to "+", the form a '+' takes after form decoding. Only these lowercase
		/// escapes are recognised.
		/// </summary>
		internal static string FromBase64(string val)
		{
			return System.Text.Encoding.Default.GetString(Convert.FromBase64String(val.Replace("%3d", "=").Replace("%2f", "/").Replace(' ', '+')));
		}

		/// <summary>
		/// Builds the text the string constructor reads. Value and MessageVal are Base64-encoded
		/// inside their tokens, so a ';' in them cannot split the list. Most optional tokens are
		/// written only when they differ from their default, and symbology options only for the
		/// current Type.
		/// </summary>
		internal string GetParameterString()
		{
			// Every token is written with a leading ';', so the text starts with one extra
			// separator that is removed at the end; the Dpi, MinHeight, ModuleSize and Quiet
			// tokens are skipped when their text equals their placeholder default.
			string d = "";
			//ImageFormat
			d += ";00" + (int)m_ImageFormat;
			//Type
			d += ";01" + (int)m_Type;
			//Value
			d += ";02" + ToBase64(m_Value);
			//FixLength
			d += ";03" + m_FixLength;
			//ForeColor
			if (m_ForeColor != Color.Black)
				d += ";05" + (m_ForeColor.R * 0x10000 + m_ForeColor.G * 0x100 + m_ForeColor.B);
			//BackColor
			if (m_BackColor != Color.White)
				d += ";06" + (m_BackColor.R * 0x10000 + m_BackColor.G * 0x100 + m_BackColor.B);
			//Rotate
			if (m_Rotate != GrapeCity.BarCode.ValueType.Rotate.Rotate0)
				d += ";07" + (int)m_Rotate;
			//Message
			if (m_Message)
			{
				//MessagePos
				if (m_MessagePos != GrapeCity.BarCode.ValueType.MessagePos.Default)
					d += ";08" + (int)m_MessagePos;
				//MessageVal
				if (m_MessageVal != "")
					d += ";09" + ToBase64(m_MessageVal);
				//MessageFont
				if (m_MessageFont != null)
					d += ";10" + m_MessageFont.Name + (char)1 + m_MessageFont.Size + (char)1 + (int)m_MessageFont.Style;
			}
			else
				d += ";11";
			//Dpi
			if (m_Dpi.ToString() != "(指定なし)") 
				d += ";12" + m_Dpi;
			//MinHeight
			if (m_MinHeight != "(標準)") 
				d += ";13" + m_MinHeight;
			//ModuleSize
			if (m_ModuleSize.ToString() != "(標準)") 
				d += ";14" + m_ModuleSize;
			//Quiet
			if (m_Quiet.ToString() != "(標準)") 
				d += ";15" + m_Quiet;
			//PDF417
			if (m_Type == BarType.PDF417 && m_PDF417.ToString() != "")
				d += ";16" + m_PDF417;
			//Code49
			if (m_Type == BarType.Code49 && m_Code49.ToString() != "")
				d += ";17" + m_Code49;
			//ITF
			if (m_Type == BarType.ITF && m_ITF.ToString() != "")
				d += ";18" + m_ITF;
			//UPC
			if (m_Type == BarType.UPC && m_UPC.ToString() != "")
				d += ";19" + m_UPC;
			//QRCode
			if (m_Type == BarType.QRCode && m_QRCode.ToString() != "")
				d += ";20" + m_QRCode;
			//Code39
			if (m_Type == BarType.Code39 && m_Code39.ToString() != "")
				d += ";21" + m_Code39;
			//Check License
			if (m_LicValid)
				d += ";221";
			//CheckDigit
			if (!m_CheckDigit) 
				d += ";230";
			//ValueBinary
			if (m_ValueBinary != null)
				d += ";24" + Convert.ToBase64String(m_ValueBinary);
			// Drops the leading ';', then Base64-encodes the whole list, which is why the
			// constructor decodes once before splitting.
			return ToBase64(d.Substring(1));
		}

		/// <summary>
		/// Returns the cached BarCodeBase when one exists. Otherwise it builds a new one for m_Type
		/// and gives it the value. In both cases it then copies all common settings from this
		/// object, so later property changes reach a cached instance too.
		/// </summary>
		internal BarCodeBase CreateBarcode()
		{
			// The cached instance keeps the symbology and value it was built with; only the
			// settings below are refreshed. The output methods clear the cache so that Type or
			// Value changes take effect.
			BarCodeBase barcode = m_BarCodeBase;
			if(barcode == null)
			{
				// Each branch copies only the symbology-specific options into its new encoder; for
				// example, Code39 picks the Code39Ex subclass when FullAscii is set.
				switch(m_Type)
				{
					case BarType.PostNet:
						barcode = new PostNet();
						break;
					case BarType.JapanesePostal:
						barcode = new Yubin();
						break;
					case BarType.ITF:
						ITF itf = new ITF();
						itf.BearerBar = m_ITF.BearerBar;
						barcode = itf;
						break;
					case BarType.Code128:
						barcode = new Code128();
						break;
					case BarType.Code39:
						Code39 cd39;
						if(m_Code39.FullAscii) cd39 = new Code39Ex();
						else cd39 = new Code39();
						barcode = cd39;
						break;
					case BarType.Code49:
						Code49 cd49;
						cd49 = new Code49();
						cd49.Grouping = m_Code49.Grouping;
						cd49.GroupNo = m_Code49.GroupNo;
						barcode = cd49;
						break;
					case BarType.Code93:
						barcode = new Code93();
						break;
					case BarType.JAN8:
						barcode = new EAN8();
						break;
					case BarType.JAN13:
						barcode = new EAN13();
						break;
					case BarType.EAN128:
						barcode = new EAN128();
						break;
					case BarType.NW7:
						barcode = new NW7();
						break;
					case BarType.UPC:
						switch(m_UPC.Type)
						{
							case Options.UPC.EnumType.UPC_A:
								barcode = new UPC_A();
								break;
							case Options.UPC.EnumType.UPC_E:
								barcode = new UPC_E();
								break;
							case Options.UPC.EnumType.UPC_Add2:
								UPC_E_Add2 u2 = new UPC_E_Add2();
								u2.AddValue = m_UPC.AddValue;
								barcode = u2;
								break;
							case Options.UPC.EnumType.UPC_Add5:
								UPC_E_Add5 u5 = new UPC_E_Add5();
								u5.AddValue = m_UPC.AddValue;
								barcode = u5;
								break;
						}
						break;
					case BarType.PDF417:
						PDF417 p7;
						p7 = new PDF417();
						p7.Col = m_PDF417.Col;
						p7.Row = m_PDF417.Row;
						p7.ErrorLevel = m_PDF417.ErrorLevel;
						p7.Type = m_PDF417.Type;
						barcode = p7;
						break;
					case BarType.QRCode:
						QRCode q;
						if(m_QRCode.Model == Options.QRCode.EnumModel.Model1)
							q = new QRCodeMode1();
						else
							q = new QRCodeMode2();
						q.Version = m_QRCode.Version;
						q.ErrorLevel = m_QRCode.ErrorLevel;
						q.Mask = m_QRCode.Mask;
						q.Connection = m_QRCode.Connection;
						q.ConnectionNo = m_QRCode.ConnectionNo;
						barcode = q;
						break;
				}
				// Binary data, when present, wins over the string value.
				barcode.Value = m_ValueBinary == null ? (object)m_Value : m_ValueBinary;
			}
			// Size data is reset before the size settings are applied below.
			barcode.InitSizeData();
			barcode.LicValid = m_LicValid;
			barcode.FixLength = m_FixLength;
			barcode.LeftQuiet = BarCodeBase.ConvertMilliMetric(m_Quiet.Left);
			barcode.RightQuiet = BarCodeBase.ConvertMilliMetric(m_Quiet.Right);
			// When either margin converts to -1, both are set to -1, so the encoder never gets one
			// explicit margin and one unset margin.
			if(barcode.LeftQuiet == -1 || barcode.RightQuiet == -1)
				barcode.LeftQuiet = barcode.RightQuiet = -1;
			// The overall clip size is applied only when AdjustSize is on; otherwise ClipSize
			// keeps whatever the encoder already had.
			if(m_AdjustSize)
			{
				barcode.ClipSize.Width = BarCodeBase.ConvertMilliMetric(m_BarSize.Width);
				barcode.ClipSize.Height = BarCodeBase.ConvertMilliMetric(m_BarSize.Height);
			}
			barcode.ModuleSize = BarCodeBase.ConvertMilliMetric(m_ModuleSize.Narrow);
			// The wide module size is set only when a narrow size converted to something other
			// than -1.
			if(barcode.ModuleSize != -1)
				barcode.LongModuleSize = BarCodeBase.ConvertMilliMetric(m_ModuleSize.Broad);

			barcode.MinHeight = BarCodeBase.ConvertMilliMetric(m_MinHeight);
			// Dpi converts to a Point whose X and Y become the horizontal and vertical resolution.
			Point tmpPoint = (Point)m_Dpi;
			barcode.DpiX = tmpPoint.X;
			barcode.DpiY = tmpPoint.Y;
			barcode.Rotate = m_Rotate;
			barcode.BackColor = m_BackColor;
			barcode.ForeColor = m_ForeColor;
			barcode.CheckDigit = m_CheckDigit;
			barcode.Message = m_Message;
			barcode.MessageFont = m_MessageFont;
			barcode.MessagePos = m_MessagePos;
			barcode.MessageVal = m_MessageVal;
			
			// Caches the configured encoder; each output method below clears it again after
			// rendering.
			m_BarCodeBase = barcode;
			
			return barcode;
        }
		
		#region プロパティ
		/// <summary>
		/// バーコードの種類
		/// </summary>
		[Category("BarCode")]
		[Description("バーコードの種類")]
		[DefaultValue(BarType.JAN13)]
		public BarType Type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		/// <summary>
		/// バーコードの値
		/// </summary>
		[Bindable(true)]
		[Category("BarCode")]
		[Description("バーコードの値")]
		public string Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		/// <summary>
		/// バーコードの値[バイナリデータ]
		/// </summary>
		public byte[] ValueBinary
		{
			get { return m_ValueBinary; }
			set { m_ValueBinary = value; }
		}

		/// <summary>
		/// バーコードの値の長さ(-1は自動)
		/// </summary>
		[Category("BarCode")]
		[Description("値の長さを固定する場合に指定")]
		[TypeConverter(typeof(NumberConverterAuto))]
		[DefaultValue(-1)]
		public int FixLength
		{
			get { return m_FixLength; }
			set { m_FixLength = value; }
		}

		/// <summary>
		/// バーコードの回転
		/// </summary>
		[Category("BarCode")]
		[Description("バーコードの回転")]
		[DefaultValue(Rotate.Rotate0)]
		public Rotate Rotate
		{
			get { return m_Rotate; }
			set { m_Rotate = value; }
		}

		/// <summary>
		/// 背景色
		/// </summary>
		[Category("BarCode")]
		[Description("バーコードの背景色")]
		[DefaultValue(typeof(Color), "White")]
		public Color BackColor
		{
			get { return m_BackColor; }
			set { m_BackColor = value; }
		}

		/// <summary>
		/// バーの色
		/// </summary>
		[Category("BarCode")]
		[Description("バーコードのバーの色")]
		[DefaultValue(typeof(Color), "Black")]
		public Color ForeColor
		{
			get { return m_ForeColor; }
			set { m_ForeColor = value; }
		}

		/// <summary>
		/// チェックデジットを計算するかどうか(それをサポートしているものだけ)
		/// </summary>
		[Category("BarCode")]
		[Description("チェックデジットの計算")]
		[DefaultValue(true)]
		public bool CheckDigit
		{
			get { return m_CheckDigit; }
			set { m_CheckDigit = value; }
		}

		/// <summary>
		/// アウトプットされる値の形式
		/// </summary>
		[Category("BarCode")]
		[Description("イメージの形式")]
		[DefaultValue(ImageFormat.PNG)]
		internal ImageFormat ImageFormat
		{
			get { return m_ImageFormat; }
			set { m_ImageFormat = value; }
		}

		/// <summary>
		/// 領域全体のサイズを調整するかどうか
		/// </summary>
		[Category("BarCode.Size")]
		[Description("バーコードのサイズをBarSizeプロパティで調整する")]
		[DefaultValue(true)]
		public bool AdjustSize
		{
			get { return m_AdjustSize; }
			set { m_AdjustSize = value; }
		}

		/// <summary>
		/// バーコードのサイズの単位
		/// </summary>
		[Category("BarCode.Size")]
		[Description("基本となる単位")]
		[DefaultValue(Unit.MilliMetric)]
		public Unit Unit
		{
			get { return m_Unit; }
			set { m_Unit = value; }
		}

		/// <summary>
		/// バーコードの周りの余白のサイズ(0.25mm)
		/// </summary>
		[Category("BarCode.Size")]
		[Description("クワイエットのサイズ")]
		[DefaultValue(typeof(Quiet), "(標準)")]
		public Quiet Quiet
		{
			// Attaches this object and the "Quiet" id to the returned value, so edits made through
			// it are reported via INotify.ChangeValue.
			get{m_Quiet.SetNotify(ProperyIDStr.Quiet, this); return m_Quiet;}
			// Both margins are normalised through CorrectParam with the current Unit, so Unit must
			// be set before the sizes it should apply to.
			set{m_Quiet = new Quiet(BarCodeBase.CorrectParam(value.Left, m_Unit), BarCodeBase.CorrectParam(value.Right, m_Unit));}
		}

		/// <summary>
		/// バーコードの全体のサイズ(単位はUnitによる)
		/// </summary>
		[Category("BarCode.Size")]
		[Description("バーコード全体のサイズ")]
		[DefaultValue(typeof(BarSize), "")]
		public BarSize BarSize
		{
			get{m_BarSize.SetNotify(ProperyIDStr.BarSize, this); return m_BarSize;}
			// Same normalisation as Quiet; width and height are corrected independently against
			// m_Unit.
			set{m_BarSize = new BarSize(BarCodeBase.CorrectParam(value.Width, m_Unit), BarCodeBase.CorrectParam(value.Height, m_Unit));}
		}

		/// <summary>
		/// モジュール(狭)のサイズ(単位はUnitによる)
		/// </summary>
		[Category("BarCode.Size")]
		[Description("モジュール(バー)サイズ")]
		[DefaultValue(typeof(ModuleSize), "(標準)")]
		public ModuleSize ModuleSize
		{
			get{m_ModuleSize.SetNotify(ProperyIDStr.ModuleSize, this); return m_ModuleSize;}
			set{m_ModuleSize = new ModuleSize(BarCodeBase.CorrectParam(value.Narrow, m_Unit), BarCodeBase.CorrectParam(value.Broad, m_Unit));}
		}

		/// <summary>
		/// 出力解像度
		/// </summary>
		[Category("BarCode.Size")]
		[Description("DPI(DotPerInch)の指定")]
		[DefaultValue(typeof(Dpi), "(指定なし)")]
        public Dpi Dpi
		{
			get{m_Dpi.SetNotify(ProperyIDStr.Dpi, this); return m_Dpi;}
			set{m_Dpi = value;}
		}

		/// <summary>
		/// バーの最小高さ(デフォルトはモジュールサイズの15倍)(単位はUnitによる)
		/// </summary>
		[Category("BarCode.Size")]
		[Description("バーの最小高さ")]
		[DefaultValue("")]
		[TypeConverter(typeof(DimensionType))]
		public string MinHeight
		{
			get { return m_MinHeight;}
			// Normalised against m_Unit at assignment time, so a later Unit change does not rework
			// a stored height.
			set { m_MinHeight = BarCodeBase.CorrectParam(value, m_Unit);}
		}

		/// <summary>
		/// 値を表示するかどうか
		/// </summary>
		[Category("BarCode.Message")]
		[Description("値を表示する")]
		[DefaultValue(true)]
		public bool Message
		{
			get { return m_Message; }
			set { m_Message = value; }
		}

		/// <summary>
		/// 値を表示する場合のフォント
		/// </summary>
		[Category("BarCode.Message")]
		[Description("表示する値のフォント")]
        [DefaultValue(null)]
		public Font MessageFont
		{
			get { return m_MessageFont; }
			set { m_MessageFont = value; }
		}

		/// <summary>
		/// 値を表示する場合の位置(SegmentsやStringsでは未対応)
		/// </summary>
		[Category("BarCode.Message")]
		[Description("表示する値の位置")]
        [DefaultValue(MessagePos.Default)]
		public MessagePos MessagePos
		{
			get { return m_MessagePos; }
			set { m_MessagePos = value; }
		}

		/// <summary>
		/// 値を表示する文字列(バーコード値を表示しない場合に指定)
		/// </summary>
		[Category("BarCode.Message")]
		[Description("表示する値の内容")]
		[DefaultValue("")]
		public string MessageVal
		{
			get { return m_MessageVal; }
			set { m_MessageVal = value; }
		}

		/// <summary>
		/// PDF417固有のパラメータ
		/// </summary>
		[Category("BarCode.Option")]
		[Description("PDF417固有の設定")]
		[DefaultValue(typeof(Options.PDF417), "")]
		public Options.PDF417 PDF417
		{
			get{m_PDF417.SetNotify(ProperyIDStr.PDF417, this); return m_PDF417;}
			set{m_PDF417 = value;}
		}

		/// <summary>
		/// Code49のパラメータ
		/// </summary>
		[Category("BarCode.Option")]
		[Description("Code49固有の設定")]
        [DefaultValue(typeof(Options.Code49), "")]
		public Options.Code49 Code49
		{
			get{m_Code49.SetNotify(ProperyIDStr.Code49, this); return m_Code49;}
			set{m_Code49 = value;}
		}

		/// <summary>
		/// ITFのパラメータ
		/// </summary>
		[Category("BarCode.Option")]
		[Description("ITF固有の設定")]
        [DefaultValue(typeof(Options.ITF), "")]
		public Options.ITF ITF
		{
			get{m_ITF.SetNotify(ProperyIDStr.ITF, this); return m_ITF;}
			set{m_ITF = value;}
		}

		/// <summary>
		/// UPCのパラメータ
		/// </summary>
		[Category("BarCode.Option")]
		[Description("UPC固有の設定")]
        [DefaultValue(typeof(Options.UPC), "")]
		public Options.UPC UPC
		{
			get{m_UPC.SetNotify(ProperyIDStr.UPC, this); return m_UPC;}
			set{m_UPC = value;}
		}

		/// <summary>
		/// QRCodeのパラメータ
		/// </summary>
		[Category("BarCode.Option")]
		[Description("QRCode固有の設定")]
		[DefaultValue(typeof(Options.QRCode), "")]
		public Options.QRCode QRCode
		{
			get{m_QRCode.SetNotify(ProperyIDStr.QRCode, this); return m_QRCode;}
			set{m_QRCode = value;}
		}

		/// <summary>
		/// Code39のパラメータ
		/// </summary>
		[Category("BarCode.Option")]
		[Description("Cpde39固有の設定")]
		[DefaultValue(typeof(Options.Code39), "")]
		public Options.Code39 Code39
		{
			get{m_Code39.SetNotify(ProperyIDStr.Code39, this); return m_Code39;}
			set{m_Code39 = value;}
		}
		#endregion

		#region メンバ変数

		/// <summary>
		/// The encoder built by CreateBarcode, kept only between building and rendering; null means
		/// the next CreateBarcode builds a fresh one.
		/// </summary>
		internal BarCodeBase m_BarCodeBase = null;

		#region バーコードの基本 4つ
		/// <summary>
		/// バーコードの種類
		/// </summary>
		protected BarType m_Type = BarType.JAN13;

		/// <summary>
		/// バーコードの値
		/// </summary>
		protected string m_Value = "12345";

		/// <summary>
		/// バーコードの値[バイナリデータ]
		/// </summary>
		protected byte[] m_ValueBinary = null;

		/// <summary>
		/// バーコードの値の長さ(-1は自動)
		/// </summary>
		protected int m_FixLength = -1;
		#endregion

		#region バーコードの特性 3つ
		/// <summary>
		/// バーコードの回転
		/// </summary>
		protected Rotate m_Rotate = Rotate.Rotate0;

		/// <summary>
		/// 背景色
		/// </summary>
		protected Color m_BackColor = Color.White;

		/// <summary>
		/// バーの色
		/// </summary>
		protected Color m_ForeColor = Color.Black;

		/// <summary>
		/// チェックデジットを計算するかどうか(それをサポートしているものだけ)
		/// </summary>
		protected bool m_CheckDigit = true;
		#endregion

		#region サイズ
		/// <summary>
		/// アウトプットされる値の形式
		/// </summary>
		protected ImageFormat m_ImageFormat = ImageFormat.PNG;

		/// <summary>
		/// 領域全体のサイズを調整するかどうか
		/// </summary>
		protected bool m_AdjustSize = true;

		/// <summary>
		/// バーコードのサイズの単位
		/// </summary>
		protected Unit m_Unit = Unit.MilliMetric;

		/// <summary>
		/// バーコードの周りの余白のサイズ(0.25mm)
		/// </summary>
		protected Quiet m_Quiet = new Quiet("","");

		/// <summary>
		/// バーコードの全体のサイズ(単位はUnitによる)
		/// </summary>
		protected BarSize m_BarSize = new BarSize("","");

		/// <summary>
		/// モジュール(狭)のサイズ(単位はUnitによる)
		/// </summary>
		protected ModuleSize m_ModuleSize = new ModuleSize("", "");

		/// <summary>
		/// 出力解像度
		/// </summary>
		protected Dpi m_Dpi = new Dpi("", "");

		/// <summary>
		/// バーの最小高さ(デフォルトはモジュールサイズの15倍)(単位はUnitによる)
		/// </summary>
		protected string m_MinHeight = "";
		#endregion

		#region 値の表示 4つ
		/// <summary>
		/// 値を表示するかどうか
		/// </summary>
		protected bool m_Message = true;

		/// <summary>
		/// 値を表示する場合のフォント
		/// </summary>
		protected Font m_MessageFont = null;

		/// <summary>
		/// 値を表示する場合の位置(SegmentsやStringsでは未対応)
		/// </summary>
		protected MessagePos m_MessagePos = MessagePos.Default;

		/// <summary>
		/// 値を表示する文字列(バーコード値を表示しない場合に指定)
		/// </summary>
		protected string m_MessageVal = "";
		#endregion

		#region 拡張オプション
		/// <summary>
		/// PDF417固有のパラメータ
		/// </summary>
		protected Options.PDF417 m_PDF417 = new Options.PDF417("");

		/// <summary>
		/// Code49のパラメータ
		/// </summary>
		protected Options.Code49 m_Code49 = new Options.Code49("");

		/// <summary>
		/// ITFのパラメータ
		/// </summary>
		protected Options.ITF m_ITF = new Options.ITF("");

		/// <summary>
		/// UPCのパラメータ
		/// </summary>
		protected Options.UPC m_UPC = new Options.UPC("");

		/// <summary>
		/// QRCodeのパラメータ
		/// </summary>
		protected Options.QRCode m_QRCode = new Options.QRCode("");

		/// <summary>
		/// Code39のパラメータ
		/// </summary>
		protected Options.Code39 m_Code39 = new Options.Code39("");
		#endregion

		/// <summary>
		/// Owner set by the internal constructor; when null, change notices are dropped.
		/// </summary>
		private INotify m_Notify = null;
		#endregion

		//WinControl用のメッセージ
		private class ProperyIDStr
		{
			/// <summary>
			/// Ids passed with SetNotify from the option getters, which let the owner tell which
			/// property changed.
			/// </summary>
			public const string Quiet = "Quiet";
			public const string Unit = "Unit";
			public const string BarSize = "BarSize";
			public const string ModuleSize = "ModuleSize";
			public const string Dpi = "Dpi";
			public const string PDF417 = "PDF417";
			public const string Code49 = "Code49";
			public const string ITF = "ITF";
			public const string UPC = "UPC";
			public const string QRCode = "QRCode";
			public const string Code39 = "Code39";
			public const string ForRefresh = "*";
			public const string ForRefreshRot = "RT";
		};

		/// <summary>
		/// Relays a change notice from an option value to the owner, if there is one.
		/// </summary>
		void INotify.ChangeValue(string propName, object sender)
		{
			if(m_Notify != null)
				m_Notify.ChangeValue(propName, sender);
		}

        #region 出力
		/// <summary>
		/// メタファイルとして保存
		/// </summary>
		/// <returns></returns>
		public Image CreateMetafile()
		{
			// Renders through a freshly configured encoder, then clears the cache so the next call
			// rebuilds from the current properties.
			Image ret = CreateBarcode().CreateMetafile(true);
			// If rendering throws, this line is not reached and the encoder stays cached for the
			// next CreateBarcode.
			m_BarCodeBase = null;
			return ret;
		}

		/// <summary>
		/// メタファイルとして保存(均等)
		/// </summary>
		/// <param name="dpi"></param>
		/// <returns></returns>
		public Image CreateMetafile(int dpi)
		{
			Image ret = CreateBarcode().CreateMetafile(dpi,dpi);
			m_BarCodeBase = null;
			return ret;
		}

		/// <summary>
		/// メタファイルとして保存(非均等)
		/// </summary>
		/// <param name="dpiX"></param>
		/// <param name="dpiY"></param>
		/// <returns></returns>
		public Image CreateMetafile(int dpiX, int dpiY)
		{
			Image ret = CreateBarcode().CreateMetafile(dpiX,dpiY);
			m_BarCodeBase = null;
			return ret;
		}

		/// <summary>
		/// ビットマップとして保存(dpiプロパティで指定なし)
		/// </summary>
		/// <returns></returns>
		public Image CreateBitmap()
		{
			// Goes through the Dpi property, so this also attaches the notify target; -1 in a
			// coordinate means no resolution was given for it.
			Point p = (Point)Dpi;
			Image result = null;	
			// No X resolution uses 100 dpi on both axes, and only an X resolution uses X for both.
			// For example, an X of 300 with a Y of -1 gives 300 by 300.
			if(p.X == -1)
				result = CreateBitmap(100);
			else if(p.Y == -1)
				result = CreateBitmap(p.X);
			else
				result = CreateBarcode().CreateBitmap(p.X, p.Y);
			m_BarCodeBase = null;
			return result;
		}

		/// <summary>
		/// ビットマップとして保存(均等)
		/// </summary>
		/// <param name="dpi"></param>
		/// <returns></returns>
		public Image CreateBitmap(int dpi)
		{
			Image ret = CreateBarcode().CreateBitmap(dpi,dpi);
			m_BarCodeBase = null;
			return ret;
		}
		
		/// <summary>
		/// ビットマップとして保存(非均等)
		/// </summary>
		/// <param name="dpiX"></param>
		/// <param name="dpiY"></param>
		/// <returns></returns>
		public Image CreateBitmap(int dpiX, int dpiY)
		{
			Image ret = CreateBarcode().CreateBitmap(dpiX,dpiY);
			m_BarCodeBase = null;
			return ret;
		}

		#endregion
	}

	//寸法文字列のコンバータ
	class DimensionType : System.ComponentModel.StringConverter 
	{
		//デフォルト表示
		public const string Default = "(標準)";

		/// <summary>
		/// Shows an empty string in the designer as the placeholder text Default, so an unset
		/// dimension is visibly marked rather than blank.
		/// </summary>
		public override object ConvertTo(
			ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture,
			object value,
			Type destinationType) 
		{
			// Only conversion to string is handled here; other target types fall through to the
			// base converter.
			if (destinationType == typeof(String)) 
			{
				//空文字は標準に・・・
				if(value.ToString() == "" || value.ToString() == DimensionType.Default)
					return DimensionType.Default;
				//文字列を返却
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		
		/// <summary>
		/// Maps the placeholder or an empty entry back to "", the inverse of ConvertTo, so "" is
		/// stored and shown as Default, while any other text passes through unchanged.
		/// </summary>
		public override object ConvertFrom(
			ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture,
			object value)
		{
			// Calls value.ToString() without a null check, so a null value throws here.
			if(value.ToString() == DimensionType.Default || value.ToString() == "")
				return "";
			return value.ToString();
		}
	}
}
