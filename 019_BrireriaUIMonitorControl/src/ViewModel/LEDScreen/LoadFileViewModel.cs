/*
 * Lets the user pick an .rcfgx configuration file, from local disk or through a cloud download
 * dialog, and send it either to all scan boards or to a user-edited list of port/board pairs.
 * Sending runs in stages: OnSendCommand checks the file and, in appointed mode, turns the list
 * into ConfigFileInfo entries. ScreenControlService then uploads the file, and SetRcfgxData
 * submits the entries with the returned gateway path. RcfgxResultSubscribes then waits for a
 * WebSocket result. The mode flags _isSendAll and IsLoadFromCloud, the prepared _appointFile list
 * and the _timeOut budget are shared between these steps, so UpdateTitle and the mode choice must
 * happen before sending. Result tips are marshalled to the UI thread and clear the loading flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Microsoft.Win32;
using Brireria.Base.Uitls.Models;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Monitor;
using Brireria.Core.Device.WebSocketChannel;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.Models.ScanBoardModels;
using Brireria.UI.MonitorControl.View.LEDScreen;


namespace Brireria.UI.MonitorControl.ViewModel.LEDScreen
{
    public class LoadFileViewModel : ViewModelBase
    {
        #region 成员

        /// <summary>
        /// Starts as a detached DataGrid so OnAddPositionCommand has a non-null target for
        /// ScrollIntoView; OnDataGridLoaded replaces it with the grid passed from the view.
        /// </summary>
        private DataGrid _dataGridView = new DataGrid();
        private string _titleName = string.Empty;
        private string _filePath = string.Empty;
        private string _fileName = string.Empty;
        private bool _isShowLoading;
        /// <summary>
        /// True means one entry addressed to every port and board; false means the edited position
        /// list is used. Set by OnCheckedModeCommand.
        /// </summary>
        private bool _isSendAll = true;
        /// <summary>
        /// Set by UpdateTitle; decides whether OnChooseFileCommand opens the cloud dialog or a
        /// local file dialog.
        /// </summary>
        private bool IsLoadFromCloud;
        /// <summary>
        /// RcfgxResultSubscribes counts two per 2-second sleep, so _timeOut is a wait limit in
        /// seconds; SetRcfgxData recomputes it from this base before each wait.
        /// </summary>
        private int _baseTimeOut = 60;
        private int _timeOut = 120;
        /// <summary>
        /// Filled by VaildAndRedayData with one entry per port/board combination and handed to
        /// SetRcfgxData as the backup list in appointed mode.
        /// </summary>
        private List<ConfigFileInfo> _appointFile = new List<ConfigFileInfo>();
        private ScanBoardPosition _sBPosition;
        private ObservableCollection<ScanBoardPosition> _sBPositionList;
        private int _selectedIndex;

        public string TitleName
        {
            get { return _titleName; }
            set
            {
                _titleName = value;
                RaisePropertyChanged("TitleName");
            }
        }

        public bool IsShowLoading
        {
            get { return _isShowLoading; }
            set
            {
                SetProperty(ref _isShowLoading, value);
            }
        }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                RaisePropertyChanged("FileName");
            }
        }

        public ScanBoardPosition SBPosition
        {
            get { return _sBPosition; }
            set
            {
                _sBPosition = value;
                RaisePropertyChanged("SBPosition");
            }
        }

        public ObservableCollection<ScanBoardPosition> SBPositionList
        {
            get { return _sBPositionList; }
            set
            {
                _sBPositionList = value;
                RaisePropertyChanged("SBPositionList");
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }

        #endregion 成员

        #region 命令

        /// <summary>
        /// 选择文件
        /// </summary>
        public ICommand ChooseFileCommand
        {
            // Each getter builds a new DelegateCommand on every access; all state the handlers use
            // lives in this view model.
            get { return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnChooseFileCommand); }
        }

        /// <summary>
        /// 发送模式选择
        /// </summary>
        public ICommand CheckedModeCommand
        {
            get { return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<string>(OnCheckedModeCommand); }
        }

        /// <summary>
        ///添加网口与板子关系
        /// </summary>
        public ICommand AddPositionCommand
        {
            get { return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnAddPositionCommand); }
        }

        public ICommand DataGridLoaded
        {
            get
            {
                return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnDataGridLoaded, arg => true);
            }
        }

        public ICommand SelectChanged
        {
            get
            {
                return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnSelectChanged, arg => true);
            }
        }

        /// <summary>
        /// 编辑关系
        /// </summary>
        public ICommand EditCommand
        {
            get { return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnEditCommand); }
        }

        /// <summary>
        /// 编辑完成
        /// </summary>
        public ICommand EditFinishCommand
        {
            get { return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnEditFinishCommand); }
        }

        /// <summary>
        /// 删除当前关系
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnDeleteCommand); }
        }

        /// <summary>
        /// 发送文件
        /// </summary>
        public ICommand SendCommand
        {
            get { return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnSendCommand); }
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public LoadFileViewModel()
        {
            _sBPosition = new ScanBoardPosition();
            _sBPositionList = new ObservableCollection<ScanBoardPosition>();
        }

        #region  方法

        /// <summary>
        /// Sets the title and IsLoadFromCloud together; call it before ChooseFileCommand so the
        /// matching picker opens.
        /// </summary>
        public void UpdateTitle(bool isCloud = false)
        {
            IsLoadFromCloud = isCloud;
            if (isCloud)
            {
                TitleName = ResourceDictionaryManager.GetResource("ScanBoard_ColudButton");
            }
            else
            {
                TitleName = ResourceDictionaryManager.GetResource("ScanBoard_LocalButton");
            }
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="obj"></param>
        private void OnChooseFileCommand(object obj)
        {
            if (IsLoadFromCloud)
            {
                var view = new CloudFlieView();
                var dataModel = view.DataContext as CloudFlieViewMode;
                var result = view.ShowDialog();
                if (result == true)
                {
                    // The path is taken from the cloud dialog's view model only when the dialog
                    // closes with true; a cancelled dialog keeps the previous selection.
                    FilePath = dataModel.CouldDownLoadFilePath;
                    FileName = Path.GetFileName(FilePath);
                }
            }
            else
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                //设置文件类型  
                fileDialog.Filter = "(*.rcfgx)|*.rcfgx";
                var result = fileDialog.ShowDialog();
                if (result == true)
                {
                    FilePath = fileDialog.FileName;
                    FileName = Path.GetFileName(FilePath);
                }
            }
        }

        private void OnCheckedModeCommand(string obj)
        {
            // "0" selects send-all and any other number selects appointed mode; Convert.ToInt32
            // returns 0 for null, so a null parameter also selects send-all, while a non-numeric
            // string throws.
            _isSendAll = Convert.ToInt32(obj) == 0;
        }

        private void OnAddPositionCommand(object obj)
        {
            // While the current SBPosition is still being edited, no new row is added, so at most
            // one new row is open for editing at a time.
            if (SBPositionList.Count > 0 && SBPosition.IsEditing)
            {
                return;
            }
            var vSbPosition = new ScanBoardPosition();
            // New rows start empty and in editing state, so VaildAndRedayData rejects them until
            // EditFinishCommand validates and closes them.
            vSbPosition.PortIndexStr = vSbPosition.ScanBoardIndexStr = "";
            vSbPosition.IsEditing = true;
            SBPositionList.Add(vSbPosition);
            _dataGridView.ScrollIntoView(SBPositionList[SBPositionList.Count - 1]);
            SelectedIndex = SBPositionList.Count - 1;
        }

        public void OnDataGridLoaded(object obj)
        {
            if (obj != null)
            {
                _dataGridView = (DataGrid)obj;
            }
        }

        public void OnSelectChanged(object obj)
        {
        }

        private void OnEditCommand(object obj)
        {
            SBPosition.IsEditing = true;
        }

        private void OnEditFinishCommand(object obj)
        {
            try
            {
                // A segment that int.Parse cannot read, such as the empty piece in "1//2", throws
                // inside EditValidateString and lands in the catch below, giving the same tip as a
                // range failure.
                if (EditValidateString())
                {
                    SBPosition.IsEditing = false;
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ParmErrorTip"), ResultType.Error, 3);
                }
            }
            catch
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ParmErrorTip"), ResultType.Error, 3);
            }
        }

        private bool EditValidateString()
        {
            if (IsValidString(SBPosition.PortIndexStr) && IsValidString(SBPosition.ScanBoardIndexStr))
            {
                var portIndexArray = SBPosition.PortIndexStr.Split('/');
                var scanBoardIndexArray = SBPosition.ScanBoardIndexStr.Split('/');
                for (var i = 0; i < portIndexArray.Length; i++)
                {
                    if (portIndexArray[i] != "*")
                    {
                        // A port value must lie in 1..256 and a board value in 1..65536, both
                        // inclusive.
                        if (int.Parse(portIndexArray[i]) < 1 || int.Parse(portIndexArray[i]) > 256)
                        {
                            return false;
                        }
                    }
                }
                for (var i = 0; i < scanBoardIndexArray.Length; i++)
                {
                    if (scanBoardIndexArray[i] != "*")
                    {
                        if (int.Parse(scanBoardIndexArray[i]) < 1 || int.Parse(scanBoardIndexArray[i]) > 65536)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        private void OnDeleteCommand(object obj)
        {
            // Removes the row at SelectedIndex; a negative index, as when nothing is selected, is
            // ignored.
            if (SBPositionList != null && SBPositionList.Count > 0 && SelectedIndex >= 0)
            {
                SBPositionList.RemoveAt(SelectedIndex);
            }
        }

        private void OnSendCommand(object obj)
        {
            // The path must be set and still point to an existing file; otherwise nothing is
            // uploaded.
            if (!string.IsNullOrEmpty(FilePath) && !string.IsNullOrEmpty(FileName) && File.Exists(FilePath))
            {
                if (!_isSendAll)
                {
                    if (SBPositionList == null || SBPositionList.Count == 0)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_PostionFailedTip"), ResultType.Error, 3);
                        return;
                    }
                    // VaildAndRedayData also fills _appointFile here, which SetRcfgxData later
                    // sends, so this check must run before the upload.
                    if (!VaildAndRedayData())
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_PostionFailedTip"), ResultType.Error, 3);
                        return;
                    }
                }
                // Loading stays visible until a SendResultTip overload hides it on the UI thread.
                IsShowLoading = true;
                // The upload returns the gateway-side path; only a successful result carrying a
                // path moves on to SetRcfgxData, and every other outcome goes to a tip, with the
                // result code when a result exists.
                ScreenControlService.Instance.UploadFile(FileName, FilePath, (ResultData<GatewayFilePath> result) =>
                 {
                     if (result != null && result.IsSuccess)
                     {
                         var data = result.Data;
                         if (data != null && data != null && data.Path != null)
                         {
                             SetRcfgxData(data);
                             return;
                         }
                     }
                     if (result == null)
                     {
                         SendResultTip(false);
                     }
                     else
                     {
                         SendResultTip(result.Code);
                     }

                 });
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_FileErrorTip"), ResultType.Error, 3);
            }
        }

        private bool VaildAndRedayData()
        {
            // Cleared first so entries from an earlier send don't carry over.
            _appointFile.Clear();
            bool checkRes = true;
            for (int i = 0; i < SBPositionList.Count; i++)
            {
                // A row still in editing or with an empty field fails the whole list, and the loop
                // stops at the first bad row.
                if (SBPositionList[i].IsEditing || string.IsNullOrEmpty(SBPositionList[i].PortIndexStr) || string.IsNullOrEmpty(SBPositionList[i].ScanBoardIndexStr))
                {
                    checkRes = false;
                    break;
                }
                if (!IsValidString(SBPositionList[i].PortIndexStr) || !IsValidString(SBPositionList[i].ScanBoardIndexStr))
                {
                    checkRes = false;
                    break;
                }
                var portIndexArray = SBPositionList[i].PortIndexStr.Split('/');
                var scanBoardIndexArray = SBPositionList[i].ScanBoardIndexStr.Split('/');
                for (var j = 0; j < portIndexArray.Length; j++)
                {
                    for (var k = 0; k < scanBoardIndexArray.Length; k++)
                    {
                        ConfigFileInfo fileInfo = new ConfigFileInfo();
                        fileInfo.FilePath = FilePath;
                        fileInfo.MD5 = FileManager.GetMD5WithFilePath(FilePath);
                        fileInfo.PortIndex = GetIndexByString(portIndexArray[j]);
                        fileInfo.ConnectedIndex = GetIndexByString(scanBoardIndexArray[k], false);
                        _appointFile.Add(fileInfo);
                    }
                }
            }
            return checkRes;
        }

        public bool IsValidString(string input)
        {
            if (string.IsNullOrEmpty(input))
                return false;

            foreach (var c in input)
            {
                if (!(c >= '0' && c <= '9') && c != '*' && c != '/')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a 1-based segment to the 0-based index the config uses, so "3" becomes 2. "*"
        /// becomes 0xFF for a port or 0xFFFF for a board, the same values SetRcfgxData uses for
        /// send-all.
        /// </summary>
        private int GetIndexByString(string str, bool isPort = true)
        {
            if (str == "*")
            {
                if (isPort)
                    return 0xFF;
                else
                    return 0xFFFF;
            }
            else
            {
                return int.Parse(str) - 1;
            }
        }
        private void SetRcfgxData(GatewayFilePath filePath)
        {
            ScanBoardConfig backupParam = new ScanBoardConfig();
            // Send-all sends a single entry with both wildcard indices and a fixed budget of 60 ×
            // 2 = 120 seconds.
            if (_isSendAll)
            {
                backupParam.RcParamBackUpList = new List<ConfigFileInfo>();
                ConfigFileInfo config = new ConfigFileInfo();
                config.FilePath = filePath.Path;
                config.MD5 = FileManager.GetMD5WithFilePath(FilePath);
                config.PortIndex = 0xFF;
                config.ConnectedIndex = 0xFFFF;
                backupParam.RcParamBackUpList.Add(config);
                _timeOut = _baseTimeOut * 2;
            }
            else
            {
                // Appointed mode reuses the prepared entries, giving each the uploaded path, and
                // allows 60 seconds plus 60 per entry: six entries give 60 + 6 × 60 = 420 seconds.
                _appointFile.ForEach(item =>
                {
                    item.FilePath = filePath.Path;
                });
                backupParam.RcParamBackUpList = _appointFile;
                _timeOut = _baseTimeOut + _appointFile.Count * _baseTimeOut;
            }
            // Only when the gateway accepts the list does the code start waiting for the WebSocket
            // result; a null or failed result is reported at once.
            ScreenControlService.Instance.SetConfigFileInfo(backupParam,
                (ResultData<object> result) =>
                {
                    if (result == null || !result.IsSuccess)
                    {
                        if (result == null)
                        {
                            SendResultTip(false);
                        }
                        else
                        {
                            SendResultTip(result.Code);
                        }
                    }
                    else
                    {
                        RcfgxResultSubscribes();
                    }
                });
        }

        private void RcfgxResultSubscribes()
        {
            // Both flags are written by the subscription handler and read by the polling task
            // below.
            bool res = false;
            bool callBack = false;
            // callBack turns true on any message delivered to this handler; res becomes true only
            // when a message for this topic deserializes and its data's Value is true.
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.TPMessageTopicSetRCParamBackup, false, (topic, sn, data) =>
            {
                if (topic == MessageTopic.TPMessageTopicSetRCParamBackup.ToString())
                {
                    var backMsg = iJsonConvert.DeserializeObject<WSMessage<ScaBoradFileSendResult>>(Encoding.UTF8.GetString(data.Span));
                    if (backMsg != null)
                    {
                        var msgData = backMsg.GetData();
                        if (msgData != null && msgData.Value)
                        {
                            res = true;
                        }
                        else
                        {
                            res = false;
                        }
                    }
                }
                callBack = true;
            }, "");
            Task.Factory.StartNew(() =>
           {
               var time = 0;
               // Polls every 2 seconds and adds 2 each pass, so the loop runs for up to _timeOut
               // seconds; a received callback ends it with a success or failure tip.
               while (time < _timeOut)
               {
                   Thread.Sleep(2000);
                   time += 2;
                   if (callBack)
                   {
                       if (res)
                       {
                           SendResultTip(0);
                       }
                       else
                       {
                           SendResultTip(false);
                       }
                       break;
                   }
               }
               // Reaching the limit reports code -1004, which SendResultTip(int) shows as the
               // Control_HttpError1004 message.
               if (time >= _timeOut)
               {
                   SendResultTip(-1004);
               }
           });
        }

        private void SendResultTip(bool result)
        {
            // Invoke runs on the UI thread, which is needed because callers include the polling
            // task and service callbacks.
            Application.Current.Dispatcher.Invoke(() =>
           {
               IsShowLoading = false;
               ResultBox.Instance.ShowResult(result ? ResourceDictionaryManager.GetResource("Control_SendFileSuccess") : ResourceDictionaryManager.GetResource("Control_SendFileError"), result ? ResultType.Success : ResultType.Error, 3);
           });
        }

        private void SendResultTip(int code)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsShowLoading = false;
                // Code 0 is success; -1004 and -998 share the Control_HttpError1004 message; every
                // other code shows the generic send error.
                if (code == 0)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SendFileSuccess"), ResultType.Success, 3);
                }
                else if (code == -1004 || code == -998)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_HttpError1004"), ResultType.Error, 3);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SendFileError"), ResultType.Error, 3);
                }
            });
        }
        #endregion
    }
}
