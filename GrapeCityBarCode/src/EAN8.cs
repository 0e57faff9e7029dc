/*
 * Draws the 8-digit symbol: optional text below, then the left guard bars, four left digits, the
 * centre bars, four right digits and the closing guard bars, each placed by advancing an x cursor
 * in module steps. No element is spent on parity, and every left digit uses code set 0, so de and
 * m_Message are read for 8 entries each.
 */
using System;

namespace GrapeCity.BarCode 
	{
	internal class EAN8 : EAN
		{
		public EAN8()
			{
			m_Length = 8;
			m_Param1 = 8;
			m_DefaultLeftQuiet = 7;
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

					// Text cells start 3 modules in, after the left guard, and step by 7. After
					// the first four, i is at +31; the 5-module jump puts the second group at +36,
					// where the right digits are drawn.
					i	= LeftQuiet+ModuleSize*3;
					for (j=0; j<4; j++)
						{
						DrawCharCenter(
							i, mh,
							ps, m_Message[mp], MessageFont,
							ValueType.MessagePos.Center);

						i+=ModuleSize*7;
						++mp;
						}
					i+=ModuleSize*5;
					for (j=0; j<4; j++)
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

			// hh lets the guard and centre bars run half a font height lower than the data bars
			// when default text is drawn.
			int		hh = h;
			if (bNor)
				hh += GetFontSize().Height / 2;

			// 引き出し線を描く

			//   左引き出し線
			i = LeftQuiet;
			DrawBar(
				i, 0, i+CalcBarRatio(ModuleSize), hh);
			i += ModuleSize*2;
			DrawBar(
				i, 0, i+CalcBarRatio(ModuleSize), hh);
			i += ModuleSize*1;

		
			// 左側のバーコードを4文字描く
			for (j=0; j<4; j++)
				{
				EAN.CODEMAP	cm;

				cm = EAN.CODEMAP.Left[0][(int)de[p]];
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

		
			// 右側のバーコードを4文字描く
			for (j=0; j<4; j++)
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
