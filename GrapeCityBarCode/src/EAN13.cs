/*
 * Draws a 13-digit symbol into the drawing area. When Message is set it first places text below
 * the bars. It then moves an x cursor left to right in module steps, drawing the left guard bars,
 * six left digits, the centre bars, six right digits and the closing guard bars. The first element
 * of de is not drawn as bars: it picks a parity row, and that row chooses the left code set for
 * each left digit. So de is read for 13 entries, and m_Message for 13 characters when default text
 * is drawn.
 */
using System;

namespace GrapeCity.BarCode 
	{
	internal class EAN13 : EAN
		{
		public EAN13()
			{
			m_Length = 13;
			m_Param1 = 12;
			m_DefaultLeftQuiet = 11;
			}
		protected override void OnDrawImage()
			{
			int		h = m_DrawSize.Height;
			int		len = de.Length;
			int		i, j, k;
			int		p = 0;
			
			bool	bNor = false;

			// バーコード図形

			// ★メッセージ
			if (Message == true)
				{
				// Room for the text and one vertical module is taken off the bottom, so h becomes
				// the height of the data bars.
				h -= GetFontSize().Height + m_yModule;

				// メッセージあり
				if ((MessageVal != "") || (MessagePos != ValueType.MessagePos.None))
					{
					DrawMessage(
						LeftQuiet, h,
						MessagePos);
					}
				// メッセージなし
				else
					{
					int		mp, ps, mh;

					mp	= 0;
					ps	= GetLeftSpace();
					mh	= h+ModuleSize;
					bNor= true;

					// The first character sits at the left quiet edge, aligned right, outside the
					// bars. The next six start at LeftQuiet+3 modules and step by 7, ending at
					// +45. The extra 5 modules put the second group at +50, where the right digit
					// cells start.
					i	= LeftQuiet;

					DrawCharCenter(
						i, mh,
						ps, m_Message[mp], MessageFont,
						ValueType.MessagePos.Right);

					mp++;

					i+=ModuleSize*3;
					for (j=0; j<6; j++)
						{
						DrawCharCenter(
							i, mh,
							ps, m_Message[mp], MessageFont,
							ValueType.MessagePos.Center);

						i+=ModuleSize*7;
						++mp;
						}
					i+=ModuleSize*5;
					for (j=0; j<6; j++)
						{
						DrawCharCenter(
							i, mh,
							ps, m_Message[mp], MessageFont,
							ValueType.MessagePos.Center);

						i+=ModuleSize*7;
						++mp;
						}
					}
				}

			// Guard and centre bars use hh, which reaches half a font height into the text area
			// when default text is drawn. Data bars stop at h.
			int		hh = h;
			if (bNor)
				hh += GetFontSize().Height / 2;

			// パリティを１つ取得する
			PARITY	par = EAN.PARITY.Datas[(int)de[p]];
			p++;

			// 引き出し線を描く

			//   左引き出し線
			i = LeftQuiet;
			DrawBar(
				i, 0, i+CalcBarRatio(ModuleSize), hh);
			i += ModuleSize*2;
			DrawBar(
				i, 0, i+CalcBarRatio(ModuleSize), hh);
			i += ModuleSize*1;

		
			// 左側のバーコードを6文字描く
			for (j=0; j<6; j++)
				{
				EAN.CODEMAP	cm;

				// The parity row's entry for digit j is the first index into CODEMAP.Left, so each
				// left digit can come from a different code set.
				cm = EAN.CODEMAP.Left[(int)par.Maps[j]][(int)de[p]];
				for (k=0; k<7; k++)
					{
					if (cm.Maps[k] == 1)
						{
						DrawBar(
							i, 0, i+CalcBarRatio(ModuleSize), h);
						}
					i += ModuleSize;
					}
				++p;
				}

			// 中央の線分のスペース
			i = i+ModuleSize*1;
			
			// 中央の線分を描く
			//   左の線分
			DrawBar(
				i, 0, i+CalcBarRatio(ModuleSize), hh);
			i += ModuleSize*2;
			//   右の線分
			DrawBar(
				i, 0, i+CalcBarRatio(ModuleSize), hh);
			i += ModuleSize*2;

		
			// 右側のバーコードを6文字描く
			for (j=0; j<6; j++)
				{
				EAN.CODEMAP	cm;

				cm = EAN.CODEMAP.Right[(int)de[p]];
				for (k=0; k<7; k++)
					{
					if (cm.Maps[k] == 1)
						{
						DrawBar(
							i, 0, i+CalcBarRatio(ModuleSize), h);
						}
					i += ModuleSize;
					}
				++p;
				}

			
			// 右引き出し線を描く
			DrawBar(
				i, 0, i+CalcBarRatio(ModuleSize), hh);
			i += ModuleSize*2;
			DrawBar(
				i, 0, i+CalcBarRatio(ModuleSize), hh);
			}
		}
	}
