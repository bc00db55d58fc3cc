// 替身（stand-in）：Windows Script Host 的 WshShell 是 COM 服务器，Mono 下没有 COM。
// 这里只提供 MainForm.createshortcut 用到的成员；Save 把快捷方式的四个值以纯文本写到给定路径，
// 它不是 Windows 的 .lnk 格式。写入失败时抛出异常。

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public interface IWshShell3
    {
        object CreateShortcut(string PathLink);
    }

    public class WshShell : IWshShell3
    {
        public object CreateShortcut(string PathLink) => new WshShortcut(PathLink);
    }

    class WshShortcut(string path) : IWshShortcut
    {
        public string TargetPath { get; set; } = "";
        public string WorkingDirectory { get; set; } = "";
        public string Description { get; set; } = "";
        public string IconLocation { get; set; } = "";

        public void Save()
        {
            System.IO.File.WriteAllText(path, "TargetPath=" + TargetPath + "\r\nWorkingDirectory=" + WorkingDirectory + "\r\nDescription=" + Description + "\r\nIconLocation=" + IconLocation + "\r\n");
        }
    }
}
