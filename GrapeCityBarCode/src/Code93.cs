/*
 * Turns a byte string into bars in which every symbol value is 9 modules wide. OnCodeConv maps
 * each input byte through CHARMAP to one or two symbol values and can append two weighted mod-47
 * check values. It stores the result in de. OnAdjustSize uses de.Length to pick the module width,
 * quiet zones, font and image size. OnDrawImage walks de, drawing each value's three bars from
 * CODEMAP between fixed start and stop patterns. Sizing reads de and drawing reads ModuleSize,
 * LeftQuiet and m_yModule, so conversion must run before sizing and sizing before drawing.
 */
using System;
using System.Drawing;

namespace GrapeCity.BarCode {
  /// <summary>
  /// Code93クラスです。
  /// </summary>
  internal class Code93 : BarCodeBase {
    /// <summary>
    /// Marks a CHARMAP entry that yields only one value; OnCodeConv skips Val2 when it equals this.
    /// </summary>
    const byte ND=255;

    /// <summary>
    /// Bar pattern for one symbol value. The six numbers are alternating bar and space widths, each
    /// stored as modules minus one, and every entry sums to 3. With the six implied ones each value
    /// spans 9 modules; for example (0,2,0,0,0,1) draws bar 1, space 3, bar 1, space 1, bar 1,
    /// space 2.
    /// </summary>
    struct CODEMAP {
      public byte[] Maps;
      public CODEMAP(byte b1,byte b2,byte b3,byte b4,byte b5,byte b6) {
        Maps=new byte[6];
        Maps[0]=b1;
        Maps[1]=b2;
        Maps[2]=b3;
        Maps[3]=b4;
        Maps[4]=b5;
        Maps[5]=b6;
      }
      /// <summary>
      /// There are 47 entries, so any value reduced mod 47 by the check-value steps has a pattern.
      /// </summary>
      static public CODEMAP[] Datas = new CODEMAP[47] {
				new CODEMAP(0,2,0,0,0,1), 
				new CODEMAP(0,0,0,1,0,2), 
				new CODEMAP(0,0,0,2,0,1), 
				new CODEMAP(0,0,0,3,0,0), 
				new CODEMAP(0,1,0,0,0,2), 
				new CODEMAP(0,1,0,1,0,1), 
				new CODEMAP(0,1,0,2,0,0), 
				new CODEMAP(0,0,0,0,0,3), 
				new CODEMAP(0,2,0,1,0,0), 
				new CODEMAP(0,3,0,0,0,0), 
				new CODEMAP(1,0,0,0,0,2), 
				new CODEMAP(1,0,0,1,0,1), 
				new CODEMAP(1,0,0,2,0,0), 
				new CODEMAP(1,1,0,0,0,1), 
				new CODEMAP(1,1,0,1,0,0), 
				new CODEMAP(1,2,0,0,0,0), 
				new CODEMAP(0,0,1,0,0,2), 
				new CODEMAP(0,0,1,1,0,1), 
				new CODEMAP(0,0,1,2,0,0), 
				new CODEMAP(0,1,1,0,0,1), 
				new CODEMAP(0,2,1,0,0,0), 
				new CODEMAP(0,0,0,0,1,2), 
				new CODEMAP(0,0,0,1,1,1), 
				new CODEMAP(0,0,0,2,1,0), 
				new CODEMAP(0,1,0,0,1,1), 
				new CODEMAP(0,2,0,0,1,0), 
				new CODEMAP(1,0,1,0,0,1), 
				new CODEMAP(1,0,1,1,0,0), 
				new CODEMAP(1,0,0,0,1,1), 
				new CODEMAP(1,0,0,1,1,0), 
				new CODEMAP(1,1,0,0,1,0), 
				new CODEMAP(1,1,1,0,0,0), 
				new CODEMAP(0,0,1,0,1,1), 
				new CODEMAP(0,0,1,1,1,0), 
				new CODEMAP(0,1,1,0,1,0), 
				new CODEMAP(0,1,2,0,0,0), 
				new CODEMAP(0,1,0,0,2,0), 
				new CODEMAP(2,0,0,0,0,1), 
				new CODEMAP(2,0,0,1,0,0), 
				new CODEMAP(2,1,0,0,0,0), 
				new CODEMAP(0,0,1,0,2,0), 
				new CODEMAP(0,0,2,0,1,0), 
				new CODEMAP(1,0,0,0,2,0), 
				new CODEMAP(0,1,0,1,1,0), 
				new CODEMAP(2,0,1,0,0,0), 
				new CODEMAP(2,0,0,0,1,0), 
				new CODEMAP(0,1,1,1,0,0), 
  };
    }

