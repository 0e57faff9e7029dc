using System;
using System.Collections;
using System.IO;
using System.Text;

namespace C1.C1Flash.Base
{
    /// <summary>Base of every SWF record.</summary>
    internal abstract class SwfRecord
    {
    }

    internal enum SwfTagCode
    {
        ShowFrame = 1, DefineShape = 2, PlaceObject = 4, RemoveObject = 5, DefineBits = 6,
        SetBackgroundColor = 9, DefineFont = 10, DoAction = 12, DefineFontInfo = 13,
        DefineSound = 14, StartSound = 15, DefineBitsLossless = 20, DefineBitsJPEG2 = 21,
        DefineShape2 = 22, PlaceObject2 = 26, RemoveObject2 = 28, DefineShape3 = 32,
        DefineButton2 = 34, DefineBitsJPEG3 = 35, DefineBitsLossless2 = 36, DefineEditText = 37,
        FrameLabel = 43, DefineFont2 = 48
    }

    /// <summary>Bitmap formats of DefineBitsLossless.</summary>
    internal enum BitmapFormat
    {
        ColorMapped8 = 3, Rgb15 = 4, Rgb24 = 5
    }

    internal enum FontEncoding
    {
        FeLatin, FeSjis, FeEuc
    }

    internal enum SoundChannels
    {
        Mono = 0, Stereo = 1
    }

    internal class SoundStreamInfo
    {
        public int SampleCount;
        /// <summary>0 = 5.5 kHz, 1 = 11 kHz, 2 = 22 kHz, 3 = 44 kHz.</summary>
        public int Rate;
        /// <summary>0 = 8 bit, 1 = 16 bit.</summary>
        public int SampleSize;
        public SoundChannels Channels;
        /// <summary>0 = uncompressed, 1 = ADPCM, 2 = MP3, 3 = uncompressed little-endian.</summary>
        public int Format;
        public byte[] Data;
        public int DataLength;
    }

    /// <summary>Hands out character IDs, starting at 1.</summary>
    internal static class IdAllocator
    {
        private static ushort _last;

        public static ushort CreateNewID()
        {
            return ++_last;
        }
    }

    /// <summary>
    /// A growing SWF byte buffer with a bit writer: bits go most significant first, and any byte
    /// write starts on a byte boundary; all values are little-endian.
    /// </summary>
    internal class FSWFStream
    {
        private MemoryStream _bytes = new MemoryStream();
        private uint _bitBuffer;
        private int _bitCount;

        public FSWFStream() { }

        /// <summary>Number of bytes written, counting a partly filled last byte.</summary>
        public uint Size
        {
            get
            {
                FlushBits();
                return (uint)_bytes.Length;
            }
        }

        internal void FlushBits()
        {
            if (_bitCount > 0)
            {
                _bytes.WriteByte((byte)(_bitBuffer << (8 - _bitCount)));
                _bitBuffer = 0;
                _bitCount = 0;
            }
        }

        public void WriteBits(uint value, int nBits)
        {
            for (int i = nBits - 1; i >= 0; i--)
            {
                _bitBuffer = (_bitBuffer << 1) | ((value >> i) & 1);
                if (++_bitCount == 8)
                {
                    _bytes.WriteByte((byte)_bitBuffer);
                    _bitBuffer = 0;
                    _bitCount = 0;
                }
            }
        }

        public void WriteByte(uint value)
        {
            FlushBits();
            _bytes.WriteByte((byte)value);
        }

        public void WriteWord(uint value)
        {
            WriteByte(value);
            WriteByte(value >> 8);
        }

        public void WriteDWord(uint value)
        {
            WriteWord(value);
            WriteWord(value >> 16);
        }

        public void WriteLargeData(byte[] data, uint size)
        {
            FlushBits();
            _bytes.Write(data, 0, (int)size);
        }

        public void Append(FSWFStream other)
        {
            byte[] data = other.ToArray();
            WriteLargeData(data, (uint)data.Length);
        }

