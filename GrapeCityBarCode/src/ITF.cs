using System;
using System.Drawing;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// ITF (Interleaved 2 of 5) symbol builder: digits in pairs, the first of each pair in the five
	/// bars and the second in the five spaces between them, each element narrow or wide.
	/// </summary>
	internal class ITF : BarCodeBase
	{
		/// <summary>
		/// Bars above and below the symbol (bearer bars).
		/// </summary>
		public bool BearerBar;

		/// <summary>
		/// Five flags per digit 0..9; 1 means wide (LongModuleSize), 0 means narrow (ModuleSize).
		/// </summary>
		private static readonly byte[][] CODEMAP = new byte[][] {
			new byte[]{0,0,1,1,0},
			new byte[]{1,0,0,0,1},
			new byte[]{0,1,0,0,1},
			new byte[]{1,1,0,0,0},
			new byte[]{0,0,1,0,1},
			new byte[]{1,0,1,0,0},
			new byte[]{0,1,1,0,0},
			new byte[]{0,0,0,1,1},
			new byte[]{1,0,0,1,0},
			new byte[]{0,1,0,1,0}
		};

		protected override void OnCodeConv()
		{
			base.OnCodeConv();
			// With FixLength set, the data is padded on the left with '0' to that length; longer
			// input is rejected.
			if(FixLength != -1 && m_Symbol.Length > FixLength)
				throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);
			int len = Math.Max(m_Symbol.Length, FixLength);
			int cnt = len + (CheckDigit ? 1 : 0);
			// An odd digit count gets one more leading 0, since digits go in pairs.
			int pad = cnt % 2;
			de = new byte[cnt + pad];
			int i;
			for(i = 0; i < m_Symbol.Length; i++)
			{
				byte c = m_Symbol[i];
				if(c < '0' || c > '9')
					throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
				de[pad + len - m_Symbol.Length + i] = (byte)(c - '0');
			}
			if(CheckDigit)
			{
				// Modulus 10: weight 3 on the rightmost data digit, then 1 and 3 alternately.
				int sum = 0;
				for(i = 0; i < len; i++)
					sum += de[pad + len - 1 - i] * (i % 2 == 0 ? 3 : 1);
				de[de.Length - 1] = (byte)((10 - sum % 10) % 10);
			}
			if(MessageVal != "")
				m_Message = MessageVal;
			else
			{
				m_Message = "";
				foreach(byte b in de)
					m_Message += (char)(b + '0');
			}
		}

		/// <summary>
		/// Thickness of a bearer bar: two narrow modules, taken vertically.
		/// </summary>
		private int BearerHeight
		{
			get { return BearerBar ? m_yModule * 2 : 0; }
		}

		protected override Size OnAdjustSize()
		{
			Size sz = new Size(0,0);
			int len = de.Length;
			// Wide to narrow ratio times ten; 25 means 2.5 unless both module sizes are set.
			int ratio = 25;
			bool h = MinHeight != -1;
			bool useratio = ModuleSize > 0 && LongModuleSize > 0;
			if(useratio)
				ratio = LongModuleSize * 10 / ModuleSize;
			// Each digit has 2 wide and 3 narrow elements; start is 4 narrow, stop is wide + 2
			// narrow.
			int wide = len * 2 + 1;
			int narrow = len * 3 + 6;
			int j = wide * ratio + narrow * 10;
			if(LeftQuiet == -1)
				j += 200;
			if(LongModuleSize == -1)
				LongModuleSize = 0;
			if(MinHeight == -1)
				MinHeight = 5000;
			if(ModuleSize == -1)
				ModuleSize = (ClipSize.Width != -1 ? 191 : 250);
			if(DpiX != -1)
				DpiConv();

			int clipwidth = ClipSize.Width;
			if(LeftQuiet != -1)
				clipwidth -= LeftQuiet + RightQuiet;
			if(clipwidth < 0)
				clipwidth = 0;
			int i = (ClipSize.Width != -1 ? clipwidth * 10 / j : ModuleSize);
			if(i < ModuleSize) i = ModuleSize;
			if(!useratio && ClipSize.Width != -1)
			{
				// Narrow-only width plus 20 modules of quiet zone; the rest goes to the wide
				// elements, kept within 2.5..3.0 narrow modules.
				j = narrow * i + 20 * i;
				j = (clipwidth > j) ? (ClipSize.Width - j) / wide : (i * ratio + 5) / 10;
				if(j * 10 / i > 30 || j * 10 / i < 25)
					j = (i * ratio + 5) / 10;
			}
			else
				j = (i * ratio + 5) / 10;
			if(j < LongModuleSize)
				j = LongModuleSize;
			ModuleSize = i;
			LongModuleSize = j;
			if(LeftQuiet == -1)
				LeftQuiet = RightQuiet = ModuleSize * 10;

			if(MessageFont == null)
			{
				if(DpiX == -1)
					MessageFont = new Font("MS UI GOTHIC", ModuleSize * 12 / 1000F, GraphicsUnit.Millimeter);
				else
					MessageFont = new Font("MS UI GOTHIC", ModuleSize * 12, GraphicsUnit.Pixel);
			}
			m_DataWidth = wide * LongModuleSize + narrow * ModuleSize;
			sz.Width = m_DataWidth + LeftQuiet + RightQuiet;

			m_yModule = ModuleSize;
			if(DpiX != -1)
				m_yModule = m_yModule * DpiY / DpiX;
			if(m_yModule < 1) m_yModule = 1;
			if(!h)
				sz.Height = DpiX != -1 ? sz.Width * DpiY * 15 / 100 / DpiX : sz.Width * 15 / 100;
			if(sz.Height < MinHeight)
				sz.Height = MinHeight;
			sz.Height += BearerHeight * 2;
			if(Message)
			{
				CheckWidth();
				sz.Height += GetFontSize().Height + m_yModule;
			}
			if(ClipSize.Width != -1 && sz.Height < ClipSize.Height)
				sz.Height = ClipSize.Height;
			return sz;
		}

		protected override void OnDrawImage()
		{
			int barheight = m_DrawSize.Height;
			if(Message)
			{
				barheight -= GetFontSize().Height + m_yModule;
				DrawMessage(LeftQuiet, barheight, MessagePos == ValueType.MessagePos.Default ? ValueType.MessagePos.Center : MessagePos);
			}
			int top = 0;
			if(BearerBar)
			{
				// The bearer bars run over the whole width, quiet zones included, so a scan
				// that enters at the top or bottom edge meets no partial character.
				int bh = BearerHeight;
				DrawBar(0, 0, m_DataWidth + LeftQuiet + RightQuiet, bh);
				DrawBar(0, barheight - bh, m_DataWidth + LeftQuiet + RightQuiet, barheight);
				top = bh;
				barheight -= bh;
			}
			int pos = LeftQuiet;
			int k;
			// Start: narrow bar, narrow space, narrow bar, narrow space.
			for(k = 0; k < 2; k++)
			{
				DrawBar(pos, top, pos + CalcBarRatio(ModuleSize), barheight);
				pos += ModuleSize * 2;
			}
			for(int i = 0; i < de.Length; i += 2)
			{
				byte[] bars = CODEMAP[de[i]];
				byte[] spaces = CODEMAP[de[i + 1]];
				for(k = 0; k < 5; k++)
				{
					int w = bars[k] == 1 ? LongModuleSize : ModuleSize;
					DrawBar(pos, top, pos + CalcBarRatio(w), barheight);
					pos += w + (spaces[k] == 1 ? LongModuleSize : ModuleSize);
				}
			}
			// Stop: wide bar, narrow space, narrow bar.
			DrawBar(pos, top, pos + CalcBarRatio(LongModuleSize), barheight);
			pos += LongModuleSize + ModuleSize;
			DrawBar(pos, top, pos + CalcBarRatio(ModuleSize), barheight);
		}
	}
}
