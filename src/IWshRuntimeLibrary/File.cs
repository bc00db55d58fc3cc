using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// 文件，由 FileClass 实现。
    /// </summary>
    [ComVisible(true)]
    public interface File : IFile
    {
    }
}
