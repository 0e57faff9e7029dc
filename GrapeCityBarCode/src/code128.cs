/*
 * Turns the input bytes into CODE 128 code values, then sizes and draws the symbol from them.
 * OnCodeConv scans m_Symbol in runs and picks code set A, B or C for each run. Before each run's
 * data values it writes a start, switch or shift value, then adds the weighted check value and
 * stores the result in m_Data. It also builds the text shown under the bars. OnAdjustSize and
 * OnDrawImage both read m_Data, so OnCodeConv must run first. OnDrawImage looks up each value in
 * CODEMAP.Datas and draws three bars per value, then a fixed stop pattern.
 */
namespace GrapeCity.BarCode
{
	using System;
	using System.Drawing;

	/// <summary>
	/// CODE 128
	/// CODE128バーコードを作成します。
	/// </summary>
	internal class Code128 : BarCodeBase
	{
		/// <summary>
		/// OnDrawImage reads each entry as six alternating bar and space widths and draws element n
		/// as Maps[n] + 1 modules, so a stored 0 means one module wide.
		/// </summary>
		private struct CODEMAP
		{
			public byte[] Maps;

			public CODEMAP( byte b1, byte b2, byte b3, byte b4, byte b5, byte b6 )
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
			/// Indexed directly by each value in m_Data, which includes the start value and the
			/// check value.
			/// </summary>
			public static CODEMAP[] Datas = new CODEMAP[]
				{
					new CODEMAP( 1, 0, 1, 1, 1, 1 ),
					new CODEMAP( 1, 1, 1, 0, 1, 1 ),
					new CODEMAP( 1, 1, 1, 1, 1, 0 ),
					new CODEMAP( 0, 1, 0, 1, 1, 2 ),
					new CODEMAP( 0, 1, 0, 2, 1, 1 ),
					new CODEMAP( 0, 2, 0, 1, 1, 1 ),
					new CODEMAP( 0, 1, 1, 1, 0, 2 ),
					new CODEMAP( 0, 1, 1, 2, 0, 1 ),
					new CODEMAP( 0, 2, 1, 1, 0, 1 ),
					new CODEMAP( 1, 1, 0, 1, 0, 2 ),
					new CODEMAP( 1, 1, 0, 2, 0, 1 ),
					new CODEMAP( 1, 2, 0, 1, 0, 1 ),
					new CODEMAP( 0, 0, 1, 1, 2, 1 ),
					new CODEMAP( 0, 1, 1, 0, 2, 1 ),
					new CODEMAP( 0, 1, 1, 1, 2, 0 ),
					new CODEMAP( 0, 0, 2, 1, 1, 1 ),
					new CODEMAP( 0, 1, 2, 0, 1, 1 ),
					new CODEMAP( 0, 1, 2, 1, 1, 0 ),
					new CODEMAP( 1, 1, 2, 1, 0, 0 ),
					new CODEMAP( 1, 1, 0, 0, 2, 1 ),
					new CODEMAP( 1, 1, 0, 1, 2, 0 ),
					new CODEMAP( 1, 0, 2, 1, 0, 1 ),
					new CODEMAP( 1, 1, 2, 0, 0, 1 ),
					new CODEMAP( 2, 0, 1, 0, 2, 0 ),
					new CODEMAP( 2, 0, 0, 1, 1, 1 ),
					new CODEMAP( 2, 1, 0, 0, 1, 1 ),
					new CODEMAP( 2, 1, 0, 1, 1, 0 ),
					new CODEMAP( 2, 0, 1, 1, 0, 1 ),
					new CODEMAP( 2, 1, 1, 0, 0, 1 ),
					new CODEMAP( 2, 1, 1, 1, 0, 0 ),
					new CODEMAP( 1, 0, 1, 0, 1, 2 ),
					new CODEMAP( 1, 0, 1, 2, 1, 0 ),
					new CODEMAP( 1, 2, 1, 0, 1, 0 ),
					new CODEMAP( 0, 0, 0, 2, 1, 2 ),
					new CODEMAP( 0, 2, 0, 0, 1, 2 ),
					new CODEMAP( 0, 2, 0, 2, 1, 0 ),
					new CODEMAP( 0, 0, 1, 2, 0, 2 ),
					new CODEMAP( 0, 2, 1, 0, 0, 2 ),
					new CODEMAP( 0, 2, 1, 2, 0, 0 ),
					new CODEMAP( 1, 0, 0, 2, 0, 2 ),
					new CODEMAP( 1, 2, 0, 0, 0, 2 ),
					new CODEMAP( 1, 2, 0, 2, 0, 0 ),
					new CODEMAP( 0, 0, 1, 0, 2, 2 ),
					new CODEMAP( 0, 0, 1, 2, 2, 0 ),
					new CODEMAP( 0, 2, 1, 0, 2, 0 ),
					new CODEMAP( 0, 0, 2, 0, 1, 2 ),
					new CODEMAP( 0, 0, 2, 2, 1, 0 ),
					new CODEMAP( 0, 2, 2, 0, 1, 0 ),
					new CODEMAP( 2, 0, 2, 0, 1, 0 ),
					new CODEMAP( 1, 0, 0, 2, 2, 0 ),
					new CODEMAP( 1, 2, 0, 0, 2, 0 ),
					new CODEMAP( 1, 0, 2, 0, 0, 2 ),
					new CODEMAP( 1, 0, 2, 2, 0, 0 ),
					new CODEMAP( 1, 0, 2, 0, 2, 0 ),
					new CODEMAP( 2, 0, 0, 0, 1, 2 ),
					new CODEMAP( 2, 0, 0, 2, 1, 0 ),
					new CODEMAP( 2, 2, 0, 0, 1, 0 ),
					new CODEMAP( 2, 0, 1, 0, 0, 2 ),
					new CODEMAP( 2, 0, 1, 2, 0, 0 ),
					new CODEMAP( 2, 2, 1, 0, 0, 0 ),
					new CODEMAP( 2, 0, 3, 0, 0, 0 ),
					new CODEMAP( 1, 1, 0, 3, 0, 0 ),
					new CODEMAP( 3, 2, 0, 0, 0, 0 ),
					new CODEMAP( 0, 0, 0, 1, 1, 3 ),
					new CODEMAP( 0, 0, 0, 3, 1, 1 ),
					new CODEMAP( 0, 1, 0, 0, 1, 3 ),
					new CODEMAP( 0, 1, 0, 3, 1, 0 ),
					new CODEMAP( 0, 3, 0, 0, 1, 1 ),
					new CODEMAP( 0, 3, 0, 1, 1, 0 ),
					new CODEMAP( 0, 0, 1, 1, 0, 3 ),
					new CODEMAP( 0, 0, 1, 3, 0, 1 ),
					new CODEMAP( 0, 1, 1, 0, 0, 3 ),
					new CODEMAP( 0, 1, 1, 3, 0, 0 ),
					new CODEMAP( 0, 3, 1, 0, 0, 1 ),
					new CODEMAP( 0, 3, 1, 1, 0, 0 ),
					new CODEMAP( 1, 3, 0, 1, 0, 0 ),
					new CODEMAP( 1, 1, 0, 0, 0, 3 ),
					new CODEMAP( 3, 0, 2, 0, 0, 0 ),
					new CODEMAP( 1, 3, 0, 0, 0, 1 ),
					new CODEMAP( 0, 2, 3, 0, 0, 0 ),
					new CODEMAP( 0, 0, 0, 1, 3, 1 ),
					new CODEMAP( 0, 1, 0, 0, 3, 1 ),
					new CODEMAP( 0, 1, 0, 1, 3, 0 ),
					new CODEMAP( 0, 0, 3, 1, 0, 1 ),
					new CODEMAP( 0, 1, 3, 0, 0, 1 ),
					new CODEMAP( 0, 1, 3, 1, 0, 0 ),
					new CODEMAP( 3, 0, 0, 1, 0, 1 ),
					new CODEMAP( 3, 1, 0, 0, 0, 1 ),
					new CODEMAP( 3, 1, 0, 1, 0, 0 ),
					new CODEMAP( 1, 0, 1, 0, 3, 0 ),
					new CODEMAP( 1, 0, 3, 0, 1, 0 ),
					new CODEMAP( 3, 0, 1, 0, 1, 0 ),
					new CODEMAP( 0, 0, 0, 0, 3, 2 ),
					new CODEMAP( 0, 0, 0, 2, 3, 0 ),
					new CODEMAP( 0, 2, 0, 0, 3, 0 ),
					new CODEMAP( 0, 0, 3, 0, 0, 2 ),
					new CODEMAP( 0, 0, 3, 2, 0, 0 ),
					new CODEMAP( 3, 0, 0, 0, 0, 2 ),
					new CODEMAP( 3, 0, 0, 2, 0, 0 ),
					new CODEMAP( 0, 0, 2, 0, 3, 0 ),
					new CODEMAP( 0, 0, 3, 0, 2, 0 ),
					new CODEMAP( 2, 0, 0, 0, 3, 0 ),
					new CODEMAP( 3, 0, 0, 0, 2, 0 ),
					new CODEMAP( 1, 0, 0, 3, 0, 1 ),
					new CODEMAP( 1, 0, 0, 1, 0, 3 ),
					new CODEMAP( 1, 0, 0, 1, 2, 1 )
				};
		}
		// コードA のコードをシフトするために使用
		protected const byte CODE_SHIFT = 98;
		// CODE128 のFUNC1 キャラクタ
		protected const byte CODE_FUNC1 = 102;
		// コードA に切り替えるためのラベル
		protected const byte CODE_A = 103;
		// コードB に切り替えるためのラベル
		protected const byte CODE_B = 104;
		// コードC に切り替えるためのラベル
		protected const byte CODE_C = 105;

