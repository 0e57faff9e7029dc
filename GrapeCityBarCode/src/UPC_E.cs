/*
 * Encodes a digit string as a UPC-E barcode and draws it. OnCodeConv fills the 8-digit array de
 * (number system, six data digits, last digit), computes the last digit as a check digit when
 * CheckDigit is set, and builds m_Message. OnAdjustSize and OnDrawImage both read de, so the
 * conversion has to come first. OnAdjustSize fixes ModuleSize, the quiet zones, the font and
 * m_yModule, which the drawing uses as given. The drawn symbol is 51 modules wide: a 3-module
 * start pattern, six 7-module digits and a 6-module end pattern.
 */
using System;
using System.Drawing;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// UPC-Eのバーコード描画クラスです。
	/// </summary>
	internal class UPC_E : BarCodeBase
	{
		protected struct CODEMAP
		{
			/// <summary>
			/// Seven modules of one digit pattern; OnDrawImage draws a bar for each 1 and leaves a
			/// space for each 0.
			/// </summary>
			public byte[] Maps;

			public CODEMAP(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6, byte b7)
			{
				Maps = new byte[7];
				Maps[0] = b1;
				Maps[1] = b2;
				Maps[2] = b3;
				Maps[3] = b4;
				Maps[4] = b5;
				Maps[5] = b6;
				Maps[6] = b7;
			}

			public static CODEMAP[][] Left;
			public static CODEMAP[] Right;

			static CODEMAP()
			{
				// 符号キャラクタ
				Left = new CODEMAP[][]
					{
						new CODEMAP[]
						{
							// 偶数パリティのD0～9
							new CODEMAP(0,0,0,1,1,0,1),
							new CODEMAP(0,0,1,1,0,0,1),
							new CODEMAP(0,0,1,0,0,1,1),
							new CODEMAP(0,1,1,1,1,0,1),
							new CODEMAP(0,1,0,0,0,1,1),
							new CODEMAP(0,1,1,0,0,0,1),
							new CODEMAP(0,1,0,1,1,1,1),
							new CODEMAP(0,1,1,1,0,1,1),
							new CODEMAP(0,1,1,0,1,1,1),
							new CODEMAP(0,0,0,1,0,1,1),
						},
						new CODEMAP[]
						{
							// 奇数パリティのD0～9
							new CODEMAP(0,1,0,0,1,1,1),
							new CODEMAP(0,1,1,0,0,1,1),
							new CODEMAP(0,0,1,1,0,1,1),
							new CODEMAP(0,1,0,0,0,0,1),
							new CODEMAP(0,0,1,1,1,0,1),
							new CODEMAP(0,1,1,1,0,0,1),
							new CODEMAP(0,0,0,0,1,0,1),
							new CODEMAP(0,0,1,0,0,0,1),
							new CODEMAP(0,0,0,1,0,0,1),
							new CODEMAP(0,0,1,0,1,1,1),
						},
					};

				Right = new CODEMAP[]
					{
						// 左右反転D0～9
						new CODEMAP(1,1,1,0,0,1,0),
						new CODEMAP(1,1,0,0,1,1,0),
						new CODEMAP(1,1,0,1,1,0,0),
						new CODEMAP(1,0,0,0,0,1,0),
						new CODEMAP(1,0,1,1,1,0,0),
						new CODEMAP(1,0,0,1,1,1,0),
						new CODEMAP(1,0,1,0,0,0,0),
						new CODEMAP(1,0,0,0,1,0,0),
						new CODEMAP(1,0,0,1,0,0,0),
						new CODEMAP(1,1,1,0,1,0,0),
					};
			}
		}

		protected struct PARITY
		{
			public byte[] Maps;

			public PARITY(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6)
			{
				Maps = new byte[6];
				Maps[0] = b1;
				Maps[1] = b2;
				Maps[2] = b3;
				Maps[3] = b4;
				Maps[4] = b5;
				Maps[5] = b6;
			}

			/// <summary>
			/// Indexed by de[7]; entry i chooses the Left table for the i-th of the six drawn
			/// digits.
			/// </summary>
			public static PARITY[] Datas = new PARITY[]
				{
					new PARITY(1,1,1,0,0,0),
					new PARITY(1,1,0,1,0,0),
					new PARITY(1,1,0,0,1,0),
					new PARITY(1,1,0,0,0,1),
					new PARITY(1,0,1,1,0,0),
					new PARITY(1,0,0,1,1,0),
					new PARITY(1,0,0,0,1,1),
					new PARITY(1,0,1,0,1,0),
					new PARITY(1,0,1,0,0,1),
					new PARITY(1,0,0,1,0,1)
				};
		}

		#region Overrides
		/// <summary>
		/// バーコード文字列を符号化テーブルに合わせて、m_Bars配列に展開します。
		/// </summary>
		protected override void OnCodeConv()
		{
			base.OnCodeConv();

			// Up to 8 digits are accepted without a check digit and 7 with one, since de[7] is
			// then computed.
			if(m_Symbol.Length > 8 - (CheckDigit ? 1 : 0))
			{
				throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);
			}

			// Input is right-aligned into de and missing leading positions stay 0. With
			// CheckDigit, "123456" fills de[1] to de[6] with 1 to 6 and de[0] stays 0.
			de = new byte[8];

			/////////////////////////////  データに変換

			int i;
			int w1len;
			byte w1;

			w1len = m_Symbol.Length - 1;
			int wdelen = de.Length - 1 - (CheckDigit ? 1 : 0);
			for(i = 1; w1len >= 0; )
			{
				w1 = m_Symbol[w1len];
				// Each input element is checked as a character code from '0' to '9'; anything else
				// throws BadValue.
				if(w1 < (byte)'0' || w1 > (byte)'9')
				{
					throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
				}
				de[wdelen] = (byte)(w1 - '0');
				if(i == (8 - (CheckDigit ? 1 : 0)))
					break;
				i++;
				w1len--;
				wdelen--;
			}


			/////////////////////////////  チェックコード算出

			byte[] w2;
			int j, wt, we;

			if(CheckDigit)
			{
				w2 = new byte[11];

				w2[0] = de[0];
				// The sixth data digit decides where four or five zeros go to form the 11-digit
				// expanded number used for the check digit. For case 3, 0,1,2,3,4,5,3 becomes
				// 0,1,2,3,0,0,0,0,0,4,5.
				switch(de[6])
				{
					case 0:
					case 1:
					case 2:
						w2[1] = de[1];
						w2[2] = de[2];
						w2[3] = de[6];
						w2[4] = 0;
						w2[5] = 0;
						w2[6] = 0;
						w2[7] = 0;
						w2[8] = de[3];
						w2[9] = de[4];
						w2[10] = de[5];
						break;

					case 3:
						w2[1] = de[1];
						w2[2] = de[2];
						w2[3] = de[3];
						w2[4] = 0;
						w2[5] = 0;
						w2[6] = 0;
						w2[7] = 0;
						w2[8] = 0;
						w2[9] = de[4];
						w2[10] = de[5];
						break;

					case 4:
						w2[1] = de[1];
						w2[2] = de[2];
						w2[3] = de[3];
						w2[4] = de[4];
						w2[5] = 0;
						w2[6] = 0;
						w2[7] = 0;
						w2[8] = 0;
						w2[9] = 0;
						w2[10] = de[5];
						break;

					default:
						w2[1] = de[1];
						w2[2] = de[2];
						w2[3] = de[3];
						w2[4] = de[4];
						w2[5] = de[5];
						w2[6] = 0;
						w2[7] = 0;
						w2[8] = 0;
						w2[9] = 0;
						w2[10] = de[6];
						break;
				}

				// Weights alternate 3,1,… starting from w2[10], and the loop covers w2[10] down to
				// w2[0], the number system. For example, 0123456 gives 0,1,2,3,4,5,0,0,0,0,6, so
				// 18+5+12+3+6+1=45, and 10-5 gives a check digit of 5.
				j = 10;
				we = 0;
				for(i = 1; i < 12; i++)
				{
					we += w2[j] * ((i % 2) != 0 ? 3 : 1);
					j--;
				}

				// A sum that is a multiple of 10, such as 50, gives check digit 0 rather than 10.
				wt = we % 10;
				if(wt != 0)	// モジュロ10
				{
					wt = 10 - wt;
				}
				// Without CheckDigit, de[7] keeps the eighth input digit, which still selects the
				// bar parity when drawing.
				de[7] = (byte)wt;
			}

			// バーコード表示文字列作成

			if(MessageVal != "")
			{
				// A non-empty MessageVal replaces the digit text, and OnDrawImage then places it
				// with DrawMessage instead of digit by digit.
				m_Message = MessageVal;
				return;
			}

			int len = de.Length;
			m_Message = "";

			for(i = 0; i < len; i++)
			{
				m_Message += (char)(de[i] + '0');
			}

			return;
		}

		/// <summary>
		/// バーコードの描画サイズを取得します。
		/// </summary>
		/// <returns>
		/// バーコードの描画サイズ
		/// </returns>
		protected override Size OnAdjustSize()
		{
			Size ret = new Size(0, 0);
			int len = de.Length;
			// Widths are counted in tenths of a module: 510 covers the 51 data modules, and 140
			// more adds the default quiet zones of 7 modules per side.
			int UnitCnt = 510;

			if(LeftQuiet == -1)
			{
				UnitCnt += 14 * 10;
			}

			if(ModuleSize == -1)
			{
				// Without an explicit module size, 264 is used when fitting a clip width and 330
				// otherwise.
				ModuleSize = (this.ClipSize.Width != -1) ? 264 : 330;
			}

			if(DpiX != -1)
			{
				DpiConv();
			}

			int wMod;
			int wClip = this.ClipSize.Width;
			if(LeftQuiet != -1)
			{
				// Explicit quiet zones are taken off the clip width first, since the unit count
				// then excludes them.
				wClip -= LeftQuiet + RightQuiet;
			}
			if(wClip < 0)
				wClip = 0;
			if(ClipSize.Width != -1)
			{
				// The clip width is divided over the unit count but never drops below ModuleSize.
				// For example, a clip width of 6500 with default quiet zones gives 65000/650 =
				// 100, which is raised to 264.
				wMod = (wClip * 10 / UnitCnt);
			}
			else
			{
				wMod = ModuleSize;
			}
			if(wMod < ModuleSize)
			{
				wMod = ModuleSize;
			}
			ModuleSize = wMod;


			if(LeftQuiet == -1)
			{
				// Default quiet zones are 7 modules each, the same 14 modules counted into UnitCnt
				// above.
				LeftQuiet = RightQuiet = ModuleSize * 7;
			}

			// メッセージフォント

			if(MessageFont == null)
			{
				if(DpiX == -1)
				{
					// The font is ten modules tall in millimetres when no DPI is set, so 330 gives
					// 3.3 mm; with a DPI, the same ten modules are taken as pixels.
					MessageFont = new System.Drawing.Font("MS UI GOTHIC", ModuleSize * 10.0f / 1000, GraphicsUnit.Millimeter);
				}
					else
				{
					MessageFont = new System.Drawing.Font("MS UI GOTHIC", ModuleSize * 10.0f, GraphicsUnit.Pixel);
				}
			}

			// 描画サイズ

			m_DataWidth = 9 * ModuleSize + 42 * ModuleSize;

			ret.Width = m_DataWidth + LeftQuiet + RightQuiet;

			m_yModule = ModuleSize;
			if(DpiX != -1)
			{
				// The vertical module scales by DpiY/DpiX and is held at 1 or more.
				m_yModule = m_yModule * DpiY / DpiX;
			}
			if(m_yModule < 1)
			{
				m_yModule = 1;
			}

			ret.Height = 0;
			if(MinHeight == -1)
			{
				int hei = ModuleSize;
				if(DpiX != -1)
					hei = 25400 * hei / DpiX + 1;
				// With ModuleSize 264 the minimum height is 8000, and with 330 it is 10000. With a
				// DPI, the pixel module is first turned into 1/25400-inch units, and the result is
				// turned back into DpiY pixels.
				MinHeight = 8000 * hei / 264;	// 標準高さは製版倍率80％時 2.5mm
				if(DpiX != -1)
					MinHeight = MinHeight * DpiY / 25400;
			}
			if(ret.Height < MinHeight)
			{
				ret.Height = MinHeight;
			}
			if(Message)
			{
				CheckWidth();
				// Room for one font height plus one vertical module is added below the bars;
				// OnDrawImage subtracts the same amount.
				ret.Height += (GetFontSize().Height + m_yModule);
			}

			if(ClipSize.Width != -1)
			{
				if(ret.Height < ClipSize.Height)
				{
					ret.Height = ClipSize.Height;
				}
			}

			return ret;
		}

		/// <summary>
		/// バーコードを描画します。
		/// </summary>
		protected override void OnDrawImage()
		{
			int hei = m_DrawSize.Height;
			int len = de.Length;
			int i, j, xgen;
			int xPos;
			bool bMessageDraw;

			xgen = 0;
			bMessageDraw = false;

			if(Message)
			{
				// Removes the text band that OnAdjustSize added, leaving hei as the bar height.
				hei -= GetFontSize().Height + m_yModule;

				if(MessageVal != "" || MessagePos != ValueType.MessagePos.Default)
				{
					DrawMessage(LeftQuiet, hei, MessagePos);
				}
				else
				{
					// メッセージ

					int iCnt = 0;
					int nMsgLeft = GetLeftSpace();
					int yy;

					yy = hei + ModuleSize;
					bMessageDraw = true;

					// The default text puts the number system digit left of the start pattern and
					// centres the six data digits over their 7-module patterns. The last digit
					// goes right of the end pattern, one module past the symbol's 51 modules.
					xPos = LeftQuiet;
					DrawCharCenter(xPos, yy, nMsgLeft, m_Message[iCnt], MessageFont, ValueType.MessagePos.Right);
					iCnt++;
					xPos += ModuleSize * 3;

					for(i = 0; i < 6; i++)
					{
						DrawCharCenter(xPos, yy, nMsgLeft, m_Message[iCnt], MessageFont, ValueType.MessagePos.Center);
						xPos += ModuleSize * 7;
						iCnt++;
					}
					xPos += ModuleSize * 6;

					DrawCharCenter(xPos + ModuleSize, yy, nMsgLeft, m_Message[iCnt], MessageFont, ValueType.MessagePos.Left);
				}
			}

			int heiParity = hei;
			CODEMAP w2;
			// The last digit picks the parity pattern. For example, 5 picks 1,0,0,1,1,0, so with
			// number system 0 the six digits use odd, even, even, odd, odd, even. Any number
			// system other than 1 uses the pattern as is.
			PARITY parity = PARITY.Datas[de[7]];
			// xgen starts at 1, so only de[1] to de[6] become bars; de[0] and de[7] act through
			// parity alone.
			xgen++;					// BKBKB

			if(bMessageDraw == true)
			{
				// Guard bars run half a font height longer than digit bars, into the text band,
				// only when the per-digit text is drawn.
				heiParity += GetFontSize().Height / 2;
			}

			xPos = LeftQuiet;

			// Start pattern: bar, space, bar over 3 modules.
			DrawBar(xPos, 0, xPos + CalcBarRatio(ModuleSize), heiParity);
			xPos += ModuleSize * 2;
			DrawBar(xPos, 0, xPos + CalcBarRatio(ModuleSize), heiParity);
			xPos += ModuleSize;

			for(i = 0; i < 6; i++)
			{
				// A parity value of 0 selects the even-parity table and 1 selects the odd-parity
				// table; number system 1 uses the inverted pattern.
				w2 = CODEMAP.Left[parity.Maps[i] ^ (de[0] == 1 ? 1 : 0)][de[xgen]];
				for(j = 0; j < 7; j++)
				{
					if(w2.Maps[j] == 1)
					{
						DrawBar(xPos, 0, xPos + CalcBarRatio(ModuleSize), hei);
					}
					xPos += ModuleSize;
				}
				xgen++;
			}

			// End pattern over 6 modules: space, bar, space, bar, space, bar.
			xPos += ModuleSize;

			DrawBar(xPos, 0, xPos + CalcBarRatio(ModuleSize), heiParity);
			xPos += ModuleSize * 2;
			DrawBar(xPos, 0, xPos + CalcBarRatio(ModuleSize), heiParity);
			xPos += ModuleSize * 2;

			DrawBar(xPos, 0, xPos + CalcBarRatio(ModuleSize), heiParity);
		}
		#endregion
	}
}
