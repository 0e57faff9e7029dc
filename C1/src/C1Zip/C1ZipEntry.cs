namespace C1.C1Zip
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Specifies the compression level used for new entries.
    /// </summary>
    public enum CompressionLevelEnum
    {
        NoCompression = 0,
        BestSpeed = 1,
        BestCompression = 9,
        DefaultCompression = -1
    }

    /// <summary>
    /// Message lookup for C1Zip; the messages are the English texts themselves.
    /// </summary>
    internal static class ResourceText
    {
        internal static string GetString(string key)
        {
            return key;
        }
    }

    /// <summary>
    /// One entry of a zip file: the fields of its central directory record.
    /// </summary>
    public class C1ZipEntry
    {
        internal C1ZipFile Owner;
        internal short VersionMadeBy = 20;
        internal short VersionNeeded = 20;
        internal short Flags;
        /// <summary>Compression method: 0 stored, 8 deflate.</summary>
        internal short Method = 8;
        internal int DosTime;
        internal int Crc;
        internal int CompressedLength;
        internal int UncompressedLength;
        /// <summary>Name and extra-field lengths of the local header (filled by ReadLocalHeader and MoveHeader).</summary>
        internal short LocalNameLength;
        internal short LocalExtraLength;
        /// <summary>Entry comment length and text.</summary>
        internal short CommentLength;
        internal string Comment = string.Empty;
        internal short DiskStart;
        internal short InternalAttributes;
        /// <summary>External attributes; the low 16 bits hold the DOS attributes.</summary>
        internal int ExternalAttributes;
        /// <summary>Offset of the local header from the archive start.</summary>
        internal uint HeaderOffset;
        internal string Name = string.Empty;
        internal byte[] Extra = new byte[0];

        internal C1ZipEntry(C1ZipFile owner)
        {
            Owner = owner;
        }

        /// <summary>Gets the name of the entry inside the zip file.</summary>
        public string FileName { get { return Name; } }
        public int SizeCompressed { get { return CompressedLength; } }
        public int SizeUncompressed { get { return UncompressedLength; } }
        public bool IsEncrypted { get { return (Flags & 1) != 0; } }

        /// <summary>Gets the date and time of the entry (DOS date and time).</summary>
        public DateTime Date
        {
            get
            {
                int time = DosTime & 0xFFFF, date = (DosTime >> 16) & 0xFFFF;
                try
                {
                    return new DateTime((date >> 9) + 1980, (date >> 5) & 15, date & 31,
                        time >> 11, (time >> 5) & 63, (time & 31) * 2);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return new DateTime(1980, 1, 1);
                }
            }
        }

        /// <summary>Gets the DOS attributes of the entry; the upper half (a Unix mode) is left out.</summary>
        public FileAttributes Attributes
        {
            get
            {
                int dos = ExternalAttributes & 0xFFFF;
                return dos == 0 ? FileAttributes.Normal : (FileAttributes)dos;
            }
        }

        internal uint HeaderPosition { get { return HeaderOffset; } set { HeaderOffset = value; } }
        internal int CompressedSize { set { CompressedLength = value; } }
        internal int UncompressedSize { set { UncompressedLength = value; } }
        internal int Checksum { set { Crc = value; } }

        private Encoding NameEncoding
        {
            get { return (Flags & 0x800) != 0 ? Encoding.UTF8 : EncodingProvider.OemEncoding; }
        }

        /// <summary>
        /// Sets up a new entry: its name (forward slashes, no drive, a trailing slash for a
        /// folder), date and attributes from the source (now and Archive without one), deflate,
        /// and encryption when the owner has a password.
        /// </summary>
        internal void Init(string sourcePath, string entryName)
        {
            string name = entryName.Replace('\\', '/');
            if (name.Length > 1 && name[1] == ':')
            {
                name = name.Substring(2);
            }
            name = name.TrimStart('/');
            DateTime date = DateTime.Now;
            FileAttributes attributes = FileAttributes.Archive;
            if (sourcePath != null && Directory.Exists(sourcePath))
            {
                date = Directory.GetLastWriteTime(sourcePath);
                attributes = FileAttributes.Directory;
                if (!name.EndsWith("/"))
                {
                    name += "/";
                }
            }
            else if (sourcePath != null && File.Exists(sourcePath))
            {
                date = File.GetLastWriteTime(sourcePath);
                attributes = File.GetAttributes(sourcePath);
            }
            Name = name;
            ExternalAttributes = (int)attributes & 0xFFFF;
            if (date.Year < 1980)
            {
                date = new DateTime(1980, 1, 1);
            }
            DosTime = ((date.Year - 1980) << 25) | (date.Month << 21) | (date.Day << 16)
                | (date.Hour << 11) | (date.Minute << 5) | (date.Second / 2);
            Method = 8;
            Flags = (short)(Owner.Password.Length > 0 ? 1 : 0);
        }

        /// <summary>Writes the local file header at the current position.</summary>
        internal void MoveHeader(Stream stream)
        {
            byte[] name = NameEncoding.GetBytes(Name);
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(0x04034b50);
            w.Write(VersionNeeded);
            w.Write(Flags);
            w.Write(Method);
            w.Write(DosTime);
            w.Write(Crc);
            w.Write(CompressedLength);
            w.Write(UncompressedLength);
            w.Write((short)name.Length);
            w.Write((short)0);
            w.Write(name);
            w.Flush();
            LocalNameLength = (short)name.Length;
            LocalExtraLength = 0;
        }

        /// <summary>Reads the local header's name and extra lengths into LocalNameLength and LocalExtraLength.</summary>
        internal bool ReadLocalHeader(Stream stream)
        {
            stream.Position = Owner.BytesBeforeZip + HeaderOffset;
            BinaryReader r = new BinaryReader(stream);
            if (r.ReadInt32() != 0x04034b50)
            {
                return false;
            }
            stream.Position += 22;
            LocalNameLength = r.ReadInt16();
            LocalExtraLength = r.ReadInt16();
            return true;
        }

        /// <summary>Reads one central directory record at the current position.</summary>
        internal bool ReadCentralHeader(Stream stream)
        {
            BinaryReader r = new BinaryReader(stream);
            if (r.ReadInt32() != 0x02014b50)
            {
                return false;
            }
            VersionMadeBy = r.ReadInt16();
            VersionNeeded = r.ReadInt16();
            Flags = r.ReadInt16();
            Method = r.ReadInt16();
            DosTime = r.ReadInt32();
            Crc = r.ReadInt32();
            CompressedLength = r.ReadInt32();
            UncompressedLength = r.ReadInt32();
            int nameLength = r.ReadUInt16();
            int extraLength = r.ReadUInt16();
            int commentLength = r.ReadUInt16();
            DiskStart = r.ReadInt16();
            InternalAttributes = r.ReadInt16();
            ExternalAttributes = r.ReadInt32();
            HeaderOffset = r.ReadUInt32();
            Name = NameEncoding.GetString(r.ReadBytes(nameLength));
            Extra = r.ReadBytes(extraLength);
            Comment = NameEncoding.GetString(r.ReadBytes(commentLength));
            CommentLength = (short)Comment.Length;
            return true;
        }

        /// <summary>Writes this entry's central directory record and returns its length.</summary>
        internal int WriteCentralHeader(Stream stream)
        {
            byte[] name = NameEncoding.GetBytes(Name);
            byte[] comment = NameEncoding.GetBytes(Comment);
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(0x02014b50);
            w.Write(VersionMadeBy);
            w.Write(VersionNeeded);
            w.Write(Flags);
            w.Write(Method);
            w.Write(DosTime);
            w.Write(Crc);
            w.Write(CompressedLength);
            w.Write(UncompressedLength);
            w.Write((short)name.Length);
            w.Write((short)Extra.Length);
            w.Write((short)comment.Length);
            w.Write(DiskStart);
            w.Write(InternalAttributes);
            w.Write(ExternalAttributes);
            w.Write(HeaderOffset);
            w.Write(name);
            w.Write(Extra);
            w.Write(comment);
            w.Flush();
            return 46 + name.Length + Extra.Length + comment.Length;
        }
    }

    /// <summary>
    /// The entries of a <see cref="C1ZipFile"/>.
    /// </summary>
    public class C1ZipEntryCollection
    {
        private C1ZipFile _owner;

        internal C1ZipEntryCollection(C1ZipFile owner)
        {
            _owner = owner;
        }

        public int Count { get { return _owner.EntryList.Count; } }

        public C1ZipEntry this[int index] { get { return (C1ZipEntry)_owner.EntryList[index]; } }

        /// <summary>Gets the entry with the given name (case-insensitive), or null.</summary>
        public C1ZipEntry this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index < 0 ? null : this[index];
            }
        }

        public int IndexOf(string name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (string.Compare(this[i].FileName, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Adds a file, or an entry for a folder, under its own name.</summary>
        public void Add(string path)
        {
            string name = Path.GetFileName(path.TrimEnd('/', '\\'));
            _owner.ExtractFileOrFolder(path, name);
        }

        /// <summary>Adds files under the folder <paramref name="folder"/> of the zip file.</summary>
        public void Add(string[] files, string folder)
        {
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                if (folder != null && folder.Length > 0)
                {
                    name = folder.TrimEnd('/', '\\') + "/" + name;
                }
                _owner.ExtractFileOrFolder(file, name);
            }
        }

        /// <summary>Extracts the entry at <paramref name="index"/> to the file <paramref name="destination"/>.</summary>
        public void Extract(int index, string destination)
        {
            _owner.ExtractEntry(index, destination);
        }
    }
}