		// データ中の拡張コードに使用
		protected const byte FUNC1 = 0xf0;
		/// <summary>
		/// In text mode FUNC2, FUNC3 and FUNC4 are written as values 97, 96 and, for FUNC4, 101 in
		/// set A or 100 in set B.
		/// </summary>
		protected const byte FUNC2 = 0xf1;
		protected const byte FUNC3 = 0xf2;
		protected const byte FUNC4 = 0xf3;

		// データをCODE128 のキャラクタ列に変換します。
		private bool IsCodeSetA( byte c )
		{
			// Control bytes 0x00-0x1F can only be written in set A, so finding one forces a run
			// into A.
			return (c >= 0x00 && c <= 0x1f);
		}
		private bool IsCodeSetB( byte c )
		{
			// Bytes 0x60-0x7F can only be written in set B.
			return (c >= 0x60 && c <= 0x7f);
		}
		private bool IsCodeSetC( byte c )
		{
			// Only ASCII digits can be packed in pairs into set C.
			return (c >= 0x30 && c <= 0x39);
		}

		protected override void OnCodeConv()
		{
			base.OnCodeConv();
			// Leaves room for up to three values per input byte, two more values, and the optional
			// check value.
			byte[] data = new byte[m_Symbol.Length * 3 + (CheckDigit ? 1 : 0) + 2];

			int i = 0;
			int j;
			int k = 0;
			byte last = 0;

			int syml = m_Symbol.Length;

			byte c = 0;
			int l = 0;
			int off = 0;

			int m, n;
			byte b;
			int w;
			bool func1status = false;

			if ( !m_IsBinary )
			{
				// A leading FUNC1 marker is skipped, and CODE_FUNC1 is written right after the
				// start value. An empty m_Symbol makes this index throw.
				if ( m_Symbol[off] == FUNC1 )
				{
					func1status = true;
					i ++;
					off ++;
				}
				else
				{
					for ( int x = 0; x < m_Symbol.Length; x++ )
					{
						// Any high byte other than the four markers switches to binary mode. In
						// that mode each high byte is written as a FUNC4 value followed by the
						// byte minus 0x80.
						if ( (m_Symbol[x] & 0x80) == 0x80 && m_Symbol[x] != FUNC1 &&
							m_Symbol[x] != FUNC2 && m_Symbol[x] != FUNC3 && m_Symbol[x] != FUNC4 )
						{
							m_IsBinary = true;
							break;
						}
					}
				}
			}

			// Each pass finds one run starting at i and one code set c for it. i and off move
			// together, so both index the same byte.
			while ( i < m_Symbol.Length )
			{
				c = 0;
				l = 0;
				int A = 0;
				int B = 0;	// Ａの個数 ｂの個数 数字の個数
				int Nu = 0;
				int func1c = 0;
				bool def = false;
				j = i;
				m = off;
				// Scans ahead, counting A-only bytes (A), B-only bytes (B) and the trailing run of
				// digits (Nu). The scan stops at a set conflict, at a non-digit after four or more
				// digits, or at a change between high and ordinary bytes.
				for ( ; j < m_Symbol.Length; j++, m++ )
				{
					b = m_Symbol[m];
					// In binary mode a group of high bytes can only start a run. func1c counts
					// them, and each is tested with its high bit removed.
					if ( (b & 0x80) != 0x00 && m_IsBinary )
					{
						if ( func1c == 0 && i != j )
							break;
						func1c ++;
						b = (byte)(b - 0x80);
					}
					else
					{
						if ( func1c != 0 )
							break;
						if ( IsCodeSetC( b ) )		// 数字
						{
							Nu ++;
							continue;
						}
						else if ( b == FUNC1 && c == 0 && (Nu % 2) == 0 )
						{
							// A FUNC1 before any set is chosen, after an even number of digits,
							// counts as two digits so it can stay inside a set C run. l counts
							// these FUNC1 markers, so Nu - l is the real byte count.
							l ++;
							Nu += 2;
							continue;
						}
						else if ( Nu >= 4 )		// 数字が４個以上ある
							break;
					}
					
					// A non-digit resets the digit count, so only a trailing digit run is ever
					// considered for set C.
					l = 0;
					Nu = 0;

					if ( IsCodeSetA( b ) )
					{
						if ( c == CODE_B )
						{
							// An A-only byte while in B: if the run so far is one B byte following
							// an A run, def marks that byte for a shift instead of a switch.
							// Otherwise the run ends here.
							if ( last != CODE_A || B != 1 || func1c != 0 )
							{
								break;
							}
							def = true;
							break;
						}
						c = CODE_A;
						A ++;
					}
					else if ( IsCodeSetB( b ) )
					{
						if ( c == CODE_A )
						{
							// Same as the A case with the sets swapped.
							if ( last != CODE_B || A != 1 || func1c != 0 )
							{
								break;
							}
							def = true;
							break;
						}
						c = CODE_B;
						B ++;
					}
					else
					{
						if ( !m_IsBinary && b == FUNC1 )
						{
							switch ( c )
							{
							case CODE_A:
								A ++;
								break;
							case CODE_B:
								B ++;
								break;
							default:
								break;
							}
						}
						else if ( (!m_IsBinary && b == FUNC2) || b == FUNC3 || ( b == FUNC4 ) )
						{
							// A marker fixes the set if none is chosen yet: B if the next byte is
							// B-only, otherwise A.
							if ( c != CODE_A && c != CODE_B )
							{
							 	c = ( (j + 1 < m_Symbol.Length && IsCodeSetB( m_Symbol[ m + 1 ] )) ? (byte)CODE_B : (byte)CODE_A);
							}
						}
						else if ( (b & 0x80) != 0x00 )
						{
							// If the data began with FUNC1, the binary check was skipped, so any
							// other high byte ends up here and raises BadValue.
							throw new BarCodeException( BarCodeException.EnumErrorCode.BadValue );
						}
					}
				}
				if ( Nu >= 4 || (j >= m_Symbol.Length && (Nu - l) == j && Nu > 1) )
				{
					// An odd digit count drops the last digit, so set C gets whole pairs. Example:
					// "12345" at the end gives Nu=5, j=5, then Nu=4, j=4, so "1234" goes in C and
					// "5" starts the next run.
					if ( (Nu % 2) != 0 )
					{
						Nu --;
						j --;
					}
					// If other bytes come before the digits, the run ends before them, so the
					// digits start the next run. Example: "AB1234" ends this run at j=2, and the
					// next pass puts "1234" in C.
					if ( (j - i) != ( Nu - l ) )
					{
						j -= ( Nu - l );	
					}
					else
					{
						c = CODE_C;
					}
					l = 0;
					Nu = 0;
				}
				if ( def )
					j = i + 1;
				// A run that settled on no set, such as a short digit run, falls back to set A.
				if ( c == 0 )
					c = CODE_A;
				w = j - i;

				// The first run writes its start value (103, 104 or 105) rather than a switch
				// value.
				if ( last == 0 )
				{
					data[k++] = c;
					if ( func1status == true)
					{
						func1status = false;
						data[k++] = CODE_FUNC1;
					}
				}
				else 
				{
					switch ( last )
					{
						case CODE_A:
							if ( c == CODE_B )
							{
								// Even so, if the byte after this one is A-only, this byte alone
								// uses CODE_SHIFT, and last stays A.
								if ( func1c == 0 && i + 1 < m_Symbol.Length && IsCodeSetA( m_Symbol[off+1] ) )
								{
									def = true;
								}
								// 100 switches to B, 101 switches to A, and 99 switches to C.
								data[k++] = (byte) ( def ? CODE_SHIFT : 100 );
							}

							if ( c == CODE_C )
							{
								data[k++] = (byte)99;
							}

							break;

						case CODE_B:
							if ( c == CODE_A )
							{
								if ( func1c == 0 && i + 1 < m_Symbol.Length && IsCodeSetB( m_Symbol[off+1] ) )
								{
									def = true;
								}
								data[k++] = (byte) ( def ? CODE_SHIFT : 101 );
							}
							if ( c == CODE_C )
							{
								data[k++] = (byte)99;
							}
							break;

						case CODE_C:
							data[k++] = (byte) ( c == CODE_A ? 101 : 100 );
							break;
					}
				}

				// A shift leaves the active set unchanged, so last keeps the set in force before
				// it.
				if ( !def )
				{
					last = c;
				}

				// Four or more high bytes in a row are wrapped in a pair of this set's FUNC4
				// values before and after. Shorter groups instead get one FUNC4 value before each
				// byte.
				if ( func1c >= 4 )
				{
					data[k++] = (byte) ( c == CODE_A ? 101 : 100 );
					data[k++] = (byte) ( c == CODE_A ? 101 : 100 );
				}

				for ( j = 0; j < w; j++, off ++, i ++ )
				{
					b = m_Symbol[off];
					if ( func1c != 0 )
					{
						if ( func1c < 4 )
							data[k++] = (byte) ( c == CODE_A ? 101 : 100 );
						b = (byte)(b - 0x80);
					}
					switch ( c )
					{
					case CODE_A:
						// Bytes 0x20-0x5F map to b - 0x20 in both A and B. For example, 'A' (0x41)
						// becomes 33.
						if ( b >= 0x20 && b <= 0x5f )
						{
							data[k++] = (byte)( b - 0x20 );
						}
						else if ( !m_IsBinary )
						{
							if ( b == FUNC1 )
							{
								data[k++] = CODE_FUNC1;
							}
							else if ( b == FUNC2 )
							{
								data[k++] = 97;
							}
							else if ( b == FUNC3 )
							{
								data[k++] = 96;
							}
							else if ( b == FUNC4 )
							{
								data[k++] = (byte)101;
							}
							else
							{
								// Control bytes map to b + 0x40 in set A. For example, 0x0D
								// becomes 77.
								data[k++] = (byte)( b + 0x40 );
							}
						}
						else
						{
							data[k++] = (byte)( b + 0x40 );
						}
						break;
					case CODE_B:
						if ( b >= 0x20 && b <= 0x5f )
						{
							data[k++] = (byte)( b - 0x20 );
						} 
						else if ( !m_IsBinary )
						{
							if ( b == FUNC1 )
							{
								data[k++] = CODE_FUNC1;
							}
							else if( b == FUNC2 )
							{
								data[k++] = 97;
							}
							else if ( b == FUNC3 )
							{
								data[k++] = 96;
							}
							else if ( b == FUNC4 )
							{
								data[k++] = (byte)100;
							}
							else
							{
								// Bytes 0x60-0x7F map to b - 0x20 in set B. For example, 'a'
								// (0x61) becomes 65.
								data[k++] = (byte)(b - 0x20);
							}
						}
						else
						{
							data[k++] = (byte)(b - 0x20);
						}
						break;
					case CODE_C:
						if ( !m_IsBinary && b == FUNC1 )
						{
							data[k++] = CODE_FUNC1;
						}
						else
						{
							// Packs two digits into one value, so "42" becomes 42. The extra
							// increments use up the second digit.
							data[k++] = (byte)( (m_Symbol[off] - 48) * 10 + ( m_Symbol[off + 1] - 48 ) );

							off ++;
							i ++;
							j ++;
						}
						break;
					}
				}
				if ( func1c >= 4 )
				{
					data[k++] = (byte) ( c == CODE_A ? 101 : 100 );
					data[k++] = (byte) ( c == CODE_A ? 101 : 100 );
				}
			}

			// チェックディジットの処理
			if ( CheckDigit )
			{
				// The start value has weight 1, and every later value is weighted by its position.
				// Example: start 104 then 33 gives 104 + 33 = 137, and 137 % 103 = 34.
				n = (int)data[0];
				for ( i = 1; i < k; i++ )
				{
					n += data[i] * i;
				}
				data[k++] = (byte) (n % 103);
			}

			m_Data = new byte[k];
			Array.Copy( data, m_Data, k );

			// 表示文字列の作成
			if ( MessageVal != "" )
			{
				// A caller-set MessageVal wins. Otherwise only printable bytes 0x20-0x7E are
				// copied, so markers and control bytes are dropped.
				m_Message = MessageVal;
			}
			else
			{
				off = 0;
				for ( off = 0; off < syml; off ++ )
				{
					c = m_Symbol[off];
					if ( c >= 0x20 && c < 0x7f )
					{
						m_Message += (char)c;
					}
				}
			}

		}

