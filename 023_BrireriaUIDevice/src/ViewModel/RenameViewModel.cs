/*
 * Backs a rename dialog for one DeviceModel passed to the constructor. Alias holds the edited name
 * and rejects input whose trimmed UTF-8 form exceeds 32 bytes. The IDataErrorInfo indexer checks
 * the allowed characters and, as a side effect, sets IsConfirm, which gates ConfirmCmd. OnConfirm
 * requires a logged-in online device and a name that is not made only of symbols, then calls
 * DeviceListService.Instance.Rename with OnEventOccure as the callback. That callback closes the
 * window captured at confirm time and reports the outcome.
 */
using Base.MessageCenter;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Control.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.View;
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.Device.ViewModel
{

    /// <summary>
    /// 重命名弹窗
    /// </summary>
    public class RenameViewModel : UiDeviceSelectedViewModel, INotifyPropertyChanged, IDataErrorInfo
    {
        private DeviceModel _deviceModel;

        private Window _window;

        /// <summary>
        /// Stays false until OnLoaded runs, so the character check in the indexer does not flag the
        /// initial name while the dialog is still being set up.
        /// </summary>
        bool isModified = false;

        /// <summary>
        /// 名字
        /// </summary>
        private string _alias;

        /// <summary>
        /// 确认
        /// </summary>
        private bool _isConfirm;

        /// <summary>
        /// 名字
        /// </summary>
        public string Alias
        {
            get
            {
                return _alias;
            }

            set
            {
                // Length is measured in UTF-8 bytes of the trimmed text: 32 ASCII characters fit,
                // but 11 Chinese characters (3 bytes each, 33 bytes) are rejected and the previous
                // value is kept.
                if (Encoding.UTF8.GetBytes(value.Trim()).Length > 32)
                {
                    return;
                }

                SetProperty(ref _alias, value);
            }
        }

        public bool IsConfirm
        {
            get
            {
                return _isConfirm;
            }

            set
            {
                // Raising CanExecuteChanged on ConfirmCmd lets the button query the command again,
                // because its CanExecute reads IsConfirm.
                SetProperty(ref _isConfirm, value);
                // NotifyPropertyChanged raises the PropertyChanged event declared in this class,
                // in addition to whatever notification SetProperty sends.
                NotifyPropertyChanged("IsConfirm");
                NotifyPropertyChanged("ConfirmCmd");
                (ConfirmCmd as DelegateCommand<object>)?.RaiseCanExecuteChanged();
            }
        }

        public string SupportedSymbolsTip
        {
            get
            {
                return _supportedSymbolsTip;
            }

            set
            {
                this.SetProperty(ref _supportedSymbolsTip, value);
            }
        }

        public ICommand ConfirmCmd
        {
            get;
            set;
        }

        public ICommand CancelCmd { get; set; }

        public DelegateCommand<object> CloseCommand { get; private set; }

        public ICommand Loaded { get; set; }

        /// <summary>
        /// Reloads the model's alias and turns on validation, so later edits are checked by the
        /// indexer.
        /// </summary>
        public void OnLoaded(object obj)
        {
            Alias = _deviceModel.AliasName;
            isModified = true;
        }

        /// <summary>
        /// Built once when the instance is created, with a newline and indent between the two
        /// resource texts; it becomes the validation message for Alias.
        /// </summary>
        private string _supportedSymbolsTip = string.Format("{0}\n    {1}", ResourceDictionaryManager.GetResource("Device_RenameTip4"),
            ResourceDictionaryManager.GetResource("Device_RenameTip3"));
         
        // 构造方法 设计时使用的空构造
        public RenameViewModel() : base(true)
        {
        }

        // 构造方法 运行时初始化
        public RenameViewModel(DeviceModel deviceModel) : base(true)
        {
            // The model must be stored before commands run: OnLoaded, OnConfirm and the rename
            // call all read it.
            this._deviceModel = deviceModel;
            Alias = deviceModel.AliasName;

            // The confirm button follows IsConfirm, which the validation indexer keeps updated.
            ConfirmCmd = new DelegateCommand<object>(OnConfirm, arg => IsConfirm);
            CancelCmd = new DelegateCommand<object>(OnCancel, arg => true);
            Loaded = new DelegateCommand<object>(OnLoaded, arg => true);
        }

        /// <summary>
        /// 确认按钮
        /// </summary>
        /// <param name="obj"></param>
        public void OnConfirm(object obj)
        {
            // The window passed as the command parameter is kept so that the asynchronous rename
            // callback can close it on success.
            if (obj is Window window)
            {
                _window = window;
            }
            if (_deviceModel.Status != DeviceStatus.OnlineLogged)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_NotOnline")!, ResultType.Error);
                return;
            }
            string newName = Alias.Trim();

            // Rejects names made up only of punctuation or symbols, such as "@#", even though each
            // of those characters passes the indexer's character check.
            if (RegexHelper.IsTryMatch(newName, @"^[\p{P}\p{S}]+$", RegexOptions.None))
            {

                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("PureSymbolsNotAllowed")!, ResultType.Error);
                return;
            }
            DeviceListService.Instance.Rename(_deviceModel, newName, OnEventOccure);
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="obj"></param>
        private void OnCancel(object obj)
        {
            if (obj is Window window)
            {
                window.Close();
            }
        }
        /// <summary>
        /// Used by NotifyPropertyChanged; IsConfirm raises it for itself and for ConfirmCmd.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 回调事件重命名
        /// </summary>
        /// <param name="obj"></param>
        private void OnEventOccure(object obj)
        {
            // A ResultData<object> that succeeds closes the stored window and shows success; a
            // NameSetFail code reuses the symbols-only message; any other failure or result type
            // gives the generic rename-failed message.
            if (obj is ResultData<object> result)
            {
                if (result.IsSuccess)
                {
                    _window?.Close();
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess")!, ResultType.Success);
                }
                else
                {
                    if (result?.Code == brireria.Core.Device.Protocol.GatewayProtocol.NameSetFail)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("PureSymbolsNotAllowed")!, ResultType.Error);
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed")!, ResultType.Error);
                    }
                }
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed")!, ResultType.Error);
            }
        }

        /// <summary>
        /// Left empty: the dialog works only on the DeviceModel given to the constructor, so tree
        /// selection changes have no effect on it.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel? model)
        {

        }

        /// <summary>
        /// No object-level error is reported; validation is done per property through the indexer.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                // Allowed characters are letters, digits, combining marks, space and ~!@#$^&-_+=.
                // with a 3-second regex timeout. "Cam 1" passes; "Cam/1" fails and returns the
                // tip. Any other column, or Alias before OnLoaded, returns no error and sets
                // IsConfirm to true.
                if (columnName == "Alias" && isModified && !Regex.IsMatch(Alias.Trim(), @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]+$", RegexOptions.None, TimeSpan.FromSeconds(3)))
                {
                    IsConfirm = false;
                    return SupportedSymbolsTip;
                }

                IsConfirm = true;
                return null;
            }
        }
    }

}
