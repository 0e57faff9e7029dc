/*
 * Builds the binary bodies of SWF tags. Most tag classes buffer their fields into a fresh
 * FSWFStream in the order the tag layout requires, then pass that buffer, its size and a
 * SwfTagCode to the outer stream's WriteToStream. Display-list tags (place, remove, frame,
 * background, sound start, actions, labels) carry depths and ids that the caller chooses.
 * CharacterTag subclasses instead take a new ID from IdAllocator when constructed and write it
 * first. Optional fields sit behind flag bits derived from the same booleans or null checks that
 * later decide whether the field is written, so flags and data stay in step. Font, button and
 * bitmap tags build inner buffers first, because their headers hold offsets, counts or sizes
 * computed from those buffers.
 */
using System;
using System.IO;
using System.Text;

namespace C1.C1Flash.Base
{
    #region SWF tags
    #region action tags
    /// <summary>
    /// Root of the tag hierarchy: the default WriteToSWFStream emits nothing and IsShowFrame
    /// reports false, so subclasses override only what they need.
    /// </summary>
    internal abstract class SwfTag : SwfRecord
    {
        public SwfTag() { }

        public virtual void WriteToSWFStream(FSWFStream stream) { }

        /// <summary>
        /// Among the tags here only ShowFrameTag overrides this to return true.
        /// </summary>
        internal virtual bool IsShowFrame()
        {
            return false;
        }
    }

    /// <summary>
    /// Base for the display-list and action tags; it writes nothing by itself, and subclasses
    /// supply the body.
    /// </summary>
    internal class SwfBlankTag : SwfTag
    {
        public SwfBlankTag() { }

        public override void WriteToSWFStream(FSWFStream stream)
        {
        }
    }

    /// <summary>
    /// Collects action records and writes them as one action block that ends in a zero byte, under
    /// the DoAction code.
    /// </summary>
    internal class DoActionTag : SwfBlankTag
    {
        private System.Collections.ArrayList _actions = new System.Collections.ArrayList();

        public DoActionTag()
        {
        }

        /// <summary>
        /// Actions are written in the order they are added.
        /// </summary>
        public void AddAction(FActionRecord action)
        {
            _actions.Add(action);
        }

        public override void WriteToSWFStream(FSWFStream stream)
        {
            // The actions are buffered first so that the finished block's size is known when it is
            // handed to the outer stream.
            FSWFStream actionStream = new FSWFStream();
            foreach (FActionRecord actions in this._actions)
            {
                actions.WriteToSWFStream(actionStream);
            }
            // The zero byte closes the action list. It is written even when no actions were added,
            // so an empty tag still has a one-byte body.
            actionStream.WriteByte(0);
            stream.WriteToStream(SwfTagCode.DoAction, actionStream.Size, actionStream);
        }
    }

    internal class FrameLabelTag : SwfBlankTag
    {
        private SwfString _pName;

