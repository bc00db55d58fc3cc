/*
 * Decodes streams copied from one stream into another in 4096-byte chunks. Decompress inflates raw
 * deflate data. XorDecode alters only the leading bytes of the first chunk and copies everything
 * else unchanged.
 */
using System.IO;
using System.IO.Compression;

namespace AppToolkit
{
    class StreamCodec
    {
        /// <summary>
        /// 从一个数据流中读取压缩数据，解压后写入到另一个数据流。
        /// </summary>
        /// <param name="sin">源流。</param>
        /// <param name="sout">目标流。</param>
        public static void Decompress(Stream sin, Stream sout)
        {
            // With leaveOpen true, disposing the DeflateStream leaves sin open, so the caller
            // still owns and closes it.
            using (var ds = new DeflateStream(sin, CompressionMode.Decompress, true))
            {
                var buff = new byte[4096];
                int r;
                while ((r = ds.Read(buff, 0, buff.Length)) > 0)
                {
                    sout.Write(buff, 0, r);
                }
            }
        }

        /// <summary>
        /// 使用解密算法，从一个数据流中读取数据，解密后再写入到另一个数据流。
        /// </summary>
        /// <param name="sin">源流。</param>
        /// <param name="sout">目标流。</param>
        public static void XorDecode(Stream sin, Stream sout)
        {
            var buff = new byte[4096];
            var first = true;
            int r;
            while ((r = sin.Read(buff, 0, buff.Length)) > 0)
            {
                // Only the chunk from the first Read is changed, at indexes 0 to 3. Later chunks
                // are written out as they were read.
                if (first)
                {
                    // 只处理头部4字节的数据。
                    buff[0] ^= 0xA1;
                    buff[1] ^= 0xB2;
                    buff[2] ^= 0xC3;
                    buff[3] ^= 0xD4;
                    first = false;
                }
                sout.Write(buff, 0, r);
            }
        }
    }
}
