/*
 * Checks which Windows release and architecture the machine runs and whether Service Pack 1, the
 * KB2999226 update and a Visual C++ runtime are present, then offers download-and-run buttons for
 * whatever is missing. On load, a fixed download catalogue is filled and a background task runs
 * detection through GetPCVersions, DetectionPatch and AccessRegistry, posting every UI change back
 * through the Dispatcher. Each button's label doubles as its state: "下载" (download) starts a
 * background download into a "Windows Update" folder under the application directory, "打开文件" (open
 * file) opens that folder, and "已安装" (installed) or "无法安装" (cannot install) disable it. The shared
 * fields filelist, filePath and DownloadPatch are filled by the load pass, so that pass must
 * finish before the download handlers can work.
 */
using PatchTesting.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UpdateDetection.View;

namespace PatchTesting
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Both handlers are attached to the window itself, so the drag handler and the detection
        /// pass work on this window only.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Lets the borderless window be dragged from anywhere that does not handle the mouse
            // press itself.
            MouseLeftButtonDown += new MouseButtonEventHandler(BlackWindow_MouseLeftButtonDown);
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }
        /// <summary>
        /// Download catalogue filled by LoadDownLoadInfo; every lookup uses List.Find, which
        /// returns the first entry matching the architecture flag and a file-name fragment.
        /// </summary>
        List<PatchInfo> filelist = new List<PatchInfo>();
        /// <summary>
        /// The trailing backslash lets handlers build targets by plain concatenation, e.g. base
        /// "D:\Tool\" plus "vcredist_x64.exe" gives "D:\Tool\Windows Update\vcredist_x64.exe", the
        /// same path Path.Combine produces in the existence checks.
        /// </summary>
        string filePath = AppDomain.CurrentDomain.BaseDirectory.Trim() + @"Windows Update\";
        /// <summary>
        /// Full target paths of the last download started by each button; they are cleared before a
        /// download starts and again when it fails.
        /// </summary>
        string SP1FilePath = string.Empty, KB2999226FilePath = string.Empty, VCFilePath = string.Empty;

        /// <summary>
        /// Replaced by the catalogue entry for this architecture each time the SP1 button starts a
        /// download.
        /// </summary>
        PatchInfo DownloadSP1Obj = new PatchInfo();//要下载的SP1补丁对象
        /// <summary>
        /// Set by the detection pass to the KB2999226 entry for the detected release; on systems
        /// where no branch sets it, it stays an empty object, and the patch button is then not
        /// enabled by the load pass.
        /// </summary>
        PatchInfo DownloadPatch = new PatchInfo();//如果没有补丁就下载KB2999226补丁对象

        /// <summary>
        /// 是否显示重试按钮
        /// </summary>
        /// <param name="isDisplay"></param>
        public void SetIsDisplayBut(bool isDisplay = true)
        {
            // Only hides the retry button; passing true leaves its visibility unchanged rather
            // than showing it.
            if (!isDisplay)
            {
                this.but_Retry.Visibility = Visibility.Hidden;
            }
        }


        private void BlackWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // DragMove throws unless the left button is down, which is why the pressed state is
            // checked before calling it.
            Window window = (Window)(FrameworkElement)sender;
            if (e.LeftButton == MouseButtonState.Pressed && window != null)
                window.DragMove();

        }



        /// <summary>
        /// 加载下载列表
        /// </summary>
        public void LoadDownLoadInfo()
        {
            // SystemType true marks the 64-bit package and false the 32-bit one, so lookups
            // compare it with Environment.Is64BitOperatingSystem. Calling this method twice would
            // duplicate every entry, although Find would still return the first copy.
            filelist.Add(new PatchInfo() { DownloadSize = "1.1 M", SystemType = true, DownloadUrl = "https://download.microsoft.com/download/1/1/5/11565A9A-EA09-4F0A-A57E-520D5D138140/Windows6.1-KB2999226-x64.msu", FileName = "Windows6.1-KB2999226-x64.msu" });
            filelist.Add(new PatchInfo() { DownloadSize = "615 KB", SystemType = false, DownloadUrl = "https://download.microsoft.com/download/4/F/E/4FE73868-5EDD-4B47-8B33-CE1BB7B2B16A/Windows6.1-KB2999226-x86.msu", FileName = "Windows6.1-KB2999226-x86.msu" });
            filelist.Add(new PatchInfo() { DownloadSize = "1.3 M", SystemType = true, DownloadUrl = "https://download.microsoft.com/download/A/C/1/AC15393F-A6E6-469B-B222-C44B3BB6ECCC/Windows8-RT-KB2999226-x64.msu", FileName = "Windows8-RT-KB2999226-x64.msu" });
            filelist.Add(new PatchInfo() { DownloadSize = "611 KB", SystemType = false, DownloadUrl = "https://download.microsoft.com/download/1/E/8/1E8AFE90-5217-464D-9292-7D0B95A56CE4/Windows8-RT-KB2999226-x86.msu", FileName = "Windows8-RT-KB2999226-x86.msu" });
            filelist.Add(new PatchInfo() { DownloadSize = "590 KB", SystemType = false, DownloadUrl = "https://download.microsoft.com/download/E/4/6/E4694323-8290-4A08-82DB-81F2EB9452C2/Windows8.1-KB2999226-x86.msu", FileName = "Windows8.1-KB2999226-x86.msu" });
            filelist.Add(new PatchInfo() { DownloadSize = "982 KB", SystemType = true, DownloadUrl = "https://download.microsoft.com/download/9/6/F/96FD0525-3DDF-423D-8845-5F92F4A6883E/Windows8.1-KB2999226-x64.msu", FileName = "Windows8.1-KB2999226-x64.msu" });
            filelist.Add(new PatchInfo() { DownloadSize = "903 M", SystemType = true, DownloadUrl = "https://download.microsoft.com/download/0/A/F/0AFB5316-3062-494A-AB78-7FB0D4461357/windows6.1-KB976932-X64.exe", FileName = "Windows6.1-KB976932-X64.exe" });
            filelist.Add(new PatchInfo() { DownloadSize = "537 M", SystemType = false, DownloadUrl = " https://download.microsoft.com/download/0/A/F/0AFB5316-3062-494A-AB78-7FB0D4461357/windows6.1-KB976932-X86.exe", FileName = "Windows6.1-KB976932-X86.exe" });
            filelist.Add(new PatchInfo() { DownloadSize = "6.9 M", SystemType = true, DownloadUrl = "https://download.microsoft.com/download/9/C/D/9CD480DC-0301-41B0-AAAB-FE9AC1F60237/VSU4/vcredist_x64.exe", FileName = "vcredist_x64.exe" });
            filelist.Add(new PatchInfo() { DownloadSize = "6.3 M", SystemType = false, DownloadUrl = "https://download.microsoft.com/download/9/C/D/9CD480DC-0301-41B0-AAAB-FE9AC1F60237/VSU4/vcredist_x86.exe", FileName = "vcredist_x86.exe" });
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The catalogue must be filled here, before the background task starts, because every
            // branch below reads it.
            LoadDownLoadInfo();
            // Detection reads the registry and may block, so it runs off the UI thread; every
            // control access is marshalled back with Dispatcher.BeginInvoke, and those callbacks
            // run in the order they were posted.
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(200);
                bool isInstallPatch = false;
                // Each release branch sets the SP1 and KB2999226 buttons; only XP and Vista return
                // early and skip the runtime check that follows the switch.
                switch (GetPCVersions())
                {
                    // XP and Vista get all three buttons disabled and marked "无法安装" (cannot
                    // install); returning here still lets the continuation hide the loading
                    // overlay.
                    case Windows.WindowsXP:
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            txt_PCPatch.Text = "WindowsXP " + (Environment.Is64BitOperatingSystem ? "64位" : "32位");
                            this.but_downloadPath.Content = "无法安装";
                            this.but_downloadPath.Foreground = new SolidColorBrush(Colors.Red);
                            this.but_downloadPath.IsEnabled = false;
                            this.but_downloadSP1.Content = "无法安装";
                            this.but_downloadSP1.Foreground = new SolidColorBrush(Colors.Red);
                            this.but_downloadSP1.IsEnabled = false;
                            this.but_downloadC.Content = "无法安装";
                            this.but_downloadC.Foreground = new SolidColorBrush(Colors.Red);
                            this.but_downloadC.IsEnabled = false;
                        }));
                        return;
                    case Windows.WindowsVista:
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            txt_PCPatch.Text = "WindowsVista " + (Environment.Is64BitOperatingSystem ? "64位" : "32位");
                            this.but_downloadPath.Content = "无法安装";
                            this.but_downloadPath.Foreground = new SolidColorBrush(Colors.Red);
                            this.but_downloadPath.IsEnabled = false;
                            this.but_downloadSP1.Content = "无法安装";
                            this.but_downloadSP1.Foreground = new SolidColorBrush(Colors.Red);
                            this.but_downloadSP1.IsEnabled = false;
                            this.but_downloadC.Content = "无法安装";
                            this.but_downloadC.Foreground = new SolidColorBrush(Colors.Red);
                            this.but_downloadC.IsEnabled = false;
                        }));
                        return;
                    // Windows 7 is the only branch where SP1 may be missing, and it is also the
                    // only branch that always sets DownloadPatch, whether or not KB2999226 is
                    // installed.
                    case Windows.Windows7:
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The labels show the catalogue size for this architecture, e.g. on a
                            // 64-bit system the SP1 label ends with "(903 M)" and the KB2999226
                            // label with "(1.1 M)".
                            this.txt_sp1.Text = string.Format("第一步：安装Windows7 Service Pack1({0})", filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows6.1-KB976932")).DownloadSize);
                            this.txt_patch.Text = string.Format("第二步：安装KB2999226补丁({0})", filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows6.1-KB2999226")).DownloadSize);
                            DownloadPatch = filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows6.1-KB2999226"));
                        }));

                        // An empty service-pack string is taken as Windows 7 without SP1. In that
                        // case both SP1 and KB2999226 are offered, and the KB2999226 registry
                        // check is skipped.
                        if (Environment.OSVersion.ServicePack == null || string.IsNullOrEmpty(Environment.OSVersion.ServicePack))
                        {
                            //当SP为null的时候为win7没有SP1才可以下载SP1补丁
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                txt_PCPatch.Text = "Windows7 " + (Environment.Is64BitOperatingSystem ? "64位" : "32位");
                                var KB976932 = filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows6.1-KB976932")).FileName;
                                // If the installer was already downloaded in an earlier run, the
                                // button offers to open the folder instead of downloading it
                                // again.
                                if (!SearchFileByFileName(System.IO.Path.Combine(filePath, KB976932)))
                                {
                                    this.but_downloadSP1.Content = "下载";
                                }
                                else
                                {
                                    this.but_downloadSP1.Content = "打开文件";
                                }
                                this.but_downloadSP1.Foreground = new SolidColorBrush(Colors.DodgerBlue);
                                this.but_downloadSP1.IsEnabled = true;

                                var KB2999226 = filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows6.1-KB2999226")).FileName;
                                if (!SearchFileByFileName(System.IO.Path.Combine(filePath, KB2999226)))
                                {
                                    this.but_downloadPath.Content = "下载";
                                }
                                else
                                {
                                    this.but_downloadPath.Content = "打开文件";
                                }
                                this.but_downloadPath.Foreground = new SolidColorBrush(Colors.DodgerBlue);
                                this.but_downloadPath.IsEnabled = true;
                            }));
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // When a service pack is reported, SP1 is shown as installed and
                                // only KB2999226 is checked in the registry.
                                txt_PCPatch.Text = "Windows7 SP1 " + (Environment.Is64BitOperatingSystem ? "64位" : "32位");
                                this.but_downloadSP1.Foreground = new SolidColorBrush(Colors.Black);
                                this.but_downloadSP1.Content = "已安装";
                                this.but_downloadSP1.IsEnabled = false;
                            }));
                            // The registry query runs on the background thread. Its result is
                            // stored in the captured local before the next callback is posted, so
                            // that callback reads the final value.
                            isInstallPatch = DetectionPatch("KB2999226");
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (!isInstallPatch)
                                {
                                    var KB2999226 = filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows6.1-KB2999226")).FileName;
                                    if (!SearchFileByFileName(System.IO.Path.Combine(filePath, KB2999226)))
                                    {
                                        this.but_downloadPath.Content = "下载";
                                    }
                                    else
                                    {
                                        this.but_downloadPath.Content = "打开文件";
                                    }
                                    this.but_downloadPath.Foreground = new SolidColorBrush(Colors.DodgerBlue);
                                    this.but_downloadPath.IsEnabled = true;
                                }
                                else
                                {
                                    this.but_downloadPath.Content = "已安装";
                                    this.but_downloadPath.Foreground = new SolidColorBrush(Colors.Black);
                                    this.but_downloadPath.IsEnabled = false;
                                }
                            }));
                        }
                        break;
                    // The Womdwos8 value (version 6.2) uses the "Windows8-RT" packages, and its
                    // SP1 row is always shown as installed.
                    case Windows.Womdwos8:
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.but_downloadSP1.Foreground = new SolidColorBrush(Colors.Black);
                            this.but_downloadSP1.Content = "已安装";
                            this.but_downloadSP1.IsEnabled = false;
                        }));
                        // DownloadPatch is only reassigned below when the patch is missing;
                        // otherwise the button is disabled and the field is not needed.
                        isInstallPatch = DetectionPatch("KB2999226");
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            txt_PCPatch.Text = "Windows8 " + (Environment.Is64BitOperatingSystem ? "64位" : "32位");
                            txt_patch.Text = string.Format("第二步：安装KB2999226补丁({0})", filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows8-RT-KB2999226")).DownloadSize);
                            if (!isInstallPatch)
                            {
                                // Picks the Windows 8 package for this architecture; the download
                                // handler reads this field later.
                                DownloadPatch = filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows8-RT-KB2999226"));
                                if (!SearchFileByFileName(System.IO.Path.Combine(filePath, DownloadPatch.FileName)))
                                {
                                    this.but_downloadPath.Content = "下载";
                                }
                                else
                                {
                                    this.but_downloadPath.Content = "打开文件";
                                }
                                this.but_downloadPath.Foreground = new SolidColorBrush(Colors.DodgerBlue);
                                this.but_downloadPath.IsEnabled = true;
                            }
                            else
                            {
                                this.but_downloadPath.Content = "已安装";
                                this.but_downloadPath.Foreground = new SolidColorBrush(Colors.Black);
                                this.but_downloadPath.IsEnabled = false;
                            }
                        }));

                        break;
                    // The Windows9 value comes from version 6.3 and is labelled "Windows8.1",
                    // using the "Windows8.1" packages.
                    case Windows.Windows9:
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The SP1 row does not apply to this release, so it is marked
                            // installed and disabled.
                            txt_PCPatch.Text = "Windows8.1 " + (Environment.Is64BitOperatingSystem ? "64位" : "32位");
                            this.but_downloadSP1.Foreground = new SolidColorBrush(Colors.Black);
                            this.but_downloadSP1.Content = "已安装";

                            this.but_downloadSP1.IsEnabled = false;
                            txt_patch.Text = string.Format("第二步：安装KB2999226补丁({0})", filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows8.1-KB2999226")).DownloadSize);
                        }));
                        isInstallPatch = DetectionPatch("KB2999226");
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (!isInstallPatch)
                            {
                                DownloadPatch = filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows8.1-KB2999226"));
                                if (!SearchFileByFileName(System.IO.Path.Combine(filePath, DownloadPatch.FileName)))
                                {
                                    this.but_downloadPath.Content = "下载";
                                }
                                else
                                {
                                    this.but_downloadPath.Content = "打开文件";
                                }
                                this.but_downloadPath.Foreground = new SolidColorBrush(Colors.DodgerBlue);
                                this.but_downloadPath.IsEnabled = true;
                            }
                            else
                            {
                                this.but_downloadPath.Content = "已安装";
                                this.but_downloadPath.Foreground = new SolidColorBrush(Colors.Black);
                                this.but_downloadPath.IsEnabled = false;
                            }
                        }));
                        break;
                    // Both SP1 and KB2999226 are treated as present here without any registry
                    // check; GetPCVersions also falls back to this value for versions it does not
                    // recognise.
                    case Windows.Windows10:
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.but_downloadPath.Content = "已安装";
                            this.but_downloadPath.Foreground = new SolidColorBrush(Colors.Black);
                            this.but_downloadPath.IsEnabled = false;

                            txt_PCPatch.Text = "Windows10 " + (Environment.Is64BitOperatingSystem ? "64位" : "32位");
                            this.but_downloadSP1.Content = "已安装";
                            this.but_downloadSP1.Foreground = new SolidColorBrush(Colors.Black);
                            this.but_downloadSP1.IsEnabled = false;

                        }));
                        break;
                    default:
                        Console.WriteLine("判断异常!");
                        break;
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (but_downloadC.Content.Equals("无法安装"))
                    {
                        return;
                    }
                }));
                //加载C++完整版
                PatchInfo fileinfo = new PatchInfo();
                // fileinfo is assigned inside a dispatcher callback and read by the later callback
                // that uses its FileName; this works only because BeginInvoke callbacks run in
                // posting order, so this one always runs first.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Chooses the runtime installer matching the OS bitness, e.g. vcredist_x86.exe
                    // with "6.3 M" on a 32-bit system.
                    fileinfo = filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("vcredist_"));
                    txt_vcredist.Text = string.Format("第二步：安装C++ 2012 Redistributable(x({0}))补丁（{1}）及以上版本", Environment.Is64BitOperatingSystem ? "64" : "86", fileinfo.DownloadSize);
                }));

                // The runtime check does not depend on the Windows release, so it runs for every
                // branch that reaches this point.
                bool VCObj = AccessRegistry();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (VCObj)
                    {
                        this.but_downloadC.Content = "已安装";
                        this.but_downloadC.Foreground = new SolidColorBrush(Colors.Black);
                        this.but_downloadC.IsEnabled = false;
                    }
                    else
                    {
                        // The file is only checked when no matching runtime is found in the
                        // registry.
                        if (!SearchFileByFileName(System.IO.Path.Combine(filePath, fileinfo.FileName)))
                        {
                            this.but_downloadC.Content = "下载";
                        }
                        else
                        {
                            this.but_downloadC.Content = "打开文件";
                        }
                        this.but_downloadC.Foreground = new SolidColorBrush(Colors.DodgerBlue);
                        this.but_downloadC.IsEnabled = true;
                    }
                }));

                // The download folder is created here so that later WebClient.DownloadFile calls
                // have a folder to write into.
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
            }).ContinueWith((M) =>
            {
                // ContinueWith without options runs whether the task completed, returned early or
                // faulted, so the loading overlay is hidden in every case.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    grd_tipload.Visibility = Visibility.Hidden;
                }));
            });

        }

        /// <summary>
        /// 检测操作系统版本
        /// </summary>
        /// <returns></returns>
        public Windows GetPCVersions()
        {
            // Maps major.minor to the enum: 5.1 and 5.2 give WindowsXP, 6.0 WindowsVista, 6.1
            // Windows7, 6.2 Womdwos8, 6.3 Windows9, and any 10.x Windows10.
            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                if ((System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor == 1) || (System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor == 2))
                    return Windows.WindowsXP;
                if (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 0)
                    return Windows.WindowsVista;
                if (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 1)
                    return Windows.Windows7;
                if (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 2)
                    return Windows.Womdwos8;
                if (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 3)
                    return Windows.Windows9;
                if (System.Environment.OSVersion.Version.Major == 10)
                {
                    var minor = System.Environment.OSVersion.Version.Minor;
                    return Windows.Windows10;
                }
            }
            // Non-NT platforms and any unmatched version, such as 6.4 or 11.0, end up here as
            // Windows10.
            return Windows.Windows10;
        }

        /// <summary>
        /// 判断是否存在vcerdist
        /// </summary>
        /// <returns></returns>
        private bool AccessRegistry()
        {
            try
            {
                // Scans the uninstall entries under HKLM and returns true on the first DisplayName
                // containing one of the three year-specific substrings; other years do not count.
                Microsoft.Win32.RegistryKey Registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion", false);
                Microsoft.Win32.RegistryKey registryKey1 = Registry.OpenSubKey("Uninstall", false);
                // A missing key makes OpenSubKey return null, and the resulting exception is
                // caught below and reported as not installed.
                foreach (string str1 in registryKey1.GetSubKeyNames())
                {
                    object Displayname = registryKey1.OpenSubKey(str1, false).GetValue("DisplayName");
                    if (Displayname != null && !string.IsNullOrEmpty(Displayname.ToString()))
                    {
                        // Substring matching accepts any edition or architecture, e.g. a name
                        // containing "Microsoft Visual C++ 2012" followed by an architecture and
                        // version suffix counts as present.
                        if (Displayname.ToString().Contains("Microsoft Visual C++ 2013") || Displayname.ToString().Contains("Microsoft Visual C++ 2012") || Displayname.ToString().Contains("Microsoft Visual C++ 2017"))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Registry access errors, such as missing keys or denied access, are reported the
                // same way as "not installed", so the user is then offered the download.
                return false;
            }
            return false;
        }

        /// <summary>
        /// 判断补丁是否安装
        /// </summary>
        /// <param name="patchName"></param>
        /// <returns></returns>
        public bool DetectionPatch(string patchName)
        {
            try
            {
                // Looks through the Component Based Servicing package names and returns true as
                // soon as one contains "KB2999226" in all-upper or all-lower case; no other
                // mixed-case spelling matches.
                Microsoft.Win32.RegistryKey Registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Component Based Servicing", false);
                Microsoft.Win32.RegistryKey registryKey1 = Registry.OpenSubKey("Packages", false);
                var subkeys = registryKey1.GetSubKeyNames();
                foreach (string subkey in subkeys)
                {
                    if (subkey.Contains("KB2999226") || subkey.Contains("kb2999226"))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while reading the servicing keys is treated as "patch missing".
                return false;
            }
            return false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 下载文件+
        /// </summary>
        /// <param name="url"></param>
        /// <param name="desPath"></param>
        public void DownLoadFile(string url, string desPath)
        {
            // DownloadFile blocks until the whole file is written and throws on network or file
            // errors. It is therefore only called from background tasks, whose catch blocks turn
            // those errors into the "下载失败" (download failed) message.
            using (WebClient web = new WebClient())
            {
                web.Headers.Add("UserAgent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:67.0) Gecko/20100101 Firefox/67.0");
                // The target file is written at desPath and overwritten if it already exists.
                web.DownloadFile(url, desPath);
            }
        }

        private void BtnTitleCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnTitleMinButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }


        private void SP1DownLoadClick(object sender, RoutedEventArgs e)
        {
            // The button's label is its state: after a finished download it reads "打开文件" (open
            // file), and a click opens the download folder through the shell instead of
            // downloading again.
            if (but_downloadSP1.Content.ToString().Equals("打开文件"))
            {
                Task.Factory.StartNew(() =>
                {
                    // Process.Start on a folder path lets the shell open it in a file browser
                    // window.
                    System.Diagnostics.Process.Start(this.filePath);
                });
            }
            else
            {
                // Before the background work starts, the button is disabled and relabelled so that
                // a second click cannot start a parallel download of the same file.
                SP1FilePath = string.Empty;
                this.txt_TipContent.Text = "正在下载KB976932补丁";
                grd_tipload.Visibility = Visibility.Visible;
                this.but_downloadSP1.IsEnabled = false;
                this.but_downloadSP1.Content = "下载中...";
                this.but_downloadSP1.Foreground = new SolidColorBrush(Colors.Black);
                // Chooses the SP1 installer for this architecture, e.g. on 32-bit systems the 537
                // M package.
                DownloadSP1Obj = filelist.Find(M => M.SystemType == Environment.Is64BitOperatingSystem && M.FileName.Contains("Windows6.1-KB976932"));
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // filePath already ends with a separator, so plain concatenation forms a
                        // valid full path.
                        SP1FilePath = filePath + DownloadSP1Obj.FileName;
                        DownLoadFile(DownloadSP1Obj.DownloadUrl, SP1FilePath);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // On success the window is minimised and the button switches to "打开文件"
                            // before the installer is launched, so the installer appears in front.
                            this.WindowState = WindowState.Minimized;
                            this.but_downloadSP1.Content = "打开文件";
                            this.but_downloadSP1.Foreground = new SolidColorBrush(Colors.DodgerBlue);
                            grd_tipload.Visibility = Visibility.Hidden;
                            this.but_downloadSP1.IsEnabled = true;
                        }));
                        // Launches the downloaded installer through the shell. An exception here
                        // also lands in the catch and resets the button to "下载" even though the
                        // file is on disk.
                        System.Diagnostics.Process.Start(SP1FilePath);
                    }
                    catch (Exception)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The failure path restores the button so that it can be clicked
                            // again, and shows the message on the UI thread.
                            SP1FilePath = string.Empty;
                            this.but_downloadSP1.IsEnabled = true;
                            this.but_downloadSP1.Content = "下载";
                            grd_tipload.Visibility = Visibility.Hidden;
                            ShowMessager("下载失败！");
                        }));
                    }
                });
            }
        }

        private void ShowMessager(string content)
        {
            // Shows a modal prompt centred on this window; it blocks the dispatcher callback that
            // calls it until the prompt is dismissed.
            MessagePopup messager = new MessagePopup("提示", content, MessageBoxButton.OK, MessageBoxImage.Asterisk)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            messager.ShowDialog();
        }

        private void DownLoadPath(object sender, RoutedEventArgs e)
        {
            // On Windows 7 without a service pack, KB2999226 is refused. The message asks the user
            // to download and install SP1 when its button still reads "下载", and only to install
            // SP1 otherwise.
            if (GetPCVersions() == Windows.Windows7)
            {
                if (Environment.OSVersion.ServicePack == null || string.IsNullOrEmpty(Environment.OSVersion.ServicePack))
                {
                    //当SP为null的时候为win7没有SP1才可以下载SP1补丁
                    if (this.but_downloadSP1.Content.Equals("下载"))
                    {
                        ShowMessager("请先下载安装Windows7 Service Pack1补丁");
                        return;
                    }
                    else
                    {
                        ShowMessager("请先安装Windows7 Service Pack1补丁");
                        return;
                    }
                }
            }
            // This is reached only when the Windows 7 check above did not return.
            if (but_downloadPath.Content.ToString().Equals("打开文件"))
            {
                Task.Factory.StartNew(() =>
                {
                    System.Diagnostics.Process.Start(this.filePath);
                });
            }
            else
            {
                KB2999226FilePath = string.Empty;
                this.txt_TipContent.Text = "正在下载" + "KB2999226补丁";
                grd_tipload.Visibility = Visibility.Visible;
                this.but_downloadPath.IsEnabled = false;
                this.but_downloadPath.Content = "下载中...";
                this.but_downloadPath.Foreground = new SolidColorBrush(Colors.Black);
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Uses the DownloadPatch entry chosen by the detection pass, so a click
                        // before that pass finished would use the empty default object.
                        KB2999226FilePath = filePath + DownloadPatch.FileName;
                        DownLoadFile(DownloadPatch.DownloadUrl, KB2999226FilePath);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.WindowState = WindowState.Minimized;
                            this.but_downloadPath.Content = "打开文件";
                            this.but_downloadPath.Foreground = new SolidColorBrush(Colors.DodgerBlue);
                            grd_tipload.Visibility = Visibility.Hidden;
                            this.but_downloadPath.IsEnabled = true;
                        }));
                        // Runs the downloaded update package through the shell after the UI has
                        // been updated.
                        System.Diagnostics.Process.Start(KB2999226FilePath);
                    }
                    catch (Exception)
                    {

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The button is reset to "下载" so that the download can be retried.
                            KB2999226FilePath = string.Empty;
                            this.but_downloadPath.IsEnabled = true;
                            this.but_downloadPath.Content = "下载";
                            grd_tipload.Visibility = Visibility.Hidden;
                            ShowMessager("下载失败！");
                        }));
                    }
                });
            }
        }

        private void DownLoadC(object sender, RoutedEventArgs e)
        {
            if (but_downloadC.Content.ToString().Equals("打开文件"))
            {
                Task.Factory.StartNew(() =>
                {
                    System.Diagnostics.Process.Start(this.filePath);
                });
            }
            else
            {
                // The entry is looked up again on each click with the same architecture rule as
                // the detection pass, so the label and the download always refer to the same file.
                var fileinfo = filelist.Find(M => M.FileName.Contains("vcredist_") && M.SystemType == Environment.Is64BitOperatingSystem);
                VCFilePath = string.Empty;
                this.txt_TipContent.Text = string.Format("正在下载{0}", fileinfo.FileName);
                grd_tipload.Visibility = Visibility.Visible;
                this.but_downloadC.IsEnabled = false;
                this.but_downloadC.Content = "下载中...";
                this.but_downloadC.Foreground = new SolidColorBrush(Colors.Black);
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The target sits in the same folder that the load-time existence check
                        // looks in, so on the next start the button shows "打开文件" instead.
                        VCFilePath = filePath + fileinfo.FileName;
                        DownLoadFile(fileinfo.DownloadUrl, VCFilePath);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.WindowState = WindowState.Minimized;
                            this.but_downloadC.Content = "打开文件";
                            this.but_downloadC.Foreground = new SolidColorBrush(Colors.DodgerBlue);
                            grd_tipload.Visibility = Visibility.Hidden;
                            this.but_downloadC.IsEnabled = true;
                        }));
                        // The runtime installer is started once the button has been switched to
                        // its open-file state.
                        System.Diagnostics.Process.Start(VCFilePath);

                    }
                    catch (Exception)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            VCFilePath = string.Empty;
                            this.but_downloadC.IsEnabled = true;
                            this.but_downloadC.Content = "下载";
                            grd_tipload.Visibility = Visibility.Hidden;
                            ShowMessager("下载失败！");
                        }));
                    }

                });
            }
        }

        private void Button_CloseWindwos(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool SearchFileByFileName(string fileName)
        {
            // Takes a full path, not a bare name; File.Exists returns false for missing files,
            // empty paths and paths it cannot access.
            return File.Exists(fileName);
        }

        /// <summary>
        /// CLR wrapper so that XAML or code can subscribe to RetryClick with += on this window.
        /// </summary>
        public event RoutedEventHandler RetryClick
        {
            add { AddHandler(RetryClickEvent, value); }
            remove { RemoveHandler(RetryClickEvent, value); }
        }
        // Using a RoutedEvent
        public static readonly RoutedEvent RetryClickEvent = EventManager.RegisterRoutedEvent(
        "RetryClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainWindow));

        /// <summary>
        /// 重试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Button_RetryWindwos(object sender, RoutedEventArgs e)
        {
            // The window is closed first and RetryClick is raised afterwards. Because the window
            // is the root of its tree, the bubbling event reaches only handlers attached to the
            // window itself.
            this.Close();
            RoutedEventArgs r = new RoutedEventArgs(MainWindow.RetryClickEvent, this);
            // Handlers receive this window as the source of the event.
            this.RaiseEvent(r);
        }
    }
}