        /// <summary>
        /// The label is converted to a SwfString once here, and every later write reuses that
        /// object.
        /// </summary>
        public FrameLabelTag(string framename)
        {
            _pName = new SwfString(framename, true);
        }

        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream frameLabelStream = new FSWFStream();
            _pName.WriteToSWFStream(frameLabelStream);
            stream.WriteToStream(SwfTagCode.FrameLabel, frameLabelStream.Size, frameLabelStream);
        }
    }

    #endregion

    #region control tags
    /// <remarks>
    /// Data structure for Placing and Moving.
    /// Adding a DisplayObject to the display list.
    /// </remarks>
    internal class PlaceObjectTag : SwfBlankTag
    {
        private ushort _nCharacterID;
        private ushort _nDepth;
        private SwfMatrix _pMatrix;
        private SwfColorTransform _pColorTransform;

        /// <summary>
        /// matrix is required; a null one throws ArgumentNullException with no parameter name.
        /// colorTransform may be null.
        /// </summary>
        public PlaceObjectTag(ushort characterID, ushort depth, SwfMatrix matrix, SwfColorTransform colorTransform)
        {
            if (matrix == null)
            {
                throw new ArgumentNullException();
            }

            this._nCharacterID = characterID;
            this._nDepth = depth;
            this._pMatrix = matrix;
            this._pColorTransform = colorTransform;
        }

        /// <summary>
        /// Body is the character id word, then the depth word, then the matrix, then the color
        /// transform only if one was given. No flag marks the transform, so only the body size
        /// shows whether it is present.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream placeStream = new FSWFStream();
            placeStream.WriteWord((uint)this._nCharacterID);
            placeStream.WriteWord((uint)this._nDepth);
            this._pMatrix.WriteToSWFStream(placeStream);
            if (this._pColorTransform != null) this._pColorTransform.WriteToSWFStream(placeStream);
            stream.WriteToStream(SwfTagCode.PlaceObject, placeStream.Size, placeStream);
 
        }
    }

    /// <remarks>
    /// Data structure for Placing and Moving.
    /// Adding a DisplayObject to the display list.
    /// </remarks>
    internal class PlaceObject2Tag : SwfBlankTag
    {

        /// <summary>
        /// Presence flags supplied by the caller. The name, matrix and color transform flags are
        /// not stored; they are derived from null checks when writing.
        /// </summary>
        private bool _bHasClipDepth;
        private bool _bHasRatio;
        private bool _bHasChar;
        private bool _bHasMove;
        private ushort _nDepth;
        private ushort _nCharacterID;
        private SwfMatrix _pMatrix;
        private SwfColorTransformAlpha _pColorTransform;
        private ushort _nRatio;
        private SwfString _pName;
        private ushort _nClipDepth;

        /// <summary>
        /// Only stores the arguments. name, matrix and colorTransform may be null, and a null or
        /// identity matrix, a null transform and a null name are left out of the written tag.
        /// </summary>
        public PlaceObject2Tag(bool hasClipDepth, bool hasRatio,
            bool hasChar, bool hasMove, ushort depth, ushort characterID,
            SwfMatrix matrix, SwfColorTransformAlpha colorTransform, ushort ratio,
            SwfString name, ushort clipDepth)
        {

            this._bHasClipDepth = hasClipDepth;
            this._bHasRatio = hasRatio;
            this._bHasChar = hasChar;
            this._bHasMove = hasMove;
            this._nDepth = depth;
            this._nCharacterID = characterID;
            this._pMatrix = matrix;
            this._pColorTransform = colorTransform;
            this._nRatio = ratio;
            this._pName = name;
            this._nClipDepth = clipDepth;
        }

        public ushort CharacterId
        {
            get
            {
                return _nCharacterID;
            }
        }

        /// <summary>
        /// Settable so the depth can change after construction; the next write uses the new value.
        /// </summary>
        public ushort Depth
        {
            get
            {
                return _nDepth;
            }
            set
            {
                _nDepth = value;
            }
        }

        /// <summary>
        /// Fills in a transform only when none is set, so a transform given to the constructor or
        /// set earlier is kept.
        /// </summary>
        internal void SetColorTransformIfAbsent(SwfColorTransformAlpha ctf)
        {
            if (this._pColorTransform == null)
            {
                this._pColorTransform = ctf;
            }
        }

        /// <summary>
        /// Writes one flag byte, the depth word, then each optional field in a fixed order, each
        /// behind the same condition that set its flag. Example: hasChar true, a non-identity
        /// matrix and nothing else give the flag bits 00000110, followed by depth, character id and
        /// matrix.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream placeStream = new FSWFStream();
            // The first bit is always zero; the seven flags after it complete the byte.
            placeStream.WriteBits(0U, 1);
            placeStream.WriteBits(this._bHasClipDepth ? 1U : 0U, 1);
            placeStream.WriteBits((this._pName == null) ? 0U : 1U, 1);
            placeStream.WriteBits(this._bHasRatio ? 1U : 0U, 1);
            placeStream.WriteBits((this._pColorTransform == null) ? 0U : 1U, 1);
            // The matrix flag is set only for a non-null, non-identity matrix, matching what is
            // written below.
            placeStream.WriteBits((this._pMatrix == null || this._pMatrix.Identity) ? 0U : 1U, 1);
            placeStream.WriteBits(this._bHasChar ? 1U : 0U, 1);
            placeStream.WriteBits(this._bHasMove ? 1U : 0U, 1);
            placeStream.WriteWord((uint)this._nDepth);
            // The character id is written only when hasChar is set, although the field always
            // holds a value.
            if (this._bHasChar)
            {
                placeStream.WriteWord((uint)this._nCharacterID);
            }

            if (this._pMatrix != null && !this._pMatrix.Identity)
            {
                this._pMatrix.WriteToSWFStream(placeStream);
            }
            if (this._pColorTransform != null)
            {
                this._pColorTransform.WriteToSWFStream(placeStream);
            }
            // Ratio and clip depth follow the color transform, and the name comes last. This order
            // must match the order of the flag bits above for the fields to be read back
            // correctly.
            if (this._bHasRatio)
            {
                placeStream.WriteWord((uint)_nRatio);
            }
            if (this._bHasClipDepth)
            {
                placeStream.WriteWord((uint)_nClipDepth);
            }
            if (this._pName != null)
            {
                this._pName.WriteToSWFStream(placeStream);
            }

            stream.WriteToStream(SwfTagCode.PlaceObject2, placeStream.Size, placeStream);
        }
    }

    /// <remarks>
    /// Data structure for Placing and Moving.
    /// Removing a DisplayObject from the display list.
    /// </remarks>
    internal class RemoveObjectTag : SwfBlankTag
    {
        private ushort _nCharacterID;
        private ushort _nDepth;

        public RemoveObjectTag(ushort id, ushort depth)
        {
            _nCharacterID = id;
            _nDepth = depth;
        }

        public ushort Depth
        {
            get
            {
                return _nDepth;
            }
            set
            {
                _nDepth = value;
            }
        }

        public ushort CharacterId
        {
            get
            {
                return _nCharacterID;
            }
            set
            {
                _nCharacterID = value;
            }
        }

        /// <summary>
        /// Body is the character id word followed by the depth word, four bytes in all.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream fstream = new FSWFStream();
            fstream.WriteWord((uint)_nCharacterID);
            fstream.WriteWord((uint)_nDepth);
            stream.WriteToStream(SwfTagCode.RemoveObject, fstream.Size, fstream);
        }
    }

    /// <remarks>
    /// Data structure for Placing and Moving.
    /// Removing a DisplayObject from the display list.
    /// </remarks>
    internal class RemoveObject2Tag : SwfBlankTag
    {
        private ushort _nDepth;

        public RemoveObject2Tag(ushort depth)
        {
            _nDepth = depth;
        }

        public ushort Depth
        {
            get
            {
                return _nDepth;
            }
            set
            {
                _nDepth = value;
            }
        }

        /// <summary>
        /// Unlike RemoveObjectTag, only the depth word is written, two bytes in all.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream fstream = new FSWFStream();
            fstream.WriteWord((uint)_nDepth);
            stream.WriteToStream(SwfTagCode.RemoveObject2, fstream.Size, fstream);
        }
    }
    /// <remarks>
    /// Data structure for Adding a color to the 
    /// background of the display area each time a display list is rendered.
    /// </remarks>
    internal class SetBackgroundColorTag : SwfBlankTag
    {
        private SwfColor _pColor;
        public SetBackgroundColorTag(SwfColor color)
        {
            _pColor = color;
        }

        /// <summary>
        /// The color writes itself into the body buffer; _pColor is used without a check, so it
        /// must be non-null.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream bgStream = new FSWFStream();
            _pColor.WriteToSWFStream(bgStream);
            stream.WriteToStream(SwfTagCode.SetBackgroundColor, bgStream.Size ,bgStream);
        }
    }

    internal class ShowFrameTag : SwfBlankTag
    {
        public ShowFrameTag() { }
        public override void WriteToSWFStream(FSWFStream stream)
        {
            // ShowFrame has an empty body, so a size of zero and no buffer are passed.
            stream.WriteToStream(SwfTagCode.ShowFrame, 0, null);
        }

        internal override bool IsShowFrame()
        {
            return true;
        }
    }

    /// <summary>
    /// Starts a defined sound: the body is the sound id word followed by the sound info record.
    /// </summary>
    internal class StartSoundTag : SwfBlankTag
    {
        private ushort _nSoundId;
        private SwfSoundInfo _pSoundInfo;

        public StartSoundTag(ushort id, SwfSoundInfo si)
        {
            _nSoundId = id;
            _pSoundInfo = si;
        }

        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream soundStream = new FSWFStream();
            soundStream.WriteWord((uint)_nSoundId);
            // _pSoundInfo is written without a null check, so a StartSoundTag needs a non-null
            // info.
            _pSoundInfo.WriteToSWFStream(soundStream);
            stream.WriteToStream(SwfTagCode.StartSound, soundStream.Size, soundStream);
        }
    }
    #endregion

    #region character define tags
    /// <summary>
    /// Base for tags that define a character. Every instance, including each subclass instance,
    /// gets a fresh id from IdAllocator in its constructor.
    /// </summary>
    internal class CharacterTag : SwfTag
    {
        private ushort _charId = 0;

        public CharacterTag()
        {
            // Each construction calls CreateNewID, even for a tag that is never written.
            this._charId = IdAllocator.CreateNewID();
        }

        public override void WriteToSWFStream(FSWFStream stream)
        {
        }

        /// <summary>
        /// Virtual and settable, so a caller can replace the allocated id. Every subclass except
        /// FontInfoTag writes this value as the first word of its body.
        /// </summary>
        public virtual ushort ID
        {
            get { return this._charId; }
            set { this._charId = value; }
        }
    }

    /// <summary>
    /// Writes the character id followed by the byte array exactly as given, under the DefineBits
    /// code.
    /// </summary>
    internal class DefineBitsTag : CharacterTag
    {
        private byte[] _PNGS;

        public DefineBitsTag(byte[] image)
        {
            this._PNGS = image;
        }

        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream defStream = new FSWFStream();

            defStream.WriteWord((uint)this.ID);
            defStream.WriteLargeData(this._PNGS, (uint)this._PNGS.Length);

            stream.WriteToStream(SwfTagCode.DefineBits, defStream.Size, defStream);
        }
    }

    /// <summary>
    /// Wraps JPEG bytes in a DefineBitsJPEG2 tag. The three constructors differ only in where the
    /// bytes come from: an array, an Image, or a file.
    /// </summary>
    internal class DefineJpegTag : CharacterTag
    {
        private byte[] _data;

        public DefineJpegTag(byte[] jpegStream)
        {
            this._data = jpegStream;
        }

        /// <summary>
        /// Accepts only images whose RawFormat is JPEG, then saves the image again in that format
        /// to memory to obtain its bytes.
        /// </summary>
        public DefineJpegTag(System.Drawing.Image img)
        {
            // Any other format throws ArgumentException with a localized message before anything
            // is saved.
            if (!img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
            {
                throw new ArgumentException(C1.Util.Localization.C1Localizer.GetString("Not a JPEG image."));
            }
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            img.Save(ms, img.RawFormat);
            byte[] data = ms.ToArray();
            this._data = data;

            ms.Close();
        }

        /// <summary>
        /// Reads the whole file into memory. The file is opened read-only with read sharing, so
        /// other readers can keep it open.
        /// </summary>
        public DefineJpegTag(string jpegFileName)
        {
            System.IO.FileStream fs = System.IO.File.Open(jpegFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            // Seeking to the end returns the file length, which sizes the buffer; the position is
            // then reset to the start before reading.
            int pos = (int)fs.Seek(0, System.IO.SeekOrigin.End);
            fs.Seek(0, System.IO.SeekOrigin.Begin);

            byte[] data = new byte[pos];
            fs.Read(data, 0, pos);

            this._data = data;
            fs.Close();
        }

        /// <summary>
        /// The body is 8 bytes longer than the data: the 2-byte id, 4 marker bytes before the data
        /// and 2 marker bytes after it.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream fstream = new FSWFStream();

            //  1. Write ID
            fstream.WriteWord((uint)this.ID);

            //  2. Write Marker for Header
            fstream.WriteByte(255);
            fstream.WriteByte(217);
            fstream.WriteByte(255);
            fstream.WriteByte(216);

            //  3. Write "real" JPEG-Data.
            fstream.WriteLargeData(this._data, (uint)this._data.Length);

            //  4. Write marker for Entry
            fstream.WriteByte(255);
            fstream.WriteByte(217);

            stream.WriteToStream(SwfTagCode.DefineBitsJPEG2, fstream.Size, fstream);
        }


    }

    /// <summary>
    /// Like DefineJpegTag, but a separate alpha block follows the JPEG bytes, and an offset written
    /// ahead of them locates that block.
    /// </summary>
    internal class DefineJpeg3Tag : CharacterTag
    {
        private byte[] _baDataJpgRGB;
        private byte[] _baDataJpgAlpha;

        public DefineJpeg3Tag(byte[] JPEGStream, byte[] alphaStream)
        {
            this._baDataJpgRGB = JPEGStream;
            this._baDataJpgAlpha = alphaStream;
        }

        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream fstream = new FSWFStream();

            //  1. Write ID
            fstream.WriteWord((uint)this.ID);

            //  2. Write Alpha Data Offset
            uint nAlphaOffset = (uint)(this._baDataJpgRGB.Length + 6);
            // The offset covers the JPEG bytes plus the 4 marker bytes before them and the 2
            // after. For a 1000-byte JPEG it is 1006, counted from the first marker byte to the
            // first alpha byte.
            fstream.WriteDWord(nAlphaOffset);

            //  3. Write Marker for Header
            fstream.WriteByte(255);
            fstream.WriteByte(217);
            fstream.WriteByte(255);
            fstream.WriteByte(216);

            //  4. Write "real" JPEG-Data.
            fstream.WriteLargeData(this._baDataJpgRGB, (uint)this._baDataJpgRGB.Length);

            //  5. Write marker for Entry
            fstream.WriteByte(255);
            fstream.WriteByte(217);

            //  6. Write Alpha Data
            fstream.WriteLargeData(this._baDataJpgAlpha, (uint)this._baDataJpgAlpha.Length);

            stream.WriteToStream(SwfTagCode.DefineBitsJPEG3, fstream.Size, fstream);
        }
    }

    /// <summary>
    /// Packs a color table and pixel data into one compressed block at construction, then writes it
    /// under DefineBitsLossless or DefineBitsLossless2 depending on the alpha flag.
    /// </summary>
    internal class LosslessBitmapTag : CharacterTag
    {
        private BitmapFormat _format;
        private ushort _nWidth;
        private ushort _nHeight;
        /// <summary>
        /// Number of color table entries, not bytes; zero means no table was given.
        /// </summary>
        private int _nColorTableSize;
        private bool _hasAlpha;
        private byte[] _pData;

        /// <summary>
        /// Compression happens here, once, so later changes to the passed arrays do not affect what
        /// is written.
        /// </summary>
        public LosslessBitmapTag(BitmapFormat format, ushort width, ushort height, byte[] colorTableData, byte[] imageData, bool alpha)
        {
            this._format = format;
            this._nWidth = width;
            this._nHeight = height;
            this._hasAlpha = alpha;
            this._nColorTableSize = 0;
            // Each table entry takes 4 bytes with alpha and 3 without, so a 768-byte table without
            // alpha gives 256 entries. Integer division drops any leftover bytes from the count.
            int colorTableEntirySize = this._hasAlpha ? 4 : 3;
            if (colorTableData != null)
            {
                _nColorTableSize = colorTableData.Length / colorTableEntirySize;
            }

            MemoryStream ms = new MemoryStream();
            // Everything written through bw is compressed by C1ZStreamWriter into ms.
            C1.C1Zip.C1ZStreamWriter ctw = new C1.C1Zip.C1ZStreamWriter( ms );
            BinaryWriter bw = new BinaryWriter( ctw );

            // With no usable table (null, or shorter than one entry) a single zero byte goes into
            // the compressed data in its place, ahead of the pixel data.
            if (this._nColorTableSize > 0)
            {
                bw.Write(colorTableData);
            }
            else
            {
                byte b = 0;
                bw.Write(b);
            }
            bw.Write(imageData);
            // Closing finishes the deflate data and its Adler-32 before the buffer is read.
            bw.Close();

            this._pData = ms.ToArray();
        }

        /// <summary>
        /// Body is the id word, the format byte, the width and height words, the entry count minus
        /// one when a table exists, then the compressed block.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream defStream = new FSWFStream();

            defStream.WriteWord((uint)this.ID);
            defStream.WriteByte((uint)this._format);
            defStream.WriteWord((uint)this._nWidth);
            defStream.WriteWord((uint)this._nHeight);
            if (this._nColorTableSize > 0)
            {
                // The count is stored minus one, so 256 entries are written as 255 and fit in a
                // byte.
                defStream.WriteByte((uint)(this._nColorTableSize - 1));
            }
            defStream.WriteLargeData(this._pData, (uint)this._pData.Length);
            // The alpha flag given at construction chooses the tag code; the body layout is the
            // same for both codes.
            if (this._hasAlpha)
            {
                stream.WriteToStream(SwfTagCode.DefineBitsLossless2, defStream.Size, defStream);
            }
            else
            {
                stream.WriteToStream(SwfTagCode.DefineBitsLossless, defStream.Size, defStream);
            }
        }
    }

    /// <summary>
    /// Fixes the alpha flag to false, so table entries count as 3 bytes and the tag is
    /// DefineBitsLossless.
    /// </summary>
    internal class LosslessRgbTag : LosslessBitmapTag
    {
        public LosslessRgbTag(BitmapFormat format, ushort width, ushort height, byte[] colorTableData, byte[] imageData)
            : base(format, width, height, colorTableData, imageData, false)
        {}
    }

    /// <summary>
    /// Fixes the alpha flag to true, so table entries count as 4 bytes and the tag is
    /// DefineBitsLossless2.
    /// </summary>
    internal class LosslessArgbTag : LosslessBitmapTag
    {
        public LosslessArgbTag(BitmapFormat format, ushort width, ushort height, byte[] colorTableData, byte[] imageData)
            : base(format, width, height, colorTableData, imageData, true)
        { }
    }


    /// <remarks>
    /// Data structure for Defining a button shape.
    /// </remarks>
    internal class ButtonTag : CharacterTag
    {
        /// <summary>
        /// Written as one byte, 1 or 0, right after the id.
        /// </summary>
        private bool _menuFlag;
        private System.Collections.ArrayList _pButtonRecords = new System.Collections.ArrayList();
        private System.Collections.ArrayList _pButtonCondActions = new System.Collections.ArrayList();

        public ButtonTag(bool menuFlag)
        {
            this._menuFlag = menuFlag;
        }

        /// <summary>
        /// Records are written in the order added, and the last one added is written as the end
        /// record.
        /// </summary>
        public void AddRecord(ButtonRecord buttonRecord)
        {
            _pButtonRecords.Add(buttonRecord);
        }

        /// <summary>
        /// Condition actions are written in the order added, after all button records.
        /// </summary>
        public void AddCondAction(ButtonCondAction condAction)
        {
            _pButtonCondActions.Add(condAction);
        }

        /// <summary>
        /// Builds the condition actions and the button records in separate buffers, because the
        /// action offset written before the records depends on the size of the records.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream defStream = new FSWFStream();
            defStream.WriteWord((uint)this.ID);
            defStream.WriteByte((uint)(this._menuFlag ? 1U : 0U));

            FSWFStream btn2Action = new FSWFStream();
            foreach (ButtonCondAction bto2c in this._pButtonCondActions)
            {
                bto2c.WriteToSWFStream(btn2Action);
            }
            // A zero byte ends the condition action list, so the actions buffer holds at least one
            // byte even when no actions were added.
            btn2Action.WriteByte(0);

            FSWFStream btnRecords = new FSWFStream();

            {
                int nCount = this._pButtonRecords.Count;
                for (int i = 0; i < nCount; i++)
                {
                    ButtonRecord br = (ButtonRecord)this._pButtonRecords[i];

                    // The final record is written through WriteEndRecordToSWFStream instead. With
                    // no records nothing is written here, and the offset becomes 2.
                    if (i == (nCount - 1))
                    {
                        br.WriteEndRecordToSWFStream(btnRecords);
                    }
                    else
                    {
                        br.WriteToSWFStream(btnRecords);
                    }
                }

                // The offset counts from the start of the offset field itself, so its own 2 bytes are
                // added to the size of the button records.
                uint nActionOffset = btnRecords.Size + 2; // 2 = size of "action offset"
                // With 30 bytes of button records, the word written here is 32.
                defStream.WriteWord(nActionOffset);
                defStream.Append(btnRecords);
                // The condition actions follow the button records.
                defStream.Append(btn2Action);

                // Written under the DefineButton2 code. The body is the id, the flag byte, the
                // offset word, the records, then the actions.
                stream.WriteToStream(SwfTagCode.DefineButton2, defStream.Size, defStream);
            }
        }
    }

    /// <remarks>
    /// Data structure for defining dynamic text filed.
    /// </remarks>
    /// defines a dynamic text character
    internal class EditTextTag : CharacterTag
    {
        private SwfRect _pBounds; // bounds of the text area

        // remaining fields are flags for indicating whether 
        // the optional fields are present
        private bool _hasAutoSize;  // automatically adjust bounds
        private bool _hasFont;  // a font-ID and height is specified
        private bool _hasMaxLength; // there is a maximum text-length
        private bool _hasTextColor; // there is a text color, otherwise black

        private bool _readOnly;
        private bool _password;
        private bool _multiline;
        private bool _wordWrap;
        private bool _hasText;  // there is an initial text
        private bool _html;
        private bool _useOutlines;
        private bool _border;
        private bool _noSelect;
        private bool _hasLayout;// true if the optional layout 
        // fields are present

        // These fields are present only if the corresponding flag above 
        // is true
        private ushort _nFontId;    // ID of the font-character, since 2.0
        private ushort _fontHeight; // height of the font in twips

        private SwfColor _pTextColor;   // color of the text

        private ushort _nMaxLength; // the maximum number of chars allowed

        private byte _alignment;    // left, right, center or justify, since 3.0
        private ushort _leftMargin; // left margin
        private ushort _rightMargin;    // right margin
        private ushort _indent;     // first line indents
        private ushort _leading;    // spacing between two lines

        private SwfString _variableName;  // the variable- name identifying the 
        // content of the text
        private SwfString _initialText;   // the initial content

        /// <summary>
        /// Only stores the arguments; at write time the matching has-flags decide which of the
        /// optional values end up in the tag.
        /// </summary>
        public EditTextTag(
            SwfRect bounds,
            bool autoSize,

            bool hasFont,
            bool hasMaxLength,
            bool hasTextColor,

            bool readOnly,
            bool password,
            bool multiline,
            bool wordWrap,
            bool hasText,
            bool html,
            bool useOutlines,
            bool border,
            bool noSelect,
            bool hasLayout,

            ushort fontID,
            ushort fontHeight,
            SwfColor textColor,

            ushort maxLength,

            byte alignment,
            ushort leftMargin,
            ushort rightMargin,
            ushort indent,
            ushort leading,

            SwfString variableName,
            SwfString initialText)
        {
            this._pBounds = bounds;

            _hasAutoSize = autoSize;
            _hasFont = hasFont;
            _hasMaxLength = hasMaxLength;
            _hasTextColor = hasTextColor;

            _readOnly = readOnly;
            _password = password;
            _multiline = multiline;
            _wordWrap = wordWrap;
            _hasText = hasText;
            _html = html;
            _useOutlines = useOutlines;
            _border = border;
            _noSelect = noSelect;
            _hasLayout = hasLayout;

            _nFontId = fontID;
            _fontHeight = fontHeight;
            _pTextColor = textColor;

            _nMaxLength = maxLength;

            _alignment = alignment;
            _leftMargin = leftMargin;
            _rightMargin = rightMargin;
            _indent = indent;
            _leading = leading;

            _variableName = variableName;
            _initialText = initialText;
        }

        /// <summary>
        /// Body order is id, bounds, two flag bytes, then the optional font, color, max length and
        /// layout fields, the variable name, and the initial text. Each optional field appears only
        /// when the flag bit that announces it is set.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream defStream = new FSWFStream();

            defStream.WriteWord((uint)ID);

            _pBounds.WriteToSWFStream(defStream);

            // write flags
            defStream.WriteBits((uint)(_hasText ? 1 : 0), 1);
            defStream.WriteBits((uint)(_wordWrap ? 1 : 0), 1);
            defStream.WriteBits((uint)(_multiline ? 1 : 0), 1);
            defStream.WriteBits((uint)(_password ? 1 : 0), 1);
            defStream.WriteBits((uint)(_readOnly ? 1 : 0), 1);
            defStream.WriteBits((uint)(_hasTextColor ? 1 : 0), 1);
            defStream.WriteBits((uint)(_hasMaxLength ? 1 : 0), 1);
            defStream.WriteBits((uint)(_hasFont ? 1 : 0), 1);
            // Reserved bits are written as zero; the 16 bits written here fill exactly two bytes.
            defStream.WriteBits(0, 1); // reserved
            defStream.WriteBits((uint)(_hasAutoSize ? 1 : 0), 1);
            defStream.WriteBits((uint)(_hasLayout ? 1 : 0), 1);
            defStream.WriteBits((uint)(_noSelect ? 1 : 0), 1);
            defStream.WriteBits((uint)(_border ? 1 : 0), 1);
            defStream.WriteBits(0, 1); // reserved
            defStream.WriteBits((uint)(_html ? 1 : 0), 1);
            defStream.WriteBits((uint)(_useOutlines ? 1 : 0), 1);

            if (_hasFont)
            {
                defStream.WriteWord((uint)_nFontId);
                defStream.WriteWord((uint)_fontHeight);
            }

            if (_hasTextColor)
            {
                // Sets the alpha flag on the stored color before writing, so the text color is
                // always written with alpha.
                _pTextColor.HasAlpha = true;
                _pTextColor.WriteToSWFStream(defStream);
            }

            if (_hasMaxLength)
            {
                defStream.WriteWord((uint)_nMaxLength);
            }

            if (_hasLayout)
            {
                defStream.WriteByte((uint)_alignment);
                defStream.WriteWord((uint)_leftMargin);
                defStream.WriteWord((uint)_rightMargin);
                defStream.WriteWord((uint)_indent);
                defStream.WriteWord((uint)_leading);
            }

            // The variable name is always written and marked terminated, so it must be non-null.
            _variableName.Terminated = true;
            _variableName.WriteToSWFStream(defStream);

            // Initial text is written only when hasText is set, as terminated Unicode text. Both
            // properties are set on the stored object before it writes itself.
            if (_hasText)
            {
                _initialText.Terminated = true;
                _initialText.Unicode = true;
                _initialText.WriteToSWFStream(defStream);
            }

            stream.WriteToStream(SwfTagCode.DefineEditText, defStream.Size, defStream);
        }
    }

    /// <remarks>
    /// Data structure for defining glyph font.
    /// </remarks>
    internal class DefineFontTag : CharacterTag
    {
        /// <summary>
        /// Glyph shapes, written in insertion order.
        /// </summary>
        System.Collections.ArrayList _pGlyphs = new System.Collections.ArrayList();

        public DefineFontTag()
        {
        }

        /// <summary>
        /// Sets ShapeRecordFlag to 1 and nYMove to 0 on the passed glyph before storing it;
        /// DefineFont2Tag.AddGlyph does the same.
        /// </summary>
        public void AddShape(GlyphShape glyph)
        {
            glyph.ShapeRecordFlag = 1;
            glyph.nYMove = 0;
            _pGlyphs.Add(glyph);
        }

        public int ShapeCount
        {
            get { return this._pGlyphs.Count; }
        }

        /// <summary>
        /// Writes an offset table with one word per glyph, followed by all glyph shapes. Each
        /// offset counts from the start of the table, so the first one equals the table size.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            // Size of the offset table in bytes: two per glyph.
            uint nOffsetCount = (uint)(_pGlyphs.Count * 2);
            FSWFStream defStream = new FSWFStream();
            FSWFStream shpStream = new FSWFStream();
            System.Collections.ArrayList offsetTable = new System.Collections.ArrayList();
            offsetTable.Add(nOffsetCount);

            foreach (GlyphShape i in _pGlyphs)
            {
                i.WriteToSWFStream(shpStream);
                // After each shape, the offset where the next one would start is added, which
                // leaves one entry more than the glyph count; that entry is removed below.
                // Example: shapes of 10, 12 and 8 bytes give 6, 16, 28, 36, and dropping 36 leaves
                // 6, 16, 28.
                offsetTable.Add(nOffsetCount + shpStream.Size);
            }
            // With no glyphs the table holds only 0 and is emptied here, so only the id is
            // written.
            if (offsetTable.Count > 0) offsetTable.RemoveAt(offsetTable.Count - 1);

            defStream.WriteWord((uint)this.ID);
            foreach (uint i in offsetTable)
            {
                defStream.WriteWord(i);
            }
            defStream.Append(shpStream);
            stream.WriteToStream(SwfTagCode.DefineFont, defStream.Size, defStream);
        }

    }

    /// <remarks>
    /// Data structure for defining kerning pair
    /// </remarks>
    internal class KerningRecord : SwfTag
    {
        private bool _bBigger; // large size refers char-code (2bytes) or not (1byte)
        private ushort _cd1; // Character code1
        private ushort _cd2; // Character code2
        private short _krnAdj; // horizontal type adjustment factor. 

        /// <summary>
        /// Codes start in one-byte form; DefineFont2Tag sets UseWideCodes before writing each
        /// record.
        /// </summary>
        public KerningRecord(ushort cd1, ushort cd2, short krnAdj)
        {
            this._bBigger = false;
            this._cd1 = cd1;
            this._cd2 = cd2;
            this._krnAdj = krnAdj;
        }

        public bool UseWideCodes
        {
            get { return this._bBigger; }
            set { this._bBigger = value; }
        }

        /// <summary>
        /// Writes the two codes as bytes or words according to UseWideCodes, then the adjustment as
        /// a word, so a record takes 4 or 6 bytes.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            if (this._bBigger)
            {
                stream.WriteWord(_cd1);
                stream.WriteWord(_cd2);
            }
            else
            {
                stream.WriteByte(_cd1);
                stream.WriteByte(_cd2);
            }
            stream.WriteWord((uint)_krnAdj);
        }
    }

    /// <summary>
    /// Per-glyph holder used by DefineFont2Tag: shape, code (in advance), the value passed as
    /// advance (in leftBearing), and the bounds.
    /// </summary>
    internal class GlyphEntry
    {
        public GlyphShape shape;
        public ushort advance;
        public short leftBearing;
        public SwfRect bounds;

        public GlyphEntry() { }
    }

    /// <remarks>
    /// Data structure for defining glyph font.
    /// </remarks>
    internal class DefineFont2Tag : CharacterTag
    {
        private FontEncoding      _pEncdType;     // font encoding type.
        private bool              _bItalic;       // Italic style or not
        private bool              _bBold;         // Bold style or not
        private SwfString         _fontName;      // name such as "Arial"

        /// <summary>
        /// Defaults to FeEuc encoding, neither italic nor bold, and zero ascent, descent and
        /// leading.
        /// </summary>
        public DefineFont2Tag(string fontName)
            : this(fontName, FontEncoding.FeEuc, false, false)
        { }

        /// <summary>
        /// Always true, since nothing here changes it, so the layout block is always written.
        /// </summary>
        private bool _bHasLayout = true;
        private short _nAscenderHeight = 0;
        private short _nDescenderHeight = 0;
        private short _nLeadingHeight = 0;
        private System.Collections.ArrayList _pGlyph = new System.Collections.ArrayList();      // glyph data  
        private System.Collections.ArrayList _pKernings = new System.Collections.ArrayList();

        public DefineFont2Tag(string fontName, FontEncoding encodeType, bool italic, bool bold)
        {
            this._pEncdType = encodeType;
            this._bItalic = italic;
            this._bBold = bold;
            this._fontName = new SwfString(fontName, false);
        }

        /// <summary>
        /// Also sets the layout metrics. The font name here is built with the one-argument
        /// SwfString constructor, while the other constructors and the FontName setter pass false.
        /// </summary>
        public DefineFont2Tag(string fontName, FontEncoding encodeType, bool italic, bool bold, short ascenderHeight, short descenderHeight, short leadingHeight)
        {
            this._pEncdType = encodeType;
            this._bItalic = italic;
            this._bBold = bold;
            this._fontName = new SwfString(fontName);
            this._nAscenderHeight = ascenderHeight;
            this._nDescenderHeight = descenderHeight;
            this._nLeadingHeight = leadingHeight;
        }

        /// <summary>
        /// Setting the name builds a new SwfString in the same way as the two shorter constructors.
        /// </summary>
        public string FontName
        {
            get
            {
                return _fontName.Text;
            }
            set
            {
                _fontName = new SwfString(value, false);
            }
        }

        public bool Italic
        {
            get
            {
                return _bItalic;
            }
            set
            {
                _bItalic = value;
            }
        }

        public bool Bold
        {
            get
            {
                return _bBold;
            }
            set
            {
                _bBold = value;
            }
        }

        public short Ascent
        {
            get
            {
                return _nAscenderHeight;
            }
            set
            {
                _nAscenderHeight = value;
            }
        }

        public short Descent
        {
            get
            {
                return _nDescenderHeight;
            }
            set
            {
                _nDescenderHeight = value;
            }
        }

        public short Leading
        {
            get
            {
                return _nLeadingHeight;
            }
            set
            {
                _nLeadingHeight = value;
            }
        }

        private ushort IndexBits
        {
            get
            {
                if (_pGlyph.Count <= 0)
                {
                    return 0;
                }
                return (ushort)FSWFStream.MinBits((uint)(_pGlyph.Count - 1), 0);
            }
        }

        /// <summary>
        /// Kerning records are written in the order added, and only inside the layout block; their
        /// code width is set at write time.
        /// </summary>
        public void AddKerningRecord(KerningRecord record)
        {
            this._pKernings.Add(record);
        }

        /// <summary>
        /// Sets the shape flags as DefineFontTag.AddShape does, then stores nCode in advance and
        /// nAdvnace in leftBearing. The write method emits advance as the code table and
        /// leftBearing as the per-glyph layout word.
        /// </summary>
        public void AddGlyph(GlyphShape g, ushort nCode, short nAdvnace, SwfRect bounds)
        {
            g.ShapeRecordFlag = 1;
            g.nYMove = 0;
            GlyphEntry entry = new GlyphEntry();
            entry.leftBearing = nAdvnace;
            entry.bounds = bounds;
            entry.advance = nCode;
            entry.shape = g;
            _pGlyph.Add(entry);
        }

        /// <summary>
        /// Works in two passes. First the glyph shapes are buffered to learn their offsets and
        /// total size, which decide between 2- and 4-byte offsets. Then the header, offset table,
        /// shapes, code table and layout block are written in that order.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            bool bias32 = false;

            foreach (GlyphEntry i in _pGlyph)
            {
                // advance holds the character code here; a code above 255 turns on the
                // wide-codes flag.
                if (i.advance > 255)
                {
                    bias32 = true;
                }
            }
            {
                FSWFStream defWriteStream = new FSWFStream();
                {
                    FSWFStream defGlyphStream = new FSWFStream();
                    {
                        int ij = 0;

                        {
                            bool bBiggerSize = false;

                            uint[] glyphShapeOffsetTable = null;
                            // Left null when there are no glyphs. The loops below then do not run,
                            // and only the code table offset is written.
                            if (_pGlyph.Count > 0)
                            {
                                glyphShapeOffsetTable = new uint[_pGlyph.Count];
                            }

                            foreach (GlyphEntry i in _pGlyph)
                            {
                                // The offset is relative to the start of the shape buffer; the
                                // table size is added when it is written.
                                glyphShapeOffsetTable[ij] = defGlyphStream.Size;
                                if (glyphShapeOffsetTable[ij] > 0xFFFF)
                                {
                                    bBiggerSize = true;
                                }
                                i.shape.WriteToSWFStream(defGlyphStream);
                                ++ij;
                            }
                            // Counts the offset table at 2 bytes per entry plus all shapes. If
                            // that end point passes 0xFFFF, every offset switches to 4 bytes.
                            // Example: 2 glyphs with 50 shape bytes give 6 + 50 = 56, so 2-byte
                            // offsets are kept.
                            if ((uint)(_pGlyph.Count + 1) * 2 + defGlyphStream.Size > 0xFFFF)
                            {
                                bBiggerSize = true;
                            }

                            //****    1. Define ID
                            defWriteStream.WriteWord((uint)this.ID);

                            //****    2. Specify flags
                            defWriteStream.WriteBits(this._bHasLayout ? 1U : 0U, 1);    //  HasLayout
                            // For each of the three listed encodings, exactly one of the three
                            // bits is set.
                            switch (_pEncdType)
                            {
                                case FontEncoding.FeLatin:
                                    defWriteStream.WriteBits(1, 1);
                                    defWriteStream.WriteBits(0, 1);
                                    defWriteStream.WriteBits(0, 1);
                                    break;
                                case FontEncoding.FeSjis:
                                    defWriteStream.WriteBits(0, 1);
                                    defWriteStream.WriteBits(1, 1);
                                    defWriteStream.WriteBits(0, 1);
                                    // Shift-JIS fonts always use wide codes. bias32 is set here,
                                    // before the flag is written below, so this overrides the code
                                    // scan.
                                    bias32 = true;
                                    break;
                                case FontEncoding.FeEuc:
                                    defWriteStream.WriteBits(0U, 1);
                                    defWriteStream.WriteBits(0U, 1);
                                    defWriteStream.WriteBits(1U, 1);
                                    break;
                            }
                            // The offset width flag is set once any offset, counted from the
                            // offset table, would pass 0xFFFF bytes.
                            defWriteStream.WriteBits(bBiggerSize ? 1U : 0U, 1);     // Define FlashOffset Width
                            defWriteStream.WriteBits(bias32 ? 1U : 0U, 1);           // wide character codes
                            defWriteStream.WriteBits(_bItalic ? 1U : 0U, 1);         // italic style
                            defWriteStream.WriteBits(_bBold ? 1U : 0U, 1);           // bold style
                            // The language code is always written as zero.
                            defWriteStream.WriteByte(0); // language code

                            //****    3. Wrtie font index
                            defWriteStream.WriteByte((uint)this._fontName.ByteLength);     // font name length
                            this._fontName.WriteToSWFStream(defWriteStream);        // font name

                            //****    4. Write CharSet's count(# of char)
                            defWriteStream.WriteWord((uint)_pGlyph.Count);   // glyph characters

                            //****    5. Write GlyphShape Offsets
                            // Offsets count from the start of the offset table, which is
                            // followed by the code table offset.
                            uint nOffsetSize = bBiggerSize ? 4U : 2U;
                            // The table has one entry per glyph plus the code table offset.
                            // Example: 2 glyphs with shapes of 20 and 30 bytes and 2-byte offsets
                            // give a 6-byte table, glyph offsets 6 and 26, and a code table offset
                            // of 56.
                            uint nTableSize = (uint)(_pGlyph.Count + 1) * nOffsetSize;
                            ij = 0;
                            while (glyphShapeOffsetTable != null && ij < glyphShapeOffsetTable.Length)
                            {
                                if (bBiggerSize)
                                {
                                    defWriteStream.WriteDWord(nTableSize + glyphShapeOffsetTable[ij]);
                                }
                                else
                                {
                                    // When the wide flag is off, each offset is written as a
                                    // 16-bit word.
                                    defWriteStream.WriteWord(nTableSize + glyphShapeOffsetTable[ij]);
                                }
                                ++ij;
                            }
                            // The extra entry points just past the last shape, where the code
                            // table begins.
                            if (bBiggerSize)
                            {
                                defWriteStream.WriteDWord(nTableSize + defGlyphStream.Size);
                            }
                            else
                            {
                                defWriteStream.WriteWord(nTableSize + defGlyphStream.Size);
                            }

                            defWriteStream.Append(defGlyphStream);

                            //****    6. Write glyph character code
                            foreach (GlyphEntry i in _pGlyph)
                            {
                                // Each code takes a word when wide codes are on and a byte
                                // otherwise.
                                if (bias32) defWriteStream.WriteWord(i.advance);
                                else defWriteStream.WriteByte(i.advance);
                            }

                            // Layout block: ascent, descent and leading words, one leftBearing
                            // word per glyph, one bounds rectangle per glyph, then the kerning
                            // count and the kerning records.
                            if (this._bHasLayout)
                            {
                                defWriteStream.WriteWord((uint)_nAscenderHeight);
                                defWriteStream.WriteWord((uint)_nDescenderHeight);
                                defWriteStream.WriteWord((uint)_nLeadingHeight);

                                foreach (GlyphEntry i in _pGlyph)
                                {
                                    defWriteStream.WriteWord((uint)i.leftBearing);
                                }

                                foreach (GlyphEntry i in _pGlyph)
                                {
                                    // bounds is written without a null check, so each added glyph
                                    // needs a rectangle.
                                    i.bounds.WriteToSWFStream(defWriteStream);
                                }

                                defWriteStream.WriteWord((uint)this._pKernings.Count);
                                foreach (KerningRecord ker in _pKernings)
                                {
                                    // Kerning codes follow the wide-codes flag of the font.
                                    ker.UseWideCodes = bias32;
                                    ker.WriteToSWFStream(defWriteStream);
                                }
                            }

                            stream.WriteToStream(SwfTagCode.DefineFont2, defWriteStream.Size, defWriteStream);
                        }
                    }
                }
            }
        }

    }

    /// <remarks>
    /// Data structure for Defining a font name and font use.
    /// </remarks>
    internal class FontInfoTag : CharacterTag
    {
        private SwfString _fntName;
        private FontEncoding _pEncdType;
        private bool _fItalic;
        private bool _fBold;
        private System.Collections.ArrayList _codes;
        private ushort _nFontId;

        /// <summary>
        /// Stores the name and the id of the font this info describes. The body writes fontID, not
        /// this tag's own ID, although the base constructor still allocates one.
        /// </summary>
        public FontInfoTag(string fontName, ushort fontID, FontEncoding encodeType, bool italic, bool bold)
        {
            this._fntName = new SwfString(fontName, false);
            this._nFontId = fontID;
            this._pEncdType = encodeType;
            this._fItalic = italic;
            this._fBold = bold;
            this._codes = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Codes are written in the order added, and their width is chosen at write time.
        /// </summary>
        public void AddCode(ushort code)
        {
            _codes.Add(code);
        }

        /// <summary>
        /// Body is the font id word, the name length byte, the name, one flag byte, then the codes.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            ushort wideCodes = 0;
            FSWFStream fdtStream = new FSWFStream();
            foreach (ushort code in _codes)
            {
                // Any code above 255 switches all codes to 2-byte form; otherwise each code fits
                // in one byte.
                if (code > 255)
                {
                    wideCodes = 1;
                }
            }
            fdtStream.WriteWord((uint)this._nFontId);
            fdtStream.WriteByte((uint)_fntName.ByteLength);
            this._fntName.WriteToSWFStream(fdtStream);
            // Flag byte: two zero bits, three encoding bits, then italic, bold and wide codes,
            // eight bits in all.
            fdtStream.WriteBits(0U, 2);
            switch (_pEncdType)
            {
                case FontEncoding.FeLatin:
                    fdtStream.WriteBits(0U, 1);
                    fdtStream.WriteBits(1U, 1);
                    fdtStream.WriteBits(0U, 1);
                    break;
                case FontEncoding.FeSjis:
                    fdtStream.WriteBits(1U, 1);
                    fdtStream.WriteBits(0U, 1);
                    fdtStream.WriteBits(0U, 1);
                    break;
                case FontEncoding.FeEuc:
                    fdtStream.WriteBits(0U, 1);
                    fdtStream.WriteBits(0U, 1);
                    fdtStream.WriteBits(1U, 1);
                    break;

            }
            fdtStream.WriteBits(this._fItalic ? 1U : 0U, 1);
            fdtStream.WriteBits(this._fBold ? 1U : 0U, 1);
            // Unlike DefineFont2Tag, Shift-JIS does not force wide codes here; only a code above
            // 255 turns them on.
            fdtStream.WriteBits(wideCodes, 1);
            foreach (ushort code in _codes)
            {
                if (wideCodes == 1)
                {
                    fdtStream.WriteWord(code);
                }
                else
                {
                    fdtStream.WriteByte(code);
                }
            }

            stream.WriteToStream(SwfTagCode.DefineFontInfo, fdtStream.Size, fdtStream);
        }
    }

    /// <summary>
    /// Shape definition made of a bounds rectangle and shape data, written under DefineShape.
    /// DefineShape2Tag and DefineShape3Tag differ only in the tag code and, for the third, the
    /// alpha setting.
    /// </summary>
    internal class DefineShapeTag : CharacterTag
    {
        private SwfRect _bounds;
        private SwfShapeData _shapeData;
        
        public DefineShapeTag(SwfRect bounds)
        {
            _bounds = bounds;
        }

        /// <summary>
        /// Creates the shape data on first access. WriteToSWFStream reads the field directly, so
        /// ShapeData must be accessed before writing, or the write meets a null field.
        /// </summary>
        public SwfShapeData ShapeData
        {
            get
            {
                if (_shapeData == null)
                {
                    _shapeData = new SwfShapeData();
                }
                return _shapeData;
            }
        }

        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream defStream = new FSWFStream();
            defStream.WriteWord((uint)this.ID);

            _bounds.WriteToSWFStream(defStream);
            _shapeData.WriteToSWFStream(defStream);

            stream.WriteToStream(SwfTagCode.DefineShape, defStream.Size, defStream);
        }
    }
    /// <summary>
    /// Same layout and lazy ShapeData rule as DefineShapeTag, written under DefineShape2.
    /// </summary>
    internal class DefineShape2Tag : CharacterTag
    {
        private SwfRect _bounds;
        private SwfShapeData _shapeData;

        public DefineShape2Tag(SwfRect bounds)
        {
            _bounds = bounds;
        }

        public SwfShapeData ShapeData
        {
            get
            {
                if (_shapeData == null)
                {
                    _shapeData = new SwfShapeData();
                }
                return _shapeData;
            }
        }

        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream defStream = new FSWFStream();
            defStream.WriteWord((uint)this.ID);

            _bounds.WriteToSWFStream(defStream);
            _shapeData.WriteToSWFStream(defStream);

            stream.WriteToStream(SwfTagCode.DefineShape2, defStream.Size, defStream);
        }
    }

    /// <summary>
    /// Same layout and lazy ShapeData rule as DefineShapeTag, written under DefineShape3, with
    /// shape data that has alpha.
    /// </summary>
    internal class DefineShape3Tag : CharacterTag
    {
        private SwfRect _bounds;
        private SwfShapeData _shapeData;

        public DefineShape3Tag(SwfRect bounds)
        {
            _bounds = bounds;
        }

        public SwfShapeData ShapeData
        {
            get
            {
                if (_shapeData == null)
                {
                    _shapeData = new SwfShapeData();
                    // HasAlpha is set only when the data is created; callers can still change it
                    // through the returned object.
                    _shapeData.HasAlpha = true;
                }
                return _shapeData;
            }
        }

        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream defStream = new FSWFStream();
            defStream.WriteWord((uint)this.ID);

            _bounds.WriteToSWFStream(defStream);
            _shapeData.WriteToSWFStream(defStream);

            stream.WriteToStream(SwfTagCode.DefineShape3, defStream.Size, defStream);
        }
    }

    /// <summary>
    /// Sound definition. soundInfo must be assigned before any property is read or the tag is
    /// written.
    /// </summary>
    internal class DefineSoundTag : CharacterTag
    {
        internal SoundStreamInfo soundInfo;
        internal byte[] soundBytes;

        public DefineSoundTag()
        {
        }

        public int SampleCount
        {
            get { return soundInfo.SampleCount; }
        }

        public int FormatFlags
        {
            // Packs rate, sample size and channels into one value: rate shifted left by 2, size
            // shifted left by 1, channels in bit 0. Example: rate 3, size 1 and channels 1 give 12
            // | 2 | 1 = 15.
            get { return (int)soundInfo.Rate << 2 | (int)soundInfo.SampleSize << 1 | (int)soundInfo.Channels; }
        }

        public SoundChannels Channels
        {
            get { return soundInfo.Channels; }
        }

        /// <summary>
        /// Body is the id word, one byte holding format (4 bits), rate (2), sample size (1) and
        /// channels (1), the sample count as a double word, then DataLength bytes of sound data.
        /// </summary>
        public override void WriteToSWFStream(FSWFStream stream)
        {
            FSWFStream defStream = new FSWFStream();
            defStream.WriteWord((uint)this.ID);
            defStream.WriteBits((uint)soundInfo.Format, 4);
            defStream.WriteBits((uint)soundInfo.Rate, 2);
            defStream.WriteBits((uint)soundInfo.SampleSize, 1);
            defStream.WriteBits((uint)soundInfo.Channels, 1);
            defStream.WriteDWord((uint)soundInfo.SampleCount);
            defStream.WriteLargeData(soundInfo.Data, (uint)soundInfo.DataLength);
            stream.WriteToStream(SwfTagCode.DefineSound, defStream.Size, defStream);
        }
    }
    #endregion
    #endregion
}