        /// <summary>
        /// Writes a tag: the short header (code &lt;&lt; 6 | length) for bodies under 63 bytes,
        /// otherwise the long one (code &lt;&lt; 6 | 0x3F, then a 32-bit length); then the body.
        /// </summary>
        public void WriteToStream(SwfTagCode code, uint size, FSWFStream body)
        {
            if (size < 63)
            {
                WriteWord(((uint)code << 6) | size);
            }
            else
            {
                WriteWord(((uint)code << 6) | 0x3F);
                WriteDWord(size);
            }
            if (body != null)
            {
                Append(body);
            }
        }

        internal byte[] ToArray()
        {
            FlushBits();
            return _bytes.ToArray();
        }

        /// <summary>Bits needed to hold <paramref name="number"/>, plus <paramref name="sign"/> for a sign bit.</summary>
        public static int MinBits(uint number, int sign)
        {
            int bits = 0;
            while (number != 0)
            {
                bits++;
                number >>= 1;
            }
            return bits + sign;
        }

        /// <summary>Bits needed for a signed value.</summary>
        internal static int SignedBits(int value)
        {
            return MinBits((uint)Math.Abs(value), 1);
        }
    }

    /// <summary>An action record: the code, and for codes from 0x80 on a 16-bit length and the data.</summary>
    internal class FActionRecord
    {
        public byte Code;
        public byte[] Data;

        public FActionRecord(byte code, byte[] data)
        {
            Code = code;
            Data = data;
        }

        public void WriteToSWFStream(FSWFStream stream)
        {
            stream.WriteByte(Code);
            if (Code >= 0x80)
            {
                int length = Data == null ? 0 : Data.Length;
                stream.WriteWord((uint)length);
                if (length > 0)
                {
                    stream.WriteLargeData(Data, (uint)length);
                }
            }
        }
    }

    /// <summary>A string: UTF-8 when Unicode, the ANSI code page otherwise; optionally 0-terminated.</summary>
    internal class SwfString
    {
        private string _text;
        private bool _terminated;
        private bool _unicode;

        public SwfString(string text) : this(text, false) { }

        public SwfString(string text, bool terminated)
        {
            _text = text == null ? string.Empty : text;
            _terminated = terminated;
        }

        public string Text { get { return _text; } }
        public bool Terminated { set { _terminated = value; } }
        public bool Unicode { set { _unicode = value; } }

        private byte[] Bytes
        {
            get { return (_unicode ? Encoding.UTF8 : Encoding.Default).GetBytes(_text); }
        }

        public int ByteLength { get { return Bytes.Length + (_terminated ? 1 : 0); } }

        public void WriteToSWFStream(FSWFStream stream)
        {
            byte[] bytes = Bytes;
            stream.WriteLargeData(bytes, (uint)bytes.Length);
            if (_terminated)
            {
                stream.WriteByte(0);
            }
        }
    }

    /// <summary>RGB, or RGBA when HasAlpha.</summary>
    internal class SwfColor
    {
        public byte R, G, B, A;
        private bool _hasAlpha;

        public SwfColor(byte r, byte g, byte b, byte a)
        {
            R = r; G = g; B = b; A = a;
        }

        public bool HasAlpha { set { _hasAlpha = value; } }

        public void WriteToSWFStream(FSWFStream stream)
        {
            stream.WriteByte(R);
            stream.WriteByte(G);
            stream.WriteByte(B);
            if (_hasAlpha)
            {
                stream.WriteByte(A);
            }
        }
    }

    /// <summary>A RECT: 5-bit field size, then Xmin, Xmax, Ymin, Ymax in twips.</summary>
    internal class SwfRect
    {
        public int XMin, XMax, YMin, YMax;

        public SwfRect(int xMin, int xMax, int yMin, int yMax)
        {
            XMin = xMin; XMax = xMax; YMin = yMin; YMax = yMax;
        }

        public void WriteToSWFStream(FSWFStream stream)
        {
            int n = Math.Max(Math.Max(FSWFStream.SignedBits(XMin), FSWFStream.SignedBits(XMax)),
                Math.Max(FSWFStream.SignedBits(YMin), FSWFStream.SignedBits(YMax)));
            stream.WriteBits((uint)n, 5);
            stream.WriteBits((uint)XMin, n);
            stream.WriteBits((uint)XMax, n);
            stream.WriteBits((uint)YMin, n);
            stream.WriteBits((uint)YMax, n);
            stream.FlushBits();
        }
    }

