using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// 按 ZipExtractor.unzip_ 注释所述格式写安装包。
    /// </summary>
    static class Package
    {
        /// <summary>
        /// A fixed Unix time in seconds, stored as every file's time and compared after extraction.
        /// </summary>
        public const int time = 1700000000;

        public static byte[] build(params (string name, byte[] data)[] files)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // Layout: 0xE1, then for each file 0xA5, a one-byte name length, UTF-8 name,
            // little-endian int32 raw and deflated lengths, deflated bytes, MD5 of raw data and
            // int32 time; then 0x5A.
            w.Write((byte)0xE1);
            foreach (var (name, data) in files)
            {
                var z = new MemoryStream();
                // leaveOpen keeps z usable after disposing, which flushes the compressed data.
                using (var ds = new DeflateStream(z, CompressionMode.Compress, true))
                {
                    ds.Write(data, 0, data.Length);
                }
                var n = Encoding.UTF8.GetBytes(name);
                w.Write((byte)0xA5);
                w.Write((byte)n.Length);
                w.Write(n);
                w.Write(data.Length);
                w.Write((int)z.Length);
                w.Write(z.ToArray());
                using (var md5 = MD5.Create())
                {
                    w.Write(md5.ComputeHash(data));
                }
                w.Write(time);
            }
            w.Write((byte)0x5A);
            return ms.ToArray();
        }

        /// <summary>
        /// 新建一个空的临时文件夹。
        /// </summary>
        public static string tempdir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "setup-tests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
