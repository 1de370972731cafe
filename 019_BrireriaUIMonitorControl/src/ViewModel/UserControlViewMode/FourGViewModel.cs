/*
 * Drives a mobile network panel for the device picked in a tree, reading module, SIM and network
 * data through the NetWorkService singleton and pushing changes back to the device. A device
 * selection or the Loaded command points the service at the device and calls Read, whose reply is
 * run on the UI thread through UpdateView to fill the bound properties. The commands apply the
 * device key, airplane mode and mobile data, and add, edit, probe, delete or select APN entries.
 * APN changes edit the shared MobileNetworkConfigInfo first, send the whole config, then roll the
 * edit back if the device reports failure. ApnInfoComboBoxList mirrors that config's ApnInfos, and
 * the _isInit flag keeps selections made in code from being sent to the device.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Helper.Office.Excel;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.Bll.Model.FourG;
using Brireria.Core.Device;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.View.FourG;
using Brireria.UI.MonitorControl.ViewModel.FourG;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    /// <summary>
    /// Each device request reports its outcome through ResultBox.Instance.ShowResult with the value
    /// 3, and logs failures through NLogHelper under LogModuleType.NetWork; busy flags such as
    /// IsReading, IsDetecting, DeviceKeyIsSetting and IsApnsEnabled are raised before a request and
    /// lowered in its reply callback.
    /// </summary>
    public class FourGViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Set true at the start of Read and back to false only at the end of UpdateView, so it
        /// stays true if the service never replies.
        /// </summary>
        private bool _isReading;
        private MobileNetworkStatusInfo _mobileNetworkStatusInfo;
        private bool _isShowModuleInfo;
        private MobileNetworkModuleInfo _mobileNetworkModuleInfo;
        private bool _deviceKeyIsSetting;
        private bool _isShowMobileNetworkInfo;
        private MobileNetworkConfigInfo _mobileNetworkConfigInfo;
        /// <summary>
        /// True only while the MobileNetworkConfigInfo setter assigns SelectedApnInfo, which tells
        /// that setter to store the item without calling ConnectApn.
        /// </summary>
        private bool _isInit = false;
        private ComboBoxMenuItem _selectedApnInfo;
        /// <summary>
        /// Holds the selection that was current before a user change, so the ConnectApn failure
        /// callback can put it back; a second change before the first reply overwrites it.
        /// </summary>
        private ComboBoxMenuItem _selectedApnInfoTemp;
        private ObservableCollection<ComboBoxMenuItem> _apnInfoComboBoxList = new ObservableCollection<ComboBoxMenuItem>();
        private bool _isShowAddApn;
        private string _usedApnName;
        /// <summary>
        /// Starts true and is set false while an APN select or delete request is pending, then set
        /// true again in the reply whatever the outcome.
        /// </summary>
        private bool _isApnsEnabled = true;
        private bool _isEntitySim;
        private bool _isDetecting;

        /// <summary>
        /// The status starts as ModuleAbnormality so the view has a status before the first read;
        /// UpdateView treats that status as showing neither module nor network info.
        /// </summary>
        public FourGViewModel() : base(true)
        {
            this._mobileNetworkStatusInfo = new MobileNetworkStatusInfo(MobileNetworkStatus.ModuleAbnormality);
        }

        /// <summary>
        /// Only device nodes trigger work; group nodes are logged and ignored, so the panel keeps
        /// showing the previous device's data.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel? model)
        {
            NLogHelper.LogDebug("选中变更了，4G，当前选中是:" + model?.Name);
            if (model is TreeDeviceItemModel treeDeviceItemModel)
            {
                // The device is handed to the service before Read so that the read goes to the
                // newly selected device.
                NetWorkService.Instance.SetDeviceModel(treeDeviceItemModel.DeviceModel);
                Read();
            }
            else
            {
                NLogHelper.LogDebug("选中分组，4G，不处理:" + model?.Name);
            }
        }

        #region 业务属性

        public bool IsReading
        {
            get => _isReading;
            set => SetProperty(ref _isReading, value);
        }

        public MobileNetworkStatusInfo MobileNetworkStatusInfo
        {
            get => _mobileNetworkStatusInfo;
            set => SetProperty(ref _mobileNetworkStatusInfo, value);
        }

        public bool IsShowModuleInfo
        {
            get => _isShowModuleInfo;
            set => SetProperty(ref _isShowModuleInfo, value);
        }

        public MobileNetworkModuleInfo MobileNetworkModuleInfo
        {
            get => _mobileNetworkModuleInfo;
            set => SetProperty(ref _mobileNetworkModuleInfo, value);
        }

        public bool DeviceKeyIsSetting
        {
            get => _deviceKeyIsSetting;
            set => SetProperty(ref _deviceKeyIsSetting, value);
        }

        public bool IsShowMobileNetworkInfo
        {
            get => _isShowMobileNetworkInfo;
            set => SetProperty(ref _isShowMobileNetworkInfo, value);
        }

        /// <summary>
        /// Assigning a config rebuilds the whole APN list from value.ApnInfos and then selects its
        /// current APN without sending anything to the device.
        /// </summary>
        public MobileNetworkConfigInfo MobileNetworkConfigInfo
        {
            get => _mobileNetworkConfigInfo;
            set
            {
                SetProperty(ref _mobileNetworkConfigInfo, value);
                // The list is cleared first, so a null config or a null ApnInfos leaves it empty.
                ApnInfoComboBoxList.Clear();
                if (value?.ApnInfos != null)
                {
                    foreach (ApnInfo apnInfo in value.ApnInfos)
                    {
                        // User-defined APNs get edit and delete actions, while the others only get
                        // the probe action.
                        ApnInfoComboBoxList.Add(new ComboBoxMenuItem()
                        {
                            Name = apnInfo.CarrierName,
                            Data = apnInfo,
                            Value = apnInfo.Apn,
                            CanDelete = apnInfo.IsUserDefined,
                            CanEdit = apnInfo.IsUserDefined,
                            IsCustom = true,
                            CanProbe = !apnInfo.IsUserDefined

                        });
                    }
                }

                // The current APN is found by comparing each item's Data with value.ApnInfo using
                // ==, so it must be one of the entries in ApnInfos; with no match the selection
                // becomes null and UsedApnName shows "--".
                if (value?.ApnInfo != null)
                {
                    // _isInit is raised around the assignment so the SelectedApnInfo setter only
                    // stores it and does not call ConnectApn; it is lowered straight after.
                    _isInit = true;
                    SelectedApnInfo = ApnInfoComboBoxList.FirstOrDefault(x => x.Data == value.ApnInfo);
                    _isInit = false;
                }
            }
        }

        public ObservableCollection<ComboBoxMenuItem> ApnInfoComboBoxList
        {
            get => _apnInfoComboBoxList;
            set => SetProperty(ref _apnInfoComboBoxList, value);
        }

        /// <summary>
        /// UsedApnName is updated first on both paths, taking the item's Name or "--" for null, and
        /// a user change is applied at once and rolled back only if the device rejects it.
        /// </summary>
        public ComboBoxMenuItem SelectedApnInfo
        {
            get => _selectedApnInfo;
            set
            {
                UsedApnName = value?.Name ?? "--";
                if (_isInit)
                {
                    //系统赋值
                    SetProperty(ref _selectedApnInfo, value);
                    return;
                }

                // The old selection is saved before SetProperty replaces it, as the failure
                // callback below needs it.
                _selectedApnInfoTemp = _selectedApnInfo;
                SetProperty(ref _selectedApnInfo, value);
                // ConnectApn returns at once for a null item without calling the callback, so
                // clearing the selection is never sent and never undone.
                ConnectApn(value, () =>
                {
                    //失败时恢复选中项
                    SetProperty(ref _selectedApnInfo, _selectedApnInfoTemp);
                });
            }
        }

        public bool IsShowAddApn
        {
            get => _isShowAddApn;
            set => SetProperty(ref _isShowAddApn, value);
        }

        public string UsedApnName
        {
            get => _usedApnName;
            set => SetProperty(ref _usedApnName, value);
        }

        public bool IsApnsEnabled
        {
            get => _isApnsEnabled;
            set => SetProperty(ref _isApnsEnabled, value);
        }

        public bool IsEntitySim
        {
            get => _isEntitySim;
            set => SetProperty(ref _isEntitySim, value);
        }

        public bool IsDetecting
        {
            get => _isDetecting;
            set => SetProperty(ref _isDetecting, value);
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// Each get of these command properties builds a new DelegateCommand; this one re-reads the
        /// device whenever the view raises it.
        /// </summary>
        public ICommand LoadedCommand => new DelegateCommand<object>(res =>
        {
            Read();
        }, arg => true);

        /// <summary>
        /// Despite its name, this command writes the IMEI and alias into an xlsx file in a folder
        /// the user picks, and does not touch the clipboard.
        /// </summary>
        public ICommand CopyIMEICommand =>
            new DelegateCommand<object>(res =>
            {
                if (!string.IsNullOrWhiteSpace(MobileNetworkModuleInfo?.MobileImei))
                {
                    try
                    {
                        // A WinForms folder dialog is used; choosing cancel skips the export and
                        // shows no message.
                        System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The name carries the local time to the second in yyyyMMddHHmmss
                            // form, so exports made in different seconds get different files.
                            string filePath = $"{dialog.SelectedPath}\\IMEI_{DateTime.Now:yyyyMMddHHmmss}.xlsx";
                            ExcelHelperByNPOI.ExportXlsx(new ObservableCollection<ExportModuleInfo>()
                            {
                                new ExportModuleInfo(MobileNetworkModuleInfo.MobileImei,MobileNetworkModuleInfo.AliasName)
                            }, filePath, string.Empty);
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("MobileNetwork_CopySuccess")!,
                                ResultType.Success, 3);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception from the dialog or the export is logged and reported as a
                        // copy failure.
                        NLogHelper.LogError(LogModuleType.NetWork, "复制 IMEI异常", exception);
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("MobileNetwork_CopyFailed")!,
                            ResultType.Error, 3);
                    }
                }
                else
                {
                    // A null module info or a blank IMEI is reported as a copy failure without
                    // opening the dialog.
                    NLogHelper.LogInfo(LogModuleType.NetWork, "IMEI为空");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("MobileNetwork_CopyFailed")!,
                        ResultType.Error, 3);
                }

            }, arg => true);

        /// <summary>
        /// Does nothing unless the module info panel is shown. DeviceKeyIsSetting stays true until
        /// the service replies, or is cleared at once when the key is blank.
        /// </summary>
        public ICommand ApplyDeviceKeyCommand => new DelegateCommand<object>(res =>
        {
            if (IsShowModuleInfo)
            {
                DeviceKeyIsSetting = true;
                if (!string.IsNullOrWhiteSpace(MobileNetworkModuleInfo?.DeviceKey))
                {
                    // The key sent is the one currently held in MobileNetworkModuleInfo.DeviceKey;
                    // the bool passed to the callback tells whether the device accepted it.
                    NetWorkService.Instance.SetDeviceKey(MobileNetworkModuleInfo.DeviceKey, a =>
                    {
                        if (a)
                        {
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("Debug_SetSuccessTip")!,
                                ResultType.Success,
                                3);
                        }
                        else
                        {
                            NLogHelper.LogInfo(
                                 LogModuleType.NetWork,
                                "DeviceKey设置失败");
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                                ResultType.Error,
                                3);
                        }

                        // Cleared after either outcome, so the setting state always ends with the
                        // reply.
                        DeviceKeyIsSetting = false;
                    });
                }
                else
                {
                    NLogHelper.LogInfo(
                        LogModuleType.NetWork,
                        "DeviceKey为空");
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                        ResultType.Error,
                        3);
                    DeviceKeyIsSetting = false;
                }
            }

        }, arg => true);

        /// <summary>
        /// Sends the IsAirplaneModeEnable value already held in the config; no local state is
        /// changed before the request.
        /// </summary>
        public ICommand ApplyAirplaneModeCommand =>
            new DelegateCommand<object>(res =>
            {
                if (MobileNetworkConfigInfo != null)
                {
                    NetWorkService.Instance.SetFligthMode(MobileNetworkConfigInfo.IsAirplaneModeEnable, a =>
                    {

                        if (a)
                        {
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("MobileNetwork_AirplaneModeApplySuccess")!,
                                ResultType.Success,
                                3);
                        }
                        else
                        {
                            // On failure the flag is inverted, which undoes the change made to it
                            // just before the command ran, so the view matches the device again.
                            NLogHelper.LogInfo(
                                LogModuleType.NetWork,
                                "飞行模式设置失败");
                            //失败
                            MobileNetworkConfigInfo.IsAirplaneModeEnable = !MobileNetworkConfigInfo.IsAirplaneModeEnable;
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                                ResultType.Error,
                                3);
                        }

                    });
                }
                else
                {
                    // With no config loaded there is nothing to apply, so only an error is shown.
                    NLogHelper.LogInfo(
                        LogModuleType.NetWork,
                        "网络配置信息为空");
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                        ResultType.Error,
                        3);
                }
            }, arg => true);

        /// <summary>
        /// Sends the whole config through SetCongfiguation, so any other unsaved edits in
        /// MobileNetworkConfigInfo go to the device too.
        /// </summary>
        public ICommand ApplyMobileDataCommand =>
            new DelegateCommand<object>(res =>
            {
                if (MobileNetworkConfigInfo != null)
                {
                    NetWorkService.Instance.SetCongfiguation(MobileNetworkConfigInfo, a =>
                    {
                        if (a)
                        {
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("MobileNetwork_MobileDataApplySuccess")!,
                                ResultType.Success,
                                3);
                        }
                        else
                        {
                            // As with airplane mode, a failure inverts IsMobileDataOpen to undo
                            // the change made before the command ran.
                            NLogHelper.LogInfo(
                                LogModuleType.NetWork,
                                "移动数据设置失败");
                            //失败
                            MobileNetworkConfigInfo.IsMobileDataOpen = !MobileNetworkConfigInfo.IsMobileDataOpen;
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                                ResultType.Error,
                                3);
                        }

                    });
                }
                else
                {
                    NLogHelper.LogInfo(
                        LogModuleType.NetWork,
                        "网络配置信息为空");
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                        ResultType.Error,
                        3);
                }
            }, arg => true);

        /// <summary>
        /// Makes the chosen APN the one entry flagged IsUsed and sends the whole config through
        /// SetAPNInfo. On failure the IsUsed flags are put back and action runs so the caller can
        /// undo its selection; action also runs when there is no config or the item's Data is not
        /// an ApnInfo.
        /// </summary>
        private void ConnectApn(ComboBoxMenuItem menuItem, Action action)
        {
            if (menuItem == null)
            {
                return;
            }

            if (MobileNetworkConfigInfo != null)
            {
                if (menuItem.Data is ApnInfo apnInfo)
                {
                    // The entry used up to now is kept so its flag can be restored if the request
                    // fails.
                    var oldApnInfo = MobileNetworkConfigInfo.ApnInfos.FirstOrDefault(x => x.IsUsed);
                    if (oldApnInfo != null)
                    {
                        oldApnInfo.IsUsed = false;
                    }

                    apnInfo.IsUsed = true;
                    // APN controls are disabled until the reply arrives, so no second change can
                    // start in the meantime.
                    IsApnsEnabled = false;
                    NetWorkService.Instance.SetAPNInfo(MobileNetworkConfigInfo, res =>
                    {
                        if (res)
                        {
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("MobileNetwork_ApnApplySuccess")!,
                                ResultType.Success,
                                3);
                        }
                        else
                        {
                            NLogHelper.LogInfo(
                                LogModuleType.NetWork,
                                "apn设置失败");
                            // The rollback sets the old flags back in the reverse order of the
                            // change; when oldApnInfo is apnInfo itself, the net result leaves
                            // that entry unflagged.
                            if (oldApnInfo != null)
                            {
                                oldApnInfo.IsUsed = true;
                            }

                            apnInfo.IsUsed = false;
                            // Runs the caller's undo, which in SelectedApnInfo restores the
                            // previous combo selection.
                            action.Invoke();
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                                ResultType.Error,
                                3);
                        }

                        IsApnsEnabled = true;
                    });
                    return;
                }
            }

            NLogHelper.LogInfo(
                LogModuleType.NetWork,
                "网络配置信息为空");
            // Reached when the config is null or the item's Data is not an ApnInfo; the selection
            // is undone without contacting the device.
            action.Invoke();
        }

        /// <summary>
        /// Opens the APN dialog in add mode, passing the Apn values already in the config. Its
        /// confirm handler adds the new entry to the config, sends it, and keeps it only if the
        /// device accepts it.
        /// </summary>
        public ICommand AddApnCommand => new DelegateCommand<object>(res =>
        {
            if (MobileNetworkConfigInfo != null)
            {
                ApnInfoViewModel vm = new ApnInfoViewModel(true,
                    MobileNetworkConfigInfo.ApnInfos.Select(x => x.Apn).ToList(), null);
                ApnInfoWindow window = new ApnInfoWindow()
                {
                    DataContext = vm
                };
                // The handler's callback is the dialog's own result hook and is called with the
                // device's answer before the panel updates.
                vm.ConfirmAction = (result,
                    callback) =>
                {
                    // The new entry is added to the config before sending, because SetAPNInfo
                    // sends the whole config including the new item.
                    MobileNetworkConfigInfo.ApnInfos.Add(result);
                    NetWorkService.Instance.SetAPNInfo(MobileNetworkConfigInfo, b =>
                    {
                        callback.Invoke(b);
                        if (b)
                        {
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("MobileNetwork_ApnAddSuccess")!,
                                ResultType.Success,
                                3);
                            // The combo item is added only after success, with the same mapping
                            // the MobileNetworkConfigInfo setter uses, so the list and ApnInfos
                            // match without a full rebuild.
                            ApnInfoComboBoxList.Add(new ComboBoxMenuItem()
                            {
                                Name = result.CarrierName,
                                Data = result,
                                Value = result.Apn,
                                CanDelete = result.IsUserDefined,
                                CanEdit = result.IsUserDefined,
                                IsCustom = true,
                                CanProbe = !result.IsUserDefined
                            });
                        }
                        else
                        {
                            NLogHelper.LogInfo(
                                LogModuleType.NetWork,
                                "apn设置失败");
                            // A rejected entry is taken back out of the config so it holds only
                            // what the device accepted.
                            MobileNetworkConfigInfo.ApnInfos.Remove(result);
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                                ResultType.Error,
                                3);
                        }

                        // Re-evaluated after both outcomes, since adding an entry can change
                        // whether more may be added.
                        IsShowAddApn = MobileNetworkConfigInfo.IsCanAddApn;
                    });
                };
                // ShowDialog is called only after ConfirmAction is set, because the confirm
                // handler runs while the window is open.
                window.ShowDialog();
            }
            else
            {
                NLogHelper.LogInfo(
                    LogModuleType.NetWork,
                    "网络配置信息为空");
            }
        }, arg => true);

        /// <summary>
        /// Opens the APN dialog in edit mode for the clicked item, and its confirm goes to
        /// EditApnConfirm. Any input that is not a ComboBoxMenuItem holding an ApnInfo logs the
        /// same empty config message as a null config.
        /// </summary>
        public ICommand EditApnCommand => new DelegateCommand<object>(res =>
        {
            if (MobileNetworkConfigInfo != null)
            {
                if (res is ComboBoxMenuItem comboBoxMenuItem)
                {
                    if (comboBoxMenuItem.Data is ApnInfo apnInfo)
                    {
                        ApnInfoViewModel vm = new ApnInfoViewModel(false,
                            MobileNetworkConfigInfo.ApnInfos.Select(x => x.Apn).ToList(), apnInfo);
                        ApnInfoWindow window = new ApnInfoWindow()
                        {
                            DataContext = vm
                        };
                        vm.ConfirmAction = (r,
                            callback) =>
                        {
                            EditApnConfirm(apnInfo, r, MobileNetworkConfigInfo, callback);
                        };
                        window.ShowDialog();
                        return;
                    }
                }
            }

            NLogHelper.LogInfo(
                LogModuleType.NetWork,
                "网络配置信息为空");
        }, arg => true);

        /// <summary>
        /// Writes the new values into the existing ApnInfo object, sends the config, and on failure
        /// writes the earlier values back. The combo item is found again by its Data so its Name
        /// follows CarrierName.
        /// </summary>
        private void EditApnConfirm(ApnInfo oldApnInfo, ApnInfo newApnInfo,
            MobileNetworkConfigInfo mobileNetworkConfigInfo, Action<bool> callback)
        {
            // The CopyObject result is taken before UpdataApnInfo runs, and it is what the failure
            // path writes back into oldApnInfo.
            ApnInfo apnInfoTemp = iJsonConvert.CopyObject<ApnInfo>(oldApnInfo);
            // When UpdataApnInfo returns false no request is sent and the dialog is told it
            // succeeded.
            if (oldApnInfo.UpdataApnInfo(newApnInfo))
            {
                NetWorkService.Instance.SetAPNInfo(mobileNetworkConfigInfo, res =>
                {

                    callback.Invoke(res);
                    if (res)
                    {
                        ResultBox.Instance.ShowResult(
                            ResourceDictionaryManager.GetResource("MobileNetwork_ApnEditSuccess")!,
                            ResultType.Success,
                            3);
                        // Only the Name of the matching item is refreshed here, since CarrierName
                        // may have been edited.
                        ComboBoxMenuItem editedItem =
                            ApnInfoComboBoxList.FirstOrDefault(x => oldApnInfo == x.Data);
                        if (editedItem != null)
                        {
                            editedItem.Name = oldApnInfo.CarrierName;
                        }
                    }
                    else
                    {
                        NLogHelper.LogInfo(
                            LogModuleType.NetWork,
                            "apn设置失败");
                        // Compares names before the rollback so the combo item name is reset only
                        // when the failed edit had changed it.
                        bool ret = apnInfoTemp.CarrierName != oldApnInfo.CarrierName;
                        oldApnInfo.UpdataApnInfo(apnInfoTemp);
                        if (ret)
                        {
                            ComboBoxMenuItem comboBoxMenuItem =
                                ApnInfoComboBoxList.FirstOrDefault(x => oldApnInfo == x.Data);
                            if (comboBoxMenuItem != null)
                            {
                                comboBoxMenuItem.Name = apnInfoTemp.CarrierName;
                            }
                        }

                        ResultBox.Instance.ShowResult(
                            ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                            ResultType.Error,
                            3);
                    }
                });
            }
            else
            {
                // Reporting true lets the dialog finish as if the edit had been saved.
                callback.Invoke(true);
            }
        }

        /// <summary>
        /// Opens the APN dialog in edit mode for a built-in entry, but sets no ConfirmAction, so
        /// this command sends nothing to the device.
        /// </summary>
        public ICommand ProbeApnCommand => new DelegateCommand<object>(res =>
        {
            if (MobileNetworkConfigInfo != null)
            {
                if (res is ComboBoxMenuItem comboBoxMenuItem)
                {
                    if (comboBoxMenuItem.Data is ApnInfo apnInfo)
                    {
                        ApnInfoViewModel vm = new ApnInfoViewModel(false,
                            MobileNetworkConfigInfo.ApnInfos.Select(x => x.Apn).ToList(), apnInfo);
                        ApnInfoWindow window = new ApnInfoWindow()
                        {
                            DataContext = vm
                        };
                        window.ShowDialog();
                        return;
                    }
                }
            }

            NLogHelper.LogInfo(
                LogModuleType.NetWork,
                "网络配置信息为空");
        }, arg => true);

        /// <summary>
        /// Asks for confirmation, then removes the APN through DeleteApnInfo. Input that is not a
        /// ComboBoxMenuItem holding an ApnInfo only logs.
        /// </summary>
        public ICommand DeleteApnCommand => new DelegateCommand<object>(res =>
        {
            if (MobileNetworkConfigInfo != null)
            {
                if (res is ComboBoxMenuItem comboBoxMenuItem)
                {
                    if (comboBoxMenuItem.Data is ApnInfo apnInfo)
                    {
                        DialogWindow dialogWindow = new DialogWindow(true);
                        // isDelete starts true, so if the dialog's DataContext is not a
                        // DialogBoxViewModel the entry is deleted without asking; only
                        // CancelCallback sets it false.
                        bool isDelete = true;
                        if (dialogWindow.DataContext is DialogBoxViewModel dialogBoxVM)
                        {
                            dialogBoxVM.SetDialogType(DialogType.Notice,
                                string.Format(ResourceDictionaryManager.GetResource("ApnInfo_DeleteApnTip")!,
                                    apnInfo.CarrierName));
                            dialogBoxVM.ConfirmCallback = () => { isDelete = true; };
                            dialogBoxVM.CancelCallback = () => { isDelete = false; };
                            // ShowDialog blocks until the dialog closes, so isDelete holds the
                            // user's choice when it is checked below.
                            dialogWindow.ShowDialog();
                        }

                        if (!isDelete)
                        {
                            return;
                        }
                        DeleteApnInfo(apnInfo, MobileNetworkConfigInfo, comboBoxMenuItem);
                        return;
                    }
                }
            }

            NLogHelper.LogInfo(
                LogModuleType.NetWork,
                "网络配置信息为空");
        }, arg => true);

        /// <summary>
        /// Removes the APN from the config first, sends the config, and on failure adds it back;
        /// the combo item is removed only after success. The optional callback is not passed by
        /// DeleteApnCommand.
        /// </summary>
        private void DeleteApnInfo(ApnInfo apnInfo, MobileNetworkConfigInfo mobileNetworkConfigInfo,
            ComboBoxMenuItem comboBoxMenuItem, Action<bool> callback = null)
        {
            // Disables the APN controls until the reply, as ConnectApn does.
            IsApnsEnabled = false;
            mobileNetworkConfigInfo.ApnInfos.Remove(apnInfo);
            NetWorkService.Instance.SetAPNInfo(mobileNetworkConfigInfo, res =>
            {
                callback?.Invoke(res);
                if (res)
                {
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("MobileNetwork_ApnDeleteSuccess")!,
                        ResultType.Success,
                        3);
                    ApnInfoComboBoxList.Remove(comboBoxMenuItem);
                }
                else
                {
                    NLogHelper.LogInfo(
                        LogModuleType.NetWork,
                        "apn删除失败");
                    // Add appends, so after a failed delete the entry's place in ApnInfos can
                    // differ from its place in the combo list.
                    mobileNetworkConfigInfo.ApnInfos.Add(apnInfo);
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode")!,
                        ResultType.Error,
                        3);
                }

                // Re-evaluated after both outcomes, since removing an entry can allow adding
                // another.
                IsShowAddApn = mobileNetworkConfigInfo.IsCanAddApn;
                IsApnsEnabled = true;
            });
        }

        #endregion

        /// <summary>
        /// Public entry point so that code outside this class can trigger the same refresh as the
        /// Loaded command.
        /// </summary>
        public void OnRead()
        {
            Read();
        }

        /// <summary>
        /// Shows a prompt with three tip texts, and confirming it runs OnDetection. With no config
        /// loaded it only logs, so detection needs a completed read first.
        /// </summary>
        public void Detection()
        {
            if (MobileNetworkConfigInfo != null)
            {
                GeneralListPromptBox gpBox = new GeneralListPromptBox();
                GeneralListPromptBoxVM gpBoxVm = new GeneralListPromptBoxVM(new ObservableCollection<PromptInfo>()
                {
                    new PromptInfo()
                    {
                        PromptText = ResourceDictionaryManager.GetResource("MobileNetwork_FourG_StatusTip1")!,
                    },
                    new PromptInfo()
                    {
                        PromptText = ResourceDictionaryManager.GetResource("MobileNetwork_FourG_StatusTip2")!,
                    },
                    new PromptInfo()
                    {
                        PromptText = ResourceDictionaryManager.GetResource("MobileNetwork_FourG_StatusTip3")!,
                    }
                })
                {
                    PromptConfirmText = ResourceDictionaryManager.GetResource("MobileNetwork_FourG_StatusTip")!,
                    ConfirmAction = OnDetection
                };
                gpBox.DataContext = gpBoxVm;
                gpBox.ShowDialog();
            }
            else
            {
                NLogHelper.LogInfo(
                    LogModuleType.NetWork,
                    "Detection 网络配置信息为空");
            }
        }

        /// <summary>
        /// Asks the service for the network status, passing IsEntitySim from the last read. The
        /// success, failed and unknown pairs for both SIM kinds map to success, error and warning
        /// messages, and any other status is reported as a read failure.
        /// </summary>
        private void OnDetection()
        {
            IsDetecting = true;
            NetWorkService.Instance.GetFourGMobileNetStatus(res =>
            {
                switch (res)
                {
                    case MobileNetworkStatus.EntitySimSuccess:
                    case MobileNetworkStatus.SoftSimSuccess:
                        ResultBox.Instance.ShowResult(
                            ResourceDictionaryManager.GetResource("MobileNetwork_FourG_Success")!,
                            ResultType.Success,
                            3);
                        break;
                    case MobileNetworkStatus.EntitySimFailed:
                    case MobileNetworkStatus.SoftSimFailed:
                        ResultBox.Instance.ShowResult(
                            ResourceDictionaryManager.GetResource("MobileNetwork_FourG_Failed")!,
                            ResultType.Error,
                            3);
                        break;
                    case MobileNetworkStatus.EntitySimUnknown:
                    case MobileNetworkStatus.SoftSimUnknown:
                        ResultBox.Instance.ShowResult(
                            ResourceDictionaryManager.GetResource("MobileNetwork_FourG_Unknown")!,
                            ResultType.Warning,
                            3);
                        break;
                    default:
                        ResultBox.Instance.ShowResult(
                            ResourceDictionaryManager.GetResource("MobileNetwork_ReadFailed")!,
                            ResultType.Error,
                            3);
                        break;
                }

                // Cleared after every status, including the default case.
                IsDetecting = false;
            }, IsEntitySim);
        }

        /// <summary>
        /// IsReading is raised here and lowered by UpdateView when the service replies.
        /// </summary>
        private void Read()
        {
            IsReading = true;

            NetWorkService.Instance.GetFourGInfo((mobileNetworkStatus,
                resultData) =>
            {
                // Dispatcher.Invoke runs UpdateView on the application's UI thread, which the
                // bound properties and the ObservableCollection rebuilt by the
                // MobileNetworkConfigInfo setter need when the reply arrives on another thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    UpdateView(mobileNetworkStatus, resultData);
                });
            });
        }

        /// <summary>
        /// Starts from a fresh status object and with both panels hidden, then shows what the reply
        /// supports. ModuleAbnormality, ModuleNotInstalled and ReadFailed keep both panels hidden,
        /// and the module and config objects from an earlier read are left in place.
        /// </summary>
        private void UpdateView(MobileNetworkStatus mobileNetworkStatus,
            GetFourGInfoBaseResult getFourGInfoBaseResult)
        {
            MobileNetworkStatusInfo = new MobileNetworkStatusInfo(mobileNetworkStatus);

            IsShowModuleInfo = false;
            IsShowMobileNetworkInfo = false;
            if (mobileNetworkStatus != MobileNetworkStatus.ModuleAbnormality && mobileNetworkStatus != MobileNetworkStatus.ModuleNotInstalled)
            {
                switch (mobileNetworkStatus)
                {
                    case MobileNetworkStatus.ReadFailed:
                        break;
                    case MobileNetworkStatus.SimCardNotRecognized:
                        // An unrecognized SIM still carries module info; if that info is not to be
                        // shown (IsShowSelf false), SetSimCardNotRecognizedForEntitySim adjusts
                        // the status text shown instead.
                        if (getFourGInfoBaseResult is SimCardNotRecognizedResult simCardNotRecognizedResult)
                        {
                            MobileNetworkModuleInfo = simCardNotRecognizedResult.MobileNetworkModuleInfo;
                            IsShowModuleInfo = MobileNetworkModuleInfo.IsShowSelf;
                            if (!IsShowModuleInfo)
                            {
                                MobileNetworkStatusInfo.SetSimCardNotRecognizedForEntitySim();
                            }
                        }
                        else
                        {
                            // A status that does not match its result type is shown as a read
                            // failure.
                            MobileNetworkStatusInfo = new MobileNetworkStatusInfo(MobileNetworkStatus.ReadFailed);
                        }

                        break;
                    default:
                        // Every other status expects the full result; any other result type is
                        // shown as a read failure.
                        if (getFourGInfoBaseResult is AllInfoResult allInfoResult)
                        {
                            UpdateView(allInfoResult);
                        }
                        else
                        {
                            MobileNetworkStatusInfo = new MobileNetworkStatusInfo(MobileNetworkStatus.ReadFailed);
                        }

                        break;
                }
            }

            // Lowered on every path, including the module-absent and failure cases.
            IsReading = false;
        }

        /// <summary>
        /// Fills the full view from a successful read. The config is set before IsShowAddApn
        /// because its setter rebuilds the APN list and selects the current APN without sending
        /// anything, and IsCanAddApn must then be read from the new config.
        /// </summary>
        private void UpdateView(AllInfoResult allInfoResult)
        {
            MobileNetworkModuleInfo = allInfoResult.MobileNetworkModuleInfo;
            MobileNetworkConfigInfo = allInfoResult.MobileNetworkConfigInfo;
            // IsEntitySim is stored for OnDetection, which passes it to the status query.
            IsEntitySim = allInfoResult.IsEntitySim;
            IsShowModuleInfo = MobileNetworkModuleInfo.IsShowSelf;
            // The network panel is shown for every full result, while the module panel follows
            // IsShowSelf.
            IsShowMobileNetworkInfo = true;
            IsShowAddApn = MobileNetworkConfigInfo.IsCanAddApn;
        }
    }
}