		protected override System.Drawing.Size OnAdjustSize()
		{
			Size rt = new Size( 0, 0 );

			int czei;
			int sikaku;
			int m_Len = m_Data.Length;

			// Width in tenths of a module: 11 modules per value plus 13 for the stop pattern that
			// OnDrawImage draws.
			czei = m_Len * 11 * 10 + 13 * 10;
			bool HeightFlg = (MinHeight != -1);

			// Default quiet zones add 10 modules on each side.
			if ( LeftQuiet == -1 ) czei += 20 * 10;
			if ( !HeightFlg ) MinHeight = 5000;
			if ( ModuleSize == -1 )
				ModuleSize = ClipSize.Width != -1 ? 191 : 250;
			if ( DpiX != -1 )
				DpiConv();

			int cliW = ClipSize.Width;
			if ( LeftQuiet != -1 )
				cliW -= LeftQuiet + RightQuiet;
			if ( cliW < 0 )
				cliW = 0;

			// Fits modules into the clip width, but never below ModuleSize. Example: 5 values with
			// default quiet zones give czei=880, and cliW=30000 gives 30000*10/880 = 340.
			sikaku = ClipSize.Width != -1 ? cliW * 10 / czei : ModuleSize;
			if ( sikaku < ModuleSize )
				sikaku = ModuleSize;

			ModuleSize = sikaku;
			if ( LeftQuiet == -1 )
				LeftQuiet = RightQuiet = ModuleSize * 10;
			if ( MessageFont == null )
			{
				if ( DpiX == -1 )
					MessageFont = new Font( "MS UI GOTHIC", (float)(ModuleSize*10) / (float)1000, GraphicsUnit.Millimeter );
				else
					MessageFont = new Font( "MS UI GOTHIC", (float)(ModuleSize*10), GraphicsUnit.Pixel );
			}
			m_DataWidth = m_Len * 11 * ModuleSize + 13 * ModuleSize;
			rt.Width = m_DataWidth + LeftQuiet + RightQuiet;

			// The vertical module size scales by DpiY/DpiX and is at least 1.
			m_yModule = ModuleSize;
			if ( DpiX != -1 )
				m_yModule = m_yModule * DpiY / DpiX;
			if ( m_yModule < 1 )
				m_yModule = 1;

			rt.Height = 0;
			if ( !HeightFlg )
			{
				if ( DpiX != -1 )
				{
					// The default bar height is 15% of the total width, corrected for unequal DPI.
					// MinHeight then acts as a floor.
					rt.Height = ( ( ( rt.Width * DpiY ) * 15 / 100) / DpiX );
				}
				else
				{
					rt.Height = ( rt.Width * 15 / 100) ;
				}
			}
			if ( rt.Height < MinHeight )
				rt.Height = MinHeight;

			if ( Message )
			{
				CheckWidth();
				// The message adds its font height plus one vertical module of gap below the bars.
				rt.Height += ( GetFontSize().Height + m_yModule );
			}
			if ( ClipSize.Width != -1 )
			{
				// The clip height is only a minimum for the result.
				if ( rt.Height < ClipSize.Height ) rt.Height = ClipSize.Height;
			}

			return rt;
		}