    /// <summary>A MATRIX: optional scale and rotate/skew (16.16 fixed), translation in twips.</summary>
    internal class SwfMatrix
    {
        public double ScaleX = 1, ScaleY = 1, RotateSkew0, RotateSkew1;
        public int TranslateX, TranslateY;

        public bool Identity
        {
            get { return ScaleX == 1 && ScaleY == 1 && RotateSkew0 == 0 && RotateSkew1 == 0 && TranslateX == 0 && TranslateY == 0; }
        }

        private static void WritePair(FSWFStream stream, int a, int b)
        {
            int n = Math.Max(FSWFStream.SignedBits(a), FSWFStream.SignedBits(b));
            stream.WriteBits((uint)n, 5);
            stream.WriteBits((uint)a, n);
            stream.WriteBits((uint)b, n);
        }

        public void WriteToSWFStream(FSWFStream stream)
        {
            bool hasScale = ScaleX != 1 || ScaleY != 1;
            stream.WriteBits(hasScale ? 1U : 0U, 1);
            if (hasScale)
            {
                WritePair(stream, (int)(ScaleX * 65536), (int)(ScaleY * 65536));
            }
            bool hasRotate = RotateSkew0 != 0 || RotateSkew1 != 0;
            stream.WriteBits(hasRotate ? 1U : 0U, 1);
            if (hasRotate)
            {
                WritePair(stream, (int)(RotateSkew0 * 65536), (int)(RotateSkew1 * 65536));
            }
            WritePair(stream, TranslateX, TranslateY);
            stream.FlushBits();
        }
    }

    /// <summary>A CXFORM: multiply terms (8.8 fixed, 256 = 1.0) and add terms for R, G, B.</summary>
    internal class SwfColorTransform
    {
        public int RedMult = 256, GreenMult = 256, BlueMult = 256, AlphaMult = 256;
        public int RedAdd, GreenAdd, BlueAdd, AlphaAdd;

        protected void Write(FSWFStream stream, bool alpha)
        {
            int[] mult = alpha ? new int[] { RedMult, GreenMult, BlueMult, AlphaMult } : new int[] { RedMult, GreenMult, BlueMult };
            int[] add = alpha ? new int[] { RedAdd, GreenAdd, BlueAdd, AlphaAdd } : new int[] { RedAdd, GreenAdd, BlueAdd };
            bool hasMult = false, hasAdd = false;
            int n = 0;
            for (int i = 0; i < mult.Length; i++)
            {
                hasMult |= mult[i] != 256;
                hasAdd |= add[i] != 0;
            }
            for (int i = 0; i < mult.Length; i++)
            {
                if (hasMult) n = Math.Max(n, FSWFStream.SignedBits(mult[i]));
                if (hasAdd) n = Math.Max(n, FSWFStream.SignedBits(add[i]));
            }
            stream.WriteBits(hasAdd ? 1U : 0U, 1);
            stream.WriteBits(hasMult ? 1U : 0U, 1);
            stream.WriteBits((uint)n, 4);
            if (hasMult)
            {
                foreach (int v in mult) stream.WriteBits((uint)v, n);
            }
            if (hasAdd)
            {
                foreach (int v in add) stream.WriteBits((uint)v, n);
            }
            stream.FlushBits();
        }

        public virtual void WriteToSWFStream(FSWFStream stream)
        {
            Write(stream, false);
        }
    }

    /// <summary>A CXFORMWITHALPHA: as CXFORM with alpha terms.</summary>
    internal class SwfColorTransformAlpha : SwfColorTransform
    {
        public override void WriteToSWFStream(FSWFStream stream)
        {
            Write(stream, true);
        }
    }

    /// <summary>A SOUNDINFO record: sync flags, optional in/out points and loop count.</summary>
    internal class SwfSoundInfo
    {
        public bool SyncStop, SyncNoMultiple;
        public uint InPoint, OutPoint;
        public ushort LoopCount;

