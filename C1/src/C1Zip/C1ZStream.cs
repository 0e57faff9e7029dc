namespace C1.C1Zip
{
    using System;
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Compresses the data written to it into a base stream: raw deflate with a CRC-32 (the zip
    /// form) or an RFC 1950 stream (2-byte header, deflate, Adler-32).
    /// </summary>
    public class C1ZStreamWriter : Stream
    {
        private Stream _base;
        private DeflateStream _deflate;
        private bool _header;
        private bool _crc32;
        private bool _closed;
        private long _start;
        private int _sizeUncompressed;
        private int _sizeCompressed;
        private uint _checksum;
        private bool _ownsBase = true;

        /// <summary>
        /// Creates a writer that produces an RFC 1950 (zlib) stream in <paramref name="baseStream"/>.
        /// </summary>
        public C1ZStreamWriter(Stream baseStream)
        {
            Init(baseStream, CompressionLevelEnum.DefaultCompression, true, false);
        }

        protected C1ZStreamWriter() { }

        protected void Init(Stream baseStream, CompressionLevelEnum level, bool header, bool crc32)
        {
            _base = baseStream;
            _header = header;
            _crc32 = crc32;
            _start = baseStream.Position;
            _checksum = crc32 ? 0u : 1u;
            if (header)
            {
                baseStream.WriteByte(0x78);
                baseStream.WriteByte(0x9C);
            }
            CompressionLevel cl = level == CompressionLevelEnum.NoCompression ? System.IO.Compression.CompressionLevel.NoCompression
                : level == CompressionLevelEnum.BestSpeed ? System.IO.Compression.CompressionLevel.Fastest
                : System.IO.Compression.CompressionLevel.Optimal;
            _deflate = new DeflateStream(baseStream, cl, true);
        }

        public bool OwnsBaseStream { get { return _ownsBase; } set { _ownsBase = value; } }
        public Stream BaseStream { get { return _base; } }
        public int SizeCompressed { get { return _sizeCompressed; } }
        public int SizeUncompressed { get { return _sizeUncompressed; } }
        /// <summary>CRC-32 in zip form, Adler-32 in RFC 1950 form.</summary>
        public int Checksum { get { return (int)_checksum; } }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _checksum = _crc32 ? Crc32.Update(_checksum, buffer, offset, count) : Adler32(_checksum, buffer, offset, count);
            _sizeUncompressed += count;
            _deflate.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_closed)
            {
                _closed = true;
                _deflate.Dispose();
                // An empty deflate stream still needs its final empty block.
                if (_base.Position == _start + (_header ? 2 : 0))
                {
                    _base.WriteByte(0x03);
                    _base.WriteByte(0x00);
                }
                if (_header)
                {
                    _base.WriteByte((byte)(_checksum >> 24));
                    _base.WriteByte((byte)(_checksum >> 16));
                    _base.WriteByte((byte)(_checksum >> 8));
                    _base.WriteByte((byte)_checksum);
                }
                _sizeCompressed = (int)(_base.Position - _start);
                _base.Flush();
                if (_ownsBase)
                {
                    _base.Close();
                }
            }
            base.Dispose(disposing);
        }

        internal static uint Adler32(uint adler, byte[] buffer, int offset, int count)
        {
            uint a = adler & 0xFFFF, b = adler >> 16;
            for (int i = 0; i < count; i++)
            {
                a = (a + buffer[offset + i]) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        public override void Flush() { _base.Flush(); }
        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return !_closed; } }
        public override long Length { get { return _sizeUncompressed; } }
        public override long Position { get { return _sizeUncompressed; } set { throw new NotSupportedException(); } }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Reads the uncompressed data of <c>sizeCompressed</c> bytes of a base stream: stored
    /// (method 0) or deflated (method 8), raw in zip form or after a 2-byte RFC 1950 header.
    /// </summary>
    public class C1ZStreamReader : Stream
    {
        private Stream _base;
        private Stream _data;
        private bool _ownsBase;

        public C1ZStreamReader(Stream baseStream, bool zip, int sizeCompressed, int method)
        {
            _base = baseStream;
            if (!zip)
            {
                baseStream.ReadByte();
                baseStream.ReadByte();
                sizeCompressed -= 2;
            }
            Stream bounded = new BoundedStream(baseStream, sizeCompressed);
            _data = method == 8 ? (Stream)new DeflateStream(bounded, CompressionMode.Decompress, true) : bounded;
        }

        public bool OwnsBaseStream { get { return _ownsBase; } set { _ownsBase = value; } }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _data.Read(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _data != null)
            {
                _data.Dispose();
                _data = null;
                if (_ownsBase)
                {
                    _base.Close();
                }
            }
            base.Dispose(disposing);
        }

        public override void Flush() { }
        public override bool CanRead { get { return _data != null; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

        /// <summary>Reads at most a given number of bytes from the current position of a stream.</summary>
        private class BoundedStream : Stream
        {
            private Stream _inner;
            private long _left;
            internal BoundedStream(Stream inner, long length) { _inner = inner; _left = length; }
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (count > _left) count = (int)_left;
                if (count <= 0) return 0;
                int read = _inner.Read(buffer, offset, count);
                _left -= read;
                return read;
            }
            public override void Flush() { }
            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }

    /// <summary>The CRC-32 of the zip format (polynomial 0xEDB88320).</summary>
    internal static class Crc32
    {
        internal static readonly uint[] Table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        internal static uint Update(uint crc, byte[] buffer, int offset, int count)
        {
            uint c = ~crc;
            for (int i = 0; i < count; i++)
            {
                c = Table[(c ^ buffer[offset + i]) & 0xFF] ^ (c >> 8);
            }
            return ~c;
        }
    }

    /// <summary>The three keys of traditional zip encryption ("ZipCrypto").</summary>
    internal class ZipKeys
    {
        private uint _k0 = 0x12345678, _k1 = 0x23456789, _k2 = 0x34567890;

        internal ZipKeys(string password)
        {
            foreach (byte b in EncodingProvider.OemEncoding.GetBytes(password))
            {
                Update(b);
            }
        }

        internal void Update(byte b)
        {
            _k0 = Crc32.Table[(_k0 ^ b) & 0xFF] ^ (_k0 >> 8);
            _k1 = (_k1 + (_k0 & 0xFF)) * 134775813 + 1;
            _k2 = Crc32.Table[(_k2 ^ (_k1 >> 24)) & 0xFF] ^ (_k2 >> 8);
        }

        private byte Mask()
        {
            uint t = (_k2 | 2) & 0xFFFF;
            return (byte)((t * (t ^ 1)) >> 8);
        }

        internal byte Encrypt(byte b)
        {
            byte c = (byte)(b ^ Mask());
            Update(b);
            return c;
        }

        internal byte Decrypt(byte c)
        {
            byte b = (byte)(c ^ Mask());
            Update(b);
            return b;
        }
    }

    /// <summary>Encrypts what is written to it into an inner stream, with the owner's password.</summary>
    internal class ZipEncryptor : Stream
    {
        private Stream _inner;
        private ZipKeys _keys;

        internal ZipEncryptor(C1ZipEntry entry, Stream inner)
        {
            _inner = inner;
            _keys = new ZipKeys(entry.Owner.Password);
        }

        /// <summary>
        /// Fills <paramref name="header"/> with the 12-byte encryption header, already encrypted:
        /// 11 random bytes and the check byte (check &gt;&gt; 24).
        /// </summary>
        internal void GenerateEncryptionHeader(long check, byte[] header)
        {
            new Random().NextBytes(header);
            header[11] = (byte)(check >> 24);
            for (int i = 0; i < 12; i++)
            {
                header[i] = _keys.Encrypt(header[i]);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            byte[] output = new byte[count];
            for (int i = 0; i < count; i++)
            {
                output[i] = _keys.Encrypt(buffer[offset + i]);
            }
            _inner.Write(output, 0, count);
        }

        public override void Flush() { _inner.Flush(); }
        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }

    /// <summary>Decrypts an encrypted entry's data read from an inner stream.</summary>
    internal class DecryptStream : Stream
    {
        private Stream _inner;
        private ZipKeys _keys;
        private C1ZipEntry _entry;

        internal DecryptStream(C1ZipEntry entry, Stream inner)
        {
            _entry = entry;
            _inner = inner;
            _keys = new ZipKeys(entry.Owner.Password);
        }

        /// <summary>
        /// Reads and decrypts the 12-byte header; its last byte must match the high byte of the
        /// CRC, or of the DOS time when the entry has a data descriptor (flag bit 3).
        /// </summary>
        internal bool CheckHeader()
        {
            byte[] header = new byte[12];
            if (_inner.Read(header, 0, 12) != 12)
            {
                return false;
            }
            byte last = 0;
            for (int i = 0; i < 12; i++)
            {
                last = _keys.Decrypt(header[i]);
            }
            byte check = (_entry.Flags & 8) != 0 ? (byte)(_entry.DosTime >> 8) : (byte)((uint)_entry.Crc >> 24);
            return last == check;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = _inner.Read(buffer, offset, count);
            for (int i = 0; i < read; i++)
            {
                buffer[offset + i] = _keys.Decrypt(buffer[offset + i]);
            }
            return read;
        }

        protected override void Dispose(bool disposing)
        {
            // The reader above owns this stream, so closing it must close the archive file.
            if (disposing && _inner != null)
            {
                _inner.Close();
                _inner = null;
            }
            base.Dispose(disposing);
        }

        public override void Flush() { }
        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }
}