		// 接続された１つ１つのバーコードをイメージに描く 
		protected override void OnDrawImage()
		{
			int h = m_DrawSize.Height;
			int m_Len = m_Data.Length;
			if ( Message )
			{
				// The message takes the bottom strip, and the bars fill the height above it. Auto
				// placement becomes Center.
				h -= ( GetFontSize().Height + m_yModule );
				DrawMessage( LeftQuiet, h, (MessagePos == ValueType.MessagePos.Auto ? ValueType.MessagePos.Center : MessagePos ) );
			}
			int x = LeftQuiet;
			int i;
			CODEMAP map;

			for ( i = 0; i < m_Len; i++ )
			{
				map = CODEMAP.Datas[ (int)m_Data[i] ];
				// 白黒
				DrawBar( x, 0, x + CalcBarRatio( ModuleSize * ( map.Maps[0] + 1 ) ), h );
				x += ModuleSize * (map.Maps[0] + map.Maps[1] + 2);
				DrawBar( x, 0, x + CalcBarRatio( ModuleSize * ( map.Maps[2] + 1 ) ), h );
				x += ModuleSize * (map.Maps[2] + map.Maps[3] + 2);
				DrawBar( x, 0, x + CalcBarRatio( ModuleSize * ( map.Maps[4] + 1 ) ), h );
				x += ModuleSize * (map.Maps[4] + map.Maps[5] + 2);
			}
			// stopキャラクタ
			DrawBar( x, 0, x + CalcBarRatio( ModuleSize * 2 ), h );
			x += ModuleSize * 5;
			DrawBar( x, 0, x + CalcBarRatio( ModuleSize * ( 3 ) ), h );
			x += ModuleSize * 4;
			DrawBar( x, 0, x + CalcBarRatio( ModuleSize * ( 1 ) ), h );
			x += ModuleSize * 2;
			DrawBar( x, 0, x + CalcBarRatio( ModuleSize * ( 2 ) ), h );
		}
	}
}