    /// <summary>
    /// Maps an input byte, used as the array index, to one symbol value or a pair of them; Val2
    /// equal to ND means the byte yields a single value.
    /// </summary>
    struct CHARMAP {
      public byte Val1;
      public byte Val2;
      public CHARMAP(byte val1,byte val2) {
        Val1=val1;
        Val2=val2;
      }
      /// <summary>
      /// Holds 129 entries indexed by byte value, but OnCodeConv rejects bytes of 128 and above, so
      /// only entries 0 to 127 are read.
      /// </summary>
      static public CHARMAP[] Datas = new CHARMAP[129] {
				new CHARMAP(44,30  ), 
				new CHARMAP(43,10  ), 
				new CHARMAP(43,11  ), 
				new CHARMAP(43,12  ), 
				new CHARMAP(43,13  ), 
				new CHARMAP(43,14  ), 
				new CHARMAP(43,15  ), 
				new CHARMAP(43,16  ), 
				new CHARMAP(43,17  ), 
				new CHARMAP(43,18  ), 
				new CHARMAP(43,19  ), 
				new CHARMAP(43,20  ), 
				new CHARMAP(43,21  ), 
				new CHARMAP(43,22  ), 
				new CHARMAP(43,23  ), 
				new CHARMAP(43,24  ), 
				new CHARMAP(43,25  ), 
				new CHARMAP(43,26  ), 
				new CHARMAP(43,27  ), 
				new CHARMAP(43,28  ), 
				new CHARMAP(43,29  ), 
				new CHARMAP(43,30  ), 
				new CHARMAP(43,31  ), 
				new CHARMAP(43,32  ), 
				new CHARMAP(43,33  ), 
				new CHARMAP(43,34  ), 
				new CHARMAP(43,35  ), 
				new CHARMAP(44,10  ), 
				new CHARMAP(44,11  ), 
				new CHARMAP(44,12  ), 
				new CHARMAP(44,13  ), 
				new CHARMAP(44,14  ), 
				new CHARMAP(38 , ND), 
				new CHARMAP(45,10  ), 
				new CHARMAP(45,11  ), 
				new CHARMAP(45,12  ), 
				new CHARMAP(39 , ND), 
				new CHARMAP(42,ND), 
				new CHARMAP(45,15  ), 
				new CHARMAP(45,16  ), 
				new CHARMAP(45,17  ), 
				new CHARMAP(45,18  ), 
				new CHARMAP(45,19  ), 
				new CHARMAP(41,ND), 
				new CHARMAP(45,21  ), 
				new CHARMAP(36 , ND), 
				new CHARMAP(37 , ND), 
				new CHARMAP(40 , ND), 
				new CHARMAP(0 , ND), 
				new CHARMAP(1 , ND), 
				new CHARMAP(2 , ND), 
				new CHARMAP(3 , ND), 
				new CHARMAP(4 , ND), 
				new CHARMAP(5 , ND), 
				new CHARMAP(6 , ND), 
				new CHARMAP(7 , ND), 
				new CHARMAP(8 , ND), 
				new CHARMAP(9 , ND), 
				new CHARMAP(45,35  ), 
				new CHARMAP(44,15  ), 
				new CHARMAP(44,16  ), 
				new CHARMAP(44,17  ), 
				new CHARMAP(44,18  ), 
				new CHARMAP(44,19  ), 
				new CHARMAP(44,31  ), 
				new CHARMAP(10 , ND), 
				new CHARMAP(11 , ND), 
				new CHARMAP(12 , ND), 
				new CHARMAP(13 , ND), 
				new CHARMAP(14 , ND), 
				new CHARMAP(15 , ND), 
				new CHARMAP(16 , ND), 
				new CHARMAP(17 , ND), 
				new CHARMAP(18 , ND), 
				new CHARMAP(19 , ND), 
				new CHARMAP(20 , ND), 
				new CHARMAP(21 , ND), 
				new CHARMAP(22 , ND), 
				new CHARMAP(23 , ND), 
				new CHARMAP(24 , ND), 
				new CHARMAP(25 , ND), 
				new CHARMAP(26 , ND), 
				new CHARMAP(27 , ND), 
				new CHARMAP(28 , ND), 
				new CHARMAP(29 , ND), 
				new CHARMAP(30 , ND), 
				new CHARMAP(31 , ND), 
				new CHARMAP(32 , ND), 
				new CHARMAP(33 , ND), 
				new CHARMAP(34 , ND), 
				new CHARMAP(35 , ND), 
				new CHARMAP(44,20  ), 
				new CHARMAP(44,21  ), 
				new CHARMAP(44,22  ), 
				new CHARMAP(44,23  ), 
				new CHARMAP(44,24  ), 
				new CHARMAP(44,32  ), 
				new CHARMAP(46,10  ), 
				new CHARMAP(46,11  ), 
				new CHARMAP(46,12  ), 
				new CHARMAP(46,13  ), 
				new CHARMAP(46,14  ), 
				new CHARMAP(46,15  ), 
				new CHARMAP(46,16  ), 
				new CHARMAP(46,17  ), 
				new CHARMAP(46,18  ), 
				new CHARMAP(46,19  ), 
				new CHARMAP(46,20  ), 
				new CHARMAP(46,21  ), 
				new CHARMAP(46,22  ), 
				new CHARMAP(46,23  ), 
				new CHARMAP(46,24  ), 
				new CHARMAP(46,25  ), 
				new CHARMAP(46,26  ), 
				new CHARMAP(46,27  ), 
				new CHARMAP(46,28  ), 
				new CHARMAP(46,29  ), 
				new CHARMAP(46,30  ), 
				new CHARMAP(46,31  ), 
				new CHARMAP(46,32  ), 
				new CHARMAP(46,33  ), 
				new CHARMAP(46,34  ), 
				new CHARMAP(46,35  ), 
				new CHARMAP(44,25  ), 
				new CHARMAP(44,26  ), 
				new CHARMAP(44,27  ), 
				new CHARMAP(44,28  ), 
				new CHARMAP(44,29  ), 
				new CHARMAP(255 , ND), 
  };
    }

