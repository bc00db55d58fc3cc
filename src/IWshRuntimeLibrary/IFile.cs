using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// 文件接口，由 FileClass 实现。
    /// </summary>
    [ComVisible(true)]
    public interface IFile
    {
        void Delete(bool Force = false);
        void Copy(string Destination, bool OverWriteFiles = true);
        void Move(string Destination);
        /// <summary>
        /// Defaults open the file for reading, with TristateFalse selecting ASCII rather than
        /// Unicode text.
        /// </summary>
        TextStream OpenAsTextStream(IOMode IOMode = IOMode.ForReading, Tristate Format = Tristate.TristateFalse);
    }
}
