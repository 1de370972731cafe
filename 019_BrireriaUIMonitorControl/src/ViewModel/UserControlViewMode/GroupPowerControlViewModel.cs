/*
 * Restarts a group of devices, either at once after a confirmation dialog or with timing chosen in
 * a restart-time window. Both paths build a RebootData and pass it to the base class
 * BatchOperation with a localized label and tip, using Restart for the immediate case and
 * RestartTime for the timed one. OnUpdateDeviceModelList keeps the current device list in
 * _deviceModels and hides the apply and read-back buttons.
 */
using brireria.Core.Device.Control.Reboot.Model;
using brireria.Core.Device.Model.Device;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using NPOI.Util;
using Application = System.Windows.Application;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public partial class GroupPowerControlViewModel : GroupViewModelBase
    {

        /// <summary>
        /// The same "Control_Restart" resource also serves as the label passed to BatchOperation
        /// below.
        /// </summary>
        public override string GetTitle() => Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Restart");

        /// <summary>
        /// 开关机 -> 重启 - 保存
        /// </summary>
        public override Task<bool> OnReadBack()
        {
            // Nothing is read from the devices; the task is already completed with true, so
            // callers see success at once.
            return Task.FromResult(true);
        }

        protected override void OnUpdateDeviceModelList(List<DeviceModel> deviceModelList)
        {
            // If no parent handler is attached, the button settings are skipped but the list below
            // is still stored.
            OnUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo
            {
                IsShowApplyBtn = false,
                IsShowReadBackBtn = false
            });

            // The new list replaces the stored one rather than merging with it.
            _deviceModels = deviceModelList;
        }

        /// <summary>
        /// 重启
        /// </summary>
        public ICommand RestartCommand => new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(res =>
        {
            var dlg = new DialogWindow(true);

            // If the dialog's DataContext is not a DialogBoxViewModel, no dialog is shown and no
            // restart is sent.
            if (dlg.DataContext is DialogBoxViewModel dialogBoxViewModel)
            {
                dialogBoxViewModel.SetDialogType(Common.Enum.DialogType.OnlyConfirm, "");
                dialogBoxViewModel.Content = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_ReStatrWarning");
                dialogBoxViewModel.ContentTip = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_ReStatrWarningTip");
                dialogBoxViewModel.TipsVisibility = Visibility.Visible;

                // The callback is set before ShowDialog so that pressing confirm starts the batch
                // restart; the bool result is not used here.
                dialogBoxViewModel.ConfirmCallback = async () =>
                {
                    await SendRestartAsync();
                };

                // ShowDialog blocks until the dialog closes.
                dlg.ShowDialog();
            }
        }, arg => true);

        /// <summary>
        /// 下发重启提示框
        /// </summary>
        private async Task<bool> SendRestartAsync()
        {
            string tip = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_SetRestartDetail");
            string lableName = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Restart");

            // A new RebootData with its default values is sent, since this path collects no timing
            // from the user.
            RebootData rebootData = new();
            return await BatchOperation(Restart, rebootData, lableName, tip);
        }

        /// <summary>
        /// 重启时间设置
        /// </summary>
        public ICommand RestartTimeCommand => new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(res =>
        {
            RestartTimeSetView restartTimeSetView = new RestartTimeSetView();
            GroupRestartTimeSetViewModel restartTimeSetViewModel = new GroupRestartTimeSetViewModel();
            restartTimeSetView.DataContext = restartTimeSetViewModel;

            // The window is closed only after the batch send has finished.
            restartTimeSetViewModel.ConfirmAction = async rebootData =>
            {
                await SendRestartTimeAsync(rebootData);
                restartTimeSetView.Close();
            };

            restartTimeSetView.ShowDialog();
        }, arg => true);

        /// <summary>
        /// 重启时间设置提示
        /// </summary>
        private async Task<bool> SendRestartTimeAsync(RebootData rebootData)
        {
            string tip = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_SetRestartDetail");
            string lableName = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Restart");

            // The RebootData filled in the restart-time window is passed on unchanged, together
            // with RestartTime.
            return await BatchOperation(RestartTime, rebootData, lableName, tip);
        }
    }
}
