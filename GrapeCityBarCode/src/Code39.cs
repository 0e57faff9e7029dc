/*
 * Encodes a byte symbol as Code 39 bars. OnCodeConv maps each input byte to a table value, wraps
 * the values in start and stop entries, may append a mod-43 check value, and stores the result in
 * the shared de array along with m_Message. OnAdjustSize takes de's length and the options, where
 * -1 means unset, and works out the narrow and wide widths, quiet zones, font and overall size.
 * OnDrawImage then walks de through the bar pattern table. Code39Ex first expands 7-bit ASCII into
 * basic characters, then calls the Code39 conversion with fixed length and message temporarily
 * overridden.
 */
using System;
using System.Drawing;
using GrapeCity.BarCode.Options;

namespace GrapeCity.BarCode
{
	internal class Code39 : BarCodeBase
	{
		/// <summary>
		/// Bar pattern for each table value. Each of the nine entries is one element, drawn at
		/// LongModuleSize for 1 and ModuleSize for 0. Elements alternate bar and space, starting
		/// with a bar.
		/// </summary>
		private struct CODEMAP
		{
			public CODEMAP(
			    byte b1,byte b2,byte b3,byte b4,byte b5,
			    byte b6,byte b7,byte b8,byte b9
			)
			{
				Maps = new byte[9];
				Maps[0] = b1;
				Maps[1] = b2;
				Maps[2] = b3;
				Maps[3] = b4;
				Maps[4] = b5;
				Maps[5] = b6;
				Maps[6] = b7;
				Maps[7] = b8;
				Maps[8] = b9;
			}
			public byte[] Maps;
			/// <summary>
			/// Indexed directly by the values stored in de, so the row order must match the Val
			/// numbers in CHARMAP. Row 43 is used for the start and stop entries.
			/// </summary>
			public static CODEMAP[] Datas = new CODEMAP[] {
				new CODEMAP(0,0,0,1,1, 0,1,0,0),
				new CODEMAP(1,0,0,1,0, 0,0,0,1),
				new CODEMAP(0,0,1,1,0, 0,0,0,1),
				new CODEMAP(1,0,1,1,0, 0,0,0,0),
				new CODEMAP(0,0,0,1,1, 0,0,0,1),
				new CODEMAP(1,0,0,1,1, 0,0,0,0),
				new CODEMAP(0,0,1,1,1, 0,0,0,0),
				new CODEMAP(0,0,0,1,0, 0,1,0,1),
				new CODEMAP(1,0,0,1,0, 0,1,0,0),
				new CODEMAP(0,0,1,1,0, 0,1,0,0),
				new CODEMAP(1,0,0,0,0, 1,0,0,1),
				new CODEMAP(0,0,1,0,0, 1,0,0,1),
				new CODEMAP(1,0,1,0,0, 1,0,0,0),
				new CODEMAP(0,0,0,0,1, 1,0,0,1),
				new CODEMAP(1,0,0,0,1, 1,0,0,0),
				new CODEMAP(0,0,1,0,1, 1,0,0,0),
				new CODEMAP(0,0,0,0,0, 1,1,0,1),
				new CODEMAP(1,0,0,0,0, 1,1,0,0),
				new CODEMAP(0,0,1,0,0, 1,1,0,0),
				new CODEMAP(0,0,0,0,1, 1,1,0,0),
				new CODEMAP(1,0,0,0,0, 0,0,1,1),
				new CODEMAP(0,0,1,0,0, 0,0,1,1),
				new CODEMAP(1,0,1,0,0, 0,0,1,0),
				new CODEMAP(0,0,0,0,1, 0,0,1,1),
				new CODEMAP(1,0,0,0,1, 0,0,1,0),
				new CODEMAP(0,0,1,0,1, 0,0,1,0),
				new CODEMAP(0,0,0,0,0, 0,1,1,1),
				new CODEMAP(1,0,0,0,0, 0,1,1,0),
				new CODEMAP(0,0,1,0,0, 0,1,1,0),
				new CODEMAP(0,0,0,0,1, 0,1,1,0),
				new CODEMAP(1,1,0,0,0, 0,0,0,1),
				new CODEMAP(0,1,1,0,0, 0,0,0,1),
				new CODEMAP(1,1,1,0,0, 0,0,0,0),
				new CODEMAP(0,1,0,0,1, 0,0,0,1),
				new CODEMAP(1,1,0,0,1, 0,0,0,0),
				new CODEMAP(0,1,1,0,1, 0,0,0,0),
				new CODEMAP(0,1,0,0,0, 0,1,0,1),
				new CODEMAP(1,1,0,0,0, 0,1,0,0),
				new CODEMAP(0,1,1,0,0, 0,1,0,0),
				new CODEMAP(0,1,0,1,0, 1,0,0,0),
				new CODEMAP(0,1,0,1,0, 0,0,1,0),
				new CODEMAP(0,1,0,0,0, 1,0,1,0),
				new CODEMAP(0,0,0,1,0, 1,0,1,0),
				new CODEMAP(0,1,0,0,1, 0,1,0,0)
			};
		}
		/// <summary>
		/// Lookup from an input byte to its pattern value, searched linearly by OnCodeConv.
		/// Lower-case letters share the upper-case values. The first 44 entries sit at the index
		/// equal to their Val, so indexing Datas by a value gives back its character.
		/// </summary>
		private struct CHARMAP
		{
			public CHARMAP(char ch,byte val)
			{
				Char = (byte)ch;
				Val = val;
			}
			public byte Char;
			public byte Val;
			/// <summary>
			/// The final '\0' entry ends the search: the loop stops on it before comparing, so any
			/// unlisted byte, including zero, lands there and is rejected.
			/// </summary>
			public static CHARMAP[] Datas = new CHARMAP[] {
				new CHARMAP('0',0),new CHARMAP('1',1),new CHARMAP('2',2),new CHARMAP('3',3),
				new CHARMAP('4',4),new CHARMAP('5',5),new CHARMAP('6',6),new CHARMAP('7',7),
				new CHARMAP('8',8),new CHARMAP('9',9),new CHARMAP('A',10),new CHARMAP('B',11),
				new CHARMAP('C',12),new CHARMAP('D',13),new CHARMAP('E',14),new CHARMAP('F',15),
				new CHARMAP('G',16),new CHARMAP('H',17),new CHARMAP('I',18),new CHARMAP('J',19),
				new CHARMAP('K',20),new CHARMAP('L',21),new CHARMAP('M',22),new CHARMAP('N',23),
				new CHARMAP('O',24),new CHARMAP('P',25),new CHARMAP('Q',26),new CHARMAP('R',27),
				new CHARMAP('S',28),new CHARMAP('T',29),new CHARMAP('U',30),new CHARMAP('V',31),
				new CHARMAP('W',32),new CHARMAP('X',33),new CHARMAP('Y',34),new CHARMAP('Z',35),
				new CHARMAP('-',36),new CHARMAP('.',37),new CHARMAP(' ',38),new CHARMAP('$',39),
				new CHARMAP('/',40),new CHARMAP('+',41),new CHARMAP('%',42),new CHARMAP('*',43),

				new CHARMAP('a',10),new CHARMAP('b',11),new CHARMAP('c',12),new CHARMAP('d',13),
				new CHARMAP('e',14),new CHARMAP('f',15),new CHARMAP('g',16),new CHARMAP('h',17),
				new CHARMAP('i',18),new CHARMAP('j',19),new CHARMAP('k',20),new CHARMAP('l',21),
				new CHARMAP('m',22),new CHARMAP('n',23),new CHARMAP('o',24),new CHARMAP('p',25),
				new CHARMAP('q',26),new CHARMAP('r',27),new CHARMAP('s',28),new CHARMAP('t',29),
				new CHARMAP('u',30),new CHARMAP('v',31),new CHARMAP('w',32),new CHARMAP('x',33),
				new CHARMAP('y',34),new CHARMAP('z',35),new CHARMAP('\0',0),
			};
		}

