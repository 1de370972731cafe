/*
 * Lets the user view and change a device's encryption level and keys from a dialog window. The
 * Loaded command keeps the window and asks PartialUpdateService for the current level. The Confirm
 * command sends the chosen level, password and keys back, and the reply decides which result
 * message is shown. Level choices come from a fixed four-entry list whose string Svalue matches
 * the numeric Encry code the service uses. Selecting items in the device tree only updates
 * CurrentDeviceModel.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Model.JTTraffic;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.JTTraffic;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace Brireria.UI.Toolsmenu.ViewModel
{
    public class EncryptionViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Backing field for CurrentDeviceModel, which is set only when a device node is selected
        /// in the tree.
        /// </summary>
        DeviceModel _currentDeviceModel;
        public DeviceModel CurrentDeviceModel
        {
            get => _currentDeviceModel;
            set => SetProperty(ref _currentDeviceModel, value);
        }
        int _batchCount = 0;
        public string _sn;

        Window _win;
        bool _isOperateComplete;

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            // Only device nodes change CurrentDeviceModel; any other node is logged and ignored,
            // so the previously selected device stays current.
            if (model is TreeDeviceItemModel deviceModel1)
            {
                NLogHelper.LogDebug($"设备切换为{deviceModel1.Name}");
                CurrentDeviceModel = deviceModel1.DeviceModel;
            }
            else
            {
                NLogHelper.LogDebug("非设备不处理");
            }
        }


        public EncryptionViewModel() : base(true)
        {
            // Every command's can-execute predicate returns true, so the buttons are never
            // disabled by these commands.
            Loaded = new DelegateCommand<Object>(OnLoad, arg => true);
            ConfirmCmd = new DelegateCommand<Object>(OnConfirm, arg => true);
            CancelCmd = new DelegateCommand<Object>(OnCancel, arg => true);
            // GetSysLogLevel also resets _level and _levelBack to the "0" entry, so the dialog
            // starts at no encryption until GetSetting reports otherwise.
            _levelList = new ObservableCollection<MemberValue>(GetSysLogLevel());
        }

        /// <summary>
        /// These empty instances are replaced in the constructor, because field initializers run
        /// before the constructor body calls GetSysLogLevel.
        /// </summary>
        private MemberValue _level = new MemberValue();
        private MemberValue _levelBack = new MemberValue();


        /// <summary>
        /// 加密等级列表
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<MemberValue> GetSysLogLevel()
        {
            // Entries are in code order 0 to 3, and each Svalue is the text form of the Encry byte
            // that SetSetting parses, so "2" (AES) is sent as Encry 2.
            ObservableCollection<MemberValue> rate = new ObservableCollection<MemberValue>();
            rate.Add(new MemberValue() { Member = ResourceDictionaryManager.GetResource("Debugging_NoEncryption"), Svalue = "0" });
            rate.Add(new MemberValue() { Member = ResourceDictionaryManager.GetResource("Debugging_DESEncryption"), Svalue = "1" });
            rate.Add(new MemberValue() { Member = ResourceDictionaryManager.GetResource("Debugging_AESEncryption"), Svalue = "2" });
            rate.Add(new MemberValue() { Member = ResourceDictionaryManager.GetResource("Debugging_SM4Encryption"), Svalue = "3" });
            // Writes the fields directly rather than the Level and LevelBack properties, so no
            // change notification is raised here.
            _level = _levelBack = rate.FirstOrDefault(t => t.Svalue == "0");
            NLogHelper.LogDebug("加密等级初始化为" + _level?.Member);
            return rate;
        }

        public ICommand ConfirmCmd { get; set; }
        public ICommand CancelCmd { get; set; }
        public ICommand Loaded { get; set; }



        //获取当前设备配置是否支持log上传
        bool IsSupport(DeviceModel screenProtoModel)
        {
            bool res = false;


            // Returns false when there is no SFConfig or no ZipRunningLog section, and otherwise
            // returns the sysLog flag from that section.
            if (screenProtoModel.SFConfig == null ||
                screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog == null)
            {
                res = false;
            }
            else if (screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog.sysLog != null)
            {
                res = screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog.sysLog;
            }

            return res;
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="obj"></param>
        public void OnConfirm(Object obj)
        {
            // SetSetting runs only when CheckUserInput returns true, which it currently does for
            // every input.
            if (CheckUserInput())
            {
                //保存
                SetSetting();
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="obj"></param>
        public void OnCancel(Object obj)
        {
            // Used both by the Cancel command and by SetSetting after a successful save; a null
            // window is ignored.
            if (obj != null)
            {
                (obj as Window).Close();
            }
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="obj"></param>
        public void OnLoad(Object obj)
        {
            if (obj != null)
            {
                Window win = obj as Window;
                // Kept so that SetSetting can close this window once the device accepts the new
                // settings.
                _win = win;
            }

           
            GetSetting();

        }

        bool CheckUserInput()
        {
            return true;
        }

        void GetSetting()
        {
            // The reply arrives through a callback, so Level may change after the window has
            // already been shown.
            PartialUpdateService.Instance.GetEncryption((result) =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    Encryption recvData = result.Data;
                    // An Encry of 0 leaves the default "0" entry selected. A higher value picks
                    // the entry with the same text; for example, Encry 3 selects the SM4 entry in
                    // both Level and LevelBack.
                    if (recvData.Encry >= 1)
                    {
                        Level = LevelBack = LevelList.FirstOrDefault(t => t.Svalue == recvData.Encry.ToString());
                    }
                    NLogHelper.LogDebug("获取加密成功：加密等级为" + Level.Member);
                }
                else
                {
                    NLogHelper.LogError($"获取加密失败");
                }
            });
        }
        void SetSetting()
        {
            Encryption value = new Encryption();
            // Level.Svalue is one of "0" to "3", so it parses to a byte in that range.
            value.Encry = byte.Parse(Level.Svalue);
            value.Password = PassWord;
            value.PasswordKey = PassWordkey;
            value.OldPasswordKey = OldPassWordkey;

            PartialUpdateService.Instance.SetEncryption(value, (result) =>
            {
                // The checks run in order: success comes first. After that, the reply's Encry
                // field is read as an error code, where 2 means a wrong old key and 3 means a
                // wrong password. Any other failure, including a null reply, shows the generic
                // failure tip.
                if (result != null && result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success, 3, null);
                    // The window closes only on success, so after an error the user can correct
                    // the input and confirm again.
                    OnCancel(_win);
                }
                else if (result != null && result.Data != null && result.Data.Encry == 2)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ConfigFiles_OldKeyError"), ResultType.Error, 3, null);
                }
                else if (result != null && result.Data != null && result.Data.Encry == 3)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ConfigFiles_PWDError"), ResultType.Error, 3, null);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error, 3, null);
                }
            });
        }

        //加密等级列表
        private ObservableCollection<MemberValue> _levelList;
        /// <summary>
        /// Filled once by the constructor from GetSysLogLevel; GetSetting searches this list to
        /// select the level reported by the device.
        /// </summary>
        public ObservableCollection<MemberValue> LevelList
        {
            get
            {
                return _levelList;
            }
            set
            {
                SetProperty(ref _levelList, value);
            }
        }
        //加密等级实例
        public MemberValue Level
        {
            get
            {
                return _level;
            }
            set
            {
                SetProperty(ref _level, value);
            }
        }
        //加密等级实例备份
        public MemberValue LevelBack
        {
            get
            {
                return _levelBack;
            }
            set
            {
                SetProperty(ref _levelBack, value);
            }
        }
        //密码
        private string _passWord;
        /// <summary>
        /// Sent unchanged as Encryption.Password; a wrong value makes the service answer with error
        /// code 3.
        /// </summary>
        public string PassWord
        {
            get
            {
                return _passWord;
            }
            set
            {
                SetProperty(ref _passWord, value);
            }
        }

        private string _passWordkey;
        public string PassWordkey
        {
            get
            {
                return _passWordkey;
            }
            set
            {
                SetProperty(ref _passWordkey, value);
            }
        }

        /// <summary>
        /// Sent as OldPasswordKey; a wrong value makes the service answer with error code 2.
        /// </summary>
        private string _oldpassWordkey;
        public string OldPassWordkey
        {
            get
            {
                return _oldpassWordkey;
            }
            set
            {
                SetProperty(ref _oldpassWordkey, value);
            }
        }
    }
}
