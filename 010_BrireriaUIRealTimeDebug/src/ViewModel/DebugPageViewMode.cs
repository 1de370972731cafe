/*
 * Backs a device debug page that reads content back from the selected JT device, writes program
 * pages or partial updates to it, and removes them. Selecting a JT device in the tree points the
 * shared PartialUpdateService singleton at that device and starts a read. Every device call is
 * asynchronous: its callback updates the bound text, overlays and error flags, then reports
 * through ResultBox. The read combo box chooses between the downloaded program file, the program
 * now playing and a numbered partial update. The publish combo box chooses between a program page
 * numbered 1 to 99 and a partial update slot numbered 0 to 9. While InitDebugPage runs, _isLoading
 * silences the selection-change handlers and some result messages.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Base.MessageCenter;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.JTTraffic;
using Brireria.Bll.Model.Device;
using Brireria.Core.Device.Model.JTTraffic;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.RealTimeDebug.Mode;

namespace Brireria.UI.RealTimeDebug.ViewModel
{
    public class DebugPageViewMode : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Set to any TreeDeviceItemModel chosen in the tree, JT or not. GetNowPlayAllContent reads
        /// it to decide whether a failed read is reported.
        /// </summary>
        public TreeDeviceItemModel DeviceModel { get; set; }

        /// <summary>
        /// Read types keyed by Value. ReadCMD maps 0 to the downloaded program file, 1 to the
        /// program now playing and any other value to the partial update chosen in
        /// SelectedPartialNum.
        /// </summary>
        private ObservableCollection<ComboBoxDebugType> _readComboBoxList = new ObservableCollection<ComboBoxDebugType>();
        public ObservableCollection<ComboBoxDebugType> ReadComboBoxList
        {
            get { return _readComboBoxList; }
            set { this.SetProperty(ref _readComboBoxList, value, true, "ReadComboBoxList"); }
        }

        private ComboBoxDebugType _selectedRead;
        public ComboBoxDebugType SelectedRead
        {
            get { return _selectedRead; }
            // Besides storing the choice, this drives IsShowPartialNum. Only Value 2, the partial
            // update read, turns it on; null or any other value turns it off.
            set
            {
                this.SetProperty(ref _selectedRead, value, true, "SelectedRead");
                if (_selectedRead != null && _selectedRead.Value == 2)
                {
                    IsShowPartialNum = true;
                }
                else
                {
                    IsShowPartialNum = false;
                }
            }
        }

        private bool _isShowPartialNum = false;
        public bool IsShowPartialNum
        {
            get { return _isShowPartialNum; }
            set { this.SetProperty(ref _isShowPartialNum, value, true, "IsShowPartialNum"); }
        }

        /// <summary>
        /// Filled by InitPartialUpdateNumComboBox with slots 0 to 9, where Name is the digit as
        /// text and Value the same number.
        /// </summary>
        private ObservableCollection<ComboBoxDebugType> _partialUpdateNumComboBoxList = new ObservableCollection<ComboBoxDebugType>();
        public ObservableCollection<ComboBoxDebugType> PartialUpdateNumComboBoxList
        {
            get { return _partialUpdateNumComboBoxList; }
            set { this.SetProperty(ref _partialUpdateNumComboBoxList, value, true, "PartialUpdateNumComboBoxList"); }
        }

        private ComboBoxDebugType _selectedPartialNum;
        public ComboBoxDebugType SelectedPartialNum
        {
            get { return _selectedPartialNum; }
            set { this.SetProperty(ref _selectedPartialNum, value, true, "SelectedPartialNum"); }
        }


        /// <summary>
        /// Publish types keyed by Value. SendCMD and RemoveCommand treat 0 as a program page and
        /// any other value as a partial update.
        /// </summary>
        private ObservableCollection<ComboBoxDebugType> _publishComboBoxList = new ObservableCollection<ComboBoxDebugType>();
        public ObservableCollection<ComboBoxDebugType> PublishComboBoxList
        {
            get { return _publishComboBoxList; }
            set { this.SetProperty(ref _publishComboBoxList, value, true, "PublishComboBoxList"); }
        }


        private ComboBoxDebugType _selectedPublish;
        public ComboBoxDebugType SelectedPublish
        {
            get { return _selectedPublish; }
            set { this.SetProperty(ref _selectedPublish, value, true, "SelectedPublish"); ; }
        }

        private string _playNowString;
        public string PlayNowString
        {
            get { return _playNowString; }
            set { this.SetProperty(ref _playNowString, value, true, "PlayNowString"); }
        }

        private string _publishString;
        public string PublishString
        {
            get { return _publishString; }
            set { this.SetProperty(ref _publishString, value, true, "PublishString"); }
        }

        /// <summary>
        /// Target number for write and remove. InitPublishText resets it to the low end of the
        /// current range: 1 for program pages, 0 for partial updates.
        /// </summary>
        private int _publishNum = 1;
        public int PublishNum
        {
            get { return _publishNum; }
            set { this.SetProperty(ref _publishNum, value, true, "PublishNum"); }
        }

        /// <summary>
        /// MinNumer and MaxNumer hold the allowed PublishNum range. InitPublishText switches them
        /// between 1..99 and 0..9 according to SelectedPublish.
        /// </summary>
        private int _minNumer = 1;
        public int MinNumer
        {
            get { return _minNumer; }
            set { this.SetProperty(ref _minNumer, value, true, "MinNumer"); }
        }

        private int _maxNumer = 99;
        public int MaxNumer
        {
            get { return _maxNumer; }
            set { this.SetProperty(ref _maxNumer, value, true, "MaxNumer"); }
        }

        /// <summary>
        /// True only while InitDebugPage runs. The selection-change handlers return early while it
        /// is set, and the program read callbacks skip their ResultBox message if it is still set
        /// when they run.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Text read back from the device. Each read clears it first, so stale content is never
        /// shown beside a new result.
        /// </summary>
        private string _testRead;
        public string TestRead
        {
            get { return _testRead; }
            set { this.SetProperty(ref _testRead, value, true, "TestRead"); }
        }

        /// <summary>
        /// Text the user writes. Program pages send it as a string; partial updates send it as
        /// UTF-8 bytes.
        /// </summary>
        private string _testWrite;
        public string TestWrite
        {
            get { return _testWrite; }
            set { this.SetProperty(ref _testWrite, value, true, "TestWrite"); }
        }

        /// <summary>
        /// Set just before an asynchronous read starts and cleared inside its callback, or on an
        /// early failure path. Without that, the overlay would stay on.
        /// </summary>
        private bool _isShowReadOverlay = false;

        public bool IsShowReadOverlay
        {
            get { return _isShowReadOverlay; }
            set { this.SetProperty(ref _isShowReadOverlay, value, true, "IsShowReadOverlay"); }
        }


        private bool _isShowWriteOverlay = false;
        public bool IsShowWriteOverlay
        {
            get { return _isShowWriteOverlay; }
            set { this.SetProperty(ref _isShowWriteOverlay, value, true, "IsShowWriteOverlay"); }
        }

        private bool _isShowReadError = false;
        public bool IsShowReadError
        {
            get { return _isShowReadError; }
            set { this.SetProperty(ref _isShowReadError, value, true, "IsShowReadError"); }
        }


        /// <summary>
        /// Raised together with IsShowReadError when a read succeeds but finds nothing to show.
        /// ReadCMD clears both flags before each new read.
        /// </summary>
        private bool _isShowNotProgram = false;
        public bool IsShowNotProgram
        {
            get { return _isShowNotProgram; }
            set { this.SetProperty(ref _isShowNotProgram, value, true, "IsShowNotProgram"); }
        }


        /// <summary>
        /// ReadCMD resets this to the program message before every read, and switches it to the
        /// partial update message only for the partial update read.
        /// </summary>
        private string _notProgramPlayTip = ResourceDictionaryManager.GetResource("DebugPage_NotProgramPlay");
        public string NotProgramPlayTip
        {
            get { return _notProgramPlayTip; }
            set { this.SetProperty(ref _notProgramPlayTip, value, true, "NotProgramPlayTip"); }
        }

        private string _errorReadMessage = ResourceDictionaryManager.GetResource("MobileNetwork_ReadFailed");
        public string ErrorReadMessage
        {
            get { return _errorReadMessage; }
            set { this.SetProperty(ref _errorReadMessage, value, true, "ErrorReadMessage"); }
        }


        private string _errorWriteMessage = ResourceDictionaryManager.GetResource("Debug_WriteFailed");
        public string ErrorWriteMessage
        {
            get { return _errorWriteMessage; }
            set { this.SetProperty(ref _errorWriteMessage, value, true, "ErrorWriteMessage"); }
        }


        private bool _isShowWriteError = false;
        public bool IsShowWriteError
        {
            get { return _isShowWriteError; }
            set { this.SetProperty(ref _isShowWriteError, value, true, "IsShowWriteError"); }
        }


        public System.Action LoginAction { get; set; }

        /// <summary>
        /// The constructor builds the combo boxes and starts the first read of the downloaded
        /// program file, with _isLoading set.
        /// </summary>
        public DebugPageViewMode() : base(false)
        {
            InitDebugPage();
        }

        /// <summary>
        /// Only device tree items are handled. Non-JT devices are recorded in DeviceModel but the
        /// service is not retargeted and no read starts. For a JT device, both selections reset to
        /// their first entries and the write and play text is cleared. Then ReadCommand runs with a
        /// null parameter, which passes ReadCMD's "0" check, so the downloaded program file is
        /// read. Setting SelectedPublish here does not run InitPublishText, so PublishNum and its
        /// range stay as they were.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            var nmodel = model as TreeDeviceItemModel; ;
            if (nmodel != null)
            {
                DeviceModel = nmodel;

                if (!nmodel.DeviceModel.IsJtDevice())
                {
                    return;
                }
                // The service must point at the new device before ReadCommand runs, because every
                // read below goes through this singleton.
                PartialUpdateService.Instance.SetDeviceModel(nmodel.DeviceModel);
                SelectedRead = ReadComboBoxList.FirstOrDefault();
                SelectedPublish = PublishComboBoxList.FirstOrDefault();
                TestWrite = string.Empty;
                PlayNowString = string.Empty;
                ReadCommand.Execute(null);
            }
        }


        /// <summary>
        /// 下拉列表初始化
        /// </summary>
        /// <returns></returns>
        public void InitDebugPage()
        {
            // The selection-change commands check this flag and ignore the combo box updates made
            // by the steps below.
            _isLoading = true;
            InitReadComboBox();
            InitPartialUpdateNumComboBox();
            InitPublishComboBox();
            InitPublishText();
            IsShowReadOverlay = false;
            IsShowWriteOverlay = false;
            IsShowReadError = false;
            IsShowWriteError = false;
            IsShowNotProgram = false;
            // Runs the first read during construction. Whether its success message appears depends
            // on whether the callback runs before _isLoading is cleared.
            GetNowPlayAllContent();

            // The language subscription follows. Each call of this public method adds one more
            // AppLanguageChanged handler.
            _isLoading = false;

            // 语言改变通知
            CommonAppConfig.AppLanguageChanged += AppLanguageChanged;
        }

        private ICommand _readSelectionChangedCommand;
        public ICommand ReadSelectionChangedCommand
        {
            get
            {
                return _readSelectionChangedCommand ??
                    (_readSelectionChangedCommand = new DelegateCommand<object>(ReadSelectionChangedCMD, (arg) =>
                    {
                        return true;
                    }));
            }
        }

        /// <summary>
        /// Forwards the command parameter unchanged to ReadCMD, so the view's parameter decides
        /// whether the partial update read is skipped.
        /// </summary>
        void ReadSelectionChangedCMD(object obj)
        {
            if (_isLoading)
                return;
            ReadCMD(obj);
        }





        private ICommand _publishSelectionChangedCommand;
        public ICommand PublishSelectionChangedCommand
        {
            get
            {
                return _publishSelectionChangedCommand ??
                    (_publishSelectionChangedCommand = new DelegateCommand<object>(PublishSelectionChangedCMD, (arg) =>
                    {
                        return true;
                    }));
            }
        }

        /// <summary>
        /// Recomputes the publish label, the number range and the reset PublishNum for the newly
        /// chosen publish type, except during initialisation.
        /// </summary>
        void PublishSelectionChangedCMD(object obj)
        {
            if (_isLoading)
                return;
            InitPublishText();
        }





        private ICommand _readCommand;
        public ICommand ReadCommand
        {
            get
            {
                return _readCommand ??
                    (_readCommand = new DelegateCommand<object>(ReadCMD, (arg) =>
                    {
                        return true;
                    }));
            }
        }

        /// <summary>
        /// Nothing happens without a read type selected.
        /// </summary>
        void ReadCMD(object obj)
        {
            if (SelectedRead == null)
                return;

            // With the parameter "0", a partial update selection causes no read. A null or any
            // other parameter reads as usual.
            string readType = obj as string;
            if (readType == "0" && SelectedRead.Value == 2)
                return;

            // Clears the previous result's flags and tip so that only the new read's callback sets
            // them.
            IsShowNotProgram = false;
            IsShowReadError = false;
            NotProgramPlayTip = ResourceDictionaryManager.GetResource("DebugPage_NotProgramPlay");
            if (SelectedRead.Value == 0)
            {
                // 下载的节目文件
                GetNowPlayAllContent();
            }
            else if (SelectedRead.Value == 1)
            {
                // The program being played
                GetNowPlayContent();
            }
            else
            {
                NotProgramPlayTip = ResourceDictionaryManager.GetResource("DebugPage_NotPartialUpdatePlay");
                // 局部更新
                GetPartialUpdateContent();
            }
        }



        private ICommand _sendCommand;
        public ICommand SendCommand
        {
            get
            {
                return _sendCommand ??
                    (_sendCommand = new DelegateCommand<object>(SendCMD, (arg) =>
                    {
                        return true;
                    }));
            }
        }

        /// <summary>
        /// The overlay is raised before dispatching. Each write path clears it in its callback, and
        /// SetPartialUpdate also clears it when TestWrite is null.
        /// </summary>
        void SendCMD(object obj)
        {
            IsShowWriteOverlay = true;


            if (SelectedPublish.Value == 0)
            {
                // 节目页
                SetProgarmPlay();
            }
            else
            {
                // 局部更新
                SetPartialUpdate();
            }
        }




        /// <summary>
        /// Unlike the other commands, a new DelegateCommand is built on every get. Executing it
        /// opens a notice dialog, and only the confirm callback removes anything.
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                return new DelegateCommand<object>(result =>
                {
                    DialogWindow dlg = new DialogWindow(true);
                    var model = dlg.DataContext as DialogBoxViewModel;
                    if (model != null)
                    {
                        model.SetDialogType(DialogType.Notice);
                        model.Content = $"{ResourceDictionaryManager.GetResource("DebugPage_RemoveTip")}";
                        // The tip text is picked from SelectedPublish when the dialog is built.
                        // The confirm callback below reads SelectedPublish again when it runs.
                        model.ContentTip = SelectedPublish.Value == 0 ? $@"{ResourceDictionaryManager.GetResource("DebugPage_RemoveTip2")}" : $"{ResourceDictionaryManager.GetResource("DebugPage_RemoveTip1")}";
                        model.TipsVisibility = System.Windows.Visibility.Visible;
                        model.ConfirmCallback = () =>
                        {
                            if (SelectedPublish.Value == 0)
                            {
                                RemoveProgarm();
                            }
                            else
                            {
                                RemovePartialUpdate();
                            }
                        };
                        dlg.ShowDialog();
                    }
                }, (arg) =>
                {
                    return true;
                });
            }
        }
        /// <summary>
        /// 删除节目
        /// </summary>
        void RemoveProgarm()
        {
            // Removes the program page numbered PublishNum. A successful call whose Data is false
            // counts as a failure, the same as a null or unsuccessful result.
            PartialUpdateService.Instance.RemovePlaylist(PublishNum, result =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        if (result.Data)
                        {
                            ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_RemoveSuccess")}", ResultType.Success);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_RemoveFail")}", ResultType.Error);
                        }
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_RemoveFail")}", ResultType.Error);
                    }
                });
        }
        /// <summary>
        /// 删除局部更新节目
        /// </summary>
        void RemovePartialUpdate()
        {
            // Removes the partial update in slot PublishNum, with the same success rule as
            // RemoveProgarm.
            PartialUpdateService.Instance.RemovePartialUpdate(PublishNum, result =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        if (result.Data)
                        {
                            // 通知删除局部更新，免得节目发布界面已经发布了节目删除不了，会导致看到删除后的节目页还有窗口
                            MessageCenter.Instance.Publish(this, new MessageEventArgs("PartialUpdatePushSuccess", 0));

                            // Order on success: a notification with 0 first, then the success box,
                            // then a notification carrying the removed slot number.
                            ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_RemoveSuccess")}", ResultType.Success);

                            MessageCenter.Instance.Publish(this, new MessageEventArgs("PartialUpdatePushSuccess", PublishNum));
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_RemoveFail")}", ResultType.Error);
                        }
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_RemoveFail")}", ResultType.Error);
                    }
                });
        }

        /// <summary>
        /// Renames the read list items in place by their Value, working over a copy of the list.
        /// The publish list and the other resource-backed strings are not changed here.
        /// </summary>
        void AppLanguageChanged(object sender, LanguageType e)
        {
            var readComboboxList = ReadComboBoxList.ToList();
            foreach (ComboBoxDebugType item in readComboboxList)
            {
                switch (item.Value)
                {
                    case 0:
                        item.Name = ResourceDictionaryManager.GetResource("Text_Program");
                        break;
                    case 1:
                        item.Name = ResourceDictionaryManager.GetResource("Debug_ProgramsText");
                        break;
                    case 2:
                        item.Name = ResourceDictionaryManager.GetResource("Debug_PartialUpdateText");
                        break;
                    default:
                        item.Name = ResourceDictionaryManager.GetResource("Text_Program");
                        break;
                }
            }

        }

        /// <summary>
        /// 初始化带读取的节目类型
        /// </summary>
        void InitReadComboBox()
        {
            // Rebuilds the read list as three fixed entries with Values 0, 1 and 2, whatever it
            // held before.
            if (ReadComboBoxList == null)
                return;
            ReadComboBoxList.Clear();
            if (ReadComboBoxList.Count == 0)
            {
                ReadComboBoxList.Add(new ComboBoxDebugType() { Name = ResourceDictionaryManager.GetResource("Text_Program"), Value = 0 });
                ReadComboBoxList.Add(new ComboBoxDebugType() { Name = ResourceDictionaryManager.GetResource("Debug_ProgramsText"), Value = 1 });
                ReadComboBoxList.Add(new ComboBoxDebugType() { Name = ResourceDictionaryManager.GetResource("Debug_PartialUpdateText"), Value = 2 });
            }

            // An earlier selection is kept unless it is null or has an empty name. On first
            // construction it is null, so the Value 0 entry is chosen.
            if (SelectedRead == null || SelectedRead.Name == string.Empty)
            {
                SelectedRead = ReadComboBoxList[0];
            }
        }

        /// <summary>
        /// 局部更新界面初始化
        /// </summary>
        void InitPartialUpdateNumComboBox()
        {
            if (PartialUpdateNumComboBoxList == null)
                return;
            // Rebuilds ten slot entries, 0 to 9. This matches the 0..9 range that InitPublishText
            // sets for partial update writes.
            PartialUpdateNumComboBoxList.Clear();
            if (PartialUpdateNumComboBoxList.Count == 0)
            {
                for (var i = 0; i < 10; i++)
                {
                    PartialUpdateNumComboBoxList.Add(new ComboBoxDebugType()
                    {
                        Name = i.ToString(),
                        Value = i
                    });
                }
            }

            // As in InitReadComboBox, only a missing or unnamed selection falls back to slot 0.
            if (SelectedPartialNum == null || SelectedPartialNum.Name == string.Empty)
            {
                SelectedPartialNum = PartialUpdateNumComboBoxList[0];
            }
        }




        /// <summary>
        /// 初始化带发布的节目类型
        /// </summary>
        void InitPublishComboBox()
        {
            if (PublishComboBoxList == null)
                return;
            // Rebuilds two entries: Value 0 for a program page and Value 1 for a partial update.
            PublishComboBoxList.Clear();
            if (PublishComboBoxList.Count == 0)
            {
                PublishComboBoxList.Add(new ComboBoxDebugType() { Name = ResourceDictionaryManager.GetResource("Text_Program"), Value = 0 });
                PublishComboBoxList.Add(new ComboBoxDebugType() { Name = ResourceDictionaryManager.GetResource("Debug_PartialUpdateText"), Value = 1 });
            }

            if (SelectedPublish == null || SelectedPublish.Name == string.Empty)
            {
                SelectedPublish = PublishComboBoxList[0];
            }

        }

        /// <summary>
        /// 初始化带发布节目的标题
        /// </summary>
        void InitPublishText()
        {
            // Value 0 gives the program ID label with range 1..99 and PublishNum 1. Value 1 gives
            // the partial update label with range 0..9 and PublishNum 0. Any other value changes
            // nothing.
            if (SelectedPublish.Value == 0)
            {
                // 节目文件
                PublishString = ResourceDictionaryManager.GetResource("Debug_ProgramIDText");
                MinNumer = 1;
                MaxNumer = 99;
                PublishNum = 1;
            }
            else if (SelectedPublish.Value == 1)
            {
                // 局部更新
                PublishString = ResourceDictionaryManager.GetResource("Debug_PartialUpdateNumText");
                MinNumer = 0;
                MaxNumer = 9;
                PublishNum = 0;
            }
        }




        /// <summary>
        /// 读取正在播放节目内容
        /// </summary>
        void GetNowPlayContent()
        {
            // Reads the program now playing. Success with content fills TestRead and the title.
            // Success without content raises the not-program and error flags but still reports a
            // successful read. Failure clears both texts.
            TestRead = "";
            IsShowReadOverlay = true;
            PartialUpdateService.Instance.GetCurProgramContent(result =>
                {
                    IsShowReadOverlay = false;
                    if (result != null && result.IsSuccess)
                    {
                        DeviceNowPlayItem item = result.Data;
                        if (item != null && item.Content != null)
                        {
                            TestRead = item.Content;

                            // Takes the first line of the content, trims it and strips square
                            // brackets to form the program name. For example, content
                            // "[Main]\nline" gives "Main".
                            string name = TestRead.Split("\n").FirstOrDefault()?.Trim().Replace("[", "").Replace("]", "");
                            PlayNowString = $@"{string.Format(ResourceDictionaryManager.GetResource("Debug_PlayNowContentText"), name)}";
                        }
                        else
                        {
                            IsShowNotProgram = true;
                            IsShowReadError = true;
                        }

                        // Skipped while loading. The failure branch below also skips its box and
                        // log entry while loading.
                        if (!_isLoading)
                        {
                            ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_ReadSuccess")}", ResultType.Success);
                        }
                    }
                    else
                    {
                        PlayNowString = "";
                        TestRead = "";
                        if (!_isLoading)
                        {
                            ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_ReadFail")}", ResultType.Error);

                            NLogHelper.LogDebug("回读失败：读取节目页内容失败");
                        }

                    }
                });
        }

        /// <summary>
        /// 读取节目文件
        /// </summary>
        void GetNowPlayAllContent()
        {
            // Reads the downloaded program file. The title names the file from PlayId, padded to
            // three digits, so PlayId 7 gives "play007.lst".
            TestRead = "";
            IsShowReadOverlay = true;
            PartialUpdateService.Instance.GetAllProgramContent(result =>
                {
                    IsShowReadOverlay = false;
                    if (result != null && result.IsSuccess)
                    {
                        DeviceNowPlayItem item = result.Data;
                        if (item != null && item.Content != null)
                        {
                            IsShowReadError = false;
                            PlayNowString = $@"{string.Format(ResourceDictionaryManager.GetResource("Debug_PlayNowContentText"), $"play{item.PlayId:000}.lst")}";
                            TestRead = item.Content;

                            
                        }
                        else
                        {
                            // A successful call with no content still shows the read-success box
                            // below. Only the flags mark that nothing was found.
                            IsShowNotProgram = true;
                            IsShowReadError = true;

                            TestRead = "";
                        }
                        if (!_isLoading)
                        {
                            ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_ReadSuccess")}", ResultType.Success);
                        }
                    }
                    else
                    {
                        PlayNowString = "";
                        TestRead = "";
                        // Unlike the success path, failure always sets the error flag, even during
                        // loading.
                        IsShowReadError = true;
                        if (!_isLoading)
                        {
                            // No failure box or log entry for an offline or unselected device. Only
                            // the error flag is set.
                            if (DeviceModel != null && DeviceModel.Status != DeviceStatus.Offline)
                            {
                                ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_ReadFail")}", ResultType.Error);

                                NLogHelper.LogDebug("回读失败：读取节目页内容失败");
                            }
                        }

                    }
                });
        }


        /// <summary>
        /// 读取局部更新文件内容
        /// </summary>
        void GetPartialUpdateContent()
        {
            // Two calls: first the list of existing partial update files, then, in
            // LoadPartialUpdateContent, the content of the selected slot if it is in that list.
            if (SelectedPartialNum == null)
                return;
            TestRead = "";
            IsShowReadOverlay = true;
            PartialUpdateService.Instance.GetPartialUpdate((setResult) =>
            {
                if (setResult != null && setResult.IsSuccess)
                {
                    JtFileInfo fileInfo = setResult.Data;
                    if (fileInfo != null && fileInfo.IsSuccess)
                    {
                        // The read overlay stays up here. LoadPartialUpdateContent clears it once
                        // the slot is checked or its content arrives.
                        LoadPartialUpdateContent(fileInfo.FileNames);
                        return;
                    }
                }

                // 读取失败
                IsShowReadOverlay = false;
                // Reached when either result level failed. Unlike the program reads, this message
                // appears even while _isLoading is set.
                IsShowReadError = true;
                ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_ReadFail")}", ResultType.Error);
                NLogHelper.LogDebug("回读失败：读取局部更新内容失败");
            });
        }

        /// <summary>
        /// Each file name must parse as an integer so it can be compared with the selected slot.
        /// Convert.ToInt32 throws on a non-numeric name. The loop checks every name without
        /// stopping at the first match.
        /// </summary>
        void LoadPartialUpdateContent(string[] fileNames)
        {
            bool isHave = false;
            for (int i = 0; i < fileNames.Length; i++)
            {
                int num = Convert.ToInt32(fileNames[i]);
                if (SelectedPartialNum.Value == num)
                {
                    isHave = true;
                }
            }

            // A missing slot is reported as a successful read with nothing to show, the same as a
            // program read that returns no content.
            if (!isHave)
            {
                // 没有对应的局部更新
                IsShowNotProgram = true;
                IsShowReadError = true;
                IsShowReadOverlay = false;
                ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_ReadSuccess")}", ResultType.Success);
            }
            else
            {
                // A null byte array is the only failure signal here. Any non-null result, even an
                // empty one, is decoded as UTF-8 into TestRead.
                PartialUpdateService.Instance.GetPartialUpdateContent(SelectedPartialNum.Value, result =>
                    {
                        IsShowReadOverlay = false;
                        if (result != null)
                        {
                            IsShowReadError = false;
                            TestRead = System.Text.Encoding.UTF8.GetString(result);
                            ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_ReadSuccess")}", ResultType.Success);
                        }
                        else
                        {
                            IsShowReadError = true;
                            ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_ReadFail")}", ResultType.Error);

                            NLogHelper.LogDebug("回读失败：读取局部更新文件失败");
                        }
                    });
            }
        }
        /// <summary>
        /// 发布节目页
        /// </summary>
        void SetProgarmPlay()
        {
            // Sends TestWrite as the content of program page PublishNum. Only a successful result
            // whose Data is true counts as written, and the write overlay is cleared in every
            // case.
            PartialUpdateService.Instance.SetProgramContent(PublishNum, TestWrite, result =>
                {
                    IsShowWriteOverlay = false;
                    if (result != null && result.IsSuccess && result.Data)
                    {
                        ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_WriteSuccess")}", ResultType.Success);
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_WriteFail")}", ResultType.Error);
                    }
                });
        }


        /// <summary>
        /// 发布局部更新
        /// </summary>
        void SetPartialUpdate()
        {
            // Encoding.UTF8.GetBytes throws on a null string, so a null TestWrite ends the write
            // here. Clearing the overlay first keeps it from staying up.
            if (TestWrite == null)
            {
                // 避免nullptr
                IsShowWriteOverlay = false;
                return;
            }

            byte[] testWriteBytes = Encoding.UTF8.GetBytes(TestWrite);

            PartialUpdateService.Instance.SetPartialUpdate(PublishNum, testWriteBytes, (result) =>
            {
                // On success, the notification carries the written slot number, PublishNum.
                IsShowWriteOverlay = false;
                if (result != null && result.IsSuccess && result.Data)
                {
                    ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_WriteSuccess")}", ResultType.Success);
                    // 发送局部更新成功，删除节目发布界面对应的锁屏，应该也可以所有局部更新发送成功，统一去删除节目发布的锁屏
                    MessageCenter.Instance.Publish(this, new MessageEventArgs("PartialUpdatePushSuccess", PublishNum));
                }
                else
                {
                    ResultBox.Instance.ShowResult($"{ResourceDictionaryManager.GetResource("Debug_WriteFail")}", ResultType.Error);
                }
            });
        }
    }
}
