/*
 * Drives the self-check report panel for one tree device. GetHistory checks whether the device
 * supports self-check and loads the report path into Info. StartCheck starts a check on a
 * background task and polls its status through CheckState. Download saves the report into a folder
 * the user picks, and OpenView toggles IsOpen. IsSupport, IsChecking, HasHistory and IsOpen raise
 * change notifications, and UI-bound updates made from background work go through the application
 * dispatcher.
 */
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.Core.Device.SelfCheck.Model;
using Brireria.Base.Uitls.Models;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Input;
using System.IO;
using Brireria.Bll.Device.Monitor;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Log;
using System.Threading;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using SD = System.Drawing;
using System.Reflection.Emit;
using brireria.Core.Device.Protocol;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class MonitorReportVM : ViewModelBase
    {

        public TreeDeviceItemModel Device { get; set; }
        /// <summary>
        /// Device must not be null, because GetHistory dereferences Device.DeviceModel without a
        /// check.
        /// </summary>
        public MonitorReportVM(TreeDeviceItemModel deviceItemModel)
        {
            this.Device = deviceItemModel;
        }

        // 获取历史记录
        public void GetHistory()
        {
            // 检查设备是否支持自检功能
            if (Device.DeviceModel.SFConfig == null)
            {
                // A device without a supported-function config is treated as not supporting
                // self-check.
                IsSupport = false;
                return;
            }
            // Once SFConfig is present, ConfigInfo is read without a null check.
            IsSupport = Device.DeviceModel.SFConfig.ConfigInfo.SelfCheck;
            if (!IsSupport)
            {
                // 如果不支持自检功能，直接返回
                return;
            }

            // 调用SelfCheckService获取自检报告信息
            SelfCheckService.Instance.GetCheckInfoCore(res =>
            {
                // 检查获取自检报告信息的结果
                if (res.Code != 0 || res.Data == null)
                {
                    // On failure, Info and HasHistory keep their earlier values.
                    NLogHelper.LogInfo("调用自检报告信息接口失败！GetCheckInfoCore()，Message="+res.Message);
                    return;
                }

                // 更新Info赋值为PdfPath
                Info = res.Data.PdfPath;

                // 更新HasHistory为Info是否有值
                HasHistory = !string.IsNullOrWhiteSpace(Info);
            });
        }

        bool _isSupport;
        public bool IsSupport
        {
            get => _isSupport;
            set
            {
                _isSupport = value;
                RaisePropertyChanged("IsSupport");
            }
        }

        bool _isChecking;
        public bool IsChecking
        {
            get => _isChecking;
            set
            {
                _isChecking = value;
                RaisePropertyChanged("IsChecking");
            }
        }

        bool _hasHistory;
        public bool HasHistory
        {
            get => _hasHistory;
            set
            {
                _hasHistory = value;
                RaisePropertyChanged("HasHistory");
            }
        }

        /// <summary>
        /// A plain auto-property that raises no change notification; GetHistory and Download both
        /// overwrite it with the latest report path.
        /// </summary>
        public string Info { get; set; }

        bool _isOpen;
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                RaisePropertyChanged("IsOpen");
            }
        }

        ICommand _startCheckCommand;
        public ICommand StartCheckCommand => _startCheckCommand ?? (_startCheckCommand = new DelegateCommand<object>(StartCheck, arg => true));

        private void StartCheck(object obj)
        {
            // The whole check, including the blocking one-second polling in CheckState, runs off
            // the UI thread, so the UI stays responsive.
            TaskAsyncHelper.RunAsync(()=>
            {
                // 放到UI线程执行
                System.Windows.Application.Current.Dispatcher.Invoke(()=>
                {
                    IsChecking = true;
                });
                try
                {
                    // 调用SelfCheckService发起自检
                    ResultData<TestStarOrStoptResult> startModel = SelfCheckService.Instance.StartTestCore();
                    // 检查发起自检的结果
                    if (startModel == null || startModel.Code != 0)
                    {
                        // If startModel is null, ?. yields null, which concatenates as an empty
                        // message.
                        NLogHelper.LogInfo("调用自检接口失败！Message=" + startModel?.Message + "");

                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Monitor_SelfCheckFailed"), ResultType.Error, 3);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            // The finally block also resets IsChecking, so on this early return
                            // the flag is cleared twice, which is harmless.
                            IsChecking = false;
                        });
                        return;
                    }

                    // Blocks until polling ends; whether the check completes, stops or polling
                    // gives up, the finally block then clears IsChecking.
                    CheckState();
                }
                finally
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        IsChecking = false;
                    });
                }
            });
        }

        /// <summary>
        /// Blocks the calling thread and polls once per second until State is 0 (completed), 2 (suspended)
        /// or 3 (cancelled). It gives up after 3 consecutive failed status calls or replies without data;
        /// any reply with data resets that count.
        /// </summary>
        public void CheckState()
        {
            // 发起后，轮询自检状态
            var checkCount = 1;
            // isState becomes true only when a reply reports State 0, which ends the loop
            // normally.
            var isState = false;
            // 检查状态，直到结束，或者状态接口连续调用失败3次
            while (checkCount <= 3 && !isState)
            {
                Thread.Sleep(1000); // 等待1秒再查询，避免频繁请求

                ResultData<TestInfoResult> checkModel = SelfCheckService.Instance.GetTestStatusCore();
                // 检查获取自检进度的结果
                if (checkModel == null || checkModel.Code != 0)
                {
                    NLogHelper.LogInfo("调用自检进度接口失败！GetTestStatusCore()，Message=" + checkModel?.Message + "");
                    checkCount++;
                    continue;
                }
                if (checkModel.Data != null)
                {
                    // A reply whose Data is null counts as a failed call, and a suspended or
                    // cancelled state ends this loop.
                    checkCount = 1; // 重置计数器

                    //状态（0：已完成 1：检测中 2：已挂起 3：已取消
                    isState = checkModel.Data.State == 0;
                    // A suspended or cancelled check leaves HasHistory unchanged.
                    if (checkModel.Data.State == 2 || checkModel.Data.State == 3)
                    {
                        break;
                    }
                    // 如果状态为已完成，更新HasHistory
                    if (isState)
                    {
                        // HasHistory raises PropertyChanged for bindings, so it is set on the UI
                        // dispatcher rather than on this polling thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            HasHistory = true;
                        });
                    }
                }
                else
                {
                    checkCount++;
                }
            }

        }

        ICommand _downloadCommand;
        public ICommand DownloadCommand => _downloadCommand ?? (_downloadCommand = new DelegateCommand<object>(Download, arg => true));

        /// <summary>
        /// The folder dialog runs modally on the calling thread, and nothing happens unless the
        /// user confirms with OK.
        /// </summary>
        private void Download(object obj)
        {
            string selectedPath;
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = ResourceDictionaryManager.GetResource("Monitor_PlsSelectDirectory");
                fbd.RootFolder = Environment.SpecialFolder.Desktop;
                fbd.ShowNewFolderButton = true;

                // 显示文件夹选择窗口
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    selectedPath = fbd.SelectedPath;

                    // 执行下载操作
                    TaskAsyncHelper.RunAsync(()=>
                    {
                        // The report path is fetched again before downloading, so the download
                        // uses the current path rather than whatever GetHistory stored.
                        SelfCheckService.Instance.GetCheckInfoCore(res =>
                        {

                            // 检查获取自检报告信息的结果
                            if (res.Code != 0 || res.Data == null)
                            {
                                NLogHelper.LogInfo("调用自检报告信息接口失败！GetCheckInfoCore()，Message=" + res.Message);
                                return;
                            }
                            else
                            {
                                // 更新Info赋值为PdfPath
                                Info = res.Data.PdfPath;
                            }
                            // When the lookup fails, Info keeps its earlier value and no download is attempted.
                            string outPutPath = System.IO.Path.Combine(selectedPath, Path.GetFileName(Info));
                            // Only the file-name part of Info is kept. For example, a path ending
                            // in report.pdf is saved as report.pdf directly inside the chosen
                            // folder.
                            SelfCheckService.Instance.DownloadReport(outPutPath, Info, a =>
                            {
                                // Code 0 means the download succeeded; every other code shows the
                                // failure message.
                                if (a.Code == 0)
                                {
                                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadSuccess"), ResultType.Success, 3);
                                }
                                else
                                {
                                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Error, 3);
                                }
                            });
                        });
                    });

                }
            }
        }

        ICommand _openViewCommand;
        public ICommand OpenViewCommand => _openViewCommand ?? (_openViewCommand = new DelegateCommand<object>(OpenView, arg => true));

        private void OpenView(object obj)
        {
            
            // Each call flips the panel between open and closed.
            IsOpen = !IsOpen;
        }
    }
}
