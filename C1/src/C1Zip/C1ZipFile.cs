namespace C1.C1Zip
{
    using System;
    using System.IO;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.ComponentModel;
    using System.Text;

    /// <summary>
    /// Base class used to access Zip files.
    /// </summary>
    /// <example>This example shows how to use the <see cref="C1ZipFile"/> class to create a Zip file
    /// from a file, and to extract the contents of a Zip file into a folder:
    /// <code>
    /// string [] files;
    /// 
    /// // add a folder to c:\zip\archive_1.zip
    /// C1.C1Zip.C1ZipFile zip = new C1.C1Zip.C1ZipFile();
    /// zip.Create("c:/zip/archive_1.zip");
    /// files = System.IO.Directory.GetFiles("c:/zip/2write");
    /// zip.Entries.Add(files, "zip/2write"); 
    /// zip.Close();
    /// 
    /// // Create a new zip file, add some folders and extract it
    /// zip.Open("c:/zip/sample.zip");
    /// zip.Entries.Add("c:/documents");
    /// zip.Entries.Add("c:\windows\cursors");
    /// zip.Entries.Add("c:/windows/Prefetch");
    /// zip.Close();
    /// zip.Open("c:/zip/sample.zip");
    /// zip.Entries.Extract(0, "c:/zip/documents");
    /// zip.Entries.Extract(1, "c:/zip/cursors");
    /// zip.Entries.Extract(2, "c:/zip/prefetch");
    /// zip.Close();
    /// 
    /// </code>
    /// </example>
    public class C1ZipFile : System.IDisposable
    {
        /// <summary>
        /// Size of the copy buffer, and of each chunk that FindEndOfCentralDir reads back from the
        /// end of the file.
        /// </summary>
        internal const int BufferSize = 32768;
        /// <summary>
        /// Fixed length of the end-of-central-directory record before any comment bytes: 4-byte
        /// signature, four 2-byte counts, two 4-byte fields and a 2-byte comment length (4 + 8 + 8
        /// + 2 = 22).
        /// </summary>
        internal const int EndOfCentralDirSize = 22;
        internal const int Zip64LocatorSize = 20;
        internal const char ZipPathSeparator = '/';
        /// <summary>
        /// Marks the start of the end-of-central-directory record; FindEndOfCentralDir and
        /// OpenZipStream both match against it.
        /// </summary>
        static internal byte[] EndOfCentralDirSignature = new byte[] { (byte)'P', (byte)'K', (byte)5, (byte)6 };
        internal short DiskNumber;
        internal short CentralDirDisk;
        internal short EntriesOnDisk;
        internal short TotalEntries;
        internal uint CentralDirSize;
        internal uint CentralDirOffset;
        /// <summary>
        /// Offsets read from the archive are relative to the archive start, and this value turns
        /// them into stream positions. OpenZipStream rejects any nonzero value, so it is 0 after
        /// every successful open.
        /// </summary>
        internal int BytesBeforeZip;
        internal short CommentLength;
        internal string ArchivePath;
        internal string ArchiveComment;
        internal string ArchivePassword;

        /// <summary>
        /// Shared by CopyWithProgress and RemoveEntryData, so one instance must not run two copy
        /// operations at the same time.
        /// </summary>
        internal byte[] CopyBuffer = new byte[BufferSize];

        internal ArrayList EntryList;
        internal bool AllowOverwriteReadOnly;
        internal bool AllowOverwriteHidden;
        internal bool AllowOverwriteSystem;
        internal CompressionLevelEnum LevelSetting;
        internal C1ZipEntryCollection EntryCollection;
        /// <summary>
        /// While this is non-null a batch is open. OpenZipStream returns this stream instead of
        /// opening the file, and ReleaseStream leaves it open.
        /// </summary>
        internal Stream BatchStream;
        internal int MemoryThresholdBytes;
        internal string TempPath;

        private ZipProgressEventHandler progressHandler;
        /// <summary>
        /// Event raised during compression and extraction operations.
        /// </summary>
        public event ZipProgressEventHandler Progress
        {
            // Synchronized on an instance accessor locks this object, so handlers can be added and
            // removed from several threads.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.progressHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.progressHandler -= value; }
        }

        /// <summary>
        /// Creates an instance of the class <see cref="C1ZipFile"/>.
        /// </summary>
        public C1ZipFile()
        {
            LevelSetting = CompressionLevelEnum.DefaultCompression;
            ArchivePath = string.Empty;
            ArchiveComment = string.Empty;
            ArchivePassword = string.Empty;
            EntryList = new ArrayList();
            EntryCollection = new C1ZipEntryCollection(this);
            // 512 KB: CopyStreamToFile compresses sources shorter than this in memory.
            MemoryThresholdBytes = 524288;
            TempPath = null;

            BatchStream = null;
        }
        #region IDisposable Members

        /// <summary>
        /// Only ends a batch; the entry list and archive fields keep their values.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            this.CloseBatch();
        }
        #endregion

        /// <summary>
        /// Opens (creating if necessary) an existing Zip file.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be opened; full path required.
        /// </param>
        public void Open(string fileName)
        {
            // A missing file is not an error: an empty archive is created at that path instead.
            if (!File.Exists(fileName))
            {
                Create(fileName);
                return;
            }
            Stream stream = null;
            try
            {
                // The stream is opened only to load the end record and central directory into the
                // fields and EntryList, and is released right after. While a batch is open, the
                // batch stream comes back without anything being re-read.
                stream = OpenZipStream(fileName, true, true);
            }
            finally
            {
                ReleaseStream(stream);
            }
        }
        /// <summary>
        /// Closes this Zip file.
        /// </summary>
        public void Close()
        {
            // Resets the in-memory state only; an open BatchStream is neither closed nor cleared.
            DiskNumber = 0;
            CentralDirDisk = 0;
            EntriesOnDisk = 0;
            TotalEntries = 0;
            CentralDirSize = 0;
            CentralDirOffset = 0;
            BytesBeforeZip = 0;
            CommentLength = 0;
            ArchivePath = string.Empty;
            ArchiveComment = string.Empty;
            ArchivePassword = string.Empty;
            EntryList.Clear();
        }
        /// <summary>
        /// Closes and Zip file, creates an empty Zip file.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be created; full path required.
        /// </param>
        public void Create(string fileName)
        {
            // Close empties EntryList and the comment first, so the new file holds just a 22-byte
            // end record with zero entries. FileMode.Create truncates an existing file.
            Close();
            Stream stream = null;
            try
            {
                ArchivePath = fileName;
                stream = new FileStream(fileName, FileMode.Create);
                WriteArchive(stream);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }
        /// <summary>
        /// Reloads data for this Zip file, discarding current settings.
        /// </summary>
        public void Refresh()
        {
            // If the file was deleted after it was opened, Open recreates it as an empty archive.
            Open(ArchivePath);
        }
        /// <summary>
        /// Gets the name of the Zip file.
        /// </summary>
        public string FileName
        {
            get
            {
                return ArchivePath;
            }
        }
        /// <summary>
        /// Gets or sets the password to use when creating (encrypting) or extracting (decrypting) files.
        /// </summary>
        public string Password
        {
            get
            {
                return ArchivePassword;
            }
            set
            {
                // null is stored as an empty string. An empty password makes OpenEntryStream
                // refuse encrypted entries.
                ArchivePassword = (value != null) ? value : string.Empty;
            }
        }
        /// <summary>
        /// Gets or sets the main comment for this Zip file.
        /// </summary>
        public string Comment
        {
            get
            {
                return ArchiveComment;
            }
            set
            {
                Stream stream = null;
                try
                {
                    stream = OpenForWrite(FileName);
                    // Cuts the file at the start of the central directory and keeps all entry
                    // data, so the directory and end record can be rewritten with the new comment.
                    // WriteCentralDirectory takes the new directory offset from the stream
                    // position, so the stream is moved to the new end wherever the batch left it.
                    stream.SetLength(BytesBeforeZip + CentralDirOffset);
                    stream.Seek(BytesBeforeZip + CentralDirOffset, SeekOrigin.Begin);
                    if (value == null)
                    {
                        value = string.Empty;
                    }
                    ArchiveComment = value;
                    // This is a char count; WriteEndOfCentralDir writes the length of the encoded
                    // bytes instead.
                    CommentLength = (short)ArchiveComment.Length;
                    WriteArchive(stream);
                }
                finally
                {
                    ReleaseStream(stream);
                }
            }
        }
        /// <summary>
        /// Gets or sets the desired compression level for new files.
        /// </summary>
        public CompressionLevelEnum CompressionLevel
        {
            get
            {
                return LevelSetting;
            }
            set
            {
                LevelSetting = value;
            }
        }
        /// <summary>
        /// Gets the collection of entries represented by this Zip file.
        /// </summary>
        public C1ZipEntryCollection Entries
        {
            get
            {
                return EntryCollection;
            }
        }
        /// <summary>
        /// Checks if a file is a Zip file.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to check; full path required.
        /// </param>
        public static bool IsZipFile(string fileName)
        {
            // The only check is that an end-of-central-directory signature appears near the end of
            // the file. Any exception, including a missing file, gives false.
            bool isZip = true;
            Stream stream = null;
            try
            {
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                FindEndOfCentralDir(stream);
            }
            catch
            {
                isZip = false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return isZip;
        }
        /// <summary>
        /// Gets or sets a value indicating whether extraction operations should overwrite "read-only" files.
        /// </summary>
        public bool OverwriteReadOnly
        {
            get
            {
                return AllowOverwriteReadOnly;
            }
            set
            {
                AllowOverwriteReadOnly = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether extraction operations should overwrite "hidden" files.
        /// </summary>
        public bool OverwriteHidden
        {
            get
            {
                return AllowOverwriteHidden;
            }
            set
            {
                AllowOverwriteHidden = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether extraction operations should overwrite "system" files.
        /// </summary>
        public bool OverwriteSystem
        {
            get
            {
                return AllowOverwriteSystem;
            }
            set
            {
                AllowOverwriteSystem = value;
            }
        }
        /// <summary>
        /// Opens the file in preparation for a large operations (adding/extracting many files).
        /// </summary>
        /// <remarks>
        /// Typically, methods such as Add and Extract will open the archive file, perform the operation, and
        /// then close the file. When there are many operations to perform in sequence, all of these file opening
        /// and closing operations will be time-consuming, and can make a notable difference when adding 
        /// thousands of files. To avoid this overhead, call the OpenBatch method before performing any operation, 
        /// and CloseBatch when you are finished. OpenBatch leaves the ZIP file open so that subsequent method 
        /// calls do not have to open and close the file each time.
        /// Note that it is not a good idea to call any other methods while a batch is open until you call 
        /// CloseBatch to ensure that the ZIP file is eventually closed properly.
        /// </remarks>
        public void OpenBatch()
        {
            // This must be cleared before OpenForWrite. OpenZipStream returns BatchStream whenever
            // it is set, so otherwise the file would not be reopened or re-read.
            if (BatchStream != null)
            {
                this.CloseBatch();
            }
            // Opens read/write with no sharing when possible, otherwise read-only, and reloads the
            // directory.
            BatchStream = OpenForWrite(FileName);
        }
        /// <summary>
        /// Closes the file after a large operations (adding/extracting many files).
        /// </summary>
        /// <remarks>Call this method to close the ZIP file opened by the OpenBatch method. 
        /// Once the batch is closed, individual operations will again open and close the file separately.</remarks>
        public void CloseBatch()
        {
            if (BatchStream != null)
            {
                BatchStream.Close();
            }
            // Once this is null, later operations open and close the file themselves again.
            BatchStream = null;
        }
        /// <summary>
        /// Gets or sets an integer value that indicates the buffering capability for
        /// file operations (add or extract).
        /// </summary>
        /// <remarks>ZIP files can be opened and closed with a <see cref="OpenBatch"/> and <see cref="CloseBatch"/>
        /// statement to improve performance. This property can also be used to buffer the ZIP file data for even 
        /// faster performance when adding or extracting files.</remarks>
        /// <example>
        /// This example compresses every file and folder in the main folder.
        /// <code>
        ///  private void Zip(string folder, string fileNameZip)
        ///  {
        ///      // open file, store contents in memory
        ///      zip.MemoryThreshold = int.MaxValue;
        ///          zip.OpenBatch();
        /// 
        ///      // handle errors
        ///      try{
        /// 
        ///          // zip files and folders in the main folder
        ///          string[] items = System.IO.Directory.GetFileSystemEntries(folder);
        ///          foreach (string item in items)
        ///              zip.Entries.Add(item);
        /// 
        ///          // add a comment
        ///          zip.Comment = "Created on " + DateTime.Now.ToLongDateString();
        ///      } 
        /// 
        ///      // show errors
        ///      catch (Exception x)
        ///      {
        ///          MessageBox.Show(x.Message);
        ///      }
        /// 
        ///      // close file, save to disk
        ///      finally
        ///      {
        ///          zip.CloseBatch();
        ///      }
        ///  }
        /// </code>
        /// </example>
        public int MemoryThreshold
        {
            get
            {
                return MemoryThresholdBytes;
            }
            set
            {
                // There is no range check. CopyStreamToFile compares strictly: with the default
                // 524288, a source of exactly 524288 bytes is not buffered in memory. A value of 0
                // turns in-memory buffering off, and int.MaxValue buffers any source shorter than
                // 2 GB.
                MemoryThresholdBytes = value;
            }
        }
        /// <summary>
        /// Gets or sets the name and path of a file buffer to use during extract/add operations.
        /// </summary>
        /// <remarks>
        /// By default, a temporary file is used for the buffer. When this property is set to a 
        /// valid full path name, this file is used instead of a temporary file for buffering the ZIP 
        /// content. This can provide considerable performance improvements when batch operations are 
        /// performed, for example by putting the temporary buffer file in the same drive as the 
        /// destination ZIP file.
        /// </remarks>
        public string TempFileName
        {
            get
            {
                return TempPath;
            }
            set
            {
                TempPath = value;
            }
        }
        /// <summary>
        /// Adds sourcePath to the archive under entryName. A file has its content copied, a
        /// directory gets an entry with no data, and a path that is neither is ignored.
        /// FileShare.ReadWrite lets files that other processes hold open still be read.
        /// </summary>
        internal void ExtractFileOrFolder(string sourcePath, string entryName)
        {
            Stream source = null;
            try
            {
                if (File.Exists(sourcePath))
                {
                    source = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    CopyStreamToFile(source, entryName);
                }
                else if (Directory.Exists(sourcePath))
                {
                    Stream entryStream = CreateOutputStream(sourcePath, entryName, true);
                    entryStream.Close();
                }
            }
            finally
            {
                if (source != null)
                {
                    source.Close();
                }
            }
        }
        internal void CopyStreamToFile(Stream source, string entryName)
        {
            string sourceName = null;
            FileStream fileStream = source as FileStream;
            if (fileStream != null)
            {
                sourceName = fileStream.Name;
            }

            // when zipping small amounts of data, perform the zipping in memory
            bool inMemory = source.Length < MemoryThresholdBytes;
            Stream target = CreateOutputStream(sourceName, entryName, inMemory);
            // The in-memory decision above uses the whole Length, while the copy covers only the
            // bytes after the current position.
            long remaining = source.Length - source.Position;
            bool completed = CopyWithProgress(target, source, (uint)remaining, entryName);
            if (!completed)
            {
                // CreateOutputStream only returns TempZipEntryWriter, so this cast does not yield
                // null. On a cancelled copy, Discard runs before Close.
                TempZipEntryWriter writer = target as TempZipEntryWriter;
                writer.Discard();
            }
            target.Close();
        }
        internal void RemoveEntry(int index)
        {
            Stream stream = null;
            try
            {
                stream = OpenForWrite(FileName);
                // Drops the old central directory and end record, leaving only entry data for
                // RemoveEntryData to compact.
                stream.SetLength(BytesBeforeZip + CentralDirOffset);
                int removed = RemoveEntryData(stream, index);
                EntryList.RemoveAt(index);
                C1ZipEntryCollection entries = Entries;
                for (int i = index; i < entries.Count; i++)
                {
                    // Entries after index have moved down by 'removed' bytes. Their HeaderOffset values,
                    // which RemoveEntryData uses as stream positions, must drop by the same
                    // amount. When the last entry is removed, 'removed' is 0.
                    entries[i].HeaderOffset -= (uint)removed;
                }
                // RemoveEntryData leaves the position at the new end of the data, and
                // WriteCentralDirectory takes that position as the directory offset.
                WriteArchive(stream);
            }
            finally
            {
                ReleaseStream(stream);
            }
        }
        internal void RemoveEntries(int[] indices)
        {
            // Works on a sorted copy, so the caller's array is not changed.
            int[] sorted = (int[])indices.Clone();
            Array.Sort(sorted);

            Stream stream = null;
            try
            {
                stream = OpenForWrite(FileName);
                stream.SetLength(BytesBeforeZip + CentralDirOffset);
                int lastRemoved = -1;
                C1ZipEntryCollection entries = Entries;
                // Entries are removed from the highest index down, so no removal shifts the index
                // of an entry still waiting to be removed. After sorting, duplicates sit side by
                // side and lastRemoved skips them; out-of-range indices are silently ignored.
                // Example: {3, 1, 3} removes entry 3, skips the second 3, then removes entry 1.
                for (int p = sorted.Length - 1; p >= 0; p--)
                {
                    int index = sorted[p];
                    if (index >= 0 && index < entries.Count && index != lastRemoved)
                    {
                        lastRemoved = index;
                        int removed = RemoveEntryData(stream, index);
                        EntryList.RemoveAt(index);
                        for (int i = index; i < entries.Count; i++)
                        {
                            entries[i].HeaderOffset -= (uint)removed;
                        }
                    }
                }
                WriteArchive(stream);
            }
            finally
            {
                ReleaseStream(stream);
            }
        }
        internal void ExtractEntry(int index, string destination)
        {
            string folder = Path.GetDirectoryName(destination);
            string message;

            // The destination folder must already exist, since it is not created here. A bare file
            // name gives an empty folder, which means the current directory.
            if (folder.Length > 0 && !Directory.Exists(folder))
            {
                message = ResourceText.GetString("Invalid destination folder: ") + folder;
                throw new DirectoryNotFoundException(message);
            }
            C1ZipEntry entry = Entries[index];
            // 16 is the value of FileAttributes.Directory. When that bit is set in ExternalAttributes, nothing is
            // written.
            if ((entry.ExternalAttributes & 16) != 0)
            {
                return;
            }
            string name = Path.GetFileName(destination);
            // A destination ending in a separator names a folder, and the entry's file name
            // without its folder part is appended. Example: "c:\out\" with entry "docs/a.txt"
            // gives "c:\out\a.txt".
            if (name.Length == 0)
            {
                destination = folder;
                if (destination.Length > 0)
                {
                    destination += Path.DirectorySeparatorChar;
                }
                destination += Path.GetFileName(entry.FileName);
            }
            if (File.Exists(destination))
            {
                FileInfo existing = new FileInfo(destination);
                FileAttributes attributes = existing.Attributes;
                bool readOnly = !((attributes & FileAttributes.ReadOnly) == 0);
                bool hidden = !((attributes & FileAttributes.Hidden) == 0);
                bool system = !((attributes & FileAttributes.System) == 0);

                string error;

                // Each protected attribute must be explicitly allowed. Otherwise the method throws
                // before writing anything, and the existing file is kept.
                if (readOnly && !OverwriteReadOnly)
                {
                    error = ResourceText.GetString("Cannot overwrite read-only file.");
                    throw new UnauthorizedAccessException(error);
                }
                if (hidden && !OverwriteHidden)
                {
                    error = ResourceText.GetString("Cannot overwrite hidden file.");
                    throw new UnauthorizedAccessException(error);
                }
                if (system && !OverwriteSystem)
                {
                    error = ResourceText.GetString("Cannot overwrite system file.");
                    throw new UnauthorizedAccessException(error);
                }
                if (readOnly)
                {
                    attributes &= ~FileAttributes.ReadOnly;
                }
                if (hidden)
                {
                    attributes &= ~FileAttributes.Hidden;
                }
                if (system)
                {
                    attributes &= ~FileAttributes.System;
                }
                // The attributes are cleared so FileMode.Create can replace the file. A failure to
                // clear them is ignored, and opening the file below then fails on its own.
                if (existing.Attributes != attributes)
                {
                    try
                    {
                        existing.Attributes = attributes;
                    }
                    catch { }
                }
            }
            Stream output = null;
            Stream entryStream = null;
            try
            {
                output = new FileStream(destination, FileMode.Create, FileAccess.Write);
                entryStream = OpenEntryStream(entry);
                // The length copied comes from the entry's uncompressed size, not from the end of
                // the stream.
                bool completed = CopyWithProgress(output, entryStream, (uint)entry.SizeUncompressed, destination);
                if (!completed)
                {
                    // The file is closed before it is deleted, because an open file cannot be
                    // deleted. A cancelled extraction leaves no partial file.
                    output.Close();
                    File.Delete(destination);
                }
            }
            finally
            {
                if (entryStream != null)
                {
                    entryStream.Close();
                }
                if (output != null)
                {
                    output.Close();
                }
            }
            // Runs after both streams are closed, so writing the content cannot overwrite the
            // timestamp. It is skipped when a cancelled extraction removed the file, and errors
            // setting attributes are ignored.
            if (File.Exists(destination))
            {
                FileInfo extracted = new FileInfo(destination);
                extracted.LastWriteTime = entry.Date;
                if (extracted.Attributes != entry.Attributes)
                {
                    try
                    {
                        extracted.Attributes = entry.Attributes;
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// The directory is re-read before the lookup, and the file is truncated only after the
        /// entry is found, so an unknown name leaves the archive unchanged.
        /// </summary>
        internal void SetEntryComment(string entryName, string comment)
        {
            if (comment == null)
            {
                comment = string.Empty;
            }
            Stream stream = null;
            try
            {
                stream = OpenForWrite(FileName);
                C1ZipEntry entry = Entries[entryName];
                if (entry == null)
                {
                    string message = ResourceText.GetString("Cannot find entry '{0}'.");
                    message = string.Format(message, entryName);
                    throw new IndexOutOfRangeException(message);
                }
                entry.Comment = comment;
                entry.CommentLength = (short)comment.Length;
                // Same rewrite as the Comment setter: the entry data is kept, and a new directory
                // carrying the changed comment is appended.
                stream.SetLength(BytesBeforeZip + CentralDirOffset);
                stream.Seek(BytesBeforeZip + CentralDirOffset, SeekOrigin.Begin);
                WriteArchive(stream);
            }
            finally
            {
                ReleaseStream(stream);
            }
        }
        internal Stream CreateEntryStream(string entryName, bool inMemory)
        {
            return CreateOutputStream(null, entryName, inMemory);
        }
        internal Stream CreateOutputStream(string sourceName, string entryName, bool inMemory)
        {
            return new TempZipEntryWriter(this, sourceName, entryName, inMemory);
        }
        /// <summary>
        /// No bounds check: offset + signature.Length must lie inside buffer.
        /// </summary>
        internal static bool MatchSignature(byte[] buffer, byte[] signature, int offset)
        {
            for (int i = 0; i < signature.Length; i++)
            {
                if (buffer[offset + i] != signature[i])
                {
                    return false;
                }
            }
            return true;
        }
        internal Stream OpenForWrite(string fileName)
        {
            return OpenZipStream(fileName, false, true);
        }
        internal Stream OpenZipStream(string fileName, bool readOnly, bool readEntries)
        {
            // During a batch nothing is opened or read. The fields and EntryList keep their
            // current values, and the stream stays wherever the last operation left it.
            if (BatchStream != null)
            {
                return BatchStream;
            }
            Stream stream = null;
            if (!readOnly)
            {
                // Exclusive read/write is tried first. Any failure, such as a locked or read-only
                // file, silently falls back to shared read-only, and a later write then fails on
                // that stream.
                try
                {
                    stream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                }
                catch
                {
                }
            }
            if (stream == null)
            {
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            try
            {
            long endPosition = FindEndOfCentralDir(stream);
            stream.Seek(endPosition, SeekOrigin.Begin);
            // Not disposed, because disposing a BinaryReader closes the stream it wraps, and that
            // stream is returned to the caller.
            BinaryReader reader = new BinaryReader(stream);
            byte[] signature = reader.ReadBytes(EndOfCentralDirSignature.Length);
            if (signature.Length != EndOfCentralDirSignature.Length || !MatchSignature(signature, EndOfCentralDirSignature, 0))
            {
                string message = ResourceText.GetString("This is not a Zip file (wrong signature).");
                throw new FileLoadException(message, FileName);
            }
            // The end-record fields follow the signature in this order, little-endian, matching
            // WriteEndOfCentralDir.
            DiskNumber = reader.ReadInt16();
            CentralDirDisk = reader.ReadInt16();
            EntriesOnDisk = reader.ReadInt16();
            TotalEntries = reader.ReadInt16();
            CentralDirSize = reader.ReadUInt32();
            CentralDirOffset = reader.ReadUInt32();
            CommentLength = reader.ReadInt16();
            // The comment is decoded with the same OEM encoding used to write it.
            Encoding encoding = EncodingProvider.OemEncoding;
            ArchiveComment = string.Empty;
            string error;

            if (CommentLength > 0)
            {
                byte[] commentBytes = reader.ReadBytes(CommentLength);
                if (commentBytes.Length != CommentLength)
                {
                    error = ResourceText.GetString("Zip file is corrupted (wrong comment size).");
                    throw new FileLoadException(error, FileName);
                }
                ArchiveComment = encoding.GetString(commentBytes);
            }
            // Only single-disk archives are accepted: both disk numbers must be 0, and all entries
            // must be on this disk.
            if (DiskNumber != 0 || CentralDirDisk != 0 || EntriesOnDisk != TotalEntries)
            {
                error = ResourceText.GetString("Disk spanning not supported.");
                throw new NotSupportedException(error);
            }
            // The fixed part of a ZIP central directory file header is 46 bytes, so N entries need
            // at least 46 * N bytes.
            if (CentralDirSize < TotalEntries * 46)
            {
                error = ResourceText.GetString("Zip file is corrupted (wrong header size).");
                throw new FileLoadException(error, FileName);
            }
            // Compares where the directory should end with where the end record actually is.
            // Example: end record at 1000, directory size 200 and offset 800 give 1000 - 200 - 800
            // = 0. The same archive behind a 50-byte prefix gives 50 and is rejected.
            BytesBeforeZip = (int)(endPosition - CentralDirSize - CentralDirOffset);
            if (BytesBeforeZip != 0)
            {
                error = ResourceText.GetString("Zip file format unrecognized (bytesBeforeZip != 0).");
                throw new FileLoadException(error, FileName);
            }
            if (readEntries)
            {
                ReadEntries(stream);
            }
            // Set only after every check has passed.
            ArchivePath = fileName;
            return stream;
            }
            catch
            {
                stream.Close();
                throw;
            }
        }
        internal void ReleaseStream(Stream stream)
        {
            // Only CloseBatch ever closes the batch stream.
            if (BatchStream == null && stream != null)
            {
                stream.Close();
            }
        }
        internal void WriteArchive(Stream stream)
        {
            // Callers must position the stream at the end of the entry data. The directory goes
            // there first, and its offset and size are recorded before the end record that stores
            // them.
            WriteCentralDirectory(stream);
            WriteEndOfCentralDir(stream);
        }
        internal bool CopyWithProgress(Stream target, Stream source, uint bytesToProcess, string fileName)
        {
            // cancellation support
            ZipProgressEventArgs args = null;
            // Progress is tracked only when a name is given and the event has handlers.
            if (fileName != null && progressHandler != null)
            {
                args = new ZipProgressEventArgs(fileName, (int)bytesToProcess);
            }

            if (args != null)
            {
                // Raised once with Position 0 before any bytes are copied, so a handler can cancel
                // before the copy starts.
                progressHandler(this, args);
                if (args.Cancel)
                {
                    return false;
                }
            }

            while (bytesToProcess > 0)
            {
                // Never asks for more than remains, so a source longer than bytesToProcess is not
                // over-read.
                int count = (int)System.Math.Min((long)CopyBuffer.Length, (long)bytesToProcess);
                int read = source.Read(CopyBuffer, 0, count);
                if (read == 0)
                {
                    break;
                }
                target.Write(CopyBuffer, 0, read);
                bytesToProcess -= (uint)read;

                if (args != null)
                {
                    args.BytesProcessed += read;
                    // Raised after each chunk of at most BufferSize bytes. On cancel, false is
                    // returned and the target is not flushed.
                    progressHandler(this, args);
                    if (args.Cancel)
                    {
                        return false;
                    }
                }
            }

            target.Flush();
            return true;
        }
        internal static void CopyBytes(Stream target, Stream source, uint count)
        {
            // Being static, this method uses its own buffer rather than CopyBuffer.
            byte[] buffer = new byte[BufferSize];
            while (count > 0)
            {
                int chunk = (int)System.Math.Min((long)buffer.Length, (long)count);
                int read = source.Read(buffer, 0, chunk);
                if (read == 0)
                {
                    break;
                }
                target.Write(buffer, 0, read);
                count -= (uint)read;
            }
            target.Flush();
        }
        internal Stream OpenEntryStream(C1ZipEntry entry)
        {
            C1ZStreamReader reader = null;
            Stream stream = null;
            try
            {
                // A shared read-only open that does not read the directory; during a batch this is
                // the batch stream.
                stream = OpenZipStream(FileName, true, false);
                entry.ReadLocalHeader(stream);
                // Skips the 30-byte fixed part of the local file header plus LocalNameLength and LocalExtraLength bytes.
                // Example: HeaderOffset 1000, LocalNameLength 10 and LocalExtraLength 0 put the data at 1040.
                stream.Position = BytesBeforeZip + entry.HeaderOffset + 30 + entry.LocalNameLength + entry.LocalExtraLength;
                if (entry.IsEncrypted)
                {
                    string message;
                    if (ArchivePassword == null || ArchivePassword.Length == 0)
                    {
                        message = ResourceText.GetString("Password not set: can't decrypt data.");
                        throw new FileLoadException(message);
                    }
                    DecryptStream decryptor = new DecryptStream(entry, stream);
                    if (!decryptor.CheckHeader())
                    {
                        message = ResourceText.GetString("Invalid password: can't decrypt data.");
                        throw new FileLoadException(message);
                    }
                    // The first 12 bytes of encrypted data are the ZIP encryption header, so the
                    // compressed payload is 12 bytes shorter.
                    int size = entry.SizeCompressed - 12;
                    reader = new C1ZStreamReader(decryptor, true, size, (int)entry.Method);
                }
                else
                {
                    reader = new C1ZStreamReader(stream, true, entry.SizeCompressed, (int)entry.Method);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure closes the file (outside a batch) and is rethrown as a
                // FileLoadException that names the entry, with the original exception as inner.
                ReleaseStream(stream);
                if (reader != null)
                {
                    reader.Close();
                }
                string error = ResourceText.GetString("Error extracting entry from Zip file.");
                throw new FileLoadException(error, entry.FileName, ex);
            }

            if (reader != null && BatchStream == null)
            {
                // Outside a batch the reader owns the file stream, so closing the reader closes
                // the file. Inside a batch the shared stream must stay open.
                reader.OwnsBaseStream = true;
            }
            return reader;
        }
        private void ReadEntries(Stream stream)
        {
            EntryList.Clear();
            // Leaves the stream just past the last directory record.
            stream.Seek(CentralDirOffset + BytesBeforeZip, SeekOrigin.Begin);
            for (int i = 0; i < TotalEntries; i++)
            {
                C1ZipEntry entry = new C1ZipEntry(this);
                if (!entry.ReadCentralHeader(stream))
                {
                    string message = ResourceText.GetString("Zip file is corrupted (wrong entry headers).");
                    throw new FileLoadException(message, FileName);
                }
                EntryList.Add(entry);
            }
        }
        private void WriteCentralDirectory(Stream stream)
        {
            C1ZipEntryCollection entries = Entries;
            TotalEntries = (short)entries.Count;
            EntriesOnDisk = TotalEntries;
            // The directory is written wherever the stream currently is, and the offset is stored
            // relative to the archive start.
            CentralDirOffset = (uint)(stream.Position - BytesBeforeZip);
            CentralDirSize = 0;
            // With no entries, the offset is the current position and the size is 0.
            if (TotalEntries == 0)
                return;
            for (int i = 0; i < entries.Count; i++)
            {
                CentralDirSize += (uint)entries[i].WriteCentralHeader(stream);
            }
        }
        private void WriteEndOfCentralDir(Stream stream)
        {
            Encoding encoding = EncodingProvider.OemEncoding;
            byte[] commentBytes = encoding.GetBytes(ArchiveComment);
            // Not disposed, because that would close the caller's stream.
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(EndOfCentralDirSignature);
            writer.Write(DiskNumber);
            writer.Write(CentralDirDisk);
            writer.Write(EntriesOnDisk);
            writer.Write(TotalEntries);
            writer.Write(CentralDirSize);
            writer.Write(CentralDirOffset);
            // This is the length of the encoded bytes, not the char count, so multi-byte OEM code
            // pages stay consistent. The record takes 22 bytes plus this length.
            writer.Write((short)commentBytes.Length);
            writer.Write(commentBytes);
        }
        private int RemoveEntryData(Stream stream, int index)
        {
            C1ZipEntryCollection entries = Entries;
            // Removing the last entry only truncates at its start. Nothing follows it, so no
            // offsets change and 0 is returned.
            if (index == entries.Count - 1)
            {
                long end = entries[index].HeaderOffset + BytesBeforeZip;
                stream.SetLength(end);
                return 0;
            }
            long start = entries[index].HeaderOffset + BytesBeforeZip;
            long next = entries[index + 1].HeaderOffset + BytesBeforeZip;
            // Everything after the removed entry is copied down over it. Example: with entries at
            // 0, 100 and 250 in 400 bytes of data, removing the middle one copies bytes 250..399
            // to 100..249, truncates to 250 and returns 150.
            long chunk = stream.Length - next;
            long total = chunk;
            long copied = 0;
            int read = 0;
            byte[] buffer = CopyBuffer;
            if (chunk > buffer.Length)
            {
                chunk = buffer.Length;
            }
            // The loop ends on the first short read. When the tail is an exact multiple of the
            // chunk size, one extra read returns 0.
            do
            {
                stream.Seek(next + copied, SeekOrigin.Begin);
                read = stream.Read(buffer, 0, (int)chunk);
                if (read > 0)
                {
                    stream.Seek(start + copied, SeekOrigin.Begin);
                    stream.Write(buffer, 0, read);
                }
                copied += read;
            }
            while (read == chunk);
            // A short copy means data after the removed entry is missing, so it is reported rather
            // than truncated.
            if (total != copied)
            {
                string message;
                message = ResourceText.GetString("Error writing data to Zip file (file may be corrupted).");
                throw new IOException(message);
            }
            uint removed = (uint)(next - start);
            // The position is now at the new end, where the caller appends the directory.
            stream.SetLength(stream.Length - removed);
            return (int)removed;
        }
        private static long FindEndOfCentralDir(Stream stream)
        {
            // The end record is 22 bytes plus a comment of at most 65535 bytes (its length is
            // 16-bit), so the signature cannot lie further from the end than this.
            long searchLength = EndOfCentralDirSize + 65535;
            long fileLength = stream.Length;
            if (searchLength > fileLength)
            {
                searchLength = fileLength;
            }
            long end = 0;
            long start = 0;

            byte[] buffer = new byte[BufferSize];
            // Scans backward from the end of the file in chunks of BufferSize. A file that is
            // empty or shorter than 4 bytes never matches and ends in FileLoadException.
            while (end < searchLength)
            {
                end = start + BufferSize;
                if (end > searchLength)
                {
                    end = searchLength;
                }
                int count = (int)(end - start);
                stream.Seek(-end, SeekOrigin.End);
                int read = stream.Read(buffer, 0, count);
                if (read != count)
                {
                    string error;
                    error = ResourceText.GetString("Error reading data from Zip file (file may be corrupted).");
                    throw new IOException(error);
                }
                // Each chunk is searched from its end toward its start, so the match nearest the
                // end of the file wins.
                for (int i = count - 4; i >= 0; i--)
                {
                    if (MatchSignature(buffer, EndOfCentralDirSignature, i))
                    {
                        // Converts a buffer index into a file position. Example: a 100-byte file
                        // with no comment is read in one chunk (end 100), matches at i = 78, and
                        // gives 100 - (100 - 78) = 78.
                        return fileLength - (end - i);
                    }
                }
                // Chunks overlap by 3 bytes, so a 4-byte signature split across a chunk boundary
                // is still found.
                start += count - 3;
            }
            string message;
            message = ResourceText.GetString("Central dir not found.");
            throw new FileLoadException(message);
        }
    }
}
