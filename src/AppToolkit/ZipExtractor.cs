using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace AppToolkit
{
    /// <summary>
    /// 提供自定义安装包的解压功能。
    /// </summary>
    [ComVisible(true)]
    public class ZipExtractor
    {
        /// <summary>
        /// 对一个压缩文件执行解压操作。
        /// </summary>
        /// <param name="xzpath"></param>
        /// <param name="destpath"></param>
        public void unzip(string xzpath, string destpath)
        {
            // With this overload the worker disposes the file stream when the unzip ends, whether
            // it succeeds or fails.
            var reader = File.OpenRead(xzpath);
            unzip(reader, destpath);
        }
        /// <summary>
        /// 对一个压缩文件执行解压操作。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="destpath"></param>
        public void unzip(Stream reader, string destpath)
        {
            unzip(reader, destpath, false);
        }
        /// <summary>
        /// 对一个压缩文件执行解压操作。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="destpath"></param>
        public void unzip(Stream reader, string destpath, bool leaveOpen)
        {
            // The work runs on a thread-pool thread, so both events fire on that thread and UI
            // handlers must marshal back themselves.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    using (leaveOpen ? null : reader)
                    {
                        unzip_(reader, destpath);
                    }
                    UnzipCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, null));
                }
                catch (Exception ex) { UnzipCompleted?.Invoke(this, new AsyncCompletedEventArgs(ex, false, null)); }
            });
        }

        /// <summary>
        /// Entry layout: 0xA5, a name-length byte (low 7 bits), a UTF-8 name, int32 original
        /// length, int32 compressed length, deflate data, a 16-byte MD5 of the output, and an int32
        /// Unix time. The stream ends with 0x5A.
        /// </summary>
        void unzip_(Stream reader, string destpath)
        {
            bool arrayequal(byte[] buffer1, byte[] buffer2)
            {
                if (buffer1.Length != buffer2.Length)
                {
                    return false;
                }
                for (int i = 0; i < buffer1.Length; i++)
                {
                    if (buffer1[i] != buffer2[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            Logger.Verbose($"begining unzip to {destpath}...");
            var buff2 = new byte[81920];
            byte[] buffer;
            // 判断版本
            if (reader.ReadByte() != xMagic)
            {
                throw new Exception("无效安装包");
            }
            if (!Directory.Exists(destpath))
            {
                Directory.CreateDirectory(destpath);
            }
            var destroot = Path.GetFullPath(destpath);
            if (!destroot.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                destroot += Path.DirectorySeparatorChar;
            }
            // The reader must support Length, Position and Seek, so a non-seekable stream cannot
            // be used.
            long xzfilelen = reader.Length;
            var percentage = -1;

            // read a buffer.
            void rbuffer(int len)
            {
                buffer = new byte[len];
                reader.Read(buffer, 0, buffer.Length);
            }

            // read int32 from stream.
            int readint()
            {
                rbuffer(4);
                return BitConverter.ToInt32(buffer, 0);
            }

            // set percentage value.
            void setpercentage(string currentfile)
            {
                // Progress is the byte position in the package, e.g. 5,000 of 20,000 bytes gives
                // 25; the event fires only when the whole number rises. The decoder reads ahead, so
                // the position falls back when the next entry starts and no lower value is sent.
                var p = (int)((double)reader.Position / xzfilelen * 100);
                if (p > percentage)
                {
                    UnzipProgressChanged?.Invoke(this, new UnzipProgressChangedEventArgs(p, currentfile, null));
                    percentage = p;
                }
            }

            while (true)
            {
                switch (reader.ReadByte())
                {
                    case xFileSign:  // 文件项。
                        break;
                    case xEOF:
                        Logger.Verbose("end unzip");
                        return;
                    default:
                        throw new Exception("无效文件");
                }
                var namelen = reader.ReadByte() & 0x7F; // 文件名长度应不大于 127
                rbuffer(namelen);
                var xzfilename = Encoding.UTF8.GetString(buffer);
                Logger.Verbose("file: " + xzfilename);
                setpercentage(xzfilename);
                var origlen = readint();
                var ziplen = readint();
                // The full path must stay under destroot, so names such as "..\x" or absolute
                // paths are rejected before any file is written.
                var destfile = Path.GetFullPath(Path.Combine(destpath, xzfilename));
                if (!destfile.StartsWith(destroot, StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("无效文件 " + xzfilename);
                }
                var destfiledir = Path.GetDirectoryName(destfile);
                if (!Directory.Exists(destfiledir))
                {
                    Directory.CreateDirectory(destfiledir);
                }
                // DeflateStream reads ahead past the entry, so the position after the compressed
                // data is computed from ziplen before decoding starts.
                var md5pos = reader.Position + ziplen;
                byte[] destmd5;
                using (var writer = File.OpenWrite(destfile))
                {
                    // OpenWrite does not truncate, so the length is cleared to stop old trailing
                    // bytes from remaining.
                    writer.SetLength(0);
                    // 解压数据到目标文件。
                    using (var hasher = MD5.Create())
                    using (var decompressor = new DeflateStream(reader, CompressionMode.Decompress, true))
                    {
                        int totalread = 0, read;
                        while (totalread < origlen)
                        {
                            // Read returns 0 at the end of deflate data; data shorter than
                            // origlen fails the entry's check.
                            read = decompressor.Read(buff2, 0, Math.Min(buff2.Length, origlen - totalread));
                            if (read == 0)
                            {
                                throw new Exception("文件 " + xzfilename + " 校验失败");
                            }
                            totalread += read;
                            writer.Write(buff2, 0, read);
                            hasher.TransformBlock(buff2, 0, read, buff2, 0);
                            setpercentage(xzfilename);
                        }
                        hasher.TransformFinalBlock(buff2, 0, 0);
                        destmd5 = hasher.Hash;
                    }
                    // Seeks back to the exact end of the compressed data to reach the stored MD5,
                    // whatever the decoder has read ahead.
                    reader.Seek(md5pos, SeekOrigin.Begin);
                    var orgmd5 = new byte[16];
                    reader.Read(orgmd5, 0, orgmd5.Length);
                    if (!arrayequal(destmd5, orgmd5))
                    {
                        throw new Exception("文件 " + xzfilename + " 校验失败");
                    }
                }

                //
                // 恢复文件的修改时间。
                //
                int unixtime = readint();
                // The time is seconds since 1970-01-01 UTC.
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dt = dt.AddSeconds(unixtime);
                new FileInfo(destfile).LastWriteTimeUtc = dt;
            }
        }

        #region 常量
        const byte xMagic = 0xE1;
        const byte xFileSign = 0xA5;
        const byte xEOF = 0x5A;
        #endregion

        /// <summary>
        /// （由 Unzip 方法）异步操作的进度发生变化时触发的事件。
        /// </summary>
        public event UnzipProgressChangedEventHandler UnzipProgressChanged;
        /// <summary>
        /// （由 Unzip 方法）异步操作执行完毕后触发的事件。
        /// </summary>
        public event UnzipCompletedEventHandler UnzipCompleted;
        /// <summary>
        /// 表示处理 UnzipProgressChanged 事件的方法。
        /// </summary>
        public delegate void UnzipProgressChangedEventHandler(object sender, UnzipProgressChangedEventArgs e);
        /// <summary>
        /// 表示处理 UnzipCompleted 事件的方法。
        /// </summary>
        public delegate void UnzipCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    }
    /// <summary>
    /// 包含异步压缩及解压操作的进度更改信息的类。
    /// </summary>
    [ComVisible(true)]
    public class UnzipProgressChangedEventArgs : ProgressChangedEventArgs
    {
        /// <summary>
        /// 当前正在处理的文件。
        /// </summary>
        public string CurrentFile { get; }
        /// <summary>
        /// 与 Unzip 方法的异步操作关联的进度信息。
        /// </summary>
        /// <param name="progressPercentage">异步操作的已完成百分比。</param>
        /// <param name="currentFile">当前正在处理的文件。</param>
        /// <param name="userState">唯一的异步任务标识符。</param>
        public UnzipProgressChangedEventArgs(int progressPercentage, string currentFile, object userState) : base(progressPercentage, userState)
        {
            CurrentFile = currentFile;
        }
    }
}
