using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// 文本流，由 FileClass.OpenAsTextStream 返回。
    /// </summary>
    [ComVisible(true)]
    public interface TextStream
    {
    }
}
