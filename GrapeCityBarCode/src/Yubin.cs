using System;
using System.Drawing;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// 郵便カスタマバーコード (Japan Post customer barcode): a 4-state bar code with three bars per
	/// character, a 20-character data field, a modulus 19 check character and start/stop codes.
	/// </summary>
	internal class Yubin : BarCodeBase
	{
		/// <summary>
		/// Bars of the character values 0..18 (digits 0-9, '-', CC1..CC8). 1 = long bar, 2 = upper
		/// semi-long bar, 3 = lower semi-long bar, 4 = timing bar.
		/// </summary>
		private static readonly string[] CODEMAP = {
			"144", "114", "132", "312", "123", "141", "321", "213", "231", "411",
			"414", "324", "342", "234", "432", "243", "423", "441", "111"
		};
		private const string START = "13";
		private const string STOP = "31";
		/// <summary>Character values of the control codes CC1 and CC4.</summary>
		private const int CC1 = 11, CC4 = 14;
		/// <summary>Characters in the data field.</summary>
		private const int DATALEN = 20;

		protected override void OnCodeConv()
		{
			base.OnCodeConv();
			// Digits and '-' are one character; A-J, K-T and U-Z are CC1, CC2 and CC3 followed by
			// a digit (A = CC1 0, K = CC2 0, U = CC3 0). Data beyond 20 characters is cut off,
			// even between a control code and its digit; a shorter field is filled with CC4.
			byte[] data = new byte[DATALEN];
			int n = 0;
			foreach(byte b in m_Symbol)
			{
				byte c = (byte)char.ToUpperInvariant((char)b);
				int v1, v2 = -1;
				if(c >= '0' && c <= '9')
					v1 = c - '0';
				else if(c == '-')
					v1 = 10;
				else if(c >= 'A' && c <= 'Z')
				{
					v1 = CC1 + (c - 'A') / 10;
					v2 = (c - 'A') % 10;
				}
				else
					throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
				if(n < DATALEN)
					data[n++] = (byte)v1;
				if(v2 != -1 && n < DATALEN)
					data[n++] = (byte)v2;
			}
			int sum = 0;
			for(int i = 0; i < DATALEN; i++)
			{
				if(i >= n)
					data[i] = CC4;
				sum += data[i];
			}
			// The check character brings the sum of all values to a multiple of 19.
			de = new byte[DATALEN + 1];
			Array.Copy(data, de, DATALEN);
			de[DATALEN] = (byte)((19 - sum % 19) % 19);
			m_Message = MessageVal != "" ? MessageVal : System.Text.Encoding.ASCII.GetString(m_Symbol);
		}

		protected override Size OnAdjustSize()
		{
			Size size = new Size(0,0);
			// Bars in the symbol: start, 21 characters of 3 and stop. The bar pitch is 2 modules
			// (bar and gap of equal width), so the width is 2 * bars - 1 modules.
			int bars = START.Length + de.Length * 3 + STOP.Length;
			int modules = bars * 2 - 1;
			// The default bar width is 0.6 mm (the 10 point size); a long bar is 6 bar widths.
			if(ModuleSize == -1)
				ModuleSize = 600;
			if(DpiX != -1)
				DpiConv();
			if(ClipSize.Width != -1)
			{
				int cw = ClipSize.Width;
				if(LeftQuiet != -1)
					cw -= LeftQuiet + RightQuiet;
				else
					cw -= ModuleSize * 8;
				if(cw / modules > ModuleSize)
					ModuleSize = cw / modules;
			}
			if(LeftQuiet == -1)
			{
				// At least 2 mm of quiet zone on each side.
				LeftQuiet = RightQuiet = ModuleSize * 4;
			}
			m_DataWidth = modules * ModuleSize;
			size.Width = m_DataWidth + LeftQuiet + RightQuiet;
			size.Height = ModuleSize * 6;
			if(DpiX != -1)
				size.Height = size.Height * DpiY / DpiX;
			if(MinHeight != -1 && size.Height < MinHeight)
				size.Height = MinHeight;
			if(ClipSize.Width != -1 && size.Height < ClipSize.Height)
				size.Height = ClipSize.Height;
			return size;
		}

		protected override void OnDrawImage()
		{
			// The bar height is split in three: the upper part, the timing part and the lower
			// part.
			int h = m_DrawSize.Height;
			int t1 = h / 3, t2 = h - h / 3;
			string bars = START;
			foreach(byte b in de)
				bars += CODEMAP[b];
			bars += STOP;
			int x = LeftQuiet;
			foreach(char c in bars)
			{
				int y1 = (c == '1' || c == '2') ? 0 : t1;
				int y2 = (c == '1' || c == '3') ? h : t2;
				DrawBar(x, y1, x + CalcBarRatio(ModuleSize), y2);
				x += ModuleSize * 2;
			}
		}
	}
}
