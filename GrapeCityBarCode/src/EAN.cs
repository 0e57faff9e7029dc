/*
 * Converts an ASCII digit string into m_Length digit values in de, right-aligned over leading
 * zeros, optionally ending in a weighted mod-10 check digit. OnAdjustSize then derives module
 * width, quiet zones, font and bar height from m_Param1, m_DefaultLeftQuiet and the clip or DPI
 * settings. m_Length, m_Param1 and m_DefaultLeftQuiet start at 0 and are not set here, so they
 * must hold real values before these methods run.
 */
using System.Drawing;
using System.Drawing.Text;
using GrapeCity.BarCode.ValueType;

namespace GrapeCity.BarCode {
  /// <summary>
  /// EANの基本クラスです。
  /// </summary>
  internal class EAN : BarCodeBase {
    /// <summary>EANの桁数</summary>
    protected int m_Length=0;
    /// <summary>EANの１番目の変数値</summary>
    protected int m_Param1=0;
    /// <summary>ｸﾜｲｴｯﾄの初期値</summary>
    protected int m_DefaultLeftQuiet=0;

    /// <summary>変換情報データ</summary>
    protected struct CODEMAP {
      /// <summary>
      /// Seven values per digit; Left holds two sets of ten entries and Right one set, each indexed
      /// by digit 0 to 9.
      /// </summary>
      public byte[] Maps;
      public CODEMAP(byte b1,byte b2,byte b3,byte b4,byte b5,byte b6,byte b7) {
        Maps=new byte[7];
        Maps[0]=b1;
        Maps[1]=b2;
        Maps[2]=b3;
        Maps[3]=b4;
        Maps[4]=b5;
        Maps[5]=b6;
        Maps[6]=b7;
      }
      static public CODEMAP[][] Left = new CODEMAP[2][] {
			new CODEMAP[10] {
					new CODEMAP(0,0,0,1,1,0,1),
					new CODEMAP(0,0,1,1,0,0,1),
					new CODEMAP(0,0,1,0,0,1,1),
					new CODEMAP(0,1,1,1,1,0,1),
					new CODEMAP(0,1,0,0,0,1,1),
					new CODEMAP(0,1,1,0,0,0,1),
					new CODEMAP(0,1,0,1,1,1,1),
					new CODEMAP(0,1,1,1,0,1,1),
					new CODEMAP(0,1,1,0,1,1,1),
					new CODEMAP(0,0,0,1,0,1,1)},
			new CODEMAP[10] {
					new CODEMAP(0,1,0,0,1,1,1),
					new CODEMAP(0,1,1,0,0,1,1),
					new CODEMAP(0,0,1,1,0,1,1),
					new CODEMAP(0,1,0,0,0,0,1),
					new CODEMAP(0,0,1,1,1,0,1),
					new CODEMAP(0,1,1,1,0,0,1),
					new CODEMAP(0,0,0,0,1,0,1),
					new CODEMAP(0,0,1,0,0,0,1),
					new CODEMAP(0,0,0,1,0,0,1),
					new CODEMAP(0,0,1,0,1,1,1)}
  };
    static public CODEMAP[] Right = new CODEMAP[10] {
				new CODEMAP(1,1,1,0,0,1,0),
				new CODEMAP(1,1,0,0,1,1,0),
				new CODEMAP(1,1,0,1,1,0,0),
				new CODEMAP(1,0,0,0,0,1,0),
				new CODEMAP(1,0,1,1,1,0,0),
				new CODEMAP(1,0,0,1,1,1,0),
				new CODEMAP(1,0,1,0,0,0,0),
				new CODEMAP(1,0,0,0,1,0,0),
				new CODEMAP(1,0,0,1,0,0,0),
				new CODEMAP(1,1,1,0,1,0,0)
  };
    }
    /// <summary>パリティ</summary>
    protected struct PARITY {
      /// <summary>
      /// Ten entries of six values each, indexed by digit 0 to 9.
      /// </summary>
      public byte[] Maps;
      public PARITY(byte b1,byte b2,byte b3,byte b4,byte b5,byte b6) {
        Maps=new byte[6];
        Maps[0]=b1;
        Maps[1]=b2;
        Maps[2]=b3;
        Maps[3]=b4;
        Maps[4]=b5;
        Maps[5]=b6;
      }
      static public PARITY[] Datas = new PARITY[] {
				new PARITY(0,0,0,0,0,0),
				new PARITY(0,0,1,0,1,1),
				new PARITY(0,0,1,1,0,1),
				new PARITY(0,0,1,1,1,0),
				new PARITY(0,1,0,0,1,1),
				new PARITY(0,1,1,0,0,1),
				new PARITY(0,1,1,1,0,0),
				new PARITY(0,1,0,1,0,1),
				new PARITY(0,1,0,1,1,0),
				new PARITY(0,1,1,0,1,0)
  };
    }

