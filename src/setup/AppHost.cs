using AppToolkit;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Forms;

namespace setup
{
    [ComVisible(true)]
    public static class AppHost
    {
        public static readonly System.Drawing.Icon Icon;
        public static readonly xconfig Config;
        public static readonly ResMan resman;
        public static bool delme;

        static AppHost()
        {
            resman = new ResMan();
            var rns = resman.GetNames();
            string? cfgn = null;
            for (int i = 0; i < rns.Length; i++)
            {
                var rn = rns[i];
                if (rn.EndsWith(".manifest.cfg"))
                {
                    cfgn = rn;
                    break;
                }
            }
            {
                var prefix = cfgn.Substring(0, cfgn.Length - "manifest.cfg".Length);
                var iconn = prefix + "app.ico";
                Icon = resman.GetIcon(iconn);
                var cfgs = resman.GetString(cfgn);
                Config = new xconfig();
                Config.LoadFromText(cfgs);
            }
        }

        public static void beacon(int stage)
        {
            var wc = new WebClient();
            wc.DownloadStringAsync(new Uri("http://stats.example:3000/r/TRACKING_KEY?appid=" + Config.AppID + "&stage=" + stage));
        }

        private static void delexe()
        {
            using (var p = new Process())
            {
                p.StartInfo.FileName = "cmd";
                p.StartInfo.Arguments = "/c \"ping www.bing.com & del \"" + Process.GetCurrentProcess().MainModule.FileName + "\"\"";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                try
                {
                    p.Start();
                }
                catch
                {
                    //no code
                }
            }
        }

        public static void start()
        {
            beacon(0);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
            if (delme)
            {
                delexe();
            }
        }
    }
}
