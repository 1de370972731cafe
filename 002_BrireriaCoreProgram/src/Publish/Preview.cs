/*
 * Starts and tracks one external preview player, VPlayerCore.exe, for a playlist, and prepares
 * playlist widgets for preview. TryStartOrActivatePreview is the entry point. Under _previewLock
 * it either brings a running player's window to the front or marks a launch as in progress. It
 * then calls StartPreview outside the lock. StartPreview publishes the playlist to a folder,
 * builds 13 quoted command-line arguments, starts the process and hooks its Exited event to
 * OnPreviewProcessExited, which logs the exit and resets the shared static state. PreviewCovert
 * runs separately and rewrites widgets in place.
 */
using Newtonsoft.Json;
using parameter;
using Brireria.Base.Log;
using Brireria.Base.Overspec;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Serialization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Diagnostics;
using Config;
using System.Windows.Forms;
using Brireria.Core.Program.Models.Enums;

namespace Brireria.Core.Program.Publish
{
    /// <summary>
    /// 预览相关方法类
    /// </summary>
    public static class Preview
    {
        // 记录VPlayerCore进程引用（静态变量，用于跨调用共享）
        private static Process _previewProcess = null;
        /// <summary>
        /// Taken around the reads and writes of _previewProcess and _isStartingPreview in
        /// TryStartOrActivatePreview and ClearPreviewProcess, so the check-then-start decision is
        /// atomic across threads.
        /// </summary>
        private static readonly object _previewLock = new object();
        /// <summary>
        /// True while a launch runs outside the lock, so a second concurrent caller gets false
        /// instead of starting a second player; every exit path of the launch resets it, and so
        /// does ClearPreviewProcess.
        /// </summary>
        private static bool _isStartingPreview = false;
        // 记录VPlayerCore进程启动时间
        private static DateTime? _previewProcessStartTime = null;
        
        // Windows API调用声明（用于窗口激活）
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        
        /// <summary>
        /// Used together with ShowWindow and BringWindowToTop: restore a minimized window, make it
        /// the foreground window, then raise it in the Z order.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        
        [DllImport("user32.dll")]
        private static extern bool BringWindowToTop(IntPtr hWnd);
        
        // Windows API常量：显示窗口
        private const int SW_RESTORE = 9;
        