        public void WriteToSWFStream(FSWFStream stream)
        {
            stream.WriteBits(0, 2);
            stream.WriteBits(SyncStop ? 1U : 0U, 1);
            stream.WriteBits(SyncNoMultiple ? 1U : 0U, 1);
            stream.WriteBits(0, 1);
            stream.WriteBits(LoopCount != 0 ? 1U : 0U, 1);
            stream.WriteBits(OutPoint != 0 ? 1U : 0U, 1);
            stream.WriteBits(InPoint != 0 ? 1U : 0U, 1);
            if (InPoint != 0) stream.WriteDWord(InPoint);
            if (OutPoint != 0) stream.WriteDWord(OutPoint);
            if (LoopCount != 0) stream.WriteWord(LoopCount);
        }
    }

    /// <summary>A BUTTONRECORD of DefineButton2: states, character, depth, matrix, colour transform.</summary>
    internal class ButtonRecord
    {
        public bool StateHitTest, StateDown, StateOver, StateUp;
        public ushort CharacterId, Depth;
        public SwfMatrix Matrix = new SwfMatrix();
        public SwfColorTransformAlpha ColorTransform = new SwfColorTransformAlpha();

        public void WriteToSWFStream(FSWFStream stream)
        {
            stream.WriteBits(0, 4);
            stream.WriteBits(StateHitTest ? 1U : 0U, 1);
            stream.WriteBits(StateDown ? 1U : 0U, 1);
            stream.WriteBits(StateOver ? 1U : 0U, 1);
            stream.WriteBits(StateUp ? 1U : 0U, 1);
            stream.WriteWord(CharacterId);
            stream.WriteWord(Depth);
            Matrix.WriteToSWFStream(stream);
            ColorTransform.WriteToSWFStream(stream);
        }

        /// <summary>Writes the last record followed by the end-of-records flag (0).</summary>
        public void WriteEndRecordToSWFStream(FSWFStream stream)
        {
            WriteToSWFStream(stream);
            stream.WriteByte(0);
        }
    }

    /// <summary>A BUTTONCONDACTION: its size, the 16 condition bits, the actions and an end byte.</summary>
    internal class ButtonCondAction
    {
        public ushort Conditions;
        public ArrayList Actions = new ArrayList();

