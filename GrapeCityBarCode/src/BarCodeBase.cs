/*
 * Turns a value into symbol bytes, then sizes and draws it as a barcode, producing either a 1bpp
 * bitmap or a metafile. The Value setter encodes the input and clears the conversion flag.
 * CreateBitmap and CreateMetafile then run the same sequence: CodeConv (calls OnCodeConv once per
 * value), then AdjustSize (OnAdjustSize plus room for the watermark band), then DrawImage (page
 * unit, rotation and background, then OnDrawImage); the On* methods are virtual hooks for derived
 * classes. DpiX of -1 selects metric mode, where coordinates are 1/1000 mm and drawing uses
 * millimetres; any other value means device pixels. Static helpers parse and format sizes written
 * with units.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Globalization;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// 全てのBarCodeで使用しているパラメータ、メソッドです。
	/// </summary>
	class BarCodeBase
	{
		/// <summary>
		/// 特殊文字の開始文字です。
		/// </summary>
		protected const char SpecialCharFrom = '\x2000';
		/// <summary>
		/// 特殊文字の終了文字です。
		/// </summary>
		protected const char SpecialCharTo = '\x200F';
		/// <summary>
		/// 特殊文字の変換文字列です。
		/// </summary>
		protected const short SpecialCharConv = 0x1F10;
		//値
		protected object m_Value;
		/*データ変換の判定フラグ*/
		protected bool m_flgCodeConv;
		//バイナリデータ入力のDataタイプ
		protected bool m_IsBinary;
		//ライセンスが有効かどうか
		public bool LicValid;
		//チェックデジット入力のDataタイプ
		public bool CheckDigit;
		//メッセージ
		public string MessageVal;
		//ゾーンの初期化
		public int LeftQuiet;
		public int RightQuiet;
		/// <summary>
		/// Size fields use -1 for "not given", as set by InitSizeData; DpiConv turns the given ones
		/// from 1/1000 mm into pixels.
		/// </summary>
		public int ModuleSize;
		public int LongModuleSize;
		public int MinHeight;
		/// <summary>
		/// DpiX of -1 switches every drawing and measuring method to metric mode.
		/// </summary>
		public int DpiX;
		public int DpiY;
		/// <summary>
		/// Percentage applied by CalcBarRatio; 100 leaves bar widths unchanged.
		/// </summary>
		public int BarRatio;
		/// <summary>
		/// Stays in 1/1000 mm until DpiConv; AdjustSize first subtracts the watermark band from the
		/// height.
		/// </summary>
		public Size ClipSize;
		public GraphicsUnit GraphicsUnit;
		//前色
		public Color ForeColor;
		//背景色
		public Color BackColor;
		//回転の設定
		public ValueType.Rotate Rotate;
		/// <summary>
		/// 表示されるバーコードの全体イメージサイズです。
		/// </summary>
		public Size m_RealSize;
		/// <summary>
		/// 書きうるサイズ
		/// </summary>
		public Size m_DrawSize;
		//全体のサイズ
		public Size m_AllSize;
		//固定長さ
		public int FixLength;
		//メッセージの表示位置
		public ValueType.MessagePos MessagePos;
		//テキストメッセージの有無
		public bool Message;
		//メッセージのフォント
		public Font MessageFont;
		//コードデータ
		protected byte[] m_Symbol, m_Data;
		//符号化したデータ(キャラクタ値)
		protected byte[] de;
		//上記の表示用データ
		protected string m_Message;
		//データ長さ
		protected int m_DataWidth;
		//描画オブジェクト
		protected Graphics m_Graphics;
		//ブラシ
		protected Brush m_BarBrush;
		//ｙのモジュール
		protected int m_yModule;

		/// <summary>
		/// 表示するバーコードデータです。
		/// </summary>
		public object Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				m_Value = value;
				// A new value invalidates the earlier conversion, so the next CodeConv runs
				// OnCodeConv again.
				m_flgCodeConv = false;
				// Byte arrays become the symbol data directly; any other object is encoded from
				// its ToString text.
				if (m_Value.GetType() == typeof(byte[])){
					m_IsBinary = true;
					m_Symbol = (byte[])m_Value;
				}
				else{
					m_IsBinary = false;
					// Runs of ordinary characters are encoded with code page 932, while each
					// character from U+2000 to U+200F becomes one byte from 0xF0 to 0xFF. For
					// example, "A" followed by U+2003 and then "B" yields the bytes of "A", then
					// 0xF3, then the bytes of "B".
					string Str = m_Value.ToString();
					int i;
					int j, k;
					// Allows two bytes per UTF-16 character, the most code page 932 produces for
					// one; a special character takes a single byte.
					byte[] tmp = new Byte[Str.Length * 2];
					j = k = 0;
					// k marks the start of the pending run of ordinary characters, and j is the
					// write position in tmp.
					for(i = 0;i < Str.Length;i++){
						if((Str[i] >= 0x2000) && (Str[i] <= 0x200F)){
							// Flushes the pending ordinary run before writing the special byte, so
							// the input order is kept.
							if (i != k){
								byte[] bt = System.Text.Encoding.GetEncoding(932).GetBytes(Str.Substring(k,(i-k)));
								Array.Copy(bt,0,tmp,j,bt.Length);
								j+=bt.Length;
							}
							k = i + 1;
							tmp[j++] = (byte)(Str[i] - 0x2000 + 0xF0);
						}
					}
					// Flushes whatever ordinary text follows the last special character.
					if (i != k){
						byte[] data = System.Text.Encoding.GetEncoding(932).GetBytes(Str.Substring(k,(i-k)));
						Array.Copy(data,0,tmp,j,data.Length);
						j+=data.Length;
					}
					// Trims the buffer to the j bytes actually written.
					m_Symbol = new Byte[j];
					Array.Copy(tmp,0,m_Symbol,0,j);
				}
			}
		}
		/// <summary>
		/// サイズ関係の値を初期状態(-1は未指定)に戻します。
		/// </summary>
		internal void InitSizeData()
		{
			ClipSize = new Size(-1, -1);
			BarRatio = 100;
			ModuleSize = LongModuleSize = MinHeight = LeftQuiet = RightQuiet = -1;
		}
		/// <summary>
		/// ValueからSymbolに変換させます。
		/// </summary>
		private void CodeConv()
		{
			// The flag is set only after OnCodeConv returns, so a conversion that throws is
			// retried on the next call.
			if (!m_flgCodeConv){
				OnCodeConv();
			}
			m_flgCodeConv = true;
		}
		/// <summary>
		/// 現在の値からビットマップを作成します。
		/// </summary>
		public Image CreateBitmap(int dpiX , int dpiY)
		{
			// The requested DPI is in force only for this call; the earlier values are restored
			// before the image is returned.
			int old_DpiX = DpiX , old_DpiY = DpiY;
			DpiX = dpiX;
			DpiY = dpiY;
			CodeConv();
			AdjustSize();
			Bitmap m_btmp;
			// For 90 and 270 degrees the bitmap's width and height are swapped, because DrawImage
			// rotates the content into it.
			if (Rotate == ValueType.Rotate.Rotate0 || Rotate == ValueType.Rotate.Rotate180){
				m_btmp = new Bitmap(m_AllSize.Width, m_AllSize.Height,PixelFormat.Format24bppRgb);
			}
			else{
				m_btmp = new Bitmap(m_AllSize.Height, m_AllSize.Width,PixelFormat.Format24bppRgb);
			}
			// A new bitmap has no resolution under Mono; ConvertBitmap copies it.
			m_btmp.SetResolution(dpiX, dpiY);
			m_Graphics = Graphics.FromImage(m_btmp);
			DrawImage();
			DpiX = old_DpiX;
			DpiY = old_DpiY;
			// The result is 1bpp indexed, with palette index 0 as BackColor and index 1 as
			// ForeColor.
			return ConvertBitmap(m_btmp,ForeColor,BackColor);
		}
		/// <summary>
		/// 現在の値からメタファイルを作成します。
		/// </summary>
		public Image CreateMetafile(bool flg)
		{
			if (Type.GetType("Mono.Runtime") != null){
				// Mono records no metafiles and draws text only in pixel units, so there the image
				// is a bitmap (96 dpi in metric mode), with the sizes given back in 1/1000 mm.
				bool metric = (DpiX == -1);
				if (metric){
					DpiX = DpiY = 96;
				}
				CodeConv();
				AdjustSize();
				bool turn = (Rotate == ValueType.Rotate.Rotate90 || Rotate == ValueType.Rotate.Rotate270);
				Bitmap bmp = new Bitmap(turn ? m_AllSize.Height : m_AllSize.Width, turn ? m_AllSize.Width : m_AllSize.Height, PixelFormat.Format24bppRgb);
				bmp.SetResolution(DpiX, DpiY);
				using (m_Graphics = Graphics.FromImage(bmp)){
					DrawImage();
				}
				if (metric){
					DpiX = DpiY = -1;
					// Converts the sizes measured at 96 dpi back to 1/1000 mm; for example, 96 px
					// becomes 96*25400/96 = 25400.
					m_RealSize = new Size(m_RealSize.Width * 25400 / 96, m_RealSize.Height * 25400 / 96);
					m_AllSize = new Size(m_AllSize.Width * 25400 / 96, m_AllSize.Height * 25400 / 96);
				}
				return bmp;
			}
			// The screen device context serves as the reference device for the recorded metafile.
			Graphics Temp = Graphics.FromHwnd(IntPtr.Zero);
			// Passing false skips conversion and sizing, so the caller must already have run
			// AdjustSize.
			if (flg){
				CodeConv();
				AdjustSize();
			}
			IntPtr hdc = Temp.GetHdc();
			System.IO.MemoryStream myMem = new System.IO.MemoryStream();
			Metafile m_btmp;
			if (DpiX == -1){
				m_btmp = new Metafile(myMem, hdc);
			}
			else{
				m_btmp = new Metafile(myMem, hdc);
			}
			Temp.ReleaseHdc(hdc);
			m_Graphics = Graphics.FromImage(m_btmp);
			DrawImage();
			// Disposing ends the recording into the stream; the stream is then rewound and loaded
			// as a new metafile.
			m_Graphics.Dispose();
			m_btmp.Dispose();
			myMem.Flush();
			myMem.Seek(0, System.IO.SeekOrigin.Begin);
			return new Metafile(myMem);
		}
		/// <summary>
		/// 現在の値からメタファイルを作成します。
		/// </summary>
		public Image CreateMetafile(int dpiX , int dpiY)
		{
			int old_DpiX = DpiX , old_DpiY = DpiY;
			DpiX = dpiX;
			DpiY = dpiY;
			// Passes true so that conversion and sizing run with the temporary DPI.
			Image img = CreateMetafile(true);
			DpiX = old_DpiX;
			DpiY = old_DpiY;
			return img; 
		}
		/// <summary>
		/// バーコードのサイズを調節します。
		/// </summary>
		/// <returns>バーコードの全体サイズです。</returns>
		internal Size AdjustSize()
		{
			int i;
			if (!LicValid){
				// Without a licence, 4 mm of extra height (4000 in 1/1000 mm) is kept for the
				// watermark. It is taken from the clip height (still in 1/1000 mm) before sizing
				// and added back to the total height after.
				i = 4000;
			}
			else{
				i = 0;
			}
			ClipSize.Height -= i;
			CodeConv();
			m_RealSize = OnAdjustSize();
			m_AllSize = new Size(m_RealSize.Width,m_RealSize.Height);
			// In metric mode the band is added in 1/1000 mm, otherwise in pixels: 4000 at 96 dpi
			// gives (4000*10*96/25400+5)/10 = (151+5)/10 = 15.
			m_AllSize.Height += (DpiX == -1) ? i : DpiToLog(i,DpiX);
			return m_AllSize;
		}
		/// <summary>
		///  バーコードを描画します。
		/// </summary>
		internal void DrawImage(Graphics g)
		{
			m_Graphics = g;
			this.DrawImage();
		}
		/// <summary>
		/// OnCodeConvを実行します。
		/// </summary>
		protected virtual void OnCodeConv()
		{
			// At this level the only requirement is a non-empty symbol; an empty string or empty
			// array raises NotHaveValue.
			if (m_Symbol == null || m_Symbol.Length == 0){
				throw new BarCodeException(BarCodeException.EnumErrorCode.NotHaveValue);
			}
		}
		/// <summary>
		/// OnAdgustSizeを実行します。
		/// </summary>
		protected virtual Size OnAdjustSize()
		{
			// Derived classes return the real barcode size; this default is only a 1x1
			// placeholder.
			return new Size(1,1);
		}
		/// <summary>
		/// OnDrawImageを実行します。
		/// </summary>
		protected virtual void OnDrawImage()
		{
		}
		/// <summary>
		/// DPIからLogへ変換します。
		/// </summary>
		/// <param name="val">DPI</param>
		/// <param name="dpi">dpi</param>
		/// <returns>Log</returns>
		protected int DpiToLog(int val , int dpi)
		{
			// Converts 1/1000 mm to pixels, keeping one extra decimal digit so the result rounds
			// half up. For example, 1000 at 300 dpi gives 3000000/25400 = 118, then (118+5)/10 =
			// 12 for 11.8 px.
			return (val * 10 * dpi / 25400 + 5) / 10;
		}
		/// <summary>
		/// log変換をします。
		/// </summary>
		protected void DpiConv()
		{
			// Converts fields in place, so it must run once per set of sizes; a second call would
			// read pixel values as 1/1000 mm. The clip height is converted only when a width is
			// given.
			if (ClipSize.Width != -1){
				ClipSize.Width = DpiToLog(ClipSize.Width,DpiX);
				ClipSize.Height = DpiToLog(ClipSize.Height,DpiY);
			}
			if (this.ModuleSize != -1){
				// Keeps at least one pixel, so a small module size never disappears.
				ModuleSize = DpiToLog(ModuleSize,DpiX);
				if (ModuleSize < 1){
					ModuleSize = 1;
				}
			}
			if (this.LongModuleSize != -1){
				LongModuleSize = DpiToLog(LongModuleSize,DpiX);
			}
			if (this.MinHeight != -1){
				MinHeight = DpiToLog(MinHeight,DpiX);
				if (MinHeight < 1){
					MinHeight = 1;
				}
			}
			// Right quiet zone is converted whenever the left one is given.
			if (this.LeftQuiet != -1){
				LeftQuiet = DpiToLog(LeftQuiet,DpiX);
				RightQuiet = DpiToLog(RightQuiet,DpiX);
			}
		}
		/// <summary>
		/// バーコードのバーの太さ調節させます。
		/// </summary>
		/// <param name="val"></param>
		protected int CalcBarRatio( int val)
		{
			// Scales a bar width by BarRatio without letting it reach zero: 3 at 50% gives 1, and
			// 1 at 50% gives 0, which is raised to 1.
			if (BarRatio != 100){
				val = val * BarRatio / 100;
				if (val == 0){
					val = 1;
				}
			}
			return val; 
		}
		/// <summary>
		/// バーを描画させます。
		/// </summary>
		/// <param name="x1">左端</param>
		/// <param name="y1">上端</param>
		/// <param name="x2">右端</param>
		/// <param name="y2">下端</param>
		protected void DrawBar(int x1,int y1,int x2,int y2)
		{
			// Callers pass corners; they are turned into width and height here.
			x2-=x1;
			y2-=y1;
			if (DpiX != -1){
				m_Graphics.FillRectangle(m_BarBrush, new Rectangle(x1, y1, x2, y2));
			}
			else{
				// Metric coordinates in 1/1000 mm are divided by 1000 to match the millimetre page
				// unit set in DrawImage.
				m_Graphics.FillRectangle(m_BarBrush, new RectangleF(x1 / 1000f, y1 / 1000f, x2 / 1000f, y2 / 1000f));
			}
		}
		/// <summary>
		/// 文字を描画させます。
		/// </summary>
		/// <param name="x">X値</param>
		/// <param name="y">Y値</param>
		/// <param name="spc">スペース</param>
		/// <param name="ch">描画する文字</param>
		/// <param name="font">文字が描画するフォントのindication</param>
		/// <param name="pos">文字の描画する位置</param>
		protected void DrawCharCenter(int x,int y,int spc,char ch,Font font,ValueType.MessagePos pos){
			// Measuring "X"+ch minus "X" removes the padding MeasureString adds, leaving the
			// character's own advance width.
			Graphics m1_Graphics = Graphics.FromHwnd(IntPtr.Zero);
			SizeF siz = m1_Graphics.MeasureString("X" + ch, font);
			siz.Width -= m1_Graphics.MeasureString("X", font).Width;
			if (DpiX  == -1){
				siz.Width = (int)(siz.Width * 25400 / m_Graphics.DpiX);
			}
			if (pos == ValueType.MessagePos.Center){
				// Center positions the character across seven modules: with ModuleSize 2, x 10,
				// width 6 and spc 0, x becomes 10+(14-6)/2 = 14. Right moves x back by seven
				// modules.
				x = (int)(x + (this.ModuleSize * 7 - siz.Width) / 2.0f) - spc;
			}
			else if(pos == ValueType.MessagePos.Right){
				x = (int)(x - this.ModuleSize * 7 ) - spc;
			}
			if (DpiX != -1){
				m_Graphics.DrawString(ch.ToString(), font, m_BarBrush, x, y);
			}
			else{
				m_Graphics.DrawString(ch.ToString(), font, m_BarBrush, x / 1000f, y / 1000f);
			}
		}
		/// <summary>
		/// message表示用サブルーチン。
		/// </summary>
		/// <param name="xpos">X座標位置</param>
		/// <param name="ypos">Y座標位置</param>
		/// <param name="width">データ描画幅</param>
		/// <param name="msg">文字列</param>
		/// <param name="mpos">描画スタイルの指定</param>
		protected void DrawMessage(int xpos, int ypos , int width , string msg , ValueType.MessagePos mpos)
		{
			// Positions the text left (the default), centered, right-aligned, or spread evenly
			// across width.
			Size WordAry = GetFontSize(msg);
			int xwpos = xpos;
			if (mpos == ValueType.MessagePos.Center){
				xwpos += (width - WordAry.Width) / 2;
			}
			else if (mpos == ValueType.MessagePos.Right){
				xwpos += width - WordAry.Width;
			}
			else if (mpos == ValueType.MessagePos.Even){
				Graphics tmp_Graphics = Graphics.FromHwnd(IntPtr.Zero);
				int i, x;
				i = msg.Length;
				// Even splits the spare width into one equal gap per character and puts half a gap
				// before the first one. With width 100, text 60 and 4 characters, the gap is 10
				// and drawing starts at xpos+5. An empty string avoids division by zero.
				x = (int)(width - WordAry.Width) / (i == 0 ? 1 : i);
				xwpos += x / 2;
				for(i = 0;i < msg.Length;i++){
					SizeF siz = tmp_Graphics.MeasureString("X" + msg[i], MessageFont);
					siz.Width -= tmp_Graphics.MeasureString("X", MessageFont).Width;
					if (DpiX != -1){
						m_Graphics.DrawString(msg[i].ToString(), MessageFont, m_BarBrush, xwpos, ypos);
					}
					else{
						// The measured width is converted to 1/1000 mm so the advance uses the
						// same unit as xwpos.
						siz.Width = (int)(siz.Width * 25400 / m_Graphics.DpiX);
						m_Graphics.DrawString(msg[i].ToString(), MessageFont, m_BarBrush, xwpos / 1000f, ypos / 1000f);
					}
					xwpos += x + (int)siz.Width;
				}
				return;
			}
			if (DpiX != -1){
				m_Graphics.DrawString(msg,MessageFont,m_BarBrush,xwpos,ypos);
			}
			else{
				m_Graphics.DrawString(msg,MessageFont,m_BarBrush,xwpos / 1000f,ypos / 1000f);
			}
		}
		/// <summary>
		/// message表示用サブルーチン。
		/// </summary>
		/// <param name="xpos">X座標位置</param>
		/// <param name="ypos">Y座標位置</param>
		/// <param name="mpos">描画スタイルの指定</param>
		protected void DrawMessage(int xpos, int ypos , ValueType.MessagePos mpos)
		{
			// Relies on m_DataWidth and m_Message having been set before drawing.
			DrawMessage(xpos,ypos,m_DataWidth,m_Message,mpos);
		}
		/// <summary>
		///描画処理を行い、 DrawImage()メソッドで、CreateBitmapメソッド（）で、表示できるイメージ図をビットマップイメージを返します。
		/// </summary>
		internal void DrawImage()
		{
			m_DrawSize = m_RealSize;
			if (m_DrawSize.Width < m_RealSize.Width){
				m_DrawSize.Width = m_RealSize.Width;
			}
			if (m_DrawSize.Height < m_RealSize.Height){
				m_DrawSize.Height = m_RealSize.Height;
			}
			// This brush is shared by DrawBar, DrawCharCenter and DrawMessage.
			m_BarBrush  = new SolidBrush(ForeColor);
			if (DpiX != -1){
				// The page unit must match the coordinate unit that the drawing helpers pass.
				m_Graphics.PageUnit = GraphicsUnit.Pixel;
			}
			else{
				m_Graphics.PageUnit = GraphicsUnit.Millimeter;
			}
			m_Graphics.ResetTransform();
			// Each rotation is paired with a translation that brings the rotated content back into
			// the visible area. For 90 degrees the shift is the unrotated height, which is the
			// bitmap's width.
			switch (Rotate){
				case ValueType.Rotate.Rotate90:
					m_Graphics.ResetTransform();
					m_Graphics.TranslateTransform(m_AllSize.Height, 0);
					m_Graphics.RotateTransform(90);
					break;
				case ValueType.Rotate.Rotate180:
					m_Graphics.ResetTransform();
					m_Graphics.TranslateTransform(m_AllSize.Width, m_AllSize.Height);
					m_Graphics.RotateTransform(180);
					break;
				case ValueType.Rotate.Rotate270:
					m_Graphics.ResetTransform();
					m_Graphics.TranslateTransform(0, m_AllSize.Width);
					m_Graphics.RotateTransform(270);
					break;
			}
			String Word = "Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !!";
			if (DpiX != -1){
				// The background covers the whole area; without a licence, a band under the
				// barcode is filled in ForeColor and carries the sample text in BackColor.
				m_Graphics.FillRectangle(new SolidBrush(BackColor), new Rectangle(0, 0, m_AllSize.Width, m_AllSize.Height));
				if (!LicValid){
					// t is the extra height AdjustSize added; its top fifth is left as a gap. For
					// t = 15 the gap is 3 and the band is 12.
					int t = m_AllSize.Height - m_DrawSize.Height;
					RectangleF r = new RectangleF(0, m_DrawSize.Height + t / 5, m_DrawSize.Width, t - t / 5);
					m_Graphics.FillRectangle(new SolidBrush(ForeColor),r);
					// The font is 10 px at 96 dpi and scales with DpiX.
					m_Graphics.DrawString(Word, new Font("Arial", 10 * DpiX / 96, GraphicsUnit.Pixel),new SolidBrush(BackColor),r,new StringFormat());
				}
			}
			else{
				m_Graphics.FillRectangle(new SolidBrush(BackColor), new RectangleF(0, 0, m_AllSize.Width / 1000.0f, m_AllSize.Height / 1000.0f));
				if (!LicValid){
					float t = ((m_AllSize.Height - m_DrawSize.Height) / 1000.0f);
					RectangleF r = new RectangleF(0, ((m_DrawSize.Height) / 1000.0f) + t / 5 + 0.5f, (((m_DrawSize.Width) / 1000.0f) + 0.5f), (t - t / 5.0f) + 0.5f);
					m_Graphics.FillRectangle(new SolidBrush(ForeColor),r);
					m_Graphics.DrawString(Word, new Font("Arial", 3, GraphicsUnit.Millimeter),new SolidBrush(BackColor),r,new StringFormat());
				}
			}
			// The derived drawing runs last, so it paints over the background.
			OnDrawImage();
		}
		/// <summary>
		/// テキストのメッセージの幅を取得します。
		/// </summary>
		protected void CheckWidth()
		{
			if (Message){
				GetFontSize();
			}
		}
		/// <summary>
		/// 引数のサイズを取得します。
		/// </summary>
		/// <param name="val">サイズを取得したいデータです。</param>
		protected Size GetFontSize(string val)
		{
			// Uses the same "X" prefix trick to drop padding; in metric mode the size is converted
			// to 1/1000 mm using the screen DPI.
			Graphics tmp_Graphics = Graphics.FromHwnd(IntPtr.Zero);
			SizeF siz = tmp_Graphics.MeasureString("X" + val, MessageFont);
			siz.Width -= tmp_Graphics.MeasureString("X", MessageFont).Width;
			Size s = new Size((int)siz.Width,(int)siz.Height);
			if (DpiX == -1){
				s.Width = (int)(s.Width * 25400 / tmp_Graphics.DpiX);
				s.Height = (int)(s.Height * 25400 / tmp_Graphics.DpiY);
			}
			return s;
		}
		/// <summary>
		/// 今持ってる値のフォントのサイズを取得します。
		/// </summary>
		protected Size GetFontSize()
		{
			return GetFontSize(m_Message);
		}
		/// <summary>
		/// 左端の余白を取得します。
		/// </summary>
		protected int GetLeftSpace()
		{
			Graphics tmp_Graphics = Graphics.FromHwnd(IntPtr.Zero);
			SizeF siz = tmp_Graphics.MeasureString("X", MessageFont);
			// Measuring "X" twice minus "XX" leaves the padding once; half of it is the space on
			// one side.
			int space = (int)(siz.Width * 2 - tmp_Graphics.MeasureString("XX", MessageFont).Width) / 2;
			if (DpiX == -1){
				// Reads m_Graphics, so this must only be called while a drawing surface is set.
				space = (int)(space * 25400 / m_Graphics.DpiX);
			}
			return space;
		}
		/// <summary>
		/// フォーマットをRGB 24Bppから1Bppに変更して返します。
		/// </summary>
		/// <param name="bmp1">RGB であるBitmapデータです。</param>
		/// <param name="foreColor">前色</param>
		/// <param name="backColor">背色</param>
		/// <returns>フォーマットが変更された後のBitmapデータです。</returns>
		public static Bitmap ConvertBitmap(Bitmap bmp1,Color foreColor,Color backColor)
		{
			Bitmap bmp2;
			System.Drawing.Imaging.BitmapData bmpData1;
			System.Drawing.Imaging.BitmapData bmpData2;
			IntPtr Iptr1, Iptr2;
			int x, y;

			// Same pixel size and resolution as the source image.
			bmp2 = new Bitmap(bmp1.Width, bmp1.Height,PixelFormat.Format1bppIndexed);
			bmp2.SetResolution(bmp1.HorizontalResolution, bmp1.VerticalResolution);
			/* 一時的にアクセス出来るようにする */
			bmpData1 = bmp1.LockBits(new Rectangle(0, 0, bmp1.Width, bmp1.Height),
										ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				/* 先頭アドレス取得 */
			Iptr1 = bmpData1.Scan0;
			/* 一時的にアクセス出来るようにする */
			bmpData2 = bmp2.LockBits(new Rectangle(0, 0, bmp2.Width, bmp2.Height),
										ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
				/* 先頭アドレス取得 */
			Iptr2 = bmpData2.Scan0;

			// Negative strides (bottom-up rows) are rejected, because the loop walks rows
			// top-down.
			if ((bmpData1.Stride < 0) || (bmpData2.Stride < 0)){
				throw new BarCodeException(BarCodeException.EnumErrorCode.ConvertBitmapStrideError);
			}
			unsafe{
				byte * imgPtr1 = (byte *)(Iptr1.ToPointer());
				byte * imgPtr2 = (byte *)(Iptr2.ToPointer());
			/* scan_line をコピー */
			    for (y = 0; y < bmp1.Height; y++)
			    {
				    for (x = 0; x < bmp1.Width; x++)
				    {
					    // Byte offset of the pixel within the row, at three bytes per pixel.
					    int ptn = x * 3;
						// GDI+ stores 24bpp pixels in BGR order. Pixels at least a third of the way
						// from the back colour to the fore colour become set bits, so the thin
						// strokes of anti-aliased text are kept.
						if (Math.Abs(foreColor.B - imgPtr1[ptn]) + Math.Abs(foreColor.G - imgPtr1[ptn+1]) + Math.Abs(foreColor.R - imgPtr1[ptn+2]) < 2 * (Math.Abs(backColor.B - imgPtr1[ptn]) + Math.Abs(backColor.G - imgPtr1[ptn+1]) + Math.Abs(backColor.R - imgPtr1[ptn+2]))){
							// Sets the pixel's bit, most significant bit first within each byte;
							// each bit is written at most once, so adding acts as setting it. With
							// black on white, grey 160 sets the bit (480 < 570), while grey 170
							// does not (510 is not < 510).
							imgPtr2[x / 8] = (byte)(imgPtr2[x / 8] + (0x80 >> (x % 8)));
						}
				    }
				    // Rows advance by stride rather than width, because rows are padded.
				    imgPtr1 += bmpData1.Stride;
				    imgPtr2 += bmpData2.Stride;
			    }
			}
			bmp1.UnlockBits(bmpData1);
			bmp2.UnlockBits(bmpData2);

			System.Drawing.Imaging.ColorPalette p = bmp2.Palette;
            // Clear bits show the back colour and set bits the fore colour.
            p.Entries[0] = backColor;
            p.Entries[1] = foreColor;
            bmp2.Palette = p;
			return bmp2;
		}
		/// <summary>
		/// 単位付きの値を正規化した文字列にして返します。
		/// </summary>
		/// <param name="val">単位付きの値です。</param>
		/// <param name="unit">単位が無い場合に付ける単位です。</param>
		/// <returns>正規化された文字列です。</returns>
		public static string CorrectParam(string val , ValueType.Unit unit)
		{
			// Null or empty input returns an empty string instead of raising an error.
			if (val == null || val.Length == 0) return "";
			string pvl = "";
			string usr = "";
			// Takes the first run of digits and decimal separators, optional spaces, then a unit
			// name, searching lower-cased text. For example, "12.5 Inch" gives "12.5inch".
			Regex rx = new Regex("(?<val>[0-9" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "]+ *)(?<unit>(" + string.Join("|" , UnitNames) + "))");
			Match m = rx.Match(val.ToLower(CultureInfo.CurrentCulture));
			// Without a unit, the whole text is parsed and the default unit is appended.
			if (!m.Success){
				pvl = val;
			}
			else{
				pvl = m.Groups["val"].Value;
				usr = m.Groups["unit"].Value;
			}
			try{
				double d = double.Parse(pvl,CultureInfo.CurrentCulture);
				// Negative numbers and text that does not parse both lead to ValueError.
				if (d < 0.0){
					pvl = "";
				}
				else{
					pvl = d.ToString(CultureInfo.CurrentCulture);
				}
			}
			catch(Exception){
				pvl = "";
			}
			if (pvl.Length == 0){
				throw new BarCodeException(BarCodeException.EnumErrorCode.ValueError);
			}
			if (usr.Length == 0){
				// Unit values index UnitNames from 1, so the array order must match the enum;
				// ConvertMilliMetric relies on the same mapping.
				usr = UnitNames[(int)unit - 1];
			}
			return pvl + usr;
		}
		/// <summary>
		/// 単位付きの値を1/1000mm単位の値に変換します。
		/// </summary>
		/// <param name="val">単位付きの値です。</param>
		/// <returns>1/1000mm単位の値です。変換できない場合は-1です。</returns>
		public static int ConvertMilliMetric(string val)
		{
			Regex rx = new Regex("(?<val>[0-9" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "]+ *)(?<unit>(" + string.Join("|" , UnitNames) + "))");
			Match m = rx.Match(val.ToLower(CultureInfo.CurrentCulture));
			double pvl = -1.0;
			int usr = 0;
			// An unrecognised unit or a failed match returns -1.
			if (m.Success){
				pvl = double.Parse(m.Groups["val"].Value,CultureInfo.CurrentCulture);
				string usrname = m.Groups["unit"].Value;
				int i = 0;
				foreach(string s in UnitNames){
					if (s == usrname){
						usr = i + 1;
						break;
					}
					i++;
				}
			}
			if (usr == 0 || pvl < 0) return - 1;
			int si = 0;
			switch ((ValueType.Unit)usr){
				case ValueType.Unit.MilliMetric:
					// Conversions truncate: "10point" gives 10*25400/72 = 3527.7, so 3527.
					si = (int)(pvl * 1000.0);
					break;
				case ValueType.Unit.Inch:
					si = (int)(pvl * 25400.0);
					break;
				case ValueType.Unit.Point:
					si = (int)(pvl * 25400.0 / 72.0);
					break;
				case ValueType.Unit.Twips:
					// Twips are 1/1440 inch.
					si = (int)(pvl * 25400.0 / 1440.0);
					break;
			}
			return si;
		}
		/// <summary>
		/// 1/1000mm単位の値を指定した単位の文字列に変換します。
		/// </summary>
		/// <param name="val">1/1000mm単位の値です。</param>
		/// <param name="unit">変換先の単位です。</param>
		/// <returns>単位付きの文字列です。</returns>
		public static string ConvertUnit(int val , ValueType.Unit unit)
		{
			string sval = "";
			switch(unit){
				case ValueType.Unit.MilliMetric:
					// Formats with up to four decimals: 25400 as Inch gives "1inch", and 1000 as
					// Point gives "2.8346point".
					sval = string.Format(CultureInfo.CurrentCulture,"{0:0.####}",val / 1000.0);
					break;
				case ValueType.Unit.Inch:
					sval = string.Format(CultureInfo.CurrentCulture,"{0:0.####}",val / 25400.0);
					break;
				case ValueType.Unit.Point:
					sval = string.Format(CultureInfo.CurrentCulture,"{0:0.####}",val * 72.0 / 25400.0);
					break;
				case ValueType.Unit.Twips:
					sval = string.Format(CultureInfo.CurrentCulture,"{0:0.####}",val * 1440.0 / 25400.0);
					break;
			}
			sval += UnitNames[(int)unit - 1];
			return sval;
		}
		//バーコードの単位の文字列です。
		public static string[] UnitNames = new string[]{"mm","inch","point","twips"};
	}
}
