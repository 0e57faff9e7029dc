using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using C1.C1Flash.Base;
using C1.C1Zip;
using Xunit;

namespace EMML.Tests
{
    /// <summary>
    /// C1ZipFile jobs, and archives checked against Debian's zip and unzip (packages zip, unzip).
    /// </summary>
    public class C1ZipTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "c1zip_" + Guid.NewGuid().ToString("N"));

        public C1ZipTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch { }
        }

        private string P(string name)
        {
            return Path.Combine(_dir, name);
        }

        private string MakeFile(string name, int length, bool random = false)
        {
            string path = P(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            byte[] data = new byte[length];
            Random rnd = new Random(length);
            for (int i = 0; i < length; i++)
            {
                data[i] = random ? (byte)rnd.Next(256) : (byte)("Energy 230 V; "[i % 14]);
            }
            File.WriteAllBytes(path, data);
            return path;
        }

        private static string Run(string program, string arguments, string workDir, out int exitCode)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.WorkingDirectory = workDir;
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                exitCode = p.ExitCode;
                return output;
            }
        }

        private void AssertUnzipTestPasses(string zipPath, string password = null)
        {
            int code;
            string args = (password != null ? "-P " + password + " " : "") + "-t \"" + zipPath + "\"";
            string output = Run("unzip", args, _dir, out code);
            Assert.True(code == 0, output);
            Assert.Contains("No errors detected", output);
        }

        private static string[] Names(C1ZipFile zip)
        {
            return Enumerable.Range(0, zip.Entries.Count).Select(i => zip.Entries[i].FileName).ToArray();
        }

        private byte[] ExtractBytes(C1ZipFile zip, string entryName)
        {
            string target = P("out_" + Guid.NewGuid().ToString("N"));
            zip.Entries.Extract(zip.Entries.IndexOf(entryName), target);
            return File.ReadAllBytes(target);
        }

        [Fact]
        public void CreateAddOpenEnumerate()
        {
            string a = MakeFile("src/a.txt", 5000);
            string b = MakeFile("src/b.txt", 300);
            Directory.CreateDirectory(P("src/folder"));
            string zipPath = P("archive.zip");

            C1ZipFile zip = new C1ZipFile();
            zip.Create(zipPath);
            zip.Entries.Add(a);
            zip.Entries.Add(new[] { a, b }, "docs");
            zip.Entries.Add(P("src/folder"));
            // a second add under an existing name replaces the entry
            File.WriteAllText(a, "replaced");
            zip.Entries.Add(a);
            zip.Close();

            Assert.True(C1ZipFile.IsZipFile(zipPath));
            Assert.False(C1ZipFile.IsZipFile(b));

            C1ZipFile read = new C1ZipFile();
            read.Open(zipPath);
            Assert.Equal(new[] { "docs/a.txt", "docs/b.txt", "folder/", "a.txt" }, Names(read));
            Assert.Equal(5000, read.Entries["DOCS/A.TXT"].SizeUncompressed);
            Assert.True(read.Entries["docs/a.txt"].SizeCompressed < 5000);
            Assert.Equal(FileAttributes.Directory, read.Entries["folder/"].Attributes);
            Assert.Null(read.Entries["missing.txt"]);
            Assert.Equal("replaced", System.Text.Encoding.ASCII.GetString(ExtractBytes(read, "a.txt")));
        }

        [Fact]
        public void ExtractRestoresContentDateAndIntoFolder()
        {
            string src = MakeFile("data.bin", 70000, true);
            File.SetLastWriteTime(src, new DateTime(2020, 5, 17, 13, 45, 10));
            string zipPath = P("x.zip");
            C1ZipFile zip = new C1ZipFile();
            zip.Create(zipPath);
            zip.Entries.Add(src);

            Directory.CreateDirectory(P("dest"));
            // a destination that ends in a separator names the folder
            zip.Entries.Extract(0, P("dest") + Path.DirectorySeparatorChar);
            string extracted = P("dest/data.bin");
            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(extracted));
            Assert.Equal(new DateTime(2020, 5, 17, 13, 45, 10), File.GetLastWriteTime(extracted));
            Assert.Throws<DirectoryNotFoundException>(() => zip.Entries.Extract(0, P("nofolder/data.bin")));
        }

        [Fact]
        public void EntryStreamWriteAndRead()
        {
            string zipPath = P("s.zip");
            C1ZipFile zip = new C1ZipFile();
            zip.Create(zipPath);
            byte[] data = Enumerable.Range(0, 40000).Select(i => (byte)(i * 7 % 251)).ToArray();
            using (Stream w = zip.CreateEntryStream("logs\\day1.dat", false))
            {
                w.Write(data, 0, 1000);
                w.Write(data, 1000, data.Length - 1000);
            }
            using (MemoryStream ms = new MemoryStream(data, 5, 100))
            {
                zip.CopyStreamToFile(ms, "part.dat");
            }

            C1ZipFile read = new C1ZipFile();
            read.Open(zipPath);
            Assert.Equal(new[] { "logs/day1.dat", "part.dat" }, Names(read));
            using (Stream r = read.OpenEntryStream(read.Entries["logs/day1.dat"]))
            {
                MemoryStream copy = new MemoryStream();
                r.CopyTo(copy);
                Assert.Equal(data, copy.ToArray());
            }
            Assert.Equal(data.Skip(5).Take(100).ToArray(), ExtractBytes(read, "part.dat"));
            AssertUnzipTestPasses(zipPath);
        }

        [Fact]
        public void LosslessBitmapZlibDataInflates()
        {
            // DefineBitsLossless compresses its colour table and pixels with C1ZStreamWriter (RFC 1950)
            byte[] palette = { 255, 0, 0, 0, 0, 255 };
            byte[] pixels = { 0, 1, 0, 0, 1, 0, 0, 0 };
            FSWFStream swf = new FSWFStream();
            new LosslessRgbTag(BitmapFormat.ColorMapped8, 2, 2, palette, pixels).WriteToSWFStream(swf);
            byte[] tag = swf.ToArray();
            Assert.Equal((int)SwfTagCode.DefineBitsLossless, (tag[0] | tag[1] << 8) >> 6);
            Assert.Equal(tag.Length - 2, (tag[0] | tag[1] << 8) & 0x3F);
            Assert.Equal(new byte[] { 3, 2, 0, 2, 0, 1 }, tag.Skip(4).Take(6).ToArray());
            byte[] z = tag.Skip(10).ToArray();
            string file = P("bitmap.z");
            File.WriteAllBytes(file, z);
            int code;
            string output = Run("python3", "-c \"import zlib,sys; print(zlib.decompress(open(sys.argv[1],'rb').read()).hex())\" \"" + file + "\"", _dir, out code);
            Assert.True(code == 0, output);
            Assert.Equal("ff00000000ff" + "0001000001000000", output.Trim());

            using (C1ZStreamReader r = new C1ZStreamReader(new MemoryStream(z), false, z.Length - 4, 8))
            {
                MemoryStream copy = new MemoryStream();
                r.CopyTo(copy);
                Assert.Equal(palette.Concat(pixels).ToArray(), copy.ToArray());
            }
        }

        [Fact]
        public void RemoveEntries()
        {
            string zipPath = P("r.zip");
            C1ZipFile zip = new C1ZipFile();
            zip.Create(zipPath);
            foreach (string n in new[] { "a.txt", "b.txt", "c.txt", "d.txt" })
            {
                zip.Entries.Add(MakeFile(n, 2000 + n[0]));
            }
            zip.RemoveEntry(1);
            Assert.Equal(new[] { "a.txt", "c.txt", "d.txt" }, Names(zip));
            AssertUnzipTestPasses(zipPath);

            zip.RemoveEntries(new[] { 2, 0, 2 });
            C1ZipFile read = new C1ZipFile();
            read.Open(zipPath);
            Assert.Equal(new[] { "c.txt" }, Names(read));
            Assert.Equal(File.ReadAllBytes(P("c.txt")), ExtractBytes(read, "c.txt"));
            AssertUnzipTestPasses(zipPath);
        }

        [Fact]
        public void ArchiveAndEntryComments()
        {
            string zipPath = P("c.zip");
            C1ZipFile zip = new C1ZipFile();
            zip.Create(zipPath);
            zip.Entries.Add(MakeFile("a.txt", 100));
            zip.Comment = "Readings of unit 7";
            zip.SetEntryComment("a.txt", "first file");
            Assert.Throws<IndexOutOfRangeException>(() => zip.SetEntryComment("none.txt", "x"));

            C1ZipFile read = new C1ZipFile();
            read.Open(zipPath);
            Assert.Equal("Readings of unit 7", read.Comment);
            Assert.Equal("first file", read.Entries["a.txt"].Comment);
            int code;
            Assert.Contains("Readings of unit 7", Run("unzip", "-z \"" + zipPath + "\"", _dir, out code));
            AssertUnzipTestPasses(zipPath);
        }

        [Fact]
        public void PasswordRoundTripAndWrongPassword()
        {
            string src = MakeFile("secret.txt", 9000);
            string zipPath = P("p.zip");
            C1ZipFile zip = new C1ZipFile();
            zip.Create(zipPath);
            zip.Password = "s3cret";
            zip.Entries.Add(src);

            C1ZipFile read = new C1ZipFile();
            read.Open(zipPath);
            Assert.True(read.Entries[0].IsEncrypted);
            Assert.Throws<FileLoadException>(() => read.Entries.Extract(0, P("nopw.txt")));
            read.Password = "wrong";
            Assert.Throws<FileLoadException>(() => read.Entries.Extract(0, P("wrong.txt")));
            read.Password = "s3cret";
            read.Entries.Extract(0, P("right.txt"));
            // the archive file is closed after reading, so it can be written at once
            read.Entries.Add(MakeFile("more.txt", 10));
            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(P("right.txt")));
            C1ZipFile again = new C1ZipFile();
            again.Open(zipPath);
            Assert.Equal(2, again.Entries.Count);
            AssertUnzipTestPasses(zipPath, "s3cret");
        }

        [Fact]
        public void BatchWithTempFileBuffer()
        {
            string zipPath = P("b.zip");
            string temp = P("buffer.tmp");
            C1ZipFile zip = new C1ZipFile();
            zip.Create(zipPath);
            zip.MemoryThreshold = 0;
            zip.TempFileName = temp;
            zip.OpenBatch();
            for (int i = 0; i < 20; i++)
            {
                zip.Entries.Add(MakeFile("f" + i + ".txt", 100 * i));
            }
            zip.Comment = "batch";
            Assert.Equal(new byte[0], ExtractBytes(zip, "f0.txt"));
            Assert.Equal(File.ReadAllBytes(P("f19.txt")), ExtractBytes(zip, "f19.txt"));
            // the directory is rewritten after the entry data, wherever an extraction left the stream
            Assert.Equal(File.ReadAllBytes(P("f5.txt")), ExtractBytes(zip, "f5.txt"));
            zip.SetEntryComment("f5.txt", "read back");
            zip.CloseBatch();
            Assert.False(File.Exists(temp));

            C1ZipFile read = new C1ZipFile();
            read.Open(zipPath);
            Assert.Equal(20, read.Entries.Count);
            Assert.Equal("batch", read.Comment);
            Assert.Equal("read back", read.Entries["f5.txt"].Comment);
            AssertUnzipTestPasses(zipPath);
        }

        [Fact]
        public void ProgressReportsAndCancels()
        {
            string src = MakeFile("big.bin", 200000, true);
            string zipPath = P("g.zip");
            C1ZipFile zip = new C1ZipFile();
            zip.Create(zipPath);
            List<int> positions = new List<int>();
            bool cancel = true;
            zip.Progress += (s, e) =>
            {
                positions.Add(e.Position);
                Assert.Equal(200000, e.FileLength);
                e.Cancel = cancel && e.Position > 0;
            };
            zip.Entries.Add(src);
            Assert.Equal(0, zip.Entries.Count);
            Assert.Equal(new[] { 0, 32768 }, positions.ToArray());

            cancel = false;
            positions.Clear();
            zip.Entries.Add(src);
            Assert.Equal(1, zip.Entries.Count);
            Assert.Equal(200000, positions.Last());

            cancel = true;
            Assert.Equal(File.ReadAllBytes(src).Length, zip.Entries[0].SizeUncompressed);
            zip.Entries.Extract(0, P("cancelled.bin"));
            Assert.False(File.Exists(P("cancelled.bin")));
        }

        [Fact]
        public void ReadsArchiveWrittenByInfoZip()
        {
            // zip -P writes data descriptors (time check byte), Unix modes in the attributes,
            // extra fields, stored and deflated entries
            MakeFile("tree/a.txt", 12000);
            MakeFile("tree/sub/b.bin", 50000, true);
            MakeFile("tree/sub/empty.txt", 0);
            int code;
            string output = Run("zip", "-q -r -P izpw ../iz.zip .", P("tree"), out code);
            Assert.True(code == 0, output);

            string zipPath = P("iz.zip");
            C1ZipFile zip = new C1ZipFile();
            zip.Open(zipPath);
            zip.Password = "izpw";
            string[] names = Names(zip);
            Assert.Equal(new[] { "a.txt", "sub/", "sub/b.bin", "sub/empty.txt" }, names.OrderBy(n => n, StringComparer.Ordinal).ToArray());
            for (int i = 0; i < names.Length; i++)
            {
                Assert.Equal(0, (int)zip.Entries[i].Attributes & ~0xFFFF);
                if (!names[i].EndsWith("/"))
                {
                    Assert.Equal(File.ReadAllBytes(P("tree/" + names[i])), ExtractBytes(zip, names[i]));
                }
            }
            // rewriting its directory keeps it valid for unzip
            zip.RemoveEntry(zip.Entries.IndexOf("a.txt"));
            zip.Comment = "changed";
            AssertUnzipTestPasses(zipPath, "izpw");
        }
    }
}
