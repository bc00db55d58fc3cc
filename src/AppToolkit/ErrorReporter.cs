using System;
using System.IO;

namespace AppToolkit
{
    /// <summary>
    /// 错误报告。
    /// </summary>
    class ErrorReporter
    {
        /// <summary>
        /// 保存异常信息。
        /// </summary>
        /// <param name="ex">异常。</param>
        public static void save(Exception ex)
        {
            File.AppendAllText("error.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + ex + "\r\n");
        }
    }
}
