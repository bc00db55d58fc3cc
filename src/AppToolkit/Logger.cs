using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Linq;

namespace AppToolkit
{
    /// <summary>
    /// 提供日志操作功能
    /// </summary>
    [ComVisible(true)]
    public static class Logger
    {
        /// <summary>
        /// the level of log lines written to console.
        /// 日志输出到控制台的等级
        /// </summary>
        public static loglevel console_level { get; set; }

        /// <summary>
        /// 首次使用时，根据命令行参数或配置初始化控制台和文件日志输出等级。
        /// </summary>
        static Logger()
        {
            console_init();
            file_init();
        }

        static void console_init()
        {
            // 根据环境变量，初始化控制台日志输出等级。
            parse("console_level", level => console_level = level);
        }

        static void console_log(DateTime now, string line)
        {
            Console.Write(line);
        }

        /// <summary>
        /// gets/sets the base name of the log file; the date and the process id are appended.
        /// 获取/设置写入日志文件的文件名，其后会附加日期和进程 id。
        /// </summary>
        public static string file_name { get; set; }
        static FileStream _file_stream;
        static DateTime _file_today;
        static void file_init()
        {
            // 根据环境变量，初始化文件日志输出等级。
            parse("file_level", level => file_level = level);
            // 注册进程结束事件处理函数，以关闭文件。
            AppDomain.CurrentDomain.ProcessExit += (s1, e1) => file_close();
        }
        /// <summary>
        /// Any failure closes the stream, so the next line tries to reopen the file rather than
        /// writing to a broken stream.
        /// </summary>
        static void file_log(DateTime now, string line)
        {
            try
            {
                DateTime date = now.Date;
                // When the date changes, the old file is closed and the next line opens a file
                // whose name holds the new date.
                if (_file_today != date)
                {
                    // 今天新开始下一个文件。
                    file_close();
                    _file_today = date;
                }
                if (_file_stream == null)
                {
                    // 字符串格式化。
                    var fn = $"{file_name}.{date.ToString("yyMMdd")}#{CoreUtilities.app_proc_id}.log";
                    // Append lets repeated runs on the same day and process id add to one file;
                    // FileShare.Read lets the file be read while it is still being written.
                    _file_stream = new FileStream(fn, FileMode.Append, FileAccess.Write, FileShare.Read);
                }
                var buff = System.Text.Encoding.UTF8.GetBytes(line);
                _file_stream.Write(buff, 0, buff.Length);
            }
            catch (Exception ex)
            {
                ErrorReporter.save(ex);
                file_close();
            }
        }
        static void file_close()
        {
            // The using block disposes the stream even when it is null, so this can run whether or
            // not a file is open.
            using (_file_stream) { }
            _file_stream = null;
        }
        /// <summary>
        /// the level of log lines written to file.
        /// 日志输出到文件的等级
        /// </summary>
        public static loglevel file_level { get; set; }

        /// <summary>
        /// logging level
        /// </summary>
        [Flags]
        public enum loglevel
        {
            none = 0, verbose = 1, debug = 2, info = 4, warn = 8, error = 16, all = 255,
        }

        /// <summary>
        /// Reads the variable "Logger.&lt;name&gt;", e.g. "Logger.file_level=info,warn" gives
        /// info|warn; an empty or missing value leaves the level unchanged.
        /// </summary>
        static void parse(string name, Action<loglevel> change)
        {
            // 根据环境变量解析 loglevel
            var level = CoreUtilities.envstr(typeof(Logger).Name + "." + name, "").ToLower();
            if (level.Length == 0)
            {
                return;
            }
            var ll = loglevel.none;
            var names = Enum.GetNames(typeof(loglevel));
            foreach (var part in level.Split(','))
            {
                // Only the first letter of each part is matched, against the enum names in
                // declared order, so "w" or "warning" both give warn and "n" gives none. An empty
                // part, such as one from a trailing comma, throws IndexOutOfRangeException here.
                var fn = names.FirstOrDefault(x => x[0] == part[0]);
                if (fn != null)
                {
                    ll |= (loglevel)Enum.Parse(typeof(loglevel), fn);
                }
            }
            change(ll);
        }

        /// <summary>
        /// 日志文件的基础路径。
        /// </summary>
        public static string basepath { get; set; }

        /// <summary>
        /// 使用 text 作为参数输出一条详细的日志
        /// </summary>
        /// <param name="text">message</param>
        /// <param name="tag">可选参数。日志标签。</param>
        public static void Verbose(string text, string tag = null)
        {
            log(loglevel.verbose, tag, text);
        }
        /// <summary>
        /// 使用 text 作为参数输出一条调试的日志
        /// </summary>
        /// <param name="text">message</param>
        /// <param name="tag">可选参数。日志标签。</param>
        public static void Debug(string text, string tag = null)
        {
            log(loglevel.debug, tag, text);
        }
        /// <summary>
        /// 使用 text 作为参数输出一条信息的日志
        /// </summary>
        /// <param name="text">message</param>
        /// <param name="tag">可选参数。日志标签。</param>
        public static void Info(string text, string tag = null)
        {
            log(loglevel.info, tag, text);
        }
        /// <summary>
        /// 使用 text 作为参数输出一条警告的日志
        /// </summary>
        /// <param name="text">message</param>
        /// <param name="tag">可选参数。日志标签。</param>
        public static void Warn(string text, string tag = null)
        {
            log(loglevel.warn, tag, text);
        }
        /// <summary>
        /// 使用 text 作为参数输出一条错误的日志
        /// </summary>
        /// <param name="text">message</param>
        /// <param name="tag">可选参数。日志标签。</param>
        public static void Error(string text, string tag = null)
        {
            log(loglevel.error, tag, text);
        }

        /// <summary>
        /// log text to console or file.
        /// </summary>
        public static void log(loglevel level, string tag, string text)
        {
            // A line is written to each sink whose level mask has this level's bit set; formatting
            // is skipped when neither sink wants it.
            var con = EnumExtensions.HasFlag(console_level, level);
            var file = EnumExtensions.HasFlag(file_level, level);
            if (!con && !file)
            {
                return;
            }
            var now = DateTime.Now;
            // 构造: 时:分:秒.毫秒 等级/标签 用户日志信息
            var line = now.ToString("HH:mm:ss.fff") + " " + level.ToString().Substring(0, 1).ToUpper() + "/" + tag + " " + text.Replace("\n", "\n\t") + "\r\n";
            if (con)
            {
                console_log(now, line);
            }
            if (file)
            {
                file_log(now, line);
            }
        }
    }
}
