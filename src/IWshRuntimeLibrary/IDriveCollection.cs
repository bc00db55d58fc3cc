using System.Collections;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// 驱动器集合接口，由 DrivesClass 实现。
    /// </summary>
    [ComVisible(true)]
    public interface IDriveCollection : IEnumerable
    {
    }
}
