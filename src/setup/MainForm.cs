using AppToolkit;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using File = System.IO.File;

namespace setup
{
    [ComVisible(true)]
    public class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
            Icon = AppHost.Icon;
            Text = AppHost.Config.Title + " 安装程序";
        }

        public const string version = "2.0";
        public const string patch = "10";

        bool needrestart = false;
        string installpath;
        const string tempprefix = "vgsetup-";

        const int ndprelease = 0;
        const string ndpdownloadurl = "https://download.microsoft.com/download/d/f/c/dfce93c7-f43f-4340-9ecc-1ba14a7475de/dotnet-framework-45-patch-9032848-x86-x64-allos-enu_c2e4f05c948a248c2db203084526f9ae942d02c5.exe";
        const string ndpname = ".NET Framework 4.5";

        private delegate void Action();

        /// <summary>
        /// 显示消息框的简写模式，顺便可以定义消息框标题。
        /// </summary>
        DialogResult msgbox(string message, MessageBoxIcon icon = MessageBoxIcon.Error, MessageBoxButtons buttons = MessageBoxButtons.OK, string? title = null)
        {
            return (DialogResult)Invoke(new Func<DialogResult>(() => MessageBox.Show(this, message, title ?? "安装程序", buttons, icon)));
        }

        /// <summary>
        /// 设置安装状态。
        /// </summary>
        void setstatus(string title)
        {
            Action<string> myUpdateDelegate = (string tt) =>
            {
                ProgressStatusLabel.Text = tt;
            };
            this.Invoke(myUpdateDelegate, title);
        }

        /// <summary>
        /// 设置安装状态和进度
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="progress">进度，该参数小于零表示不显示进度。</param>
        void setstatus(string title, int progress)
        {
            setstatus(title);
            setvalue(progress);
        }

        void setvalue(int progress)
        {
            Action<int> myUpdateDelegate = (int p) =>
            {
                TheProgressBar.Value = p < 0 ? 0 : p;
                ProgressPercentageLabel.Text = p < 0 ? string.Empty : (p + "%");
            };
            this.Invoke(myUpdateDelegate, progress);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            VersionLabel.Text = version + "." + patch;
            string? createhomedir(string? vd)
            {
                string s = vd + AppHost.Config.Path;
                if (!Directory.Exists(s))
                {
                    try { Directory.CreateDirectory(s); } catch (Exception) { return null; }
                }
                return s;
            }
            string?[] drvs = ["D:", "C:", (Environment.GetEnvironmentVariable("SystemDrive") ?? AppDomain.CurrentDomain.BaseDirectory.Substring(0, 2))];
            foreach (string? p in drvs)
            {
                installpath = createhomedir(p);
                if (installpath != null) break;
            }
            if (installpath == null)
            {
                msgbox("安装失败，因为无法确定安装位置。", MessageBoxIcon.Error);
                Close();
                return;
            }
            InstallPathLabel.Text = "安装程序仅下载和复制所需文件到 " + installpath + " , 并在桌面创建 " + AppHost.Config.Name + " 快捷方式。";
            startinstall();
        }


        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (installpath != null && Directory.GetFiles(installpath).Length == 0)
            {
                Directory.Delete(installpath);
            }
            base.OnFormClosed(e);
        }

        /// <summary>
        /// 尝试删除文件。
        /// </summary>
        void deletefile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch
            {
                //no code
            }
        }

        void download(string title, string[] urls, string filename, Action<string> complete, int index = 0, int beginprogress = 0, int endprogress = 100)
        {
            var wc = new WebClient();
            wc.DownloadProgressChanged += (s1, e1) =>
            {
                setvalue(e1.ProgressPercentage);
            };
            wc.DownloadFileCompleted += (s1, e1) =>
            {
                wc.Dispose();
                if (e1.Cancelled)
                {
                    msgbox("安装失败。" + title + "下载被取消。");
                }
                else if (e1.Error != null)
                {
                    if (index + 1 < urls.Length)
                    {
                        download(title, urls, filename, complete, index + 1, beginprogress, endprogress);
                    }
                    else
                    {
                        msgbox("安装失败。" + title + "下载失败。" + e1.Error.GetBaseException().Message);
                    }
                }
                else
                {
                    complete((string)e1.UserState);
                }
            };
            string t = title;
            if (index > 0)
            {
                t = t + "...";
            }
            setstatus("正在下载" + t + "...");
            wc.DownloadFileAsync(new Uri(urls[index]), filename, filename);
        }

        void startinstall()
        {
            new Action(check360).BeginInvoke(null, null);
        }

        void check360()
        {
            try
            {
                if (Process.GetProcessesByName("360Safe").Length != 0)
                {
                    msgbox("我们承诺软件绿色安全，但360可能会误报本程序存在风险。为确保顺利安装，请先退出360后再继续。\n\n推荐使用火绒安全软件（huorong.cn），安全又清爽。", MessageBoxIcon.Exclamation, title: "温馨提示");
                }
            }
            catch
            {
            }
            if (AppHost.Config.NDP46)
            {
                checkosversion();
            }
            else
            {
                if (AppHost.Config.OpensXzUrl != null) downloadcefsharp();
                else downloadapp();
            }
        }

        /// <summary>
        /// 判断操作系统。
        /// </summary>
        void checkosversion()
        {
            setstatus("正在检查系统配置...");
            var ver = Environment.OSVersion.Version;
            if (ver.Major * 100 + ver.Minor < 601)
            {
                msgbox("您的系统不满足安装需求，至少需要 Windows 7 SP1 以上版本。");
                Invoke(new Action(Close));
                return;
            }
            if (ver.Major == 6 && ver.Minor == 1 && ver.Build == 7600)
            {
                if (msgbox(@"您的系统不满足安装需求，请先安装 Windows 7 SP1 再重新运行本程序。是否现在打开 SP1 官方下载页面?", MessageBoxIcon.Question, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    try
                    {
                        using (Process.Start("https://www.microsoft.com/zh-CN/download/details.aspx?id=5842"))
                        {
                            //no code
                        }
                    }
                    catch
                    {
                    }
                }
                Invoke(new Action(Close));
                return;
            }
            checkdotnetversion();
        }

        /// <summary>
        /// 检查 .NET 框架版本。
        /// </summary>
        void checkdotnetversion()
        {
            setstatus("正在检查运行环境...");
            if (CoreUtilities.dotnetrelease < ndprelease)
            {
                downloadndp();
            }
            else
            {
                downloadcefsharp();
            }
        }

        void downloadndp()
        {
            download(ndpname, [ndpdownloadurl], Path.Combine(installpath, tempprefix + "ms-ndpsetup.exe"), installndp);
        }

        void installndp(string installfilename)
        {
            setstatus("正在安装 ......", -1);
            var proc = new Process();
            proc.StartInfo.FileName = installfilename;
            proc.StartInfo.Arguments = "/norestart /passive /showrmui";
            proc.EnableRaisingEvents = true;
            void clean(string message)
            {
                Invoke(new Action(Hide));
                msgbox(message + "可以尝试再次运行安装程序，如果问题依然，请联系客服人员处理。");
                Invoke(new Action(Close));
            }
            proc.Exited += (s1, e1) =>
            {
                using (proc)
                {
                    int code = -1;
                    try
                    {
                        code = proc.ExitCode;
                    }
                    catch
                    {
                        clean(".NET 安装程序执行异常。");
                        return;
                    }
                    finally
                    {
                        deletefile(installfilename);
                    }
                    if (code == 0)
                    {
                        downloadcefsharp();
                    }
                    else if (code == 1602) // MSI_ERROR_USERCANCEL
                    {
                        Invoke(new Action(Close));
                    }
                    else if (code == 1641 || code == 3010) // restart
                    {
                        needrestart = true;
                        downloadcefsharp();
                    }
                    else if (code == 5100)
                    {
                        clean("您的系统可能不满足安装需求，至少需要 Windows 7 SP1 以上。");
                    }
                    else // unknown failure
                    {
                        clean(".NET 安装程序执行发生严重错误。");
                    }
                }
            };
            try
            {
                proc.Start();
            }
            catch
            {
                clean(".NET 安装程序启动失败。");
            }
        }

        void downloadcefsharp()
        {
            download("基础安装包", [AppHost.Config.OpensXzUrl!, AppHost.Config.OpensXzUrlalt], Path.Combine(installpath, tempprefix + "lib-opens.zip"), unzipcefsharp);
        }

        void unzipcefsharp(string path)
        {
            setstatus("准备复制基础文件...", -1);
            var zip = new ZipExtractor();
            zip.UnzipProgressChanged += (s1, e1) =>
            {
                setstatus("正在复制 " + e1.CurrentFile + "...", e1.ProgressPercentage);
            };
            zip.UnzipCompleted += (s1, e1) =>
            {
                bool ok = true;
                if (e1.Cancelled)
                {
                    ok = false;
                }
                else if (e1.Error != null)
                {
                    setstatus("安装失败", -1);
                    msgbox("安装失败。" + e1.Error.GetBaseException().Message);
                    ok = false;
                }
                else
                {
                    downloadapp();
                }
                deletefile(path);
                if (!ok)
                {
                    Invoke(new Action(Close));
                }
            };
            zip.unzip(path, installpath);
        }

        void downloadapp()
        {
            download("应用安装包", [AppHost.Config.AppXzUrl, AppHost.Config.AppXzUrlalt], Path.Combine(installpath, tempprefix + AppHost.Config.Start + ".zip"), unzipapp);
        }

        void unzipapp(string filename)
        {
            setstatus("准备复制应用文件...", -1);
            var zip = new ZipExtractor();
            zip.UnzipProgressChanged += (s1, e1) =>
            {
                setstatus("正在复制 " + e1.CurrentFile + "...", e1.ProgressPercentage);
            };
            zip.UnzipCompleted += (s1, e1) =>
            {
                bool ok = true;
                if (e1.Cancelled)
                {
                    ok = false;
                }
                else if (e1.Error != null)
                {
                    setstatus("安装失败", -1);
                    msgbox("安装失败。" + e1.Error.GetBaseException().Message);
                    ok = false;
                }
                else
                {
                    new Action(() => createshortcut(AppHost.Config.Name, Path.Combine(installpath, AppHost.Config.Start), AppHost.Config.Title)).BeginInvoke(null, null);
                }
                deletefile(filename);
                if (!ok)
                {
                    Invoke(new Action(Close));
                }
            };
            zip.unzip(filename, installpath);
        }

        void createshortcut(string name, string path, string desc)
        {
            Invoke(new Action(() =>
            {
                ProgressStatusLabel.Text = "创建桌面快捷方式...";
                ProgressPercentageLabel.Text = "";
            }));
            //创建一个快捷方式对象
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            string link = Path.Combine(desktop, name + ".lnk");
            var shell = new WshShell();
            IWshShortcut shortcut = shell.CreateShortcut(link) as IWshShortcut;
            //指定目标路径
            shortcut.TargetPath = path;
            //设置起始位置
            shortcut.WorkingDirectory = Path.GetDirectoryName(path);
            //设置描述信息
            shortcut.Description = desc;
            //设置图标路径
            shortcut.IconLocation = path;
            //把快捷方式保存到桌面上
            try
            {
                shortcut.Save();
            }
            catch
            {
                msgbox("桌面快捷方式创建失败。可以手动在桌面上创建指向 " + path + " 的快捷方式以便使用。");
            }
            new Action(() => finish(path)).BeginInvoke(null, null);
        }

        void finish(string exe)
        {
            AppHost.beacon(1);
            Invoke(new Action(() =>
            {
                ProgressStatusLabel.Text = "安装成功";
                ProgressPercentageLabel.Text = "";
            }));
            if (needrestart)
            {
                msgbox("安装成功，在桌面上已创建快捷方式。但可能系统重新启动才能生效，请手动重启。", MessageBoxIcon.Exclamation);
                return;
            }
            Invoke(new Action(() =>
            {
                ProgressStatusLabel.Text = "安装成功。正在启动程序...（请注意任务栏上是否已经启动，只是没有显示在前面）";
                ProgressPercentageLabel.Visible = false;
            }));
            try
            {
                using (var p = new Process())
                {
                    p.StartInfo.FileName = exe;
#if DEBUG
                    AppHost.delme = false;
#else
                    AppHost.delme = true;
#endif
                    try
                    {
                        p.Start();
                        for (int i = 0; i < 3; i++)
                        {
                            p.WaitForInputIdle(500);
                            p.Refresh();
                            if (p.MainWindowHandle != IntPtr.Zero)
                            {
                                xwin32.ShowWindow(p.MainWindowHandle, xwin32.SW_SHOW);
                                break;
                            }
                        }
                    }
                    catch
                    {
                        //no code
                    }
                }
                Invoke(new Action(Close));
            }
            catch
            {
                msgbox("安装完成，但直接启动程序失败。可以尝试在桌面点击快捷方式启动，如果问题依然，请联系客服人员处理。");
            }
        }

        #region Windows 窗体设计器代码

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ProgressBar TheProgressBar;
        private System.Windows.Forms.Label ProgressPercentageLabel;
        private System.Windows.Forms.Label ProgressStatusLabel;
        private System.Windows.Forms.Label InstallPathLabel;
        private Label VersionLabel;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.TheProgressBar = new System.Windows.Forms.ProgressBar();
            this.ProgressPercentageLabel = new System.Windows.Forms.Label();
            this.ProgressStatusLabel = new System.Windows.Forms.Label();
            this.InstallPathLabel = new System.Windows.Forms.Label();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // TheProgressBar
            // 
            this.TheProgressBar.Location = new System.Drawing.Point(12, 35);
            this.TheProgressBar.Name = "TheProgressBar";
            this.TheProgressBar.Size = new System.Drawing.Size(560, 23);
            this.TheProgressBar.TabIndex = 0;
            // 
            // ProgressPercentageLabel
            // 
            this.ProgressPercentageLabel.Location = new System.Drawing.Point(507, 12);
            this.ProgressPercentageLabel.Name = "ProgressPercentageLabel";
            this.ProgressPercentageLabel.Size = new System.Drawing.Size(65, 20);
            this.ProgressPercentageLabel.TabIndex = 1;
            this.ProgressPercentageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ProgressStatusLabel
            // 
            this.ProgressStatusLabel.Location = new System.Drawing.Point(9, 12);
            this.ProgressStatusLabel.Name = "ProgressStatusLabel";
            this.ProgressStatusLabel.Size = new System.Drawing.Size(476, 20);
            this.ProgressStatusLabel.TabIndex = 2;
            this.ProgressStatusLabel.Text = "正在初始化安装程序...";
            this.ProgressStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // InstallPathLabel
            // 
            this.InstallPathLabel.ForeColor = System.Drawing.Color.DarkGray;
            this.InstallPathLabel.Location = new System.Drawing.Point(9, 70);
            this.InstallPathLabel.Name = "InstallPathLabel";
            this.InstallPathLabel.Size = new System.Drawing.Size(563, 20);
            this.InstallPathLabel.TabIndex = 2;
            this.InstallPathLabel.Text = "安装路径";
            this.InstallPathLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // VersionLabel
            // 
            this.VersionLabel.Font = new System.Drawing.Font("Verdana", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VersionLabel.ForeColor = System.Drawing.Color.DarkGray;
            this.VersionLabel.Location = new System.Drawing.Point(521, 90);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(63, 14);
            this.VersionLabel.TabIndex = 3;
            this.VersionLabel.Text = "1.0.0";
            this.VersionLabel.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(584, 106);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.InstallPathLabel);
            this.Controls.Add(this.ProgressStatusLabel);
            this.Controls.Add(this.ProgressPercentageLabel);
            this.Controls.Add(this.TheProgressBar);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "安装";
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
