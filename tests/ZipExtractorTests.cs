using AppToolkit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace tests
{
    public class ZipExtractorTests
    {
        /// <summary>
        /// unzip reports through events; this helper waits up to ten seconds for UnzipCompleted and
        /// returns its Error.
        /// </summary>
        static Exception? unzip(byte[] package, string dest, List<UnzipProgressChangedEventArgs>? progress = null)
        {
            var zip = new ZipExtractor();
            var done = new ManualResetEvent(false);
            Exception? error = null;
            zip.UnzipProgressChanged += (s1, e1) => progress?.Add(e1);
            zip.UnzipCompleted += (s1, e1) =>
            {
                error = e1.Error;
                done.Set();
            };
            zip.unzip(new MemoryStream(package), dest);
            Assert.True(done.WaitOne(10000));
            return error;
        }

        [Fact]
        public void bad_packages_complete_with_error()
        {
            var dir = Package.tempdir();
            var dest = Path.Combine(dir, "out");
            var good = Package.build(("a.txt", new byte[] { 1, 2, 3 }));

            var badmagic = (byte[])good.Clone();
            // Byte 0 is the 0xE1 package header.
            badmagic[0] = 0;
            Assert.Equal("无效安装包", unzip(badmagic, dest)!.Message);

            var badsign = (byte[])good.Clone();
            // Byte 1 is the first file's 0xA5 marker.
            badsign[1] = 0;
            Assert.Equal("无效文件", unzip(badsign, dest)!.Message);

            // MD5 在文件时间（4 字节）和结束标记（1 字节）之前。
            var badmd5 = (byte[])good.Clone();
            // Counting back from the end: end marker 1, time 4, so Length-6 is the last MD5 byte.
            badmd5[badmd5.Length - 6] ^= 0xFF;
            Assert.Equal("文件 a.txt 校验失败", unzip(badmd5, dest)!.Message);

            // 原始长度（名字之后的 4 字节）比解压出的数据长。
            var shortdata = (byte[])good.Clone();
            // Offset 8 is 1 header + 1 marker + 1 length + 5 name bytes; the raw length goes from
            // 3 to 4.
            shortdata[8]++;
            Assert.Equal("文件 a.txt 校验失败", unzip(shortdata, dest)!.Message);

            Assert.Equal("无效文件 ../x", unzip(Package.build(("../x", new byte[] { 1 })), dest)!.Message);
            // A name that leaves dest is rejected before anything is written outside it.
            Assert.False(File.Exists(Path.Combine(dir, "x")));
        }

        [Fact]
        public void good_package_unpacks_files_with_progress()
        {
            var dest = Package.tempdir();
            var a = new byte[20000];
            var b = new byte[40000];
            new Random(1).NextBytes(a);
            new Random(2).NextBytes(b);
            var progress = new List<UnzipProgressChangedEventArgs>();
            // 文件时间是 UTC，与本机时区无关。
            var tz = Environment.GetEnvironmentVariable("TZ");
            // A non-UTC zone makes any local-time conversion visible; ClearCachedData makes the
            // runtime read TZ again.
            Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
            TimeZoneInfo.ClearCachedData();
            try
            {
                Assert.Null(unzip(Package.build(("sub/a.bin", a), ("sub/b.bin", b)), dest, progress));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }

            Assert.Equal(a, File.ReadAllBytes(Path.Combine(dest, "sub", "a.bin")));
            Assert.Equal(b, File.ReadAllBytes(Path.Combine(dest, "sub", "b.bin")));
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(Package.time).UtcDateTime, File.GetLastWriteTimeUtc(Path.Combine(dest, "sub", "b.bin")));
            Assert.Equal("sub/a.bin", progress[0].CurrentFile);
            Assert.Equal("sub/b.bin", progress[progress.Count - 1].CurrentFile);
            for (int i = 1; i < progress.Count; i++)
            {
                // Percentages must rise strictly with every event.
                Assert.True(progress[i].ProgressPercentage > progress[i - 1].ProgressPercentage);
            }
            Assert.True(progress[progress.Count - 1].ProgressPercentage >= 99);
        }
    }
}
