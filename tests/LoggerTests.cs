using AppToolkit;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace tests
{
    public class LoggerTests
    {
        [Fact]
        public void console_level_comes_from_app_config()
        {
            // App.config: "i,Warning,x"，逐项只比较首字母，x 不对应任何等级。
            Assert.Equal(Logger.loglevel.info | Logger.loglevel.warn, Logger.console_level);
        }

        [Fact]
        public void console_writes_lines_at_levels_in_force()
        {
            // Console output is captured here and restored in finally so that later tests write to
            // the real console again.
            var old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try
            {
                Logger.Info("one\ntwo", "tag");
                // console_level is info|warn, so this Debug call writes nothing.
                Logger.Debug("hidden", "tag");
            }
            finally
            {
                Console.SetOut(old);
            }
            // Each extra line of a message starts with a tab, and each record ends with CRLF.
            Assert.Matches(new Regex(@"\A\d\d:\d\d:\d\d\.\d{3} I/tag one\n\ttwo\r\n\z"), sw.ToString());
        }

        [Fact]
        public void file_sink_writes_dated_file_and_reports_failures()
        {
            var dir = Package.tempdir();
            // error.log persists across runs, so only the text this test appends is checked.
            var errors = File.Exists("error.log") ? File.ReadAllText("error.log").Length : 0;
            var old = Logger.file_name;
            Logger.file_level = Logger.loglevel.info;
            try
            {
                // 日志文件无法打开时，异常交给 ErrorReporter.save。
                Logger.file_name = Path.Combine(dir, "missing", "log");
                Logger.Info("lost", "tag");
                Assert.Contains(typeof(DirectoryNotFoundException).FullName, File.ReadAllText("error.log").Substring(errors));

                Logger.file_name = Path.Combine(dir, "log");
                // 长于文件流缓冲区的一行会直接写入文件。
                var text = new string('x', 5000);
                Logger.Info(text, "tag");
                var fn = $"{Logger.file_name}.{DateTime.Now:yyMMdd}#{Process.GetCurrentProcess().Id}.log";
                // FileShare.ReadWrite lets this open succeed while the logger still holds the file
                // for writing.
                using (var reader = new StreamReader(new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    Assert.Contains(" I/tag " + text + "\r\n", reader.ReadToEnd());
                }
            }
            finally
            {
                Logger.file_level = Logger.loglevel.none;
                Logger.file_name = old;
            }
        }
    }
}
