using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// 驱动器集合，由 DrivesClass 实现。
    /// </summary>
    [ComVisible(true)]
    public interface Drives : IDriveCollection
    {
    }
}
