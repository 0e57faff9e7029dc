/*
 * Specializes the shared QR encoder for QR Code Model 2, covering versions 1 through 40. A static
 * table gives, for each version, a version-pattern value, a total codeword count, four ErrorInfo
 * entries and the alignment-pattern centre coordinates. The constructor hands that table to the
 * inherited m_VersionInfoDatas field, and the later steps read the chosen version's entry through
 * m_VersionInfo. MakeCode lets the base class write the data bits into m_Code and then closes the
 * data stream with a terminator and pad bytes. SetBaseBits draws the fixed function patterns into
 * Base and marks every module they occupy in invalid, keeping them out of the data area.
 */
using System;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// Model2 QR Code
	/// </summary>
	internal class QRCodeMode2  : QRCode 
	{

		
		//-----------------------------------------
		//	Constant
		//-----------------------------------------



		/// <summary>
		///		バージョン別のデータ定義。
		/// </summary>

		private static VersionInfo[] VersionInfo_Datas = 
			new VersionInfo[]
		{
			//---------- Version 1 ----------\\			
			new VersionInfo(	0,	26, new VersionInfo.ErrorInfo(1, 26,  19), 
								     new VersionInfo.ErrorInfo(1, 26,  16),
								     new VersionInfo.ErrorInfo(1, 26,  13),
								     new VersionInfo.ErrorInfo(1, 26,   9),
								new byte[]{}),

			//---------- Version 2 ----------\\			
			new VersionInfo(	0,	44, new VersionInfo.ErrorInfo(1, 44,  34), 
								     new VersionInfo.ErrorInfo(1, 44,  28),
								     new VersionInfo.ErrorInfo(1, 44,  22),
								     new VersionInfo.ErrorInfo(1, 44,  16),
								new byte[]{6, 18}),

			//---------- Version 3 ----------\\			
			new VersionInfo(	0,	70, new VersionInfo.ErrorInfo(1, 70,  55), 
								     new VersionInfo.ErrorInfo(1, 70,  44),
								     new VersionInfo.ErrorInfo(2, 35,  17),
								     new VersionInfo.ErrorInfo(2, 35,  13),
								new byte[]{6, 22}),

			//---------- Version 4 ----------\\			
			new VersionInfo(	0,	100, new VersionInfo.ErrorInfo(1, 100,  80), 
									    new VersionInfo.ErrorInfo(2,  50,  32),
									    new VersionInfo.ErrorInfo(2,  50,  24),
									    new VersionInfo.ErrorInfo(4,  25,   9),
							    new byte[]{6, 26}),

			//---------- Version 5 ----------\\			
			new VersionInfo(	0,	134, new VersionInfo.ErrorInfo(1, 134, 108), 
									    new VersionInfo.ErrorInfo(2,  67,  43),
									    new VersionInfo.ErrorInfo(2,  33,  15,  2),
									    new VersionInfo.ErrorInfo(2,  33,  11,  2),
								new byte[]{6, 30}),

			//---------- Version 6 ----------\\			
			new VersionInfo(	0,	172, new VersionInfo.ErrorInfo(2,  86,  68), 
								     new VersionInfo.ErrorInfo(4,  43,  27),
								     new VersionInfo.ErrorInfo(4,  43,  19),
								     new VersionInfo.ErrorInfo(4,  43,  15),
								new byte[]{6, 34}),

			//---------- Version 7 ----------\\			
			new VersionInfo(31892,	196, new VersionInfo.ErrorInfo(2,  98,  78), 
									     new VersionInfo.ErrorInfo(4,  49,  31),
									     new VersionInfo.ErrorInfo(2,  32,  14,  4),
									     new VersionInfo.ErrorInfo(4,  39,  13,  1),
								new byte[]{6, 22, 38}),

			//---------- Version 8 ----------\\			
			new VersionInfo(34236,	242, new VersionInfo.ErrorInfo(2, 121,  97), 
									     new VersionInfo.ErrorInfo(2,  60,  38,  2),
									     new VersionInfo.ErrorInfo(4,  40,  18,  2),
									     new VersionInfo.ErrorInfo(4,  40,  14,  2),
								new byte[]{6, 24, 42}),

			//---------- Version 9 ----------\\			
			new VersionInfo(39577,	292, new VersionInfo.ErrorInfo(2, 146, 116), 
									     new VersionInfo.ErrorInfo(3,  58,  36,  2),
									     new VersionInfo.ErrorInfo(4,  36,  16,  4),
									     new VersionInfo.ErrorInfo(4,  36,  12,  4),
								new byte[]{6, 26, 46}),

			//---------- Version 10 ----------\\			
			new VersionInfo(42195,	346, new VersionInfo.ErrorInfo(2,  86,  68,  2), 
								     new VersionInfo.ErrorInfo(4,  69,  43,  1),
								     new VersionInfo.ErrorInfo(6,  43,  19,  2),
								     new VersionInfo.ErrorInfo(6,  43,  15,  2),
								new byte[]{6, 28, 50}),

			//---------- Version 11 ----------\\			
			new VersionInfo(48118,	404, new VersionInfo.ErrorInfo(4, 101,  81), 
									     new VersionInfo.ErrorInfo(1,  80,  50,  4),
									     new VersionInfo.ErrorInfo(4,  50,  22,  4),
									     new VersionInfo.ErrorInfo(3,  36,  12,  8),
								new byte[]{6, 30, 54}),

			//---------- Version 12 ----------\\			
			new VersionInfo(51042,	466, new VersionInfo.ErrorInfo(2, 116,  92,  2), 
									     new VersionInfo.ErrorInfo(6,  58,  36,  2),
									     new VersionInfo.ErrorInfo(4,  46,  20,  6),
									     new VersionInfo.ErrorInfo(7,  42,  14,  4),
								new byte[]{6, 32, 58}),

			//---------- Version 13 ----------\\			
			new VersionInfo(55367,	532, new VersionInfo.ErrorInfo(4, 133, 107), 
									     new VersionInfo.ErrorInfo(8,  59,  37,  1),
									     new VersionInfo.ErrorInfo(8,  44,  20,  4),
									     new VersionInfo.ErrorInfo(12, 33,  11,  4),
								new byte[]{6, 34, 62}),

			//---------- Version 14 ----------\\			
			new VersionInfo(58893,	581, new VersionInfo.ErrorInfo(3, 145, 115,  1), 
									     new VersionInfo.ErrorInfo(4,  64,  40,  5),
									     new VersionInfo.ErrorInfo(11, 36,  16,  5),
									     new VersionInfo.ErrorInfo(11, 36,  12,  5),
								new byte[]{6, 26, 46, 66}),

			//---------- Version 15 ----------\\			
			new VersionInfo(63784,	655, new VersionInfo.ErrorInfo(5, 109,  87,  1), 
									     new VersionInfo.ErrorInfo(5,  65,  41,  5),
									     new VersionInfo.ErrorInfo(5,  54,  24,  7),
									     new VersionInfo.ErrorInfo(11, 36,  12,  7),
								new byte[]{6, 26, 48, 70}),

			//---------- Version 16 ----------\\			
			new VersionInfo(68472,	733, new VersionInfo.ErrorInfo(5, 122,  98,  1), 
									     new VersionInfo.ErrorInfo(7,  73,  45,  3),
									     new VersionInfo.ErrorInfo(15, 43,  19,  2),
									     new VersionInfo.ErrorInfo(3,  45,  15, 13),
								new byte[]{6, 26, 50, 74}),

			//---------- Version 17 ----------\\			
			new VersionInfo(70749,	815, new VersionInfo.ErrorInfo(1, 135, 107,  5), 
									     new VersionInfo.ErrorInfo(10, 74,  46,  1),
									     new VersionInfo.ErrorInfo(1,  50,  22, 15),
									     new VersionInfo.ErrorInfo(2,  42,  14, 17),
								new byte[]{6, 30, 54, 78}),

			//---------- Version 18 ----------\\			
			new VersionInfo(76311,	901, new VersionInfo.ErrorInfo(5, 150, 120,  1), 
									     new VersionInfo.ErrorInfo(9,  69,  43,  4),
									     new VersionInfo.ErrorInfo(17, 50,  22,  1),
									     new VersionInfo.ErrorInfo(2,  42,  14, 19),
								new byte[]{6, 30, 56, 82}),

			//---------- Version 19 ----------\\			
			new VersionInfo(79154,	991, new VersionInfo.ErrorInfo(3, 141, 113,  4), 
									     new VersionInfo.ErrorInfo(3,  70,  44, 11),
									     new VersionInfo.ErrorInfo(17, 47,  21,  4),
									     new VersionInfo.ErrorInfo(9,  39,  13, 16),
								new byte[]{6, 30, 58, 86}),

			//---------- Version 20 ----------\\			
			new VersionInfo(84390,  1085, new VersionInfo.ErrorInfo(3, 135, 107,  5), 
									     new VersionInfo.ErrorInfo(3,  67,  41, 13),
									     new VersionInfo.ErrorInfo(15, 54,  24,  5),
									     new VersionInfo.ErrorInfo(15, 43,  15, 10),
								new byte[]{6, 34, 62, 90}),

			//---------- Version 21 ----------\\			
			new VersionInfo(87683,  1156, new VersionInfo.ErrorInfo(4, 144, 116,  4), 
									     new VersionInfo.ErrorInfo(17, 68,  42),
									     new VersionInfo.ErrorInfo(17, 50,  22,  6),
									     new VersionInfo.ErrorInfo(19, 46,  16,  6),
								new byte[]{6, 28, 50, 72, 94}),

			//---------- Version 22 ----------\\			
			new VersionInfo(92361,  1258, new VersionInfo.ErrorInfo(2, 139, 111,  7), 
									     new VersionInfo.ErrorInfo(17, 74,  46),
									     new VersionInfo.ErrorInfo(7,  54,  24, 16),
									     new VersionInfo.ErrorInfo(34, 37,  13),
								new byte[]{6, 26, 50, 74, 98}),

			//---------- Version 23 ----------\\			
			new VersionInfo(96236,  1364, new VersionInfo.ErrorInfo(4, 151, 121,  5), 
									     new VersionInfo.ErrorInfo(4,  75,  47, 14),
									     new VersionInfo.ErrorInfo(11, 54,  24, 14),
									     new VersionInfo.ErrorInfo(16, 45,  15, 14),
								new byte[]{6, 30, 54, 78, 102}),

			//---------- Version 24 ----------\\			
			new VersionInfo(102084, 1474, new VersionInfo.ErrorInfo(6, 147, 117,  4), 
									     new VersionInfo.ErrorInfo(6,  73,  45, 14),
									     new VersionInfo.ErrorInfo(11, 54,  24, 16),
									     new VersionInfo.ErrorInfo(30, 46,  16,  2),
								new byte[]{6, 28, 54, 80, 106}),

			//---------- Version 25 ----------\\			
			new VersionInfo(102881, 1588, new VersionInfo.ErrorInfo(8, 132, 106,  4), 
									     new VersionInfo.ErrorInfo(8,  75,  47, 13),
									     new VersionInfo.ErrorInfo(7,  54,  24, 22),
									     new VersionInfo.ErrorInfo(22, 45,  15, 13),
								new byte[]{6, 32, 58, 84, 110}),

			//---------- Version 26 ----------\\			
			new VersionInfo(110507, 1706, new VersionInfo.ErrorInfo(10, 142, 114,  2), 
									     new VersionInfo.ErrorInfo(19, 74,  46,  4),
									     new VersionInfo.ErrorInfo(28, 50,  22,  6),
									     new VersionInfo.ErrorInfo(33, 46,  16,  4),
								new byte[]{6, 30, 58, 86, 114}),

			//---------- Version 27 ----------\\			
			new VersionInfo(110734, 1828, new VersionInfo.ErrorInfo(8, 152, 122,  4), 
									     new VersionInfo.ErrorInfo(22, 73,  45,  3),
									     new VersionInfo.ErrorInfo(8,  53,  23, 26),
									     new VersionInfo.ErrorInfo(12, 45,  15, 28),
								new byte[]{6, 34, 62, 90, 118}),

			//---------- Version 28 ----------\\			
			new VersionInfo(117786, 1921, new VersionInfo.ErrorInfo(3, 147, 117, 10), 
									     new VersionInfo.ErrorInfo(3,  73,  45, 23),
									     new VersionInfo.ErrorInfo(4,  54,  24, 31),
									     new VersionInfo.ErrorInfo(11, 45,  15, 31),
								new byte[]{6, 26, 50, 74, 98, 122}),

			//---------- Version 29 ----------\\			
			new VersionInfo(119615, 2051, new VersionInfo.ErrorInfo(7, 146, 116,  7), 
									     new VersionInfo.ErrorInfo(21, 73,  45,  7),
									     new VersionInfo.ErrorInfo(1,  53,  23, 37),
									     new VersionInfo.ErrorInfo(19, 45,  15, 26),
								new byte[]{6, 30, 54, 78, 102, 126}),

			//---------- Version 30 ----------\\			
			new VersionInfo(126325, 2185, new VersionInfo.ErrorInfo(5, 145, 115, 10), 
									     new VersionInfo.ErrorInfo(19, 75,  47, 10),
									     new VersionInfo.ErrorInfo(15, 54,  24, 25),
									     new VersionInfo.ErrorInfo(23, 45,  15, 25),
								new byte[]{6, 26, 52, 78, 104, 130}),

			//---------- Version 31 ----------\\			
			new VersionInfo(127568, 2323, new VersionInfo.ErrorInfo(13, 145, 115,  3), 
									     new VersionInfo.ErrorInfo(2,  74,  46, 29),
									     new VersionInfo.ErrorInfo(42, 54,  24,  1),
									     new VersionInfo.ErrorInfo(23, 45,  15, 28),
								new byte[]{6, 30, 56, 82, 108, 134}),

			//---------- Version 32 ----------\\			
			new VersionInfo(133589, 2465, new VersionInfo.ErrorInfo(17, 145, 115 ), 
									     new VersionInfo.ErrorInfo(10,  74,  46, 23),
									     new VersionInfo.ErrorInfo(10,  54,  24, 35),
									     new VersionInfo.ErrorInfo(19,  45,  15, 35),
								new byte[]{6, 34, 60, 86, 112, 138}),

			//---------- Version 33 ----------\\			
			new VersionInfo(136944, 2611, new VersionInfo.ErrorInfo(17, 145, 115,  1), 
									     new VersionInfo.ErrorInfo(14,  74,  46, 21),
									     new VersionInfo.ErrorInfo(29,  54,  24, 19),
									     new VersionInfo.ErrorInfo(11,  45,  15, 46),
								new byte[]{6, 30, 58, 86, 114, 142}),

			//---------- Version 34 ----------\\			
			new VersionInfo(141498, 2761, new VersionInfo.ErrorInfo(13, 145, 115,  6), 
									     new VersionInfo.ErrorInfo(14,  74,  46, 23),
									     new VersionInfo.ErrorInfo(44,  54,  24,  7),
									     new VersionInfo.ErrorInfo(59,  46,  16,  1),
								new byte[]{6, 34, 62, 90, 118, 146}),

			//---------- Version 35 ----------\\			
			new VersionInfo(145311, 2876, new VersionInfo.ErrorInfo(12, 151, 121,  7), 
									     new VersionInfo.ErrorInfo(12,  75,  47, 26),
									     new VersionInfo.ErrorInfo(39,  54,  24, 14),
									     new VersionInfo.ErrorInfo(22,  45,  15, 41),
								new byte[]{6, 30, 54, 78, 102, 126, 150}),

			//---------- Version 36 ----------\\			
			new VersionInfo(150283, 3034, new VersionInfo.ErrorInfo(6, 151, 121, 14), 
									     new VersionInfo.ErrorInfo(6,  75,  47, 34),
									     new VersionInfo.ErrorInfo(46,  54,  24, 10),
									     new VersionInfo.ErrorInfo(2,  45,  15, 64),
								new byte[]{6, 24, 50, 76, 102, 128, 154}),

			//---------- Version 37 ----------\\			
			new VersionInfo(152622, 3196, new VersionInfo.ErrorInfo(17, 152, 122,  4), 
									     new VersionInfo.ErrorInfo(29,  74,  46, 14),
									     new VersionInfo.ErrorInfo(49,  54,  24, 10),
									     new VersionInfo.ErrorInfo(24,  45,  15, 46),
								new byte[]{6, 28, 54, 80, 106, 132, 158}),

			//---------- Version 38 ----------\\			
			new VersionInfo(158308, 3362, new VersionInfo.ErrorInfo(4, 152, 122, 18), 
									     new VersionInfo.ErrorInfo(13,  74,  46, 32),
									     new VersionInfo.ErrorInfo(48,  54,  24, 14),
									     new VersionInfo.ErrorInfo(42,  45,  15, 32),
								new byte[]{6, 32, 58, 84, 110, 136, 162}),

			//---------- Version 39 ----------\\			
			new VersionInfo(161089, 3532, new VersionInfo.ErrorInfo(20, 147, 117,  4), 
									     new VersionInfo.ErrorInfo(40,  75,  47,  7),
									     new VersionInfo.ErrorInfo(43,  54,  24, 22),
									     new VersionInfo.ErrorInfo(10,  45,  15, 67),
								new byte[]{6, 26, 54, 82, 110, 138, 166}),

			//---------- Version 40 ----------\\			
			new VersionInfo(167017, 3706, new VersionInfo.ErrorInfo(19, 148, 118,  6), 
									     new VersionInfo.ErrorInfo(18,  75,  47, 31),
									     new VersionInfo.ErrorInfo(34,  54,  24, 34),
									     new VersionInfo.ErrorInfo(20,  45,  15, 61),
								new byte[]{6, 30, 58, 86, 114, 142, 170}),
		};

		//-----------------------------------------
		//	Constractor
		//-----------------------------------------
		/// <summary>
		/// Constructor.
		/// </summary>
		public QRCodeMode2() : base()
		{
			// The table lists versions 1 to 40 in order, so its 40 entries match the limit
			// GetMaxVersion reports. It is a static array, and every instance shares that one
			// array.
			m_VersionInfoDatas = VersionInfo_Datas;
			// Stores this variant's format mask in the inherited field so the base class has it
			// when it builds the format bits.
			m_FormatMask = 0x5412;
		}

		//-----------------------------------------
		//	Property
		//-----------------------------------------
		#region GetMaxVersion .Method
		/// <summary>
		/// Gets the maximum version.
		/// </summary>
		/// <returns>The maximum version.</returns>
		protected override int GetMaxVersion()
		{
			// Must stay equal to the number of entries in VersionInfo_Datas, because each version
			// up to this value needs a row there.
			return 40;
		}
		#endregion


		#region MakeCode .Method
		/// <summary>
		/// Makes the code.
		/// </summary>
		protected override void MakeCode()
		{
			// Must run first: the terminator and padding below depend on the bits it has written
			// to m_Code and on the PutBitsCount it leaves behind. The code here also needs
			// m_VersionInfo and ErrorLevel to be set already, because they pick the capacity
			// entry.
			base.MakeCode();


			//---------- １つのデータ数 ----------\\
			VersionInfo.ErrorInfo NumData = m_VersionInfo.Errors[(int)ErrorLevel];


			//---------- 終端パターンをセット(4ビット余ってるなら) ----------\\
			if ( base.PutBitsCount+4  <  NumData.DataCount * 8 )  PutBits(0, 4);	//終端パターン


			//---------- 埋め草コード語で埋める ----------\\
			int size = base.PutBitsCount / 8;
			// Rounds the bit count up to whole bytes, so a partly filled last byte counts as used.
			// Example: 100 data bits in version 1 with DataCount 19 gives 104 < 152, so four zero
			// terminator bits are added. That makes 104 bits, which is exactly 13 bytes and leaves
			// dataount at 13.
			int dataount = base.PutBitsCount % 8 == 0	? size
														: size + 1;
			// Despite its name, this is the number of pad bytes still needed to fill the data
			// part. It equals the total codewords minus the error-correction codewords minus the
			// bytes already used. Example: with AllCount 26, dataount 13 and an EccCount of 7, six
			// pad bytes follow.
			int errorcount = m_VersionInfo.AllCount - NumData.EccCount - dataount;
			if (errorcount < 0)
			{
				// A negative count means the encoded data is larger than the data capacity of the
				// chosen version and level, so encoding stops instead of writing past that
				// capacity.
				throw new BarCodeException(GrapeCity.BarCode.BarCodeException.EnumErrorCode.TooBigValue);
			}
			// Does nothing when the data exactly fills the capacity. Writing starts at the first
			// byte after the used bytes, so any partly filled last byte is left as it is.
			for (int i = 0; i < errorcount; i++)
			{
				// Pad bytes alternate and always start with 0xEC. Six pad bytes therefore come out
				// as EC 11 EC 11 EC 11.
				m_Code[dataount++] = (byte)( i % 2 == 0 ? 0xEC   //2#11101100
														: 0x11); //2#00010001
			}

		}
		#endregion

		#region SetBaseBits .Method
		/// <summary>
		/// Sets the base bits.
		/// </summary>
		/// <param name="ModuleCount">The module count.</param>
		/// <param name="Base">The base.</param>
		/// <param name="invalid">The invalid.</param>
		protected override void SetBaseBits(int ModuleCount,  byte[,] Base, byte[,] invalid)
		{
			// Declared once because both the timing-pattern loop and the inner alignment loop use
			// it as their counter.
			int i;

			//-------------------------------------------
			//	位置決め形状
			//-------------------------------------------
			SetPosMark(Base, 0, 0);
			// The three SetPosMark calls put 7x7 position marks at the top-left, bottom-left and
			// top-right corners. The corner is chosen by ModuleCount - 7, which is the last seven
			// modules along one axis. Judging by the rectangles reserved further down, the first
			// index runs horizontally.
			SetPosMark(Base, 0, ModuleCount - 7);
			// Takes the remaining corner, so the fourth corner stays free for data.
			SetPosMark(Base, ModuleCount - 7, 0);


			// Sets one module permanently dark beside the lower-left position mark. The cell lies
			// inside the 9x8 rectangle reserved at (0, ModuleCount - 8), so data placement never
			// overwrites it.
			Base[8, ModuleCount - 8] = 0x01;


			//---------- タイミングパターン ----------\\
			for (i = 8; i < ModuleCount-8; i+=2)
			{
				Base[    i,     6] = Base[    6,     i] = 0x01;
			}

	
			//---------- アライメント位置決め形状をセット ----------\\
			int[] Alignments = m_VersionInfo.Alignments;
			// The centres come from the version's table row. Version 1 has an empty list, so
			// neither loop runs and no alignment marks are drawn.
			for (int j = 0; j < Alignments.Length; j++)
			{
				// Every pair of centres is a candidate. The three skipped pairs are (first,
				// first), (last, first) and (first, last), which would overlap the position marks.
				// Version 2 with {6, 18} leaves only (18, 18), and version 7 with three centres
				// leaves 9 - 3 = 6 marks.
				for (i = 0; i < Alignments.Length; i++)
				{
					//((行が 0 かつ 列が 0 または最後の列)または(列が 0 かつ 最後の行))のときは飛ばす
					if ( !( (j==0) && (i==0 || i==Alignments.Length-1) )
						 && !( (i==0) && (j==Alignments.Length-1) )  )
					{
						// Subtracting 2 turns a centre into the top-left corner of the 5x5 mark.
						// Centre 18 gives a mark covering 16 to 20.
						SetAlignmentMark(Base, Alignments[i]-2, Alignments[j]-2);
						// Reserves the same 5x5 block so data bits are not placed over the
						// alignment mark.
						SetRect(invalid, Alignments[i] - 2, Alignments[j] - 2, 5, 5, 1);
					}
				}
			}


			//---------- 無効部分 ----------\\
			SetRect(invalid, 0, 0, 9, 9, 1);										//左上
			// Reserves 9 columns by 8 rows at the bottom-left: the position mark, its separator
			// and the strip beside it in column 8, which also holds the dark module.
			SetRect(invalid, 0, ModuleCount - 8, 9, 8, 1);							//左下
			// The mirror of the bottom-left area: 8 columns by 9 rows at the top-right, including
			// the strip below it in row 8.
			SetRect(invalid, ModuleCount - 8, 0, 8, 9, 1);							//右上

			// Reserves the horizontal timing line between the position marks, with width
			// ModuleCount - 16. For ModuleCount 21 that is five cells, from 8 to 12.
			SetRect(invalid, 8, 6, ModuleCount - 16, 1, 1);							//タイミングパターン用地面
			// The matching vertical timing line in column 6, with the same length.
			SetRect(invalid, 6, 8, 1, ModuleCount - 16, 1);							//タイミングパターン用天井

			// In the table, versions 1 to 6 have a VersionData of 0 and versions 7 and up have
			// nonzero values. Only those larger symbols give up room for version-pattern blocks.
			if (m_VersionInfo.VersionData != 0)
			{
				// Reserves a 3-wide by 6-tall block just left of the top-right position mark,
				// starting 11 modules from the far edge.
				SetRect(invalid, ModuleCount - 11, 0, 3, 6, 1);						//バージョンパターン用(右上)
				// The transposed block, 6 wide by 3 tall, just above the bottom-left position
				// mark.
				SetRect(invalid, 0, ModuleCount - 11, 6, 3, 1);						//バージョンパターン用(左下)
			}

		}
		#endregion

	}
}