		/// <summary>
		/// Fills de with the start entry, one value per symbol byte, an optional check value and
		/// the stop entry, then sets m_Message.
		/// </summary>
		protected override void OnCodeConv()
		{
			base.OnCodeConv ();
			// Read before AdjustSymbolLength pads the symbol, so the message built below leaves
			// out the padding.
			int symlen = m_Symbol.Length;
			AdjustSymbolLength();

			// Two extra slots hold the start and stop entries, and a third holds the check value
			// when enabled; e.g. "AB" with CheckDigit needs 5 bytes.
			this.de = new byte[m_Symbol.Length + 2 + (CheckDigit?1:0) ];
			int i,j;
			int m = 0;
			int cnt;
			int dedx = 0;
			// (byte)'+' is 43, the pattern row that CHARMAP also gives to '*', so start and stop
			// draw that same character.
			this.de[dedx++] = (byte)'+';
			for(cnt=0;cnt<m_Symbol.Length;cnt++)
			{
				// Linear search that ends at the first match or at the '\0' end marker.
				for(j=0;CHARMAP.Datas[j].Char != 0 && CHARMAP.Datas[j].Char != m_Symbol[cnt] ;j++){}
				if(CHARMAP.Datas[j].Char == 0)
					throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
				// Stores the value and also adds it to the running sum m used for the check value.
				m+= this.de[dedx++] = CHARMAP.Datas[j].Val;
			}
			if(CheckDigit)
				this.de[dedx++] = (byte)(m%'+');
			this.de[dedx] = (byte)'+';

			// An explicit MessageVal wins; otherwise the text is rebuilt from de, skipping the
			// start entry.
			if(MessageVal != "")
				m_Message = MessageVal;
			else
			{
				m_Message = "";
				// Indexing Datas by value yields the upper-case form, so input "ab" displays as
				// "AB". The check value and the padding are not shown.
				for(i = 0;i<symlen;i++)
					m_Message += (char)CHARMAP.Datas[this.de[i+1]].Char;
			}
		}
		/// <summary>
		/// Also writes back the resolved ModuleSize, LongModuleSize, quiet zones, MinHeight and
		/// MessageFont. It reads de's length, so it must run after OnCodeConv.
		/// </summary>
		protected override Size OnAdjustSize()
		{
			Size sz = new Size(0,0);
			int i;
			int j;
			int len = this.de.Length;
			// Wide-to-narrow ratio in tenths: 25 means a wide element is 2.5 narrow ones, unless
			// both widths were given.
			int ratio = 25;

			bool h = MinHeight != -1;
			bool useratio = ModuleSize > 0 && LongModuleSize > 0;
			if(useratio)
				ratio = LongModuleSize *10 / ModuleSize;
			// Estimated width in tenths of a narrow module: three wide and six narrow elements per
			// character, plus a one-module gap between characters. E.g. len 3 at ratio 25 gives
			// 225 + 180 + 20 = 425.
			j = (len * 30 *ratio /10) + (len * 60) + ((len-1)*10);
			// Adds 20 modules for the two default quiet zones, each ten modules wide, that are set
			// further down.
			if(LeftQuiet == -1)
				j += 200;

			if(LongModuleSize == -1)
				LongModuleSize = 0;
			if(MinHeight == -1)
				MinHeight = 5000;

			// The default narrow width depends on whether a clip width is set.
			if(ModuleSize == -1)
				ModuleSize = ( ClipSize.Width!=-1?191:250);

			if(DpiX != -1)
				DpiConv();

			int clipwidth = ClipSize.Width;
			// Explicit quiet zones come off the clip width before fitting; the default ones are
			// already counted in j.
			if(LeftQuiet != -1)
				clipwidth -= LeftQuiet + RightQuiet;
			if(clipwidth < 0)
				clipwidth = 0;

			// With a clip width, the module size is that width divided by the estimate. E.g. 6250
			// * 10 / 625 (425 plus quiet zones) = 100, which is then raised to ModuleSize.
			i = (ClipSize.Width!=-1?clipwidth * 10 / j:ModuleSize);
			if(i<ModuleSize) i = ModuleSize;

			if(!useratio && ClipSize.Width!=-1)
			{
				// Width, counted in narrow modules, of everything except the wide elements,
				// including 20 modules of quiet zone.
				j =  len * 6 * i + ( len - 1) * i + (20*i);
				// Leftover room is split over the three wide elements of each character; without
				// room, the wide width follows the ratio, rounded.
				j = (clipwidth > j) ? (ClipSize.Width - j)/(len * 3):(i * ratio+ 5)/10;
				// A wide/narrow ratio outside 2.5 to 3.0 falls back to the ratio-based width, e.g.
				// i 200 at ratio 25 gives (5000 + 5) / 10 = 500.
				if(j* 10 /i >30 || j*10/i<25)
					j = (i * ratio+ 5)/10;
			}
			else
				j = (i * ratio+ 5)/10;
			// An explicit LongModuleSize acts as a lower bound.
			if(j<LongModuleSize)
				j = LongModuleSize;
			ModuleSize = i;
			LongModuleSize = j;
			// Default quiet zones are ten narrow modules on each side.
			if(LeftQuiet == -1)
				LeftQuiet = RightQuiet = ModuleSize*10;

			if(this.MessageFont == null)
			{
				// Font height scales with the module: ModuleSize 250 gives 250 * 12 / 1000 = 3 mm,
				// or 12 pixels per module when a DPI is set.
				if(DpiX == -1)
					this.MessageFont = new Font("MS UI GOTHIC",ModuleSize*12/1000F,GraphicsUnit.Millimeter);
				else
					this.MessageFont = new Font("MS UI GOTHIC",ModuleSize * 12,GraphicsUnit.Pixel);
			}
			// Same layout as the estimate and the drawing loop: len characters of three wide and
			// six narrow elements, with len - 1 gaps.
			m_DataWidth = len*3*LongModuleSize + len*6*ModuleSize + (len-1)*ModuleSize;
			sz.Width = m_DataWidth + LeftQuiet + RightQuiet;

			// Vertical module size, rescaled for unequal DPI and kept at least 1. It also serves
			// as the gap above the message.
			m_yModule = ModuleSize;
			if(DpiX != -1)
				m_yModule = m_yModule * DpiY /DpiX;
			if(m_yModule < 1) m_yModule= 1;
			sz.Height = 0;
			// Without an explicit MinHeight, the height defaults to 15% of the width,
			// DPI-corrected, and is still raised to MinHeight.
			if(!h)
				sz.Height = DpiX != -1? sz.Width * DpiY *15 /100/DpiX: sz.Width * 15 /100;
			if(sz.Height < MinHeight)
				sz.Height = MinHeight;
			if(Message)
			{
				CheckWidth();
				// Room for the message line plus one vertical module of spacing; OnDrawImage
				// subtracts the same amount.
				sz.Height += this.GetFontSize().Height + m_yModule;
			}
			// A clip height can only enlarge the result.
			if(ClipSize.Width!=-1 && sz.Height<ClipSize.Height)
				sz.Height = ClipSize.Height;
			return sz;
		}
		/// <summary>
		/// Draws using the widths and quiet zone fixed by OnAdjustSize, within m_DrawSize's height.
		/// </summary>
		protected override void OnDrawImage()
		{
			int barheight = m_DrawSize.Height;
			int len = this.de.Length;
			if(Message)
			{
				barheight -= this.GetFontSize().Height + m_yModule;

				// When the message is shown, position Disable is treated as centred.
				DrawMessage(LeftQuiet,barheight,MessagePos==ValueType.MessagePos.Disable?GrapeCity.BarCode.ValueType.MessagePos.Center:MessagePos);
			}
			int pos = LeftQuiet;
			int i,ii;
			int ds;
			CODEMAP co;
			for(i = 0;i<len;i++)
			{
				co = CODEMAP.Datas[this.de[i]];
				// Even elements are bars; odd ones are spaces that only advance pos.
				for(ii = 0;ii<9;ii++)
				{
					ds= (co.Maps[ii]==1) ? LongModuleSize : ModuleSize;
					if(ii % 2 == 0)
						this.DrawBar(pos,0,pos+this.CalcBarRatio(ds),barheight);
					pos += ds;
				}
				// Inter-character gap of one narrow module, also added after the last character.
				pos += ModuleSize;
			}
		}
		/// <summary>
		/// With FixLength not -1, a longer symbol throws TooBigValue and a shorter one is padded on
		/// the right with spaces, e.g. "AB" at FixLength 4 becomes "AB  ".
		/// </summary>
		protected void AdjustSymbolLength()
		{
			if(FixLength != -1)
			{
				if(m_Symbol.Length > FixLength)
					throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);
				if(m_Symbol.Length < FixLength)
				{
					byte[] sym = new byte[FixLength];
					Array.Copy(m_Symbol,sym,m_Symbol.Length);
					for(int i = m_Symbol.Length;i<FixLength;i++)
						sym[i] = (byte)' ';
					m_Symbol = sym;
				}
			}
		}
	}

	//----------------------------------------------------------------
	//コードタイプ：　Code39Ex
	//シンボル　　： 任意のASCII
	//メッセージ　： 入力値
	//----------------------------------------------------------------
	internal class Code39Ex : Code39
	{
		/// <summary>
		/// Marks a table entry that expands to a single character.
		/// </summary>
		const char CH0 = '\0';
		/// <summary>
		/// Indexed by ASCII code 0 to 127. Each entry gives the one or two basic characters that
		/// encode that code, e.g. 'a' (97) becomes '+', 'A'.
		/// </summary>
		private struct CHARMAP
		{
			public CHARMAP(char ch1,char ch2)
			{
				Char1 = ch1;
				Char2 = ch2;
			}
			public char Char1;
			public char Char2;
			public static CHARMAP[] Datas = new CHARMAP[]{
				new CHARMAP('%','U'),new CHARMAP('$','A'),new CHARMAP('$','B'),new CHARMAP('$','C'),new CHARMAP('$','D'),new CHARMAP('$','E'),
				new CHARMAP('$','F'),new CHARMAP('$','G'),new CHARMAP('$','H'),new CHARMAP('$','I'),new CHARMAP('$','J'),new CHARMAP('$','K'),
				new CHARMAP('$','L'),new CHARMAP('$','M'),new CHARMAP('$','N'),new CHARMAP('$','O'),new CHARMAP('$','P'),new CHARMAP('$','Q'),
				new CHARMAP('$','R'),new CHARMAP('$','S'),new CHARMAP('$','T'),new CHARMAP('$','U'),new CHARMAP('$','V'),new CHARMAP('$','W'),
				new CHARMAP('$','X'),new CHARMAP('$','Y'),new CHARMAP('$','Z'),new CHARMAP('%','A'),new CHARMAP('%','B'),new CHARMAP('%','C'),
				new CHARMAP('%','D'),new CHARMAP('%','E'),new CHARMAP(' ',CH0),new CHARMAP('/','A'),new CHARMAP('/','B'),new CHARMAP('/','C'),
				new CHARMAP('/','D'),new CHARMAP('/','E'),new CHARMAP('/','F'),new CHARMAP('/','G'),new CHARMAP('/','H'),new CHARMAP('/','I'),
				new CHARMAP('/','J'),new CHARMAP('/','K'),new CHARMAP('/','L'),new CHARMAP('-',CH0),new CHARMAP('.',CH0),new CHARMAP('/','O'),
				new CHARMAP('0',CH0),new CHARMAP('1',CH0),new CHARMAP('2',CH0),new CHARMAP('3',CH0),new CHARMAP('4',CH0),new CHARMAP('5',CH0),
				new CHARMAP('6',CH0),new CHARMAP('7',CH0),new CHARMAP('8',CH0),new CHARMAP('9',CH0),new CHARMAP('/','Z'),new CHARMAP('%','F'),
				new CHARMAP('%','G'),new CHARMAP('%','H'),new CHARMAP('%','I'),new CHARMAP('%','J'),new CHARMAP('%','V'),new CHARMAP('A',CH0),
				new CHARMAP('B',CH0),new CHARMAP('C',CH0),new CHARMAP('D',CH0),new CHARMAP('E',CH0),new CHARMAP('F',CH0),new CHARMAP('G',CH0),
				new CHARMAP('H',CH0),new CHARMAP('I',CH0),new CHARMAP('J',CH0),new CHARMAP('K',CH0),new CHARMAP('L',CH0),new CHARMAP('M',CH0),
				new CHARMAP('N',CH0),new CHARMAP('O',CH0),new CHARMAP('P',CH0),new CHARMAP('Q',CH0),new CHARMAP('R',CH0),new CHARMAP('S',CH0),
				new CHARMAP('T',CH0),new CHARMAP('U',CH0),new CHARMAP('V',CH0),new CHARMAP('W',CH0),new CHARMAP('X',CH0),new CHARMAP('Y',CH0),
				new CHARMAP('Z',CH0),new CHARMAP('%','K'),new CHARMAP('%','L'),new CHARMAP('%','M'),new CHARMAP('%','N'),new CHARMAP('%','O'),
				new CHARMAP('%','W'),new CHARMAP('+','A'),new CHARMAP('+','B'),new CHARMAP('+','C'),new CHARMAP('+','D'),new CHARMAP('+','E'),
				new CHARMAP('+','F'),new CHARMAP('+','G'),new CHARMAP('+','H'),new CHARMAP('+','I'),new CHARMAP('+','J'),new CHARMAP('+','K'),
				new CHARMAP('+','L'),new CHARMAP('+','M'),new CHARMAP('+','N'),new CHARMAP('+','O'),new CHARMAP('+','P'),new CHARMAP('+','Q'),
				new CHARMAP('+','R'),new CHARMAP('+','S'),new CHARMAP('+','T'),new CHARMAP('+','U'),new CHARMAP('+','V'),new CHARMAP('+','W'),
				new CHARMAP('+','X'),new CHARMAP('+','Y'),new CHARMAP('+','Z'),new CHARMAP('%','P'),new CHARMAP('%','Q'),new CHARMAP('%','R'),
				new CHARMAP('%','S'),new CHARMAP('%','T')
			};
		}
		/// <summary>
		/// Expands the input to basic characters, then runs the Code39 conversion on the result.
		/// </summary>
		protected override void OnCodeConv()
		{
			if(m_Symbol == null || m_Symbol.Length == 0)
				throw new BarCodeException(BarCodeException.EnumErrorCode.NotHaveValue);
			// Padding is applied to the raw input here, so FixLength counts input characters, not
			// expanded ones.
			AdjustSymbolLength();
			int fixlen = FixLength;
			string msgval = MessageVal;

			string strMessage = "";
			// Each byte expands to at most two, so twice the length always suffices; only dx bytes
			// are kept.
			byte[] _symbol = new byte[m_Symbol.Length*2];
			int i;
			int dx = 0;
			for(i = 0;i<m_Symbol.Length;i++)
			{
				byte chr = m_Symbol[i];
				if(chr >= 128)
					throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
				_symbol[dx++] = (byte)CHARMAP.Datas[chr].Char1;
				if(CHARMAP.Datas[chr].Char2 != CH0)
					_symbol[dx++] = (byte)CHARMAP.Datas[chr].Char2;
				// Only printable ASCII goes into the displayed text; control characters and code
				// 127 are encoded but not shown.
				if(chr >= 32 && chr < 127)
					strMessage += (char)chr;
			}
			m_Symbol = new byte[dx];
			Array.Copy(_symbol,m_Symbol,dx);
			// Shows the original text rather than the expanded pairs, unless the caller gave a
			// message.
			if(Message && MessageVal == "")
				MessageVal = strMessage;
			// Turns fixed length off so the base neither pads nor rejects the expanded symbol.
			FixLength = -1;
			try
			{
				base.OnCodeConv();
			}
			finally
			{
				// Restores the caller's FixLength and MessageVal even when the conversion throws,
				// since both were overwritten for the base call.
				FixLength = fixlen;
				MessageVal = msgval;
			}
		}
	}
}
