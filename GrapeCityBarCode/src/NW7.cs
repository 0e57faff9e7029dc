/*
 * Converts the input symbol into a sequence of NW7 (Codabar) element codes, sizes the image, then
 * draws it. OnCodeConv pads and validates the input and adds start, stop and check values to the
 * array de. It also builds the caption text. OnAdjustSize reads de to count long and narrow
 * elements and derives ModuleSize, LongModuleSize, the quiet zones and the height. OnDrawImage
 * then walks de again with those widths, so it must run after both. Values 0–19 index
 * CODEMAP.Datas directly, and the first twenty CHARMAP entries are in value order, so a value maps
 * back to its display character.
 */
using System;
using System.Drawing;

namespace GrapeCity.BarCode
{
    /// <summary>
    /// NW7(Codabar)バーコードクラス
    /// </summary>
    internal class NW7: BarCodeBase
    {
    #region コード変換（OnCodeConv）
        /// <summary>
        /// コード変換
        /// </summary>
        protected override void OnCodeConv()
        {
            base.OnCodeConv();
            int i,j,v=0,cnt=0,cc=0;

            // A FixLength of -1 means no fixed length; otherwise a shorter symbol is left-padded
            // with '0', so FixLength 5 turns "123" into "00123".
            if(FixLength != -1){
                if(m_Symbol.Length > FixLength){
                    throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);
                }
                else if(m_Symbol.Length < FixLength){
                    byte[] buf=new byte[FixLength];
                    i = 0;
                    while( i < FixLength - m_Symbol.Length ){
                        buf[i++] = (byte)'0';
                    }
                    foreach(byte b in m_Symbol){
                        buf[i++]=b;
                    }
                    m_Symbol=buf;
                }
            }
            // Room for every input character plus an inserted start, stop and optional check
            // value.
            byte[] sym = new byte[m_Symbol.Length + 2 + (CheckDigit ? 1 : 0)];
            i = 0;
            while( i < m_Symbol.Length ){
                // Linear search that stops at the first matching entry or at the terminator whose
                // Char is 0.
                for(j=0;CHARMAP.Datas[j].Char!=0&&CHARMAP.Datas[j].Char!=m_Symbol[v];j++);
                if(CHARMAP.Datas[j].Char == 0){
                    throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
                }
                // If the first character is a data value (below 16), start value 16 is inserted
                // ahead of it; cc sums every value stored, for the check digit.
                if(CHARMAP.Datas[j].Val < 16 && i == 0){
                    sym[cnt++] = 16;
                    cc += 16;
                }
                cc += sym[cnt] = CHARMAP.Datas[j].Val;
                // A value of 16 or more after the first position is taken as the stop character,
                // and any input after it is ignored.
                if(CHARMAP.Datas[j].Val >= 16 && i != 0){
                    cnt++;
                    break;
                }
                i++;v++;cnt++;
            }
            // With no explicit stop, value 16 is appended, so "123" becomes 16,1,2,3,16.
            if(sym[cnt-1] < 16){
                sym[cnt++] = 16;
                cc += 16;
            }
            // The check value makes the total a multiple of 16 and goes just before the stop: for
            // 16,1,2,3,16, cc is 38, 38 % 16 is 6, the check is 10, and the sum becomes 48.
            if(CheckDigit){
                int chkdgt=cc%16;
                if(chkdgt != 0){
                    chkdgt = 16 - chkdgt;
                }
                sym[cnt] = sym[cnt-1];
                sym[cnt-1] = (byte)chkdgt;

                cnt++;
            }
            de=new byte[cnt];
            System.Array.Copy(sym,de,cnt);
            
