using AppToolkit;
using setup;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace tests
{
    public class InstallTests
    {
        [Fact]
        public void installs_both_packages_and_writes_the_shortcut()
        {
            var resman = new ResMan(typeof(AppHost).Assembly);
            var cfg = new xconfig();
            // The manifest is found by its name suffix, so the test does not depend on the
            // resource's namespace prefix.
            cfg.LoadFromText(resman.GetString(Array.Find(resman.GetNames(), n => n.EndsWith(".manifest.cfg"))));
            var basefiles = new (string, byte[])[] { ("readme.txt", Encoding.UTF8.GetBytes("基础包")), ("lib/base.dll", new byte[3000]) };
            // The app package contains the file named by cfg.Start, which is the shortcut target
            // checked at the end.
            var appfiles = new (string, byte[])[] { (cfg.Start!, Encoding.UTF8.GetBytes("app")), ("data/app.dat", new byte[] { 1, 2, 3 }) };
            // 基础安装包只放在备选地址，主地址返回 404，安装程序应改用备选地址。
            var served = new Dictionary<string, byte[]>
            {
                [new Uri(cfg.OpensXzUrlalt!).AbsolutePath] = Package.build(basefiles),
                [new Uri(cfg.AppXzUrl!).AbsolutePath] = Package.build(appfiles),
            };
            var listener = new HttpListener();
            // Several URLs may share one host and port, so each prefix is registered only once.
            foreach (var url in new[] { cfg.OpensXzUrl!, cfg.OpensXzUrlalt!, cfg.AppXzUrl!, cfg.AppXzUrlalt! })
            {
                var prefix = new Uri(url).GetLeftPart(UriPartial.Authority) + "/";
                if (!listener.Prefixes.Contains(prefix))
                {
                    listener.Prefixes.Add(prefix);
                }
            }
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    // GetContext throws once listener.Stop runs, which ends this thread.
                    try { ctx = listener.GetContext(); } catch { return; }
                    if (served.TryGetValue(ctx.Request.Url.AbsolutePath, out var data))
                    {
                        ctx.Response.ContentLength64 = data.Length;
                        ctx.Response.OutputStream.Write(data, 0, data.Length);
                    }
                    else
                    {
                        // Any path not served here gets 404, including the primary base URL, so
                        // setup has to use the fallback.
                        ctx.Response.StatusCode = 404;
                    }
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();

            var home = Package.tempdir();
            Directory.CreateDirectory(Path.Combine(home, "Desktop"));
            var psi = new ProcessStartInfo("mono", "\"" + typeof(AppHost).Assembly.Location + "\"")
            {
                WorkingDirectory = home,
                UseShellExecute = false,
            };
            // The assertions below expect both the desktop and the install folder under this HOME.
            psi.EnvironmentVariables["HOME"] = home;
            try
            {
                using (var p = Process.Start(psi))
                {
                    // Allows two minutes, then kills the process so a hung setup does not block
                    // the run.
                    if (!p.WaitForExit(120000))
                    {
                        p.Kill();
                        Assert.Fail("setup did not finish");
                    }
                }
            }
            finally
            {
                listener.Stop();
            }

            // On Mono, "D:" is an ordinary folder name, so the install folder ends up inside home.
            var installpath = "D:" + cfg.Path;
            var installdir = Path.Combine(home, installpath);
            foreach (var files in new[] { basefiles, appfiles })
            {
                foreach (var (name, data) in files)
                {
                    Assert.Equal(data, File.ReadAllBytes(Path.Combine(installdir, name)));
                }
            }
            var shortcut = File.ReadAllText(Path.Combine(home, "Desktop", cfg.Name + ".lnk"));
            Assert.Contains("TargetPath=" + Path.Combine(installpath, cfg.Start) + "\r\n", shortcut);
            Assert.Empty(Directory.GetFiles(installdir, "vgsetup-*"));
            // The folder is removed only when every assertion passes, so a failing run leaves it
            // for inspection.
            Directory.Delete(home, true);
        }
    }
}
