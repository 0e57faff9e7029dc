/*
 * Builds a Model 1 QR symbol on top of the QRCode base, drawing sizes from a static table of
 * fourteen versions that every instance shares. MakeCode writes four zero bits, then the base
 * encoding, then zero padding and alternating pad bytes into m_Code, and rejects data that exceeds
 * the chosen level's capacity. SetBaseBits draws the fixed patterns and marks reserved modules in
 * the invalid grid. SetDataBits interleaves data and check bytes and places their bits column by
 * column, skipping every module marked in the invalid grid it receives.
 */
using System;

namespace GrapeCity.BarCode
{
    //QRCode
	internal class QRCodeMode1 : QRCode
	{
		//¶¬
		static private VersionInfo[] VersionInfo_Datas;
		
		//RXgN^
		public QRCodeMode1()
			:base()
		{
            // Every instance points at the one table the static constructor builds.
            m_VersionInfoDatas = QRCodeMode1.VersionInfo_Datas;
			m_FormatMask = 0x2825;
		}

		/// <summary>
		/// Matches the fourteen entries of the version table.
		/// </summary>
		protected override int GetMaxVersion()
		{
			return 14;
		}

		protected override void MakeCode()
		{
			// Written before the base encoding, so these four zero bits lead the stream and count
			// in PutBitsCount.
			PutBits(0 , 4);
			
			base.MakeCode();

			VersionInfo.ErrorInfo errorInfo= m_VersionInfo.Errors[(int)this.ErrorLevel];
			
			// If 8 or fewer bits of room remain, zeros fill them exactly; otherwise the count
			// becomes the remainder modulo 8 plus 8, reaching a byte boundary and then one zero
			// byte. E.g. 152 bits of room with 100 used leaves 52, 52 % 8 = 4, plus 8 gives 12,
			// ending at 112 bits (14 bytes).
			if(this.PutBitsCount<(int)errorInfo.DataCount*8)
			{
				int	length	= errorInfo.DataCount*8-this.PutBitsCount;

				if(length> 8)
				{
					length %= 8;
					if(length<8)
					{
						length+=8;
					}
				}
				PutBits(0 , length);
			}
			// Data bytes used, the 4 leading bits included; e.g. 4+19*8=156 bits gives 20 bytes,
			// one more than version 1-L holds, so that input is rejected below.
			int DataCount = PutBitsCount/8 +((PutBitsCount %8 == 0)? 0 : 1 );
			// Pad bytes fill the rest of the data area: AllCount minus EccCount minus bytes
			// already used. The data itself must fit the blocks' data codewords, as bytes past
			// them (e.g. the 610th of version 14-L) are left out of the blocks.
			int	addCount	= m_VersionInfo.AllCount-errorInfo.EccCount-DataCount;
			if(DataCount>errorInfo.DataCount)
			{
				throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);
			}
			// Pad bytes alternate starting with 0xEC; three give EC 11 EC, right after the used
			// bytes.
			for(int c=0;c<addCount;c++)
			{
				m_Code[DataCount++] = (byte)((((c%2)==0)? 0xec: (byte)0x11));
			}
		}

		//۩|·΄CµάΉρ
		protected override void SetBaseBits(int ModuleCount, byte[,] Base, byte[,] invalid)
		{
			// The three position marks take the corners at (0,0), (0,N-7) and (N-7,0); the fourth
			// corner gets only the single module set below.
			SetPosMark(Base, 0, 0);
			SetPosMark(Base, 0, ModuleCount - 7);
			SetPosMark(Base, ModuleCount - 7, 0);
			
			//ad~[NZbg
			Base[8, ModuleCount-8] = 1;

			//Egπ«1η·
			Base[ModuleCount-1, ModuleCount-1] = 1;

			//^Ήτ³
			for(int i = 8; i < ModuleCount - 8; i+=2)
			{
				// Sets every second module from 8 up to N-9 along index 6 in both directions; for
				// N = 21 these are 8, 10 and 12.
				Base[i,6] = Base[6,i] = 1;
			}

			//®ή%
			for(int v = 1; v < Version; v+=2)
			{
				// One pair of edge bars is drawn per odd v below Version, stepping 8 modules
				// inward: Version 4 gives v = 1 and 3, at N-12 and N-20, and Version 1 draws none.
				// The invalid marks reserve a band two modules deep beside them.
				SetRect(Base, ModuleCount-12-(v/2)*8, ModuleCount - 1, 4, 1, 1);
				SetRect(Base, ModuleCount - 1, ModuleCount-12-(v/2)*8, 1, 4, 1);
				SetRect(invalid, ModuleCount-12-(v/2)*8, ModuleCount - 2, 4, 2, 1);
				SetRect(invalid, ModuleCount - 2, ModuleCount-12-(v/2)*8, 2, 4, 1);
			}
			SetRect(invalid, ModuleCount - 2, ModuleCount - 2, 2, 2, 1);

			//t³®Έ
			SetRect(invalid, 0, 0, 9, 9, 1);
			SetRect(invalid, 0, ModuleCount-8, 9, 8, 1);
			SetRect(invalid, ModuleCount-8, 0, 8, 9, 1);

			//tήΉ^ήΉΜ³
			SetRect(invalid, 8, 6, ModuleCount - 16, 1, 1);
			SetRect(invalid, 6, 8, 1, ModuleCount - 16, 1);
			
		}