            // An empty MessageVal means the caption shows the encoded characters, start, stop and
            // check included, so 16,1,2,3,10,16 reads "a123-a".
            if( MessageVal != "" ){
                m_Message = MessageVal;
            }
            else{
                int s = de.Length;
                m_Message="";
                for(i=0;i<s;i++){
                    m_Message += (char)CHARMAP.Datas[de[i]].Char;
                }
            }
        }
    #endregion
    #region 画像サイズ調整（OnAdjustSize）
        /// <summary>
        /// 画像サイズ調整
        /// </summary>
        /// <returns>画像サイズ</returns>
        protected override Size OnAdjustSize()
        {
            Size size = new Size(0,0);

            int w,l,v,s = de.Length;
            // Long-to-narrow width ratio times ten; 25 means 2.5, and given sizes 500 and 200 also
            // give 25.
            int ratio = 25;
            bool EvalHeight = !(MinHeight==-1);
            bool EvalXY = (ModuleSize > 0 && LongModuleSize > 0);
            if(EvalXY){
                ratio = LongModuleSize * 10 /ModuleSize;
            }
            int cnt=0,cnt2=0;
            int i,j;
            // Each character has seven elements; a 1 in Maps marks a long element and a 0 a narrow
            // one.
            for(i=0;i<s;i++){
                for(j=0;j<7;j++){
                    if(CODEMAP.Datas[de[i]].Maps[j] == 1){
                        cnt++;
                    }
                    else{
                        cnt2++;
                    }
                }
            }
            // Width in units where a narrow element is 10, counting one narrow gap between
            // characters; cnt 10, cnt2 25, s 5 give 250+250+40 = 540, and the default quiet zones
            // add 200.
            w = cnt * 10 * ratio / 10 + cnt2 * 10 + (s-1) * 10;
            if(LeftQuiet == -1){
                w+=200;
            }
            if(LongModuleSize == -1){
                LongModuleSize = 0;
            }
            if(!EvalHeight){
                // Without a given MinHeight the floor is 5000, in the same units as ModuleSize
                // (thousandths of a millimetre when no DPI is set, as the caption font size
                // shows).
                MinHeight = 5 * 1000;
            }
            if(ModuleSize == -1){
                ModuleSize = (ClipSize.Width == -1 ? 250 : 191);
            }

            if(DpiX != -1){
                DpiConv();
            }

            int w2 = ClipSize.Width;
            if(LeftQuiet != -1){
                w2-=LeftQuiet+RightQuiet;
            }
            if(w2 < 0){
                w2=0;
            }

            // With a clip width the module scales to fill it: w2 74000 over w 740 gives 1000,
            // never below ModuleSize.
            l=(ClipSize.Width == -1 ? ModuleSize : w2 * 10 / w);
            if(l < ModuleSize){
                l=ModuleSize;
            }

            // Only when the ratio was not fixed by the caller is the long width fitted to the
            // spare clip width; a result outside 2.5–3.0 times the module falls back to the
            // rounded ratio, e.g. l 250 gives 625.
            if(EvalXY == false && ClipSize.Width != -1){
                v=s*6*l+(s-1)*l+20*l;
                v=(w2 > v ? (ClipSize.Width - v) / (s*3)
                    : (l*ratio+5)/10
                );
                if((v*10/l > 30)
                    || (v*10/l < 25)) {
                    v=(l*ratio+5)/10;
                }
            }
            else{
                v=(l*ratio+5)/10;
            }
            // A LongModuleSize given by the caller acts as a minimum.
            if (v < LongModuleSize)
            {
                v = LongModuleSize;
            }
            ModuleSize = l;
            LongModuleSize = v;

            // Default quiet zones are ten modules on each side, matching the 200 units added to w.
            if(LeftQuiet == -1){
                LeftQuiet=RightQuiet=ModuleSize*10;
            }

            if(MessageFont==null){
                if(DpiX==-1) {
                    MessageFont=new Font("MS UI GOTHIC",(float)(ModuleSize*12/1000.0),GraphicsUnit.Millimeter);
                }
                else {
                    MessageFont=new Font("MS UI GOTHIC",(float)(ModuleSize*12),GraphicsUnit.Pixel);
                }
            }

            m_DataWidth=(int)(cnt*LongModuleSize+cnt2*ModuleSize+(s-1)*ModuleSize);
            size.Width=(int)(m_DataWidth+LeftQuiet+RightQuiet);

            // Vertical unit scaled for unequal horizontal and vertical DPI, kept at least 1.
            m_yModule=ModuleSize;
            if(DpiX != -1){
                m_yModule = m_yModule *DpiY / DpiX;
            }
            if(m_yModule < 1){
                m_yModule = 1;
            }
            size.Height=0;
            // Without a given MinHeight the bars are 15% of the total width high, but never below
            // the 5000 floor.
            if(!EvalHeight){
                size.Height = (DpiX != -1 ? size.Width *DpiY * 15/100/DpiX
                    : size.Width * 15/100);
            }
            if(size.Height < MinHeight){
                size.Height = MinHeight;
            }		

            #region メッセージ表示
            if(Message){
                CheckWidth();
                // The caption sits below the bars, with one vertical module of space above it.
                size.Height += GetFontSize().Height + m_yModule;
            }
            #endregion

            if(ClipSize.Width != -1 && size.Height < ClipSize.Height)
            {
                size.Height = ClipSize.Height;
            }

            return size;
        }
    #endregion
    #region 画像生成（OnDrawImage）
        /// <summary>
        /// 画像生成
        /// </summary>
        protected override void OnDrawImage()
        {
            int h = m_DrawSize.Height;
            int l = de.Length;

            #region メッセージ表示
            if(Message)
            {
                // The height reserved below the bars for the caption is taken off here, so the
                // bars end where the text starts.
                h -= (GetFontSize().Height + m_yModule);
                DrawMessage(
                    LeftQuiet,
                    h,
                    (MessagePos == GrapeCity.BarCode.ValueType.MessagePos.Default)
                        ? GrapeCity.BarCode.ValueType.MessagePos.Center
                        : MessagePos);
            }
            #endregion

            int x = LeftQuiet;
            for(int i=0;i<l;i++)
            {
                CODEMAP map=CODEMAP.Datas[de[i]];
                for(int j=0;j<7;j++)
                {
                    int w =(map.Maps[j] == 1 ? LongModuleSize : ModuleSize);
                    // Even elements (0, 2, 4, 6) are bars and odd ones are spaces; x moves by the
                    // full element width whether or not anything is drawn.
                    if(j % 2 == 0)
                    {
                        DrawBar(	
                            x,
                            0,
                            x+CalcBarRatio(w),
                            h);
                    }
                    x += w;
                }
                // A narrow gap separates adjacent characters.
                x += ModuleSize;
            }
        }
    #endregion
        /// <summary>
        /// コード変換の構造体CODEMAPの構造体
        /// </summary>
        private struct CODEMAP
        {
            /// <summary>
            /// Seven element widths for one value, indexed by the values held in de.
            /// </summary>
            public byte[] Maps;
            public static CODEMAP[] Datas = new CODEMAP[]{
                new CODEMAP(0,0,0,0,0,1,1),
                new CODEMAP(0,0,0,0,1,1,0),
                new CODEMAP(0,0,0,1,0,0,1),
                new CODEMAP(1,1,0,0,0,0,0),
                new CODEMAP(0,0,1,0,0,1,0),
                new CODEMAP(1,0,0,0,0,1,0),
                new CODEMAP(0,1,0,0,0,0,1),
                new CODEMAP(0,1,0,0,1,0,0),
                new CODEMAP(0,1,1,0,0,0,0),
                new CODEMAP(1,0,0,1,0,0,0),
                new CODEMAP(0,0,0,1,1,0,0),
                new CODEMAP(0,0,1,1,0,0,0),
                new CODEMAP(1,0,0,0,1,0,1),
                new CODEMAP(1,0,1,0,0,0,1),
                new CODEMAP(1,0,1,0,1,0,0),
                new CODEMAP(0,0,1,0,1,0,1),
                new CODEMAP(0,0,1,1,0,1,0),
                new CODEMAP(0,1,0,1,0,0,1),
                new CODEMAP(0,0,0,1,0,1,1),
                new CODEMAP(0,0,0,1,1,1,0)
            };
            public CODEMAP (byte b1,byte b2, byte b3, byte b4,byte b5,byte b6,byte b7)
            {
                this.Maps=new byte[7];
                this.Maps[0]=b1;
                this.Maps[1]=b2;
                this.Maps[2]=b3;
                this.Maps[3]=b4;
                this.Maps[4]=b5;
                this.Maps[5]=b6;
                this.Maps[6]=b7;
            }
        }
        /// <summary>
        /// 変換文字の構造体CHARMAP
        /// </summary>
        private struct CHARMAP
        {
            public byte Char;
            public byte Val;
            /// <summary>
            /// Entries up to the first alias are in value order, so Datas[value].Char gives the
            /// display character; later entries are alternative input letters for the same values,
            /// and the '\0' entry ends the lookup.
            /// </summary>
            public static CHARMAP[] Datas = new CHARMAP[]{
                new CHARMAP('0',0),
                new CHARMAP('1',1),
                new CHARMAP('2',2),
                new CHARMAP('3',3),
                new CHARMAP('4',4),
                new CHARMAP('5',5),
                new CHARMAP('6',6),
                new CHARMAP('7',7),
                new CHARMAP('8',8),
                new CHARMAP('9',9),
                new CHARMAP('-',10),
                new CHARMAP('$',11),
                new CHARMAP(':',12),
                new CHARMAP('/',13),
                new CHARMAP('.',14),
                new CHARMAP('+',15),
                new CHARMAP('a',16),
                new CHARMAP('b',17),
                new CHARMAP('c',18),
                new CHARMAP('d',19),
                new CHARMAP('\\',11),
                new CHARMAP('t',16),
                new CHARMAP('A',16),
                new CHARMAP('T',16),
                new CHARMAP('n',17),
                new CHARMAP('B',17),
                new CHARMAP('N',17),
                new CHARMAP('*',18),
                new CHARMAP('C',18),
                new CHARMAP('e',19),
                new CHARMAP('D',19),
                new CHARMAP('E',19),
                new CHARMAP('\0',0)
            };
            public CHARMAP(char ch,byte val)
            {
                this.Char=(byte)ch;
                this.Val=val;
            }
        }
    }
}