        public void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream body = new FSWFStream();
            foreach (FActionRecord action in Actions)
            {
                action.WriteToSWFStream(body);
            }
            body.WriteByte(0);
            stream.WriteWord(4 + body.Size);
            stream.WriteWord(Conditions);
            stream.Append(body);
        }
    }

    /// <summary>One step of a shape outline, in twips: a move (absolute), a line or a curve (relative).</summary>
    internal class ShapeEdge
    {
        public const int Move = 0, Line = 1, Curve = 2;
        public int Kind;
        public int X, Y, ControlX, ControlY;
        /// <summary>Style indexes set by a move in SwfShapeData (0 = none).</summary>
        public int FillStyle0, FillStyle1, LineStyle;

        /// <summary>Writes the records and the end record; moves set styles when setStyles is true.</summary>
        internal static void WriteRecords(FSWFStream stream, ArrayList edges, int fillBits, int lineBits,
            bool setStyles, int firstFill0, int yMove)
        {
            bool first = true;
            foreach (ShapeEdge e in edges)
            {
                if (e.Kind == Move)
                {
                    int x = e.X, y = e.Y + yMove;
                    int fill0 = setStyles ? e.FillStyle0 : (first ? firstFill0 : 0);
                    bool hasFill0 = setStyles || (first && fillBits > 0);
                    stream.WriteBits(0, 1);
                    stream.WriteBits(0, 1);
                    stream.WriteBits(setStyles ? 1U : 0U, 1);
                    stream.WriteBits(setStyles ? 1U : 0U, 1);
                    stream.WriteBits(hasFill0 ? 1U : 0U, 1);
                    stream.WriteBits(1, 1);
                    int n = Math.Max(FSWFStream.SignedBits(x), FSWFStream.SignedBits(y));
                    stream.WriteBits((uint)n, 5);
                    stream.WriteBits((uint)x, n);
                    stream.WriteBits((uint)y, n);
                    if (hasFill0) stream.WriteBits((uint)fill0, fillBits);
                    if (setStyles)
                    {
                        stream.WriteBits((uint)e.FillStyle1, fillBits);
                        stream.WriteBits((uint)e.LineStyle, lineBits);
                    }
                    first = false;
                }
                else if (e.Kind == Line)
                {
                    int n = Math.Max(2, Math.Max(FSWFStream.SignedBits(e.X), FSWFStream.SignedBits(e.Y)));
                    stream.WriteBits(1, 1);
                    stream.WriteBits(1, 1);
                    stream.WriteBits((uint)(n - 2), 4);
                    stream.WriteBits(1, 1);
                    stream.WriteBits((uint)e.X, n);
                    stream.WriteBits((uint)e.Y, n);
                }
                else
                {
                    int n = Math.Max(Math.Max(FSWFStream.SignedBits(e.ControlX), FSWFStream.SignedBits(e.ControlY)),
                        Math.Max(FSWFStream.SignedBits(e.X), FSWFStream.SignedBits(e.Y)));
                    n = Math.Max(2, n);
                    stream.WriteBits(1, 1);
                    stream.WriteBits(0, 1);
                    stream.WriteBits((uint)(n - 2), 4);
                    stream.WriteBits((uint)e.ControlX, n);
                    stream.WriteBits((uint)e.ControlY, n);
                    stream.WriteBits((uint)e.X, n);
                    stream.WriteBits((uint)e.Y, n);
                }
            }
            stream.WriteBits(0, 6);
            stream.FlushBits();
        }
    }

    /// <summary>A glyph SHAPE: one fill bit, no line bits, its outline and the end record.</summary>
    internal class GlyphShape
    {
        /// <summary>Fill style 0 selected by the first move.</summary>
        public int ShapeRecordFlag;
        /// <summary>Added to the y of every move.</summary>
        public int nYMove;
        public ArrayList Edges = new ArrayList();

        public void WriteToSWFStream(FSWFStream stream)
        {
            stream.WriteBits(1, 4);
            stream.WriteBits(0, 4);
            ShapeEdge.WriteRecords(stream, Edges, 1, 0, false, ShapeRecordFlag, nYMove);
        }
    }

    internal class SwfLineStyle
    {
        public ushort Width;
        public SwfColor Color;
    }

    /// <summary>A SHAPEWITHSTYLE: solid fill styles, line styles, the outline and the end record.</summary>
    internal class SwfShapeData
    {
        private bool _hasAlpha;
        public ArrayList FillColors = new ArrayList();
        public ArrayList LineStyles = new ArrayList();
        public ArrayList Edges = new ArrayList();

        public SwfShapeData() { }

        public bool HasAlpha { set { _hasAlpha = value; } }

        private static void WriteCount(FSWFStream stream, int count)
        {
            if (count < 255)
            {
                stream.WriteByte((uint)count);
            }
            else
            {
                stream.WriteByte(255);
                stream.WriteWord((uint)count);
            }
        }

        public void WriteToSWFStream(FSWFStream stream)
        {
            WriteCount(stream, FillColors.Count);
            foreach (SwfColor color in FillColors)
            {
                stream.WriteByte(0);
                color.HasAlpha = _hasAlpha;
                color.WriteToSWFStream(stream);
            }
            WriteCount(stream, LineStyles.Count);
            foreach (SwfLineStyle line in LineStyles)
            {
                stream.WriteWord(line.Width);
                line.Color.HasAlpha = _hasAlpha;
                line.Color.WriteToSWFStream(stream);
            }
            int fillBits = FSWFStream.MinBits((uint)FillColors.Count, 0);
            int lineBits = FSWFStream.MinBits((uint)LineStyles.Count, 0);
            stream.WriteBits((uint)fillBits, 4);
            stream.WriteBits((uint)lineBits, 4);
            ShapeEdge.WriteRecords(stream, Edges, fillBits, lineBits, true, 0, 0);
        }
    }
}
