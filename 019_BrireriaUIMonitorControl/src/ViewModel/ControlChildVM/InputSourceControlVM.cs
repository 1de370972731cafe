/*
 * Handles the input-source settings page for a selected device. When the tree selection changes to
 * a device node, it builds a fresh InputSourceBase, starts reading the source mode and tells the
 * parent whether to show the apply button, based on HDMI support. OnReadBack repeats the read and
 * turns the ErrorUCViewMode completion callback into an awaitable task. JudgingAutoModel asks the
 * device for automatic-mode conditions through the call that matches the protocol version. The
 * resolution buttons open a modal dialog bound to this view model, listing either the inside
 * sources or the others, and read back when the dialog sets IsNeedReload.
 */
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Model.Device;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Brireria.UI.MonitorControl.ViewModel.Home;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;


namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class InputSourceControlVM : AbsSettingControlViewModel
    {
        /// <summary>
        /// Starts as an empty instance so RefreshText and the button handlers have an object before
        /// any device is chosen; OnTreeItemModelChanged replaces it for each device.
        /// </summary>
        private InputSourceBase _inputSourceInfo=new InputSourceBase();
        private bool _isInner;
        private ICommand _enterCommand;
        public InputSourceControlVM()
        {
            // Hooks the static language event so the inside source name is re-localized; while
            // subscribed, the static event holds a reference to this instance.
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }
       
        /// <summary>
        /// Only the first model flagged IsInside is renamed, and nothing happens when there is
        /// none.
        /// </summary>
        private void RefreshText(object? sender, LanguageType e)
        {
            var srcInfo = InputSourceInfo.InputSourceModels.FirstOrDefault(x => x.IsInside == true);
            if (srcInfo!=null)
            {
                srcInfo.SourceName = ResourceDictionaryManager.GetResource("Control_InputSourceInside");
            }
        }

        /// <summary>
        /// Tells the shared ResolutionSetView which group is being configured: true from the
        /// inside-source button, false from the EDID button.
        /// </summary>
        public bool IsInner
        {
            get { return _isInner; }
            set
            {
                _isInner = value;
                RaisePropertyChanged("IsInner");
            }
        }
        public InputSourceBase InputSourceInfo
        {
            get { return _inputSourceInfo; }
            set
            {
                SetProperty(ref _inputSourceInfo, value);
            }
        }
        /// <summary>
        /// The command is created on first read and cached; its can-execute delegate returns true,
        /// so it is always enabled, and running it asks NavigateAction for the input-source page.
        /// </summary>
        public ICommand EnterCommand
        {
            get
            {
                return _enterCommand ?? (_enterCommand = new DelegateCommand<object>(JumpPageCommand, delegate (object arg) { return true; }));
            }
        }
        /// <summary>
        /// Set by the owner; while it is null, EnterCommand does nothing.
        /// </summary>
        public Action<EnterEnum> NavigateAction { get; set; }
        public override void OnTreeItemModelChanged(TreeItemModel model)
        {
            base.OnTreeItemModelChanged(model);
            // Only device nodes load data; other tree items go through the base handler and keep
            // the previous InputSourceInfo.
            if (model is TreeDeviceItemModel deviceModel)
            {
                // A new InputSourceBase per device keeps state from the previously selected device
                // from carrying over.
                InputSourceInfo = new InputSourceBase();
                InputSourceInfo.TreeDeviceModel = deviceModel;
                GetInputSourceInfo();
            }
        }
        private void GetInputSourceInfo()
        {
            InputSourceInfo.HaveSourceConfig = true;
            InputSourceInfo.ControlEnable = false;
            // The completion result is dropped here because this first load is not awaited, unlike
            // OnReadBack.
            InputSourceInfo.ErrorUCViewMode.OnCompleteAction = (result) => {  };
            InputSourceInfo.ErrorUCViewMode.SetWorking();
            InputSourceInfo.GetInputSourceMode();
            // HDMI support decides the apply button: it is shown when HDMI is not supported and
            // hidden when it is.
            if (!InputSourceInfo.IsSupportHdmi)
            {
                OnUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo() { IsShowApplyBtn = true });
                return;
            }
            OnUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo() { IsShowApplyBtn = false });
        }
        public override string GetTitle()
        {
            return ResourceDictionaryManager.GetResource("Control_VideoSource");
        }
        /// <summary>
        /// The callback is registered before SetWorking and the read so a quick result is not
        /// missed; TrySetResult keeps a second report from throwing.
        /// </summary>
        public override Task<bool> OnReadBack()
        {
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
            InputSourceInfo.ErrorUCViewMode.OnCompleteAction = (result) => { taskCompletionSource.TrySetResult(result); };
            InputSourceInfo.ErrorUCViewMode.SetWorking();
            InputSourceInfo.GetInputSourceMode(false);
            return taskCompletionSource.Task;
        }
        public InputSourceModel CurrentInputSourceModel
        {
            get
            {
                return InputSourceInfo.SelectSourceModel;
            }
        }
        /// <summary>
        /// Resolves true when the device already has at least one automatic-mode condition. On a
        /// failed call, missing data or zero conditions it resolves false and opens the time view
        /// with confirmAction. Example: a successful reply with 2 conditions gives true and no view
        /// opens.
        /// </summary>
        public async Task<bool> JudgingAutoModel(Action confirmAction)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // V1 devices are asked through GetHDMIConfig and others through GetVideoPolicy; both
            // replies are checked the same way.
            if (InputSourceInfo.Version == InputSourceVersion.V1)//2-24版本控制协议ocl
            {
                VideoSourceService.Instance.GetHDMIConfig(result =>
                {
                    if (result is not null && result.IsSuccess)//接口调取成功
                    {
                        // When Data is null the lifted comparison is false, so control falls
                        // through to the no-data branch.
                        if (result.Data?.Conditions.Count > 0)//有自动模式数据
                        {
                            tcs.SetResult(true);
                            return;
                        }
                    }
                    tcs.SetResult(false);//请求失败或没有自动模式数据时显示时间策略页面
                    InputSourceInfo.ShowTimeView(confirmAction);
                });
            }
            else//基于协议v2.51版本ocl
            {
                VideoSourceService.Instance.GetVideoPolicy(result =>
                {
                    if (result is not null && result.IsSuccess)//接口调取成功
                    {
                        if (result.Data?.conditions.Count > 0)//有自动模式数据
                        {
                            tcs.SetResult(true);
                            return;
                        }
                    }
                    tcs.SetResult(false);//请求失败或没有自动模式数据时显示时间策略页面
                    InputSourceInfo.ShowTimeView(confirmAction);
                });
            }
            return await tcs.Task;
        }

        public override async Task<bool> OnApply()
        {
            InputSourceInfo.ApplyCommand.Execute(null);
            return false;
        }
        private void JumpPageCommand(object obj)
        {
            NavigateAction?.Invoke(EnterEnum.InputSource);
        }


        /// <summary>
        /// Opens the resolution dialog for sources not flagged IsInside, sized to the main window,
        /// or 600 by 500 when there is no main window.
        /// </summary>
        public void OnEdidConfigButtonClick()
        {
            ResolutionSetView crvwd = new ResolutionSetView()
            {
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.NoResize,
            };
            crvwd.Width = Application.Current.MainWindow?.ActualWidth ?? 600;
            crvwd.Height = Application.Current.MainWindow?.ActualHeight ?? 500;
            InputSourceInfo.ApplyBtnEnable = true;
            // Cleared before the dialog opens, so only a change made inside this dialog triggers
            // the read-back.
            InputSourceInfo.IsNeedReload = false;
            IsInner = false;
            var data = InputSourceInfo.InputSourceModels.Where(r => !r.IsInside).ToList();
            InputSourceInfo.ConfigInputSourceModels = new System.Collections.ObjectModel.ObservableCollection<InputSourceModel>(data);
            // The first listed source is preselected so the dialog opens with a selection; with an
            // empty list nothing is selected.
            var first = InputSourceInfo.ConfigInputSourceModels.FirstOrDefault();
            if (first != null)
            {
                first.IsSelected = true;
                InputSourceInfo.SelectSource(first);
            }
            crvwd.DataContext = this;
            // ShowDialog blocks until the window closes, so the IsNeedReload check sees what the
            // dialog set.
            crvwd.ShowDialog();
            if (InputSourceInfo.IsNeedReload)//屏蔽vga源的时候需要重新读回源值
                this.OnReadBack();
        }
        /// <summary>
        /// Same flow as OnEdidConfigButtonClick, but for the sources flagged IsInside and with
        /// IsInner set to true.
        /// </summary>
        public void OnInnerSouceConfigButtonClick()
        {
            ResolutionSetView crvwd = new ResolutionSetView()
            {
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.NoResize,
            };
            crvwd.Width = Application.Current.MainWindow?.ActualWidth ?? 600;
            crvwd.Height = Application.Current.MainWindow?.ActualHeight ?? 500;
            InputSourceInfo.ApplyBtnEnable = true;
            InputSourceInfo.IsNeedReload = false;
            IsInner = true;
            var data = InputSourceInfo.InputSourceModels.Where(r => r.IsInside).ToList();
            InputSourceInfo.ConfigInputSourceModels = new System.Collections.ObjectModel.ObservableCollection<InputSourceModel>(data);
            var first = InputSourceInfo.ConfigInputSourceModels.FirstOrDefault();
            if (first != null)
            {
                first.IsSelected = true;
                InputSourceInfo.SelectSource(first);
            }
            crvwd.DataContext = this;
            crvwd.ShowDialog();
            if (InputSourceInfo.IsNeedReload)//屏蔽vga源的时候需要重新读回源值
                this.OnReadBack();
        }

        /// <summary>
        /// Opens the play-window settings modally with this view model as context; unlike the
        /// resolution buttons, it neither resets IsNeedReload nor reads back.
        /// </summary>
        public void OnPlayWindowConfigButtonClick()
        {
            PlayWindowConfigSettingWindow crvwd = new PlayWindowConfigSettingWindow()
            {
                Owner = Application.Current.MainWindow,
                Width = Application.Current.MainWindow?.ActualWidth ?? 600,
                Height = Application.Current.MainWindow?.ActualHeight ?? 500,
            };
            InputSourceInfo.ApplyBtnEnable = true;
            crvwd.DataContext = this;
            crvwd.ShowDialog();
        }
    }
}
