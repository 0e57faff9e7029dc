/*
 * Turns a digit string into digit values, sizes the symbol and draws it as bars of two heights.
 * OnCodeConv fills de, and OnAdjustSize and OnDrawImage both read it, so conversion must run
 * first. OnAdjustSize also settles ModuleSize and the quiet zones that drawing uses.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// PostNetのデコード、イメージ化を行うクラスです。
	/// </summary>
	internal class PostNet : BarCodeBase
	{
		private struct CODEMAP
		{
			/// <summary>
			/// Indexed by digit value; per bar, 1 selects a full bar and 0 a short one.
			/// </summary>
			public static CODEMAP[] Datas  = 
				{
					new CODEMAP(1,1,0,0,0),
					new CODEMAP(0,0,0,1,1),
					new CODEMAP(0,0,1,0,1),
					new CODEMAP(0,0,1,1,0),
					new CODEMAP(0,1,0,0,1),
					new CODEMAP(0,1,0,1,0),
					new CODEMAP(0,1,1,0,0),
					new CODEMAP(1,0,0,0,1),
					new CODEMAP(1,0,0,1,0),
					new CODEMAP(1,0,1,0,0)
				};
			public byte[] bits;

			public CODEMAP(byte b1, byte b2, byte b3, byte b4, byte b5)
			{
				this.bits = new byte[5];
				this.bits[0] = b1;
				this.bits[1] = b2;
				this.bits[2] = b3;
				this.bits[3] = b4;
				this.bits[4] = b5;
			}
		}

		protected override void OnCodeConv()
		{
			base.OnCodeConv ();

			// The symbol must fit into FixLength digits, with one position kept for the check
			// digit when CheckDigit is set. Without FixLength the symbol's own length is used.
			int length = FixLength > 0 ? FixLength : m_Symbol.Length + (CheckDigit ? 1 : 0);
			if (m_Symbol.Length > length - (CheckDigit ? 1 : 0))
				throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);

			de = new byte[length];
			int si = m_Symbol.Length -1;
			int di = de.Length -1 - (CheckDigit ? 1 : 0);

			int code = 0;
			byte c;
			// Copies right-aligned from the end while summing digits into code.
			for (;si >= 0 && di >= 0; si--, di--)
			{
				c = m_Symbol[si];
				if (c < '0' || c > '9')
					throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
				code += de[di] = (byte)(c-'0');
			}

			if (CheckDigit)
			{
				// Makes the digit sum a multiple of ten: "123" sums to 6, so the check digit is 4.
				int w = code % 10;
				if (w != 0)
					w = 10 - w;
				de[length-1] = (byte)w;
			}

			if (MessageVal != null)
				m_Message = MessageVal;
			else
			{
				m_Message = "";
				for (int i = 0 ; i < de.Length ; i++)
					m_Message += (char)(de[i] + '0');
			}
		}

		// バーコードの全体サイズを設定します。
		protected override Size OnAdjustSize ()
		{
			Size size = new Size (0,0);
			// 実データor全体の横幅の倍率制御
			int LH;
			int DataCount=de.Length;
			// Width in tenths of a module, matching m_DataWidth plus 2 for automatic quiet zones;
			// 4 digits give 430, or 450.
			LH = DataCount*9*10 + (DataCount-1)*10 +20+20;
			if (LeftQuiet==-1)
				LH += 20;
			if(ModuleSize==-1)
				ModuleSize=500;
			if(DpiX!=-1)
				DpiConv();
			int Ratio;
			if(ClipSize.Width==-1)
			{
				Ratio=ModuleSize;
			}
			else
			{
				int cw = ClipSize.Width;
				if(LeftQuiet!=-1)
					cw -= LeftQuiet+RightQuiet;
				if(cw<0) cw=0;
				// Module size fitting the clip, e.g. 9000/450 = 20; the larger of this and
				// ModuleSize is kept.
				Ratio=cw*10/LH;
				ModuleSize=(Ratio<ModuleSize)?ModuleSize:Ratio;
			}
			if(LeftQuiet==-1)
			{
				LeftQuiet=ModuleSize;
				RightQuiet=ModuleSize;
			}
			// 実データの横幅を求める
			m_DataWidth=(DataCount)*9*ModuleSize+(DataCount-1)*ModuleSize+4*ModuleSize;
			
			size.Width=m_DataWidth+LeftQuiet+RightQuiet;
			if(DpiX!=-1)
				size.Height =ModuleSize * DpiY * 625 / 100 / DpiX;
			else
				size.Height = ModuleSize * 625 / 100;
			// 最低の高さをチェック
			if (MinHeight != -1 && size.Height < MinHeight)
				size.Height = MinHeight;

			return size;
		}

		// 描画開始
		protected override void OnDrawImage()
		{
			//10,20バーの高さ
			int bar=m_RealSize.Height;
			int hbar = bar * 50 / 125;
			//制御用
			int height;
			int DataCount=de.Length;					// データ数

			int sx = LeftQuiet;
			
			// Start 10 セット
			DrawBar(sx,0,sx+CalcBarRatio(ModuleSize),bar);
			//10 20の供給用にずらす
			sx+=ModuleSize*2;
			
			// 本文セット
			for(int i=0;i<DataCount;i++)
			{
				CODEMAP ch=PostNet.CODEMAP.Datas[(int)de[i]];
				for(int j=0; j<5; j++)
				{
					// Short bars are 40 percent of full height and bottom-aligned.
					height = (ch.bits[j]==1)?bar:hbar;
					DrawBar(sx,m_RealSize.Height-height,sx+CalcBarRatio(ModuleSize),m_RealSize.Height);
					// Steps two modules per bar: start 2, each digit 10, stop 1, which gives
					// m_DataWidth's 10N+3 modules.
					sx += ModuleSize*2;
				}
			}
			// Stop 10 セット
			DrawBar(sx,0,sx+CalcBarRatio(ModuleSize),bar);
		}
	}
}
