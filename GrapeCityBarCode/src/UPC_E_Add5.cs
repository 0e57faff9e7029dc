/*
 * Draws a UPC_A symbol through the base class, then appends a five-digit add-on in the lower half
 * of the bar area, with the add-on text drawn above it. The add-on text is fixed in OnCodeConv
 * before the base conversion runs, and OnAdjustSize widens the image to fit both parts. A weighted
 * digit sum modulo 10 picks the PARITY3 row that sets the left code set for each of the five
 * digits.
 */
using System;
using System.Drawing;

namespace GrapeCity.BarCode 
	{
	internal class UPC_E_Add5 : UPC_A
		{
		private string m_AddValue;

		public int AddValue = 0;

		public UPC_E_Add5()
			{
			}

		
		protected override void OnCodeConv()
			{
			// Pads to five digits and keeps the first five, so 42 gives "00042" and 1234567 gives
			// "12345".
			m_AddValue = AddValue.ToString("00000");
			m_AddValue = m_AddValue.Substring(0,5);
				
			base.OnCodeConv ();
			}
		

		// サイズ調整
		protected override Size OnAdjustSize()
			{
			Size		z = new System.Drawing.Size(0, 0);
			int		len = de.Length;
			// mx/10 is the width in modules: 103 for the main symbol plus 12+35 for the add-on
			// makes 150. Default 7-module quiet zones on both sides add 14 more, which is the
			// extra 140.
			int		mx = 1500;	// 1.50インチ

			//ナンバリング付き場合マージン増やす
			if(LeftQuiet == -1)
				{
				mx = mx + 140;
				}
				
			// モジュールサイズ調整
			if (ModuleSize == -1)
				ModuleSize = (ClipSize.Width != -1)?264:330;
			
			if (DpiX != -1)
				{
				DpiConv();
				}

			int		m;
			int		mw;

			mw = ClipSize.Width;
			if (LeftQuiet != -1)mw -= LeftQuiet + RightQuiet;
			if (mw < 0)mw = 0;

			// The module is the usable clip width split over mx/10 modules, but it is never
			// lowered below the current ModuleSize. Without a clip width, it keeps ModuleSize.
			m = (ClipSize.Width != -1) ?
				(mw*10/mx) : ModuleSize;

			if (m < ModuleSize)m = ModuleSize;
			ModuleSize = m;


			// マージン調整
			if (LeftQuiet == -1)
				LeftQuiet = RightQuiet = ModuleSize*7;


			// メッセージ調整
			if (MessageFont == null)
				{
				if (DpiX == -1)
					MessageFont = new Font("MS UI GOTHIC", (float)ModuleSize*10/1000, GraphicsUnit.Millimeter);
				else
					MessageFont = new Font("MS UI GOTHIC", (float)ModuleSize*10, GraphicsUnit.Pixel);
				}


			// バーコードの横幅を算出する
			m_DataWidth = (
				// 右側余白
				11*ModuleSize
				// 左側のバーの分
				+(6*ModuleSize*7*2)
				// 右側余白
				+(8*ModuleSize)
				// ５桁付加記号のバーの幅
				+(12*ModuleSize)
				// ５桁付加記号のスペース
				+(5*7*ModuleSize));


			z.Width = m_DataWidth + LeftQuiet + RightQuiet;


			// バー高さの調整
			m_yModule = ModuleSize;
			if (DpiX != -1)
				{
				m_yModule = m_yModule * DpiY / DpiX;
				}
			if (m_yModule < 1)m_yModule = 1;
			
			z.Height = 0;
			
			// 最小の高さを求める
			if (MinHeight == -1)
				{
				int		sz;

				sz = ModuleSize;

				if (DpiX != -1)
					sz = 25400*sz/DpiX+1;

				// A module of 264 gives a minimum height of 8000. With DPI set, the value is
				// worked out in 1/25400-inch units and converted back to pixels with DpiY.
				MinHeight = 8000*sz/(264);

				if (DpiX != -1)
					MinHeight = MinHeight * DpiY / 25400;
				}
			if (z.Height < MinHeight)
				{
				z.Height = MinHeight;
				}
			
			// メッセージ
			if (Message == true)
				{
				CheckWidth();
				z.Height += GetFontSize().Height + m_yModule;
				}

			// クリップサイズがあった場合
			if ((ClipSize.Width != -1) && (z.Height < ClipSize.Height))
				{
				z.Height = ClipSize.Height;
				}
			
			return z;
			}
		

		// バーコード図形描画
		protected override void OnDrawImage()
			{
			base.OnDrawImage();

			int		h = m_DrawSize.Height;
			int		len = de.Length;
			int		i, j, k, l;
			int		p = 0;
			
			// ★メッセージ
			bool	bNor = false;
			if (Message == true)
				{
				h -= GetFontSize().Height + m_yModule;

				if ((MessageVal == "") && (MessagePos == ValueType.MessagePos.None))
					{
					bNor = true;
					}
				}


			int		b, c, s;

			// For h = 101, s is 50 and c is 51, so the add-on bars run from 51 to 101 and the odd
			// pixel falls above them.
			s = h/2;
			c = s+h%2;
			
			if (bNor)
				s += GetFontSize().Height / 2;



			// 処理を理解するための中間変数
			l = 0;

			// Digits at positions 0, 2 and 4 are weighted 3, and those at 1 and 3 are weighted 9.
			// For "12345" that gives 3*9 + 9*6 = 81, so row 1 of PARITY3 is used.
			for (j=0; j<5; j+=2)
				{
				l += (m_AddValue[p+j] - 0x30) * 3;
				}
			for (j=1; j<5; j+=2)
				{
				l += (m_AddValue[p+j] - 0x30) * 9;
				}
			

			// パリティを１つ取得する
			PARITY3	par;

			par = PARITY3.Datas[l%10];

			// 左余白＋左側バーの幅＋中央余白＋右余白
			i = LeftQuiet + (11*ModuleSize)+(84*ModuleSize)+(8*ModuleSize);


			// ★メッセージを描く
			if (Message == true)
				{
				// 左側のバー＋中央バー＋右余白＋右側のバー
				b = (12*ModuleSize)+(35*ModuleSize);
				
				// メッセージ文字列を描画する
				DrawMessage(
					i, c-GetFontSize().Height-m_yModule,
					b, m_AddValue, ValueType.MessagePos.Center);
				}

			// 引き出し線を描く

			//   左引き出し線
			DrawBar(
				i, c, i+CalcBarRatio(ModuleSize), c+s);
			i += ModuleSize * 2;
			DrawBar(
				i, c, i+CalcBarRatio(ModuleSize), c+s);
			i += ModuleSize * 1;

			
			// パリティ
			DrawBar(
				i, c, i+CalcBarRatio(ModuleSize), c+s);
			// A 4-module start pattern, five 7-module digits and four 2-module separators make 47
			// modules. That is the 12+35 reserved in m_DataWidth and the text width b.
			i += ModuleSize * 1;

		
			// バーコードを5文字描く
			for (j=0; j<5; j++)
				{
				CODEMAP	cm;

				// Subtracting 0x30 turns the digit character into a value from 0 to 9, used as the
				// second index.
				cm = CODEMAP.Left[(int)par.Maps[j]][(int)m_AddValue[p]-0x30];

				if (j != 0)
					{
					i += ModuleSize;

					// パリティを描く
					DrawBar(
						i, c, i+CalcBarRatio(ModuleSize), c+s);

					i+=ModuleSize;
					}

				for (k=0; k<7; k++)
					{
					if (cm.Maps[k] == 1)
						{
						DrawBar(
							i, c, i+CalcBarRatio(ModuleSize), c+s);
						}
					i += ModuleSize;
					}

				++p;
				}
			}


		/// <summary>
		/// There is one row for each checksum value from 0 to 9. Each row gives, for the five
		/// digits in order, the first index into CODEMAP.Left.
		/// </summary>
		private struct PARITY3
			{
			public byte[]	Maps;

			public PARITY3(byte b1, byte b2, byte b3, byte b4, byte b5)
				{
				Maps = new byte[5];
				Maps[0] = b1;
				Maps[1] = b2;
				Maps[2] = b3;
				Maps[3] = b4;
				Maps[4] = b5;
				}

			public static PARITY3[]	Datas = new PARITY3[]
				{
				new PARITY3(1, 1, 0, 0, 0),
				new PARITY3(1, 0, 1, 0, 0),
				new PARITY3(1, 0, 0, 1, 0),
				new PARITY3(1, 0, 0, 0, 1),
				new PARITY3(0, 1, 1, 0, 0),
				new PARITY3(0, 0, 1, 1, 0),
				new PARITY3(0, 0, 0, 1, 1),
				new PARITY3(0, 1, 0, 1, 0),
				new PARITY3(0, 1, 0, 0, 1),
				new PARITY3(0, 0, 1, 0, 1)
				};
			}

		}
	}
