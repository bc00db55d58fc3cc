using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// 三态值，数值与 COM 类型库一致。
    /// </summary>
    [ComVisible(true)]
    public enum Tristate
    {
        TristateFalse = 0,
    }
}