        /// <summary>
        /// 尝试启动或激活预览窗口
        /// </summary>
        /// <param name="playListModel">节目播放列表数据</param>
        /// <param name="deviceModel">设备模型</param>
        /// <param name="startPageId">起始页ID</param>
        /// <returns>是否成功启动或激活预览窗口</returns>
        public static bool TryStartOrActivatePreview(PlayListData playListModel, DeviceModel deviceModel, int startPageId)
        {
            // First critical section: decides between reusing the running player, refusing a
            // duplicate launch, and claiming the launch.
            lock (_previewLock)
            {
                // 如果进程存在且未退出，激活窗口
                if (_previewProcess != null && !_previewProcess.HasExited)
                {
                    // A running player is reused as is, so playListModel and startPageId are
                    // ignored in this case and the caller still gets true.
                    ActivatePreviewWindow(_previewProcess);
                    return true;
                }
                
                // 进程已退出或不存在，清理状态
                CleanupExitedProcess();
                
                // 如果正在启动预览，直接返回false（避免重复启动）
                if (_isStartingPreview)
                {
                    // Another thread is between claiming the launch and storing its process.
                    return false;
                }
                
                // Claimed before leaving the lock so the slow work below (publishing and starting
                // the process) runs without holding _previewLock.
                _isStartingPreview = true;
            }
            
            // 启动新窗口
            try
            {
                Process newProcess;
                // A false result and a null process both take the failure branch below.
                bool started = StartPreview(playListModel, deviceModel, startPageId, out newProcess);
                if (started && newProcess != null)
                {
                    lock (_previewLock)
                    {
                        // Storing the process lets the next call activate this window instead of
                        // launching again.
                        _previewProcess = newProcess;
                        _isStartingPreview = false;
                    }
                    return true;
                }
                else
                {
                    lock (_previewLock)
                    {
                        _isStartingPreview = false;
                    }
                    NLogHelper.LogError("PreviewProcessLog [启动失败] TryStartOrActivatePreview: StartPreview返回false，VPlayerCore.exe启动失败");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown while publishing or starting also release the claim, otherwise
                // every later call would return false.
                lock (_previewLock)
                {
                    _isStartingPreview = false;
                }
                NLogHelper.LogError($"PreviewProcessLog 启动预览失败: {ex.Message}", ex);
                return false;
            }
        }
        
        /// <summary>
        /// 预览窗口关闭事件处理器
        /// </summary>
        private static void OnPreviewProcessExited(object? sender, EventArgs e)
        {
            // Raised on a thread-pool thread by Process once the player exits, because
            // StartPreview sets EnableRaisingEvents.
            try
            {
                if (sender is Process process)
                {
                    // 计算进程运行时长
                    TimeSpan? runDuration = null;
                    // The start time is set in StartPreview just before Process.Start; it can
                    // already be null if ClearPreviewProcess ran first.
                    if (_previewProcessStartTime.HasValue)
                    {
                        runDuration = DateTime.Now - _previewProcessStartTime.Value;
                    }
                    
                    // 获取退出码和运行时长
                    int exitCode = process.ExitCode;
                    string exitInfo = $"VPlayerCore.exe进程已退出，退出码: {exitCode}";
                    if (runDuration.HasValue)
                    {
                        exitInfo += $"，运行时长: {runDuration.Value.TotalSeconds:F2}秒";
                        
                        // 检查是否为闪退（进程启动后极短时间内就退出，通常认为是闪退）
                        if (runDuration.Value.TotalSeconds < 3)
                        {
                            // Example: an exit 1.25 s after start is logged as a crash, while one
                            // after 5.00 s is logged as a normal exit.
                            NLogHelper.LogError($"PreviewProcessLog [闪退检测] {exitInfo} - 进程启动后快速退出，可能存在启动参数错误或程序异常！");
                        }
                        else
                        {
                            NLogHelper.LogInfo($"PreviewProcessLog [进程退出] {exitInfo}");
                        }
                    }
                    else
                    {
                        NLogHelper.LogWarn($"PreviewProcessLog [进程退出] {exitInfo} - 无法获取运行时长");
                    }
                    
                    // 如果退出码不为0，记录错误
                    if (exitCode != 0)
                    {
                        // Logged in addition to the duration entry above; when the duration is
                        // unknown it prints 0.00 seconds.
                        NLogHelper.LogError($"PreviewProcessLog [进程异常退出] VPlayerCore.exe异常退出，退出码: {exitCode}，运行时长: {(runDuration?.TotalSeconds ?? 0):F2}秒");
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"PreviewProcessLog 处理预览进程退出事件时发生异常: {ex.Message}", ex);
            }
            finally
            {
                // Runs even if reading ExitCode throws, so the shared state is always reset and
                // the next TryStartOrActivatePreview starts a fresh player.
                ClearPreviewProcess();
            }
        }
        
        /// <summary>
        /// 清理已退出的进程
        /// </summary>
        private static void CleanupExitedProcess()
        {
            // Called only from inside the lock in TryStartOrActivatePreview, so it takes no lock
            // itself. It leaves a live process alone and does not touch _isStartingPreview.
            if (_previewProcess != null && _previewProcess.HasExited)
            {
                try
                {
                    _previewProcess?.Dispose();
                }
                catch
                {
                    // 忽略清理错误
                }
                _previewProcess = null;
            }
        }

        /// <summary>
        /// 清理预览进程引用
        /// </summary>
        private static void ClearPreviewProcess()
        {
            // Unlike CleanupExitedProcess this clears the reference whether or not the process has
            // exited, and it also resets the launch flag and start time.
            lock (_previewLock)
            {
                if (_previewProcess != null)
                {
                    try
                    {
                        _previewProcess?.Dispose();
                    }
                    catch
                    {
                        // 忽略清理错误
                    }
                    _previewProcess = null;
                }
                _isStartingPreview = false;
                _previewProcessStartTime = null;
            }
        }
        
        /// <summary>
        /// 激活预览窗口
        /// </summary>
        private static void ActivatePreviewWindow(Process process)
        {
            // A null or exited process is left alone; the caller has already returned true either
            // way.
            if (process == null) return;
            
            try
            {
                if (process.HasExited)
                {
                    return;
                }
                
                IntPtr handle = process.MainWindowHandle;
                if (handle == IntPtr.Zero)
                {
                    // Refresh drops the cached process information so MainWindowHandle is read
                    // again; right after a launch the window may not exist yet.
                    process.Refresh();
                    handle = process.MainWindowHandle;
                }
                
                // If the handle is still zero, nothing is activated and no message is logged.
                if (handle != IntPtr.Zero)
                {
                    ShowWindow(handle, SW_RESTORE);
                    SetForegroundWindow(handle);
                    BringWindowToTop(handle);
                    
                    NLogHelper.LogInfo("预览窗口激活成功");
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogWarn($"激活预览窗口失败: {ex.Message}");
            }
        }
        
        /// <summary>
        /// 开启预览
        /// 1. 不阻塞等待进程退出，提高响应速度
        /// 2. 参数格式与VPlayerCore保持一致
        /// 3. 添加MainWindowHandle检查
        /// 4. 记录完整命令行参数用于诊断
        /// </summary>
        public static bool StartPreview(PlayListData playListModel, DeviceModel deviceModel, int startPageId, out Process? process)
        {
            // Stays null on every path that returns false.
            process = null;
            
            if (deviceModel == null)
            {
                return false;
            }

            // 初始化字体配置
            PriviewFonts priviewFonts = new PriviewFonts();

            // 获取预览JSON路径
            string previewJsonPath = GetPreviewJsonPath(playListModel, deviceModel, priviewFonts);
            // The value named a path is JSON text from GetPreviewJsonPath, round-tripped here into
            // its typed form.
            var playCoreJsonPath = iJsonConvert.DeserializeObject<PlayCoreJsonPath>(previewJsonPath);
            
            if (playCoreJsonPath == null)
            {
                NLogHelper.LogError("PlayCoreJsonPath反序列化失败！");
                return false;
            }

            // 获取预览窗口矩形
            PlayRect previewRect = PublishUtils.getPreviewRect(playListModel);
            
            // 构建命令行参数（严格按照VPlayerCore的参数格式，共13个参数）
            string planlistPathArg = "-planlistPath=" + playCoreJsonPath.PlanlistPath.ToString();
            // Only the first media folder is passed; an empty list yields "-mediaPath=" with no
            // value.
            string mediaPathArg = "-mediaPath=" + (playCoreJsonPath.MediaPath.Count > 0 ? playCoreJsonPath.MediaPath[0].ToString() : "");
            string title_ = "wyPublish";
            string titleArg = "-title=\"" + title_ + "\"";
            string xArg = "-x=" + previewRect.X.ToString();
            string yArg = "-y=" + previewRect.Y.ToString();
            string wArg = "-w=" + previewRect.Width.ToString();
            string hArg = "-h=" + previewRect.Height.ToString();
            string previewArg = "-preview=1"; // 添加预览模式参数
            
            bool isLongScreen = BaseConvertProtocol.IsLongScreenProgram(playListModel, deviceModel);
            // Example: for a long-screen program this gives -overLength="1", and the inner quotes
            // then sit inside the outer quoting added below.
            string overLengthArg = $"-overLength=\"{(isLongScreen ? 1 : 0)}\"";
            string startPage = $"-startPage={startPageId}";
            string logPathArg = "-logPath=" + CommonFolderHelper.LogFilesFolder;
            
            // Spaces in the minified font JSON are replaced with the text "&#160" (with no
            // trailing semicolon). This stops the JSON from being split at spaces on the command
            // line.
            string fontPath = (iJsonConvert.MinifyJsonWithConvert(iJsonConvert.SerializeObject(priviewFonts), true)).Replace(" ", "&#160");
            string fontPathArg = "-fontPath=" + fontPath;

            // 构建控制栏多语言配置（对齐 VPlayerCore ProgramControlBar 的 key）
            PreviewLanguage programBarInfoModel = new PreviewLanguage()
            {
                PreviousBtn = ResourceDictionaryManager.GetResource("Preview_previousBtn"),
                PreviousKeyBtn = ResourceDictionaryManager.GetResource("Preview_previousKeyBtn"),
                NextBtn = ResourceDictionaryManager.GetResource("Preview_nextBtn"),
                NextKeyBtn = ResourceDictionaryManager.GetResource("Preview_nextKeyBtn"),
                EscBtn = ResourceDictionaryManager.GetResource("Preview_escBtn"),
                EscKeyBtn = ResourceDictionaryManager.GetResource("Preview_escKeyBtn"),
                ZoomInBtn = ResourceDictionaryManager.GetResource("Preview_zoomInBtn"),
                ZoomOutBtn = ResourceDictionaryManager.GetResource("Preview_zoomOutBtn"),
                OneToOneBtn = ResourceDictionaryManager.GetResource("Preview_oneToOneBtn"),
                ExtendBtn = ResourceDictionaryManager.GetResource("Preview_extendBtn"),
                PauseBtn = ResourceDictionaryManager.GetResource("Control_PlayControlPause"),
                PlayBtn = ResourceDictionaryManager.GetResource("Control_PlayControlStart"),
                // 键盘快捷键文本（与 VPlayerCore 控制栏显示保持一致）
                PauseKeyBtn = ResourceDictionaryManager.GetResource("Preview_KeySpace", "Space"),
            };
            // The control-bar labels go to the player as one minified JSON string in a single
            // argument.
            string programBarInfoArg = "-programBarInfo=" + iJsonConvert.MinifyJsonWithConvert(iJsonConvert.SerializeObject(programBarInfoModel), true);
            
            // 获取VPlayerCore.exe的完整路径
            string vplayerCorePath = AppDomain.CurrentDomain.BaseDirectory + "/VPlayerCore.exe";
            
            // 检查文件是否存在
            if (!File.Exists(vplayerCorePath))
            {
                NLogHelper.LogError($"PreviewProcessLog [启动失败] VPlayerCore.exe文件不存在: {vplayerCorePath}");
                return false;
            }
            
            // 启动进程的启动信息
            ProcessStartInfo startInfo = new ProcessStartInfo()
            {
                FileName = vplayerCorePath,
                UseShellExecute = false,
                CreateNoWindow = false  // 允许显示窗口
            };
            
            // 构建完整参数字符串（根据VPlayerCore需要的13个参数格式，带引号）
            string arguments = $@"""{planlistPathArg}"" ""{mediaPathArg}"" ""{xArg}"" ""{yArg}"" ""{wArg}"" ""{hArg}"" ""{previewArg}"" ""{overLengthArg}"" ""{titleArg}"" ""{startPage}"" ""{programBarInfoArg}"" ""{logPathArg}"" ""{fontPathArg}""";
            // The whole argument string is logged before launch so a crash can be matched to the
            // exact parameters. The order is: planlist, media, x, y, w, h, preview, overLength,
            // title, startPage, programBarInfo, logPath, font.
            NLogHelper.LogInfo("手动预览入参：" + arguments);
            startInfo.Arguments = arguments;
            
            // 启动VPlayerCore进程
            Process pro = new Process();
            pro.StartInfo = startInfo;
            // 设置进程退出回调
            pro.Exited += OnPreviewProcessExited;
            pro.EnableRaisingEvents = true; // 必须设置为true才能触发Exited事件
            
            try
            {
                // 记录进程启动时间
                DateTime startTime = DateTime.Now;
                // Set before Start so OnPreviewProcessExited can compute a run time even when the
                // player exits at once.
                _previewProcessStartTime = startTime;
                
                NLogHelper.LogInfo($"PreviewProcessLog [启动VPlayerCore] 开始启动进程，路径: {vplayerCorePath}");
                // Process.Start returns false when no new process was started.
                if (!pro.Start())
                {
                    NLogHelper.LogError("PreviewProcessLog [启动失败] VPlayerCore.exe启动失败，Process.Start()返回false");
                    _previewProcessStartTime = null;
                    pro.Dispose();
                    return false;
                }
                
                NLogHelper.LogInfo($"PreviewProcessLog [启动成功] VPlayerCore.exe进程已启动，进程ID: {pro.Id}");
                
                // 将进程引用赋值给out参数，让调用方可以立即激活窗口
                process = pro;
                
                // 异步检查进程状态，避免阻塞主线程
                _ = Task.Run(async () =>
                {
                    // 等待2秒后检查进程是否还在运行
                    await Task.Delay(2000);
                    
                    try
                    {
                        // This two-second check only logs; it changes no shared state.
                        if (pro != null && !pro.HasExited)
                        {
                            NLogHelper.LogInfo($"PreviewProcessLog [进程状态] VPlayerCore.exe进程运行正常，进程ID: {pro.Id}");
                        }
                        else if (pro != null && pro.HasExited)
                        {
                            TimeSpan timeSinceStart = DateTime.Now - startTime;
                            // Overlaps with OnPreviewProcessExited, which logs the same early exit
                            // by its run time.
                            NLogHelper.LogError($"PreviewProcessLog [闪退检测] VPlayerCore.exe在启动后{timeSinceStart.TotalSeconds:F2}秒内退出（闪退），退出码: {pro.ExitCode}，可能存在启动参数错误或程序异常！");
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError($"PreviewProcessLog 检测进程状态时发生异常: {ex.Message}", ex);
                    }
                });
                
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"PreviewProcessLog [启动异常] VPlayerCore.exe启动时发生异常: {ex.Message}，路径: {vplayerCorePath}", ex);
                // The process never started here, so no Exited event will follow to clear the
                // start time; it is cleared directly.
                _previewProcessStartTime = null;
                
                // 确保进程资源被释放
                try
                {
                    pro?.Dispose();
                }
                catch
                {
                    // 忽略Dispose异常
                }
                
                return false;
            }

            // Two background jobs. The inner one activates the window after a 1.5 s delay plus up
            // to 3 s of WaitForInputIdle. The outer one holds a thread-pool thread for the
            // player's whole lifetime, blocked in WaitForExit, and then disposes the process.
            _ = Task.Run(() =>
            {
                // 后台任务：等待窗口就绪后激活窗口
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await Task.Delay(1500); // 等待1.5秒让窗口初始化
                        // WaitForInputIdle throws InvalidOperationException for a process without
                        // a graphical interface; the catch below turns that into a log entry.
                        pro.WaitForInputIdle(3000); // 等待进程进入空闲状态
                        
                        IntPtr handle = pro.MainWindowHandle;
                        if (handle != IntPtr.Zero)
                        {
                            ShowWindow(handle, SW_RESTORE);
                            SetForegroundWindow(handle);
                            BringWindowToTop(handle);
                            NLogHelper.LogInfo("预览窗口激活成功");
                        }
                        else
                        {
                            // The window can still be missing after the waits;
                            // TryStartOrActivatePreview retries activation on the next call while
                            // the process lives.
                            NLogHelper.LogWarn("预览窗口句柄获取失败");
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError($"激活预览窗口失败: {ex.Message}", ex);
                    }
                });

                // 在后台等待进程退出后释放资源
                pro.WaitForExit();
                pro.Dispose();
            });

            return true;
        }
        /// <summary>
        /// Publishes the playlist in preview mode, the true argument, and takes the folder of the
        /// returned file. It returns serialized JSON giving planlist.json in that folder and the
        /// shared media folder, or an empty string when the folder cannot be derived.
        /// </summary>
        private static string GetPreviewJsonPath(PlayListData pm, DeviceModel deviceModel, PriviewFonts priviewFonts)
        {
            string tempFolder = Path.GetDirectoryName(Publish.PublishPlaylist(pm, deviceModel, priviewFonts, true));
            if (tempFolder == null)
            {
                return string.Empty;
            }
            PlayCoreJsonPath playCoreJson = new PlayCoreJsonPath()
            {
                PlanlistPath = Path.Combine(tempFolder, "planlist.json"),
                MediaPath = new List<string>() { CommonFolderHelper.GetMediaPath(string.Empty, string.Empty) }
            };
            return iJsonConvert.SerializeObject(playCoreJson);
        }

        /// <summary>
        /// 转换节目中的特殊小组件为普通小组件
        /// </summary>
        /// <param name="playListModel"></param>
        public static void PreviewCovert(PlayListData playListModel)
        {
            // Visits each scene's page; the null checks below skip pages and containers without
            // widgets.
            var pageList = playListModel.SceneItems.Select(x => x.Page).ToList();
            foreach (var pageItem in pageList)
            {
                if (pageItem?.WidgetContainers == null || pageItem.WidgetContainers.Count == 0)
                {
                    continue;
                }
                var contentsList = pageItem.WidgetContainers.Select(x => x.Contents).ToList();
                foreach (var contents in contentsList)
                {
                    if (contents?.Widgets == null || contents.Widgets.Count == 0)
                    {
                        continue;
                    }
                    // Widgets are changed in place, so the caller's playlist itself is altered.
                    PreviewCovertWidget(contents.Widgets);
                }
            }
        }

        private static void PreviewCovertWidget(ObservableCollection<WidgetData> widgets)
        {
            // Iterates a snapshot list of the collection's widgets.
            var widgetList = widgets.ToList();
            foreach (var widgetData in widgetList)
            {
                // Recorded for every widget before any conversion, so a converted HDMI widget
                // still carries its HDMI type in OriginalType.
                widgetData.OriginalType = widgetData.Type;
                if (widgetData.Type == MediaTypeEnum.ARCH_TEXT.ToString())
                {
                    if (widgetData.Metadata is RichTextInfo richTextInfo)
                    {
                        if (richTextInfo.Content?.Paragraphs != null)
                        {
                            foreach (var item in richTextInfo.Content.Paragraphs)
                            {
                                // Each paragraph of an arch-text widget takes the widget's
                                // background color.
                                item.BackgroundColor = widgetData.BackgroundColor;
                            }
                        }
                    }
                    continue;
                }
                if (widgetData.Type == MediaTypeEnum.HDMI.ToString())
                {
                    CovertHDMIToImage(widgetData);
                    continue;
                }
            }
        }



        private static void CovertHDMIToImage(WidgetData widgetData)
        {
            // The HDMI widget becomes a picture of the fixed HDMI image; DataSource is set to the
            // MD5 computed from that image file.
            widgetData.Type = MediaTypeEnum.PICTURE.ToString();
            widgetData.OriginalDataSource = CommonFolderHelper.HdmiImagePath;
            widgetData.DataSource = FileManager.GetMD5WithFilePath(widgetData.OriginalDataSource);
            return;
        }
    }

