/*
 * Reads resources embedded in an assembly and decodes them. Files ending in ".gif" pass through
 * StreamCodec.XorDecode and all other resources through StreamCodec.Decompress. GetBytes keeps
 * each decoded result in memory per name, and GetString builds on it. GetStream and GetIcon read
 * the raw embedded stream without decoding or caching.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace AppToolkit
{
    /// <summary>
    /// 资源管理器，可管理使用压缩资源。
    /// </summary>
    [ComVisible(true)]
    public class ResMan
    {
        private readonly Assembly __asm; 
        /// <summary>
        /// Decoded resource bytes keyed by the exact resource name. Entries are added by GetBytes
        /// and never removed, and the stored array itself is returned, so a caller that changes it
        /// changes every later result.
        /// </summary>
        private readonly Dictionary<string, byte[]> __res = new Dictionary<string, byte[]>();
        
        /// <summary>
        /// 使用特定的资源路径构造实例。
        /// </summary>
        public ResMan() : this(Assembly.GetEntryAssembly()) { }
        /// <summary>
        /// 使用特定的资源路径构造实例。
        /// </summary>
        public ResMan(Type type) : this(type.Assembly) { }
        /// <summary>
        /// 用特定的程序集构造资源管理器。
        /// </summary>
        /// <param name="asm">用来获取资源的程序集。</param>
        public ResMan(Assembly asm)
        {
            __asm = asm;
        }

        /// <summary>
        /// 获取程序集内已嵌入的资源的全名。
        /// </summary>
        /// <returns></returns>
        public string[] GetNames() => __asm.GetManifestResourceNames();

        /// <summary>
        /// 获取程序集内指定名称的资源的数据流。
        /// </summary>
        /// <param name="path">资源名称。</param>
        public Stream GetStream(string path) => __asm.GetManifestResourceStream(path);
        /// <summary>
        /// 获取程序内指定名称的资源的文本内容。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetString(string path) => Encoding.UTF8.GetString(GetBytes(path));
        /// <summary>
        /// 获取程序内指定名称的资源的二进制内容。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public byte[] GetBytes(string path)
        {
            // A cached name returns at once, without opening the resource stream again.
            if (__res.ContainsKey(path))
            {
                return __res[path];
            }
            else
            {
                using (var ms = new MemoryStream())
                using (var s = __asm.GetManifestResourceStream(path))
                {
                    // The test is case-sensitive, so a name ending in ".GIF" goes to Decompress
                    // instead.
                    if (path.EndsWith(".gif"))
                    {
                        StreamCodec.XorDecode(s, ms);
                    }
                    else
                    {
                        StreamCodec.Decompress(s, ms);
                    }
                    var buff = ms.ToArray();
                    // Add would throw on a duplicate key, but the ContainsKey check above stops
                    // that name from reaching this line twice.
                    __res.Add(path, buff);
                    return buff;
                }
            }
        }
        /// <summary>
        /// 获取程序内指定名称的资源的图标内容。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Icon GetIcon(string path) { using (var s = GetStream(path)) return new Icon(s); }
    }
}
