/*
 * Draws a UPC_A symbol through the base class, then appends a two-digit add-on to its right.
 * OnCodeConv fixes the add-on text before the base conversion runs. OnAdjustSize sizes the module
 * and the image to fit both parts. OnDrawImage puts the add-on bars in the lower half of the bar
 * area with their text above them, and the value modulo 4 picks the PARITY2 row that sets each
 * digit's left code set.
 */
using System;
using System.Drawing;

namespace GrapeCity.BarCode 
	{
	internal class UPC_E_Add2 : UPC_A
		{
		private string m_AddValue;

		public int AddValue = 0;

		public UPC_E_Add2()
			{
			}

		
		protected override void OnCodeConv()
			{
			// Zero-pads to two digits and keeps the first two, so 7 gives "07" and 123 gives "12".
			m_AddValue = AddValue.ToString("00").Substring(0,2);
			base.OnCodeConv ();
			}
		

		// サイズ調整
		protected override Size OnAdjustSize()
			{
			Size		z = new System.Drawing.Size(0, 0);
			int		len = de.Length;
			// mx/10 is the symbol's width in modules: 11+84+8 for the main symbol plus 6+14 for
			// the add-on makes 123. Default 7-module quiet zones on both sides add 14, which is
			// the extra 140.
			int		mx = 1230;	// 1.23インチ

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

			// With a clip width, the module is the usable width split over mx/10 modules, and it
			// is never allowed below ModuleSize. Without DPI, a 20000-wide clip with default quiet
			// zones gives 200000/1370 = 145, which is raised back to 264.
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
				// ２桁付加記号のバーの幅
				+(6*ModuleSize)
				// ２桁付加記号のスペース
				+(2*7*ModuleSize));

			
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

				// With DPI set, the pixel module is turned into 1/25400-inch units, scaled so that
				// 264 gives 8000, then converted back with DpiY. At 300 DPI a 3-pixel module gives
				// 255, then 7727, then 91 pixels.
				if (DpiX != -1)
					sz = 25400*sz/DpiX+1;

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
			int		i, j, k;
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


			int		b, s;
			int		c;

			// The add-on bars fill the lower half of h, from c down to c+s. For h = 101, s is 50
			// and c is 51, so the odd pixel falls above them.
			s = h/2;
			c = s+h%2;
			
			if (bNor)
				s += GetFontSize().Height / 2;


			// パリティを１つ取得する
			PARITY2	par;

			// "12" gives row 0 and "07" gives row 3. The add-on then starts 103 modules after
			// LeftQuiet, the 11+84+8 counted in OnAdjustSize.
			par = PARITY2.Datas[int.Parse(m_AddValue)%4];

			// 左余白＋左側バーの幅＋中央余白＋右余白
			i = LeftQuiet + (11*ModuleSize)+(84*ModuleSize)+(8*ModuleSize);

			// ★メッセージを描く
			if (Message == true)
				{
				// 左側のバー＋中央バー＋右余白＋右側のバー
				b = (6*ModuleSize)+(14*ModuleSize);
				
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

			// The start pattern puts bars at 0, 2 and 3 and leaves the cursor at +4. Each later
			// digit is preceded by a 2-module separator holding one bar, so the width is 4+14+2 =
			// 20 modules, the 6+14 reserved in m_DataWidth and used as the text width b.
			i += ModuleSize * 1;

		
			// バーコードを2文字描く
			for (j=0; j<2; j++)
				{
				CODEMAP	cm;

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
		/// Each row holds one entry per add-on digit, used as the first index into CODEMAP.Left.
		/// Datas has 4 rows, matching the modulo 4 used to pick one.
		/// </summary>
		private struct PARITY2
			{
			public byte[]	Maps;

			public PARITY2(byte b1, byte b2)
				{
				Maps = new byte[2];
				Maps[0] = b1;
				Maps[1] = b2;
				}

			public static PARITY2[]	Datas = new PARITY2[]
				{
				new PARITY2(0, 0),
				new PARITY2(0, 1),
				new PARITY2(1, 0),
				new PARITY2(1, 1)
				};
			}

		}





	}
