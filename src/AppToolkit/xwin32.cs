/*
 * Public COM-visible wrappers that forward window calls to user32.dll through the internal
 * NativeMethods class. They return the native results unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace AppToolkit
{
    /// <summary>
    /// 提供基础的 Win32 API。
    /// </summary>
    [ComVisible(true)]
    public class xwin32
    {
        /// <summary>
        /// 激活并用当前大小和位置显示窗口。
        /// </summary>
        public const int SW_SHOW = 5;
        /// <summary>
        /// 设置指定窗口的显示状态。
        /// </summary>
        public static bool ShowWindow(IntPtr handle, int show) => NativeMethods.ShowWindow(handle, show);
        /// <summary>
        /// 查找指定父窗口下符合类名和标题的子窗口。
        /// </summary>
        public static IntPtr FindWindowEx(IntPtr hwndparent, IntPtr hwndchildafter, string cls, string caption) => NativeMethods.FindWindowEx(hwndparent, hwndchildafter, cls, caption);
    }
    /// <summary>
    /// 非托管方法。
    /// </summary>
    class NativeMethods
    {
        /// <summary>
        /// Declares the user32 export that sets a window's show state and returns its BOOL result
        /// as a bool.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(IntPtr handle, int show);
        /// <summary>
        /// CharSet.Unicode marshals cls and caption as UTF-16, so the runtime binds to the
        /// wide-character export.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindowEx", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndparent, IntPtr hwndchildafter, string cls, string caption);
    }
}
