using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace AppToolkit
{
    [ComVisible(true)]
    public static class EnumExtensions
    {
        public static bool HasFlag(this System.Enum e, System.Enum flag)
        {
            int v = (int)Convert.ChangeType(e, typeof(int));
            int f = (int)Convert.ChangeType(flag, typeof(int));
            return (v & f) == f;
        }

    }

    /// <summary>
    /// app common helper utils.
    /// </summary>
    [ComVisible(true)]
    public static class CoreUtilities
    {
        /// <summary>
        /// 获取 app.config 里的字符串配置项
        /// </summary>
        public static string ConfigString(string name, string defval = "")
        {
            return StringOrDefault(System.Configuration.ConfigurationManager.AppSettings[name], defval);
        }

        /// <summary>
        /// 获取 app.config 里的整数配置项
        /// </summary>
        public static int cfgint(string name, int defval = 0)
        {
            return IntOrDefault(System.Configuration.ConfigurationManager.AppSettings[name], defval);
        }

        /// <summary>
        /// 获取 app.config 里的布尔配置项
        /// </summary>
        public static bool ConfigBool(string name, bool defval = false)
        {
            return sbool(System.Configuration.ConfigurationManager.AppSettings[name], defval);
        }

        /// <summary>
        /// 获取 app.config 里的布尔配置项，默认值为 true
        /// </summary>
        [Obsolete("use ConfigBool(name,defval)")]
        public static bool ConfigBoolDefaultTrue(string name)
        {
            return ConfigBool(name, true);
        }

        /// <summary>
        /// 获取 app.config 里的连接字符串
        /// </summary>
        public static string ConnectionString(string name)
        {
            return System.Configuration.ConfigurationManager.ConnectionStrings[name]?.ConnectionString ?? string.Empty;
        }

        /// <summary>
        /// 从命令行参数中判断指定名称的开关是否存在。如果不存在，则从配置中获取布尔值。
        /// </summary>
        public static bool envbool(string name, bool defval = false)
        {
            var argname = _env_arg_name(name);
            if(_env_args.Contains(argname))
            {
                return true;
            }
            return ConfigBool(name, defval);
        }

        /// <summary>
        /// 从命令行参数中获取指定名称的字符串值。如果参数值没有指定，则从配置中获取。
        /// </summary>
        /// <param name="name">参数名，不带前导 "--" 字符。</param>
        public static string envstr(string name, string defval = "")
        {
            var argname = _env_arg_name(name);
            int pos = -1;
            for (int i = 0; i < _env_args.Length; i++)
            {
                if (_env_args[i] == argname)
                {
                    pos = i + 1;
                    break;
                }
            }
            if (pos != -1)
            {
                if (pos >= _env_args.Length)
                {
                    return ConfigString(name, defval);
                }
                return _env_args[pos];
            }
            return ConfigString(name, defval);
        }

        static readonly string[] _env_args = Environment.GetCommandLineArgs();

        static string _env_arg_name(string name)
        {
            return "--" + name.Replace('.', '-').Replace('_', '-');
        }

        /// <summary>
        /// 尝试将指定类型转换为字符串，如果转换失败或结果为空白字符串，会用指定默认值替代。
        /// </summary>
        public static string StringOrDefault(object? value, string defval = "")
        {
            var v = value?.ToString();
            if (!v.empty())
            {
                return v;
            }
            return defval;
        }

        /// <summary>
        /// 尝试将指定类型转换为整数，如果转换失败或结果为零，会用指定默认值替代。
        /// </summary>
        public static int IntOrDefault(object? value, int defval = 0)
        {
            if (int.TryParse(value?.ToString(), out var result) && result != 0)
            {
                return result;
            }
            return defval;
        }

        /// <summary>
        /// 尝试将指定类型转换为布尔值，1/true/yes/on 会被判定为 true。如果转换失败或结果为空白字符串，会用指定默认值替代。
        /// </summary>
        public static bool sbool(object? value, bool defval = false)
        {
            var v = value?.ToString()?.ToLower();
            if (!v.empty())
            {
                return v == "1" || v == "true" || v == "yes" || v == "on";
            }
            return defval;
        }

        /// <summary>
        /// 尝试将指定类型转换为数值，如果转换失败或结果为零，会用指定默认值替代。
        /// </summary>
        public static decimal DecimalOrDefault(object? value, decimal defval = 0)
        {
            if (decimal.TryParse(value?.ToString(), out var result) && result != 0)
            {
                return result;
            }
            return defval;
        }

        /// <summary>
        /// 将指定值转换为枚举类型。
        /// </summary>
        public static T parse<T>(object? value) where T : struct
        {
            var v = value?.ToString();
            return (T)Enum.Parse(typeof(T), v);
        }

        /// <summary>
        /// 判断字符串是否是空白或空，比如 null、空字符串、只有空格的字符串，都会被判定为空。
        /// </summary>
        public static bool empty(this string? s)
        {
            if (s == null)
            {
                return true;
            }
            for (int i = 0; i < s.Length; i++)
            {
                if (!char.IsWhiteSpace(s[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 如果字符串是 empty 则返回指定默认值
        /// </summary>
        public static string empty(this string? s, string defval)
        {
            if (!empty(s))
            {
                return s;
            }
            return defval;
        }

        /// <summary>
        /// 判断字符串是否有内容，即不是 null、空字符串、只有空格的情况。
        /// </summary>
        public static bool valid(this string? s) => !empty(s);

        /// <summary>
        /// 将字符串解释为布尔值
        /// </summary>
        public static bool booln(this string? s, bool defval = false) => sbool(s, defval);

        /// <summary>
        /// 截取字符串最开始的部分字符串
        /// </summary>
        public static string? TakeLeft(this string? s, int len)
        {
            if (s == null || s.Length <= len)
            {
                return s;
            }
            return s.Substring(0, len);
        }

        /// <summary>
        /// 截取字符串最后面的部分字符串
        /// </summary>
        public static string? right(this string? s, int len)
        {
            if (s == null || s.Length <= len)
            {
                return s;
            }
            var l = s.Length;
            return s.Substring(l - len);
        }

        public static bool match(this string? s, string pattern, RegexOptions options = RegexOptions.None)
        {
            return s != null && Regex.IsMatch(s, pattern, options);
        }

        /// <summary>
        /// 完整匹配正则表达式
        /// </summary>
        public static bool fullmatch(this string? s, string pattern, RegexOptions options = RegexOptions.None)
        {
            return s != null && Regex.IsMatch(s, "^" + pattern + "$", options);
        }

        /// <summary>
        /// 使用正则表达式来替换匹配项
        /// </summary>
        public static string? replace(this string? s, string pattern, string replacement, RegexOptions options = RegexOptions.None)
        {
            if (s != null)
            {
                return Regex.Replace(s, pattern, replacement, options);
            }
            return null;
        }

        /// <summary>
        /// 使用正则表达式来替换匹配项，替换规则由替换表达式动态提供。
        /// </summary>
        public static string? replace(this string? s, string pattern, MatchEvaluator evaluator, RegexOptions options = RegexOptions.None)
        {
            if (s != null)
            {
                return Regex.Replace(s, pattern, evaluator, options);
            }
            return null;
        }

        /// <summary>
        /// 将字符串按指定的单个字符位置拆分为多个字符串
        /// </summary>
        public static string[] split(this string s, params char[] separator)
        {
            return s.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 将字符串按指定的任意字符串拆分为多个字符串
        /// </summary>
        public static string[] split(this string s, params string[] separator)
        {
            return s.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        }

        public static void SortOrdinal(this List<string> list)
        {
            list.Sort(StringComparer.Ordinal);
        }

        /// <summary>
        /// 运行时 .NET 版本
        /// </summary>
        public static string dotnetversion
        {
            get
            {
                if (__dotnetversion == null)
                {
                    __check_dotnet();
                }
                return __dotnetversion!;
            }
        }

        /// <summary>
        /// 运行时 .NET 发行版本，对应注册表里的 Release 值。
        /// 比如 528040 代表 .NET Framework 4.8
        /// </summary>
        public static int dotnetrelease
        {
            get
            {
                if (__dotnetrelease == -1)
                {
                    __check_dotnet();
                }
                return __dotnetrelease;
            }
        }

        static string? __dotnetversion = null;
        static int __dotnetrelease = -1;

        static void __check_dotnet()
        {
            static string versionname(int release)
            {
                if (release >= 528040)
                {
                    return "4.8";
                }
                if (release >= 461808)
                {
                    return "4.7.2";
                }
                if (release >= 461308)
                {
                    return "4.7.1";
                }
                if (release >= 460798)
                {
                    return "4.7";
                }
                if (release >= 394802)
                {
                    return "4.6.2";
                }
                if (release >= 394254)
                {
                    return "4.6.1";
                }
                if (release >= 393295)
                {
                    return "4.6";
                }
                if (release >= 379893)
                {
                    return "4.5.2";
                }
                if (release >= 378675)
                {
                    return "4.5.1";
                }
                if (release >= 378389)
                {
                    return "4.5";
                }
                throw new InvalidOperationException();
            }
            //older releases see https://docs.microsoft.com/dotnet/framework/install/how-to-determine-which-versions-are-installed
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                if (key != null && key.GetValue("Release") != null)
                {
                    __dotnetrelease = (int)key.GetValue("Release")!;
                    __dotnetversion = ".NET " + versionname(__dotnetrelease);
                }
                else
                {
                    //use clr as best effort
                    __dotnetrelease = Environment.Version.Build;
                    __dotnetversion = "CLR " + Environment.Version;
                }
            }
        }

        /// <summary>
        /// 应用宿主进程 ID，直接静态对应到缓存。
        /// </summary>
        public static int app_proc_id
        {
            get
            {
                if (_app_proc_id == 0)
                {
                    _app_proc_id = Process.GetCurrentProcess().Id;
                }
                return _app_proc_id;
            }
        }

        static int _app_proc_id = 0;

        /// <summary>
        /// 应用可执行文件路径。
        /// </summary>
        public static string executable_path { get; } = Process.GetCurrentProcess().MainModule!.FileName!;
    }
}