    /// <summary>
    /// Control-bar labels for the player; the lower-camel JSON names are the keys serialized into
    /// the -programBarInfo argument.
    /// </summary>
    public class PreviewLanguage
    {
        [JsonProperty("previousBtn")]
        public string? PreviousBtn { get; set; }
        
        [JsonProperty("previousKeyBtn")]
        public string? PreviousKeyBtn { get; set; }

        [JsonProperty("nextBtn")]
        public string? NextBtn { get; set; }
        
        [JsonProperty("nextKeyBtn")]
        public string? NextKeyBtn { get; set; }
        
        [JsonProperty("escBtn")]
        public string? EscBtn { get; set; }
        
        [JsonProperty("escKeyBtn")]
        public string? EscKeyBtn { get; set; }
        
        [JsonProperty("zoomInBtn")]
        public string? ZoomInBtn { get; set; }
        
        [JsonProperty("zoomOutBtn")]
        public string? ZoomOutBtn { get; set; }
        
        [JsonProperty("oneToOneBtn")]
        public string? OneToOneBtn { get; set; }
        
        [JsonProperty("extendBtn")]
        public string? ExtendBtn { get; set; }
        
        [JsonProperty("pauseBtn")]
        public string? PauseBtn { get; set; }

        [JsonProperty("playBtn")]
        public string? PlayBtn { get; set; }
        
        [JsonProperty("pauseKeyBtn")]
        public string? PauseKeyBtn { get; set; }
    }
}