    /// <summary>
    /// 一時データをコード変換します。
    /// </summary>
    protected override void OnCodeConv() {
      base.OnCodeConv();
      int len=m_Symbol.Length;
      int idx;
      int p=0,q=0;
      // Sized for the worst case of two values per byte plus two check values; q counts the slots
      // actually filled.
      byte[] tmp_data=new byte[len*2+(CheckDigit?2:0)];

      for (idx=0;idx<len;idx++) {
        // Bytes of 128 and above have no usable CHARMAP entry and end conversion with BadValue.
        if (m_Symbol[p]>=128) {
          throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
        }
        CHARMAP d=CHARMAP.Datas[m_Symbol[p]];
        tmp_data[q++]=d.Val1;
        if (d.Val2!=ND) {
          tmp_data[q++]=d.Val2;
        }
        p++;
      }

      if (CheckDigit) {
        int sum=0;
        // The first check value weights each value by its distance from the end: the last value is
        // weighted 1, the one before it 2, and so on up to 20, then from 1 again. Example: values
        // 1,2 give 1*2+2*1=4, and 4 mod 47 is 4.
        for (idx=0;idx<q;idx++) {
          sum+=tmp_data[idx]*((q-idx-1)%20+1);
        }
        // Reduced mod 47 so the check value is one of the 47 CODEMAP patterns.
        tmp_data[q++] =(byte)(sum % 47);

        sum=0;
        // The second check value repeats the weighting, wrapping at 15, over the data plus the
        // first check value, so it must be computed after that value is appended.
        for (idx=0;idx<q;idx++) {
          sum+=tmp_data[idx]*((q-idx-1)%15+1);
        }
        // With data values 1,2 and first check value 4, the weights are 3,2,1: 1*3+2*2+4*1=11, so
        // 11 is appended.
        tmp_data[q++] =(byte)(sum % 47);
      }
      // Trims to the filled length; de.Length then sets the bar width in OnAdjustSize and the loop
      // count in OnDrawImage.
      de = new byte[q];
      System.Array.Copy(tmp_data,de,q);

      // A non-empty MessageVal replaces the caption. Otherwise the caption is rebuilt from the
      // input keeping only bytes 32 to 126, so other bytes are encoded in the bars but not shown.
      if (MessageVal!="") {
        m_Message=MessageVal;
      } else {
        m_Message="";
        p=0;
        for (idx=0;idx<len;idx++) {
          byte d=m_Symbol[p];
          if (d>=32 && d<127) {
            m_Message+=(char)d;
          }
          p++;
        }
      }
    }
    /// <summary>
    /// サイズを設定します。
    /// </summary>
    /// <returns>設定したサイズ</returns>
    protected override Size OnAdjustSize() {
      // Chooses the module width and returns the full image size, storing ModuleSize, LeftQuiet,
      // RightQuiet, MessageFont, m_DataWidth and m_yModule for OnDrawImage.
      Size sz=new Size(0,0);
      int xlen,mod;
      int DataLen=de.Length; 
      // Captured before MinHeight is overwritten with 5000, because this also decides whether the
      // height follows the width.
      bool useMinHeight=(MinHeight!=-1);

      // Total width in tenths of a module: 90 per value, 90 each for start and stop, 10 for the
      // end bar, plus 200 for two default quiet zones of 10 modules.
      xlen=DataLen*90+90+90+10;
      if (LeftQuiet==-1) {
        xlen+=200;
      }
      if (!useMinHeight) {
        MinHeight=5000;
      }
      if (ModuleSize==-1) {
        ModuleSize=(ClipSize.Width!=-1)?191:250;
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
      // With a clip width, the module is the widest that fits. For 5 values, default quiet zones
      // and a clip width of 50000, xlen is 840 and mod is 500000/840=595. The result never drops
      // below ModuleSize.
      mod=(ClipSize.Width!=-1)?(w*10/xlen):ModuleSize;
      if (mod<ModuleSize) {
        mod=ModuleSize;
      }
      ModuleSize=mod;

      if (LeftQuiet==-1) {
        // Default quiet zones are 10 modules per side, computed from the final module width.
        LeftQuiet=RightQuiet=ModuleSize*10;
      }
      if (MessageFont==null) {
        if (DpiX==-1) {
          // Font height is 12 modules; without DPI, ModuleSize divided by 1000 is read as
          // millimetres.
          MessageFont=new System.Drawing.Font("MS UI GOTHIC",ModuleSize*12/1000f,System.Drawing.GraphicsUnit.Millimeter);
        } else {
          MessageFont=new System.Drawing.Font("MS UI GOTHIC",ModuleSize*12,System.Drawing.GraphicsUnit.Pixel);
        }
      }

      // Nine modules per value, nine each for start and stop and one for the end bar, matching the
      // x advances in OnDrawImage.
      m_DataWidth=DataLen * 9 * ModuleSize + /*(ｽﾀｰﾄ1 + ｽﾄｯﾌﾟ1)*/(2 * 9 + 1) * ModuleSize;
      sz.Width=m_DataWidth+LeftQuiet+RightQuiet;

      m_yModule=ModuleSize;
      if (DpiX!=-1) {
        // Scales the vertical module by DpiY/DpiX so it covers the same physical length as a
        // horizontal module when the two resolutions differ.
        m_yModule=m_yModule*DpiY/DpiX;
      }
      if (m_yModule<1) {
        m_yModule=1;
      }

      sz.Height=0;
      if (!useMinHeight) {
        // Without a caller MinHeight, the bar height is 15% of the total width, DPI-adjusted, with
        // 5000 as a floor. With one, the height is just MinHeight.
        sz.Height=(DpiX!=-1)?(sz.Width*DpiY*15/100/DpiX):(sz.Width*15/100);
      }

      if (sz.Height<MinHeight) {
        sz.Height=MinHeight;
      }

      if (Message) {
        CheckWidth();
        // The caption adds the font height plus one vertical module of spacing.
        sz.Height+=GetFontSize().Height+m_yModule;
      }
      // A taller clip height enlarges the image; a shorter one never shrinks it.
      if (ClipSize.Width!=-1 && sz.Height<ClipSize.Height) {
        sz.Height=ClipSize.Height;
      }

      return sz;
    }

    /// <summary>
    /// バーコードイメージを描画します。
    /// </summary>
    protected override void OnDrawImage() {
      // Bars run from y=0 to h. With a caption, h is cut by the text area and the caption is drawn
      // at that y from LeftQuiet, with LeftTop replaced by Center.
      int h=m_DrawSize.Height;
      int DataLen=de.Length; 

      if (Message) {
        h-=GetFontSize().Height+m_yModule;
        DrawMessage(LeftQuiet,h,(MessagePos==GrapeCity.BarCode.ValueType.MessagePos.LeftTop)?GrapeCity.BarCode.ValueType.MessagePos.Center:MessagePos);
      }

      int x;
      // Drawn widths go through CalcBarRatio, while x always advances by the unadjusted
      // whole-module bar-plus-space widths.
      x=LeftQuiet;

      // スタートコード
      DrawBar(x,0,x+CalcBarRatio(ModuleSize*1),h);x+=ModuleSize*2;
      DrawBar(x,0,x+CalcBarRatio(ModuleSize*1),h);x+=ModuleSize*2;
      DrawBar(x,0,x+CalcBarRatio(ModuleSize*4),h);x+=ModuleSize*5;
      CODEMAP map; 
      int index;
      for (index=0;index<DataLen;index++) {
        // de holds only CHARMAP values or mod-47 check values, all within 0 to 46, so this lookup
        // stays in range.
        map=CODEMAP.Datas[de[index]];
        DrawBar(x,0,x+CalcBarRatio(ModuleSize*(map.Maps[0]+1)),h);x+=ModuleSize * (map.Maps[0] + map.Maps[1] + 2);
        DrawBar(x,0,x+CalcBarRatio(ModuleSize*(map.Maps[2]+1)),h);x+=ModuleSize * (map.Maps[2] + map.Maps[3] + 2);
        DrawBar(x,0,x+CalcBarRatio(ModuleSize*(map.Maps[4]+1)),h);x+=ModuleSize * (map.Maps[4] + map.Maps[5] + 2);
      }
      // ストップコード
      DrawBar(x,0,x+CalcBarRatio(ModuleSize*1),h);x+=ModuleSize*2;
      DrawBar(x,0,x+CalcBarRatio(ModuleSize*1),h);x+=ModuleSize*2;
      DrawBar(x,0,x+CalcBarRatio(ModuleSize*4),h);x+=ModuleSize*5;
      // 終端バー
      DrawBar(x,0,x+CalcBarRatio(ModuleSize*1),h);
    }
  }
}