		//f[^rbg
		protected override void SetDataBits(int ModuleCount, byte[] codes, int[] blocks, byte[,] invalid, byte[,] dataBits)
		{
			
			VersionInfo.ErrorInfo errorInfo = m_VersionInfo.Errors[(int)this.ErrorLevel];

			// dataCode is filled in placement order: the first DataCount bytes of m_Code, then
			// each block's check bytes from codes, then any m_Code bytes past the blocks' total.
			byte[] dataCode = new byte[m_VersionInfo.AllCount];
				
			// Check bytes per block; codes is read as consecutive BlockSize1-byte blocks, with
			// each check part starting after DataCount1. E.g. a 26-byte block with 19 data bytes
			// gives 7.
			int iMod = errorInfo.BlockSize1-errorInfo.DataCount1;
			//NbNΙίθ
			int n=errorInfo.DataCount;
			Array.Copy( m_Code , 0 , dataCode , 0 , n );

			for(int b = 0;b<errorInfo.BlockCount1;b++)
			{
				Array.Copy( codes , b*errorInfo.BlockSize1 + errorInfo.DataCount1 , dataCode , n , iMod);
				n+=iMod;
			}
			if(errorInfo.AllCount<m_VersionInfo.AllCount)
			{
				Array.Copy( m_Code , errorInfo.DataCount , dataCode , n , m_VersionInfo.AllCount - errorInfo.AllCount );
			}
				

			// The walk starts at the bottom-right module and fills iJmp columns right to left,
			// then moves up one row. Past the top it wraps to the bottom row and shifts left by
			// iJmp, so each column group fills bottom to top.
			int xPos;
			int YPos = xPos = ModuleCount -1;  
			int iJmp = 2;
			int wMod = 0;
			for(int i=0; i<dataCode.Length; i++)
			{
				//roCg
				for(int biti = ((i==0)? 4: 0) ; biti<8 ; biti ++)
				{
					if(invalid[xPos-wMod, YPos] == 1)
					{
						biti--;
					}
					else
					{
						dataBits[xPos-wMod, YPos] = (byte)(((dataCode[i]&(0x80>>biti))==0)? 0 : 1);
					}
					
					wMod++;
					if(wMod >= iJmp)
					{
						wMod =0;

						YPos--;
						if(YPos<0)
						{
							YPos = ModuleCount -1;
							xPos-=iJmp;
							// The group width becomes 4 once xPos reaches N-5 and returns to 2 at
							// column 8; column 6 is stepped over.
							if(xPos == ModuleCount - 5)
							{
								iJmp = 4;
							}
							else if(xPos == 8)
							{
								iJmp = 2;
							}
							else if(xPos == 6)
							{
								xPos--;
							}
						}
					}
				}
			}
			// Every module the walk has not reached is marked invalid, continuing the walk until
			// xPos drops below 0.
			while(xPos >= 0)
			{
				invalid[xPos-wMod, YPos] = 1;
				wMod++;
				if(wMod >= iJmp)
				{
					wMod = 0;
					YPos--;
					if(YPos<0)
					{
						YPos = ModuleCount -1;
						xPos-=iJmp;
					}
				}
			}
		}

