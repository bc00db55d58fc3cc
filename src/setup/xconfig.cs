using System;
using System.Runtime.InteropServices;

namespace setup
{
    [ComVisible(true)]
    public class xconfig
    {
        /// <summary>
        /// 应用编号，从创建时获得。
        /// </summary>
        public string? AppID { get; set; }
        /// <summary>
        /// 应用标题。
        /// </summary>
        public string? Title { get; set; }
        /// <summary>
        /// 是否保持 .NET 4.6。
        /// </summary>
        public bool NDP46 { get; set; } = true;
        /// <summary>
        /// 安装时从哪个地址下载核心库 ZIP 包。
        /// </summary>
        public string? OpensXzUrl { get; set; }
        /// <summary>
        /// 安装时从哪个备选地址下载核心库 ZIP 包。
        /// </summary>
        public string? OpensXzUrlalt { get; set; }
        /// <summary>
        /// 安装时从哪个地址下载应用 ZIP 包。
        /// </summary>
        public string? AppXzUrl { get; set; }
        /// <summary>
        /// 安装时从哪个备选地址下载应用 ZIP 包。
        /// </summary>
        public string? AppXzUrlalt { get; set; }
        /// <summary>
        /// 安装路径。
        /// </summary>
        public string? Path { get; set; }
        /// <summary>
        /// 快捷方式名字。
        /// </summary>
        public string? Name { get; set; }
        public string? Start { get; set; }

        public void LoadFromText(string text)
        {
            var lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; i++)
            {
                var fs = lines[i].Split(['='], 2);
                var key = fs[0];
                var val = fs[1];
                switch (key)
                {
                    case "appid": AppID = val; break;
                    case "title": Title = val; break;
                    case "ndp46": NDP46 = val != "0"; break;
                    case "opensxzurl": OpensXzUrl = val; break;
                    case "opensxzurlalt": OpensXzUrlalt = val; break;
                    case "appxzurl": AppXzUrl = val; break;
                    case "appxzurlalt": AppXzUrlalt = val; break;
                    case "path": Path = val; break;
                    case "name": Name = val; break;
                    case "start": Start = val; break;
                    default:
                        throw new IndexOutOfRangeException();
                }
            }
        }
    }
}
