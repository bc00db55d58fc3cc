using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// 文本流的打开方式，数值与 COM 类型库一致。
    /// </summary>
    [ComVisible(true)]
    public enum IOMode
    {
        ForReading = 1,
    }
}