    /// <summary>
    /// 一時データをコード変換します。
    /// </summary>
    protected override void OnCodeConv() {
      base.OnCodeConv();
      // With a check digit only m_Length-1 input digits fit; longer input throws TooBigValue.
      if (m_Symbol.Length>m_Length-(CheckDigit?1:0)) {
        throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);
      }
      // de starts all zeros, so short input leaves leading zeros. For example, m_Length 8 with
      // input "12" gives 0,0,0,0,0,1,2 and then the check digit.
      de = new byte[m_Length];
      int slen=m_Symbol.Length;
      int idx,mod=0;
      int p=slen-1;
      int d=de.Length-1-(CheckDigit?1:0);
      idx=1;
      // Walks from the last input character backwards, filling de from its last data slot. idx
      // counts positions from the right, so the rightmost data digit weighs 3, the next 1, and so
      // on.
      for(int i=m_Symbol.Length-1;i>=0;i--) {
        byte n=m_Symbol[p];
        if (n<48 || n>57) {
          throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
        }
        de[d]=(byte)(n-48);
        mod+=de[d]*(((idx%2)!=0)?3:1);
        // Stops once every data slot is filled.
        if (idx==m_Length-(CheckDigit?1:0)) {
          break;
        }
        idx++;
        p--;
        d--;
      }
      if (CheckDigit) {
        // The check digit brings the weighted sum up to a multiple of 10. For "12", 2*3+1*1=7
        // gives check digit 3; a sum of 60 gives 0.
        mod = mod%10;
        if (mod != 0) {
          mod = 10-mod;
        }
        de[m_Length-1]=(byte)mod;
      }

      if (MessageVal!="") {
        m_Message=MessageVal;
      } else {
        // The default caption shows every digit of de, including leading zeros and the check
        // digit.
        int len=de.Length;
        m_Message="";
        for (idx=0;idx<len;idx++) {
          m_Message+=(char)(de[idx]+48);
        }
      }
    }

    /// <summary>
    /// サイズを設定します。
    /// </summary>
    /// <returns>設定したサイズ</returns>
    protected override Size OnAdjustSize() {
      Size sz=new Size(0,0);
      int dlen=de.Length;
      int xlen;
      int mod;

      // Width in tenths of a module: 11 fixed modules plus 7 per m_Param1, matching m_DataWidth.
      // Default quiet zones add m_DefaultLeftQuiet modules on the left and 7 on the right.
      xlen=110+7*m_Param1*10;
      if (LeftQuiet==-1) {
        xlen+=m_DefaultLeftQuiet*10+70;
      }
      if (ModuleSize==-1) {
        ModuleSize=(ClipSize.Width!=-1)?264:330;
      }

      if (DpiX!=-1) {
        DpiConv();
      }

      int w=ClipSize.Width;
      if (LeftQuiet!=-1) {
        w-=(LeftQuiet+RightQuiet);
      }
      if (w<0) {
        w=0;
      }
      // A clip width picks the widest module that fits, never narrower than ModuleSize.
      mod=(ClipSize.Width!=-1)?(w*10/xlen):ModuleSize;
      if (mod<ModuleSize) {
        mod=ModuleSize;
      }
      ModuleSize=mod;

      if (LeftQuiet==-1) {
        LeftQuiet=ModuleSize*m_DefaultLeftQuiet;
        RightQuiet=ModuleSize*7;
      }
      if (MessageFont==null) {
        if (DpiX==-1) {
          MessageFont=new System.Drawing.Font("MS UI GOTHIC",ModuleSize*10/1000f,System.Drawing.GraphicsUnit.Millimeter);
        } else {
          MessageFont=new System.Drawing.Font("MS UI GOTHIC",ModuleSize*10,System.Drawing.GraphicsUnit.Pixel);
        }
      }

      m_DataWidth=11 * ModuleSize + 7 * m_Param1 * ModuleSize;
      sz.Width=m_DataWidth+LeftQuiet+RightQuiet;

      m_yModule=ModuleSize;
      if (DpiX!=-1) {
        m_yModule=m_yModule*DpiY/DpiX;
      }
      if (m_yModule<1) {
        m_yModule=1;
      }


      if (MinHeight==-1) {
        int unit=ModuleSize;
        if (DpiX!=-1) {
          // Converts a module of DpiX-based pixels into thousandths of a millimetre (25400 per
          // inch), plus 1. The height result is turned back into pixels with DpiY.
          unit=25400*unit/DpiX+1;
        }
        // The default height scales with module width: 8000 at a module of 264, 10000 at 330.
        MinHeight=8000*unit/264;
        if (DpiX!=-1) {
          MinHeight=MinHeight*DpiY/25400;
        }
      }

      // Unlike a width-based height, the bar height here is MinHeight alone.
      sz.Height=0;
      if (sz.Height<MinHeight) {
        sz.Height=MinHeight;
      }

      if (Message) {
        CheckWidth();
        sz.Height+=GetFontSize().Height+m_yModule;
      }
      // A taller clip height enlarges the image; a shorter one never shrinks it.
      if (ClipSize.Width!=-1 && sz.Height<ClipSize.Height) {
        sz.Height=ClipSize.Height;
      }

      return sz;
    }
  }
}
