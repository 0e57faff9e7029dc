/*
 * Draws the 12-digit UPC_A symbol, using left code set 0 for the first six digits and the right
 * code set for the last six. Default text puts the first and last digits outside the bars and five
 * digits under each half. The bars of those two outer digits are drawn to the longer guard height
 * hh, like the guard and centre bars.
 */
using System;

namespace GrapeCity.BarCode
	{
	internal class UPC_A : EAN
		{
		public UPC_A()
			{
			m_Length = 12;
			m_Param1 = 12;
			m_DefaultLeftQuiet = 7;
			}
		protected override void OnDrawImage()
			{
			int		h = m_DrawSize.Height;
			int		len = de.Length;
			int		i, j, k;
			int		l;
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

					i	= LeftQuiet;

					DrawCharCenter(
						i, mh,
						ps, m_Message[mp], MessageFont,
						ValueType.MessagePos.Right);

					mp++;

					// A 10-module skip lines the five middle characters up with the second to
					// sixth digit cells (3 guard modules plus one 7-module digit). After them, the
					// 5-module jump reaches the right half at +50 modules.
					i+=ModuleSize*10;
					for (j=0; j<5; j++)
						{
						DrawCharCenter(
							i, mh,
							ps, m_Message[mp], MessageFont,
							ValueType.MessagePos.Center);

						i+=ModuleSize*7;
						++mp;
						}
					i+=ModuleSize*5;
					for (j=0; j<5; j++)
						{
						DrawCharCenter(
							i, mh,
							ps, m_Message[mp], MessageFont,
							ValueType.MessagePos.Center);

						i+=ModuleSize*7;
						++mp;
						}
					// i is now at +85 modules. Ten more gives +95, and the last character is
					// placed one module further, past the right guard bars at +92 and +94, aligned
					// left.
					i+=ModuleSize*10;
					DrawCharCenter(
						i+ModuleSize, mh,
						ps, m_Message[mp], MessageFont,
						ValueType.MessagePos.Left);

					}
				}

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

			
			// 左側のバーコードを6文字描く
			for (j=0; j<6; j++)
				{
				EAN.CODEMAP	cm;

				cm = EAN.CODEMAP.Left[0][(int)de[p]];

				// l is reset to the short height for every digit and raised to hh only for the
				// first digit, so its bars match the guard bars.
				l = h;

				for (k=0; k<7; k++)
					{
					if (cm.Maps[k] == 1)
						{
						if (j == 0)
							{
							l = hh;
							}

						DrawBar(
							i, 0, i+CalcBarRatio(ModuleSize), l);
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

				l = h;

				for (k=0; k<7; k++)
					{
					if (cm.Maps[k] == 1)
						{
						// Only the sixth right digit, the last one, is drawn to hh.
						if (j == 5)
							{
							l = hh;
							}

						DrawBar(
							i, 0, i+CalcBarRatio(ModuleSize), l);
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
