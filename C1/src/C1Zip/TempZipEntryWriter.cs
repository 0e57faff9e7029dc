/*
 * Compresses data for one zip entry into scratch storage, either memory or a temporary file, and
 * on Close appends it to a C1ZipFile as a new entry. Bytes written go through the inherited
 * compressing writer. Close finishes the compression, then AddToZipFile removes any entry with the
 * same name and writes the local header where the central directory began. It then copies the
 * compressed bytes, encrypting them if the entry requires it, and rewrites the header with the
 * final sizes and checksum. Last, it writes a new central directory after the data. Discard makes
 * Close skip the add, but the scratch storage is still closed and deleted.
 */
using System;
using System.IO;
using C1.C1Zip;

namespace C1.C1Zip
{
    internal class TempZipEntryWriter : C1ZStreamWriter
    {
        private C1ZipFile _zipFile;
        private string _entryName;
        private string _sourceFileName;
        private bool _bKeepZipEntry;
        private string _tempFileName;
        /// <summary>
        /// With memory false, scratch data goes to the zip file's TempFileName, or to a new system
        /// temp file if that name is null or empty. OwnsBaseStream is cleared so the base Close
        /// leaves this stream open for copying.
        /// </summary>
        internal TempZipEntryWriter(C1ZipFile zipFile, string fileName, string entryName, bool memory)
        {
            Stream ss;
            if (memory)
            {
                _tempFileName = null;
                ss = new MemoryStream();
            }
            else
            {
                _tempFileName = zipFile.TempFileName;
                if (_tempFileName == null || _tempFileName.Length == 0)
                {
                    _tempFileName = Path.GetTempFileName();
                }
                ss = new FileStream(_tempFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            }
            _zipFile = zipFile;
            _entryName = entryName;
            _sourceFileName = fileName;
            _bKeepZipEntry = false;
            Init(ss, zipFile.CompressionLevel, false, true);
            OwnsBaseStream = false;
        }
        public void Discard()
        {
            _bKeepZipEntry = true;
        }

        /// <summary>
        /// The base Close must run first so the compressed data and sizes are final before copying.
        /// The finally block closes the scratch stream and deletes a temp file even when adding
        /// fails.
        /// </summary>
        public override void Close()
        {
            base.Close();

            try
            {
                if (!_bKeepZipEntry)
                {
                    BaseStream.Position = 0;
                    AddToZipFile();
                }
            }
            finally
            {
                BaseStream.Close();

                FileStream fs = BaseStream as FileStream;
                if (fs != null)
                {
                    File.Delete(_tempFileName);
                }
            }
        }
        private void AddToZipFile()
        {
            C1ZipEntry newEntry = new C1ZipEntry(_zipFile);
            newEntry.Init(_sourceFileName, _entryName);
            int nIndex = _zipFile.Entries.IndexOf(newEntry.FileName);
            if (nIndex >= 0)
            {
				_zipFile.RemoveEntry(nIndex);
            }
            Stream stream = null;

            try
            {
                stream = _zipFile.OpenForWrite(_zipFile.FileName);
                _zipFile.EntryList.Add(newEntry);
                // The new header goes where the old central directory started, and the stream is
                // cut at that point, so the directory is rebuilt after the data.
                newEntry.HeaderPosition = _zipFile.CentralDirOffset;
	            
                stream.SetLength(_zipFile.BytesBeforeZip + newEntry.HeaderPosition);
                stream.Position = _zipFile.BytesBeforeZip + newEntry.HeaderPosition;
	            
                // The header is written now to reserve its space, and again below once the sizes
                // and checksum are known.
                newEntry.MoveHeader(stream);
	            
                Stream sourceStream = BaseStream;
                sourceStream.Position = 0;

                if (newEntry.IsEncrypted)
                {

                    var encryptor = new ZipEncryptor(newEntry, stream);
                    byte[] encrHeader = new byte[12];
                    // The check byte is the high byte of the CRC (no data descriptor is written).
                    long checkValue = (long)(uint)Checksum;
                    
                    encryptor.GenerateEncryptionHeader(checkValue, encrHeader);
                    stream.Write(encrHeader, 0, encrHeader.Length);

                    C1ZipFile.CopyBytes(encryptor, sourceStream, (uint)sourceStream.Length);
                    // The 12-byte encryption header counts toward the stored compressed size.
                    newEntry.CompressedSize = SizeCompressed + 12; 
                }
                else
                {
                    C1ZipFile.CopyBytes(stream, sourceStream, (uint)sourceStream.Length);
                    newEntry.CompressedSize = SizeCompressed;
                }
                newEntry.UncompressedSize = SizeUncompressed;
                newEntry.Checksum = Checksum;

                stream.Position = _zipFile.BytesBeforeZip + newEntry.HeaderPosition;
                newEntry.MoveHeader(stream);
	            
                stream.Position = stream.Length;
                _zipFile.CentralDirOffset = (uint)(stream.Position - _zipFile.BytesBeforeZip);

                _zipFile.WriteArchive(stream);
            }
            finally
            {
                // The stream is released even when writing fails.
                _zipFile.ReleaseStream(stream);
            }
        }
    }
}