		//Όπ
		static QRCodeMode1()
		{
			// Index is version minus one. The second argument rises from 26 to 610, and each entry
			// takes four ErrorInfo values and an empty byte array.
			QRCodeMode1.VersionInfo_Datas = new VersionInfo[14];
			QRCodeMode1.VersionInfo_Datas[0] = new VersionInfo(
				0,
				26,
				new VersionInfo.ErrorInfo(1,26,19),
				new VersionInfo.ErrorInfo(1,26,16),
				new VersionInfo.ErrorInfo(1,26,13),
				new VersionInfo.ErrorInfo(1,26,9),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[1] = new VersionInfo(
				0,
				46,
				new VersionInfo.ErrorInfo(1,46,36),
				new VersionInfo.ErrorInfo(1,46,30),
				new VersionInfo.ErrorInfo(1,46,24),
				new VersionInfo.ErrorInfo(1,46,16),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[2] = new VersionInfo(
				0,
				72,
				new VersionInfo.ErrorInfo(1,72,57),
				new VersionInfo.ErrorInfo(1,72,44),
				new VersionInfo.ErrorInfo(1,72,36),
				new VersionInfo.ErrorInfo(1,72,24),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[3] = new VersionInfo(
				0,
				100,
				new VersionInfo.ErrorInfo(1,100,80),
				new VersionInfo.ErrorInfo(1,100,60),
				new VersionInfo.ErrorInfo(1,100,50),
				new VersionInfo.ErrorInfo(1,100,34),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[4] = new VersionInfo(
				0,
				134,
				new VersionInfo.ErrorInfo(1,134,108),
				new VersionInfo.ErrorInfo(1,134,82),
				new VersionInfo.ErrorInfo(1,134,68),
				new VersionInfo.ErrorInfo(2,67,23),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[5] = new VersionInfo(
				0,
				170,
				new VersionInfo.ErrorInfo(1,170,136),
				new VersionInfo.ErrorInfo(2,85,53),
				new VersionInfo.ErrorInfo(2,85,43),
				new VersionInfo.ErrorInfo(2,85,29),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[6] = new VersionInfo(
				0,
				212,
				new VersionInfo.ErrorInfo(1,212,170),
				new VersionInfo.ErrorInfo(2,106,66),
				new VersionInfo.ErrorInfo(2,106,54),
				new VersionInfo.ErrorInfo(3,70,24),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[7] = new VersionInfo(
				0,
				256,
				new VersionInfo.ErrorInfo(2,128,104),
				new VersionInfo.ErrorInfo(2,128,80),
				new VersionInfo.ErrorInfo(2,128,64),
				new VersionInfo.ErrorInfo(3,85,29),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[8] = new VersionInfo(
				0,
				306,
				new VersionInfo.ErrorInfo(2,153,123),
				new VersionInfo.ErrorInfo(2,153,93),
				new VersionInfo.ErrorInfo(3,102,52),
				new VersionInfo.ErrorInfo(3,102,34),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[9] = new VersionInfo(
				0,
				358,
				new VersionInfo.ErrorInfo(2,179,145),
				new VersionInfo.ErrorInfo(2,179,111),
				new VersionInfo.ErrorInfo(3,119,61),
				new VersionInfo.ErrorInfo(4,89,31),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[10] = new VersionInfo(
				0,
				416,
				new VersionInfo.ErrorInfo(2,208,168),
				new VersionInfo.ErrorInfo(4,104,64),
				new VersionInfo.ErrorInfo(4,104,52),
				new VersionInfo.ErrorInfo(5,83,29),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[11] = new VersionInfo(
				0,
				476,
				new VersionInfo.ErrorInfo(2,238,192),
				new VersionInfo.ErrorInfo(4,119,73),
				new VersionInfo.ErrorInfo(4,119,61),
				new VersionInfo.ErrorInfo(5,95,33),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[12] = new VersionInfo(
				0,
				542,
				new VersionInfo.ErrorInfo(3,180,144),
				new VersionInfo.ErrorInfo(4,135,83),
				new VersionInfo.ErrorInfo(4,135,69),
				new VersionInfo.ErrorInfo(6,90,32),
				new Byte[]{});
			QRCodeMode1.VersionInfo_Datas[13] = new VersionInfo(
				0,
				610,
				new VersionInfo.ErrorInfo(3,203,163),
				new VersionInfo.ErrorInfo(4,152,92),
				new VersionInfo.ErrorInfo(5,122,62),
				new VersionInfo.ErrorInfo(6,101,35),
				new Byte[]{});
		}
	}
}
