/*
 * Holds the editing state behind a play-list program editor: scene and widget selection, border
 * options, publish-task progress text and the JT traffic-protocol view. The main constructor wires
 * drop handlers, fills the border option lists, hooks language changes and subscribes to
 * message-center topics that report device counts, task status and publish-button state. For JT
 * programs, UpdatePlayListModel stores the play list and calls UpdateJtProgramProtocol, which
 * converts it to a JtProgram. Assigning JtProgramProtocol then triggers GetJtProtocolModels, which
 * rebuilds the numbered protocol lines shown to the user. Publish progress flows from TaskCount
 * and CompletedCount into TaskProgressText and then into the localized PublishRunningText.
 */
using GongSolutions.Wpf.DragDrop;
using MediaToolkit.Model;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Network;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program;
using Brireria.Core.Program.JtProgram;
using Brireria.Core.Program.JtProgram.MediaWidget;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.ProgramCheck;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.Core.ProgramImport.Model;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Buttons;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Common.View;
using Brireria.UI.Program.View;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.ViewModel.BottomTab;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Base.MessageCenter;
using unvell.ReoGrid.DataFormat;
using TextAlignment = System.Windows.TextAlignment;
using WindowCM = System.Windows.Controls;
using System.Windows.Threading;
using Config;
using System.Text.Json;
using Brireria.UI.Program.ViewModel;
using Brireria.Core.TaskCenter;


namespace Brireria.UI.Program.ViewModel
{
    public partial class PlayListEditViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Backing field that subclasses read through the protected, read-only DeviceModel
        /// property.
        /// </summary>
        private DeviceModel _deviceModel;

        protected DeviceModel DeviceModel
        {
            get
            {
                return _deviceModel;
            }
        }

        /// <summary>
        /// Defaults to 1, meaning the canvas starts unscaled.
        /// </summary>
        public double CanvasScale { get; set; } = 1;

        /// <summary>
        /// Created in the main constructor, where its DataChanged event is routed to
        /// DeviceDropHandler_DataChanged, the same handler used by WidgetDropHandler.
        /// </summary>
        public DropHandler<AudioDetail> BkMusicDropHandler { get; set; }
        public DropHandler<WidgetData> WidgetDropHandler { get; set; }

        /// <summary>
        /// Starts as an empty collection so bindings have a list before any protocol is built;
        /// GetJtProtocolModels replaces the whole collection each time it runs.
        /// </summary>
        private ObservableCollection<JtProtocolModel> _jtProtocolModels = new ObservableCollection<JtProtocolModel>();


        /// <summary>
        /// Hooks that the owning view assigns; as auto-properties they stay null until someone sets
        /// them.
        /// </summary>
        public Action NoSupportMediaFileAction { get; set; }
        public Action PopupPublishAction { get; set; }
        public Action<string> ScenePageScreenShotAction { get; set; }
        public Action<ObservableCollection<WidgetContainerData>> OnWidgetChangedCallback { get; set; }
        public Action LoginAction { get; set; }

        public Action ClearRelatedProgramsAction { get; set; }
        public Action<string> TopSelectedRelatedProgramAction { get; set; }


        public bool IsLoaded { get; set; }
        private Point _lastPosition = new Point(0, 0);
        private int _offset = 10;

        /// <summary>
        /// Splits a localized template at its first "{0}" into the text before and after it. For
        /// example "Wait {0}s" gives BeforeNumber "Wait " and AfterNumber "s". If the input has no
        /// "{0}", the match fails and both fields keep the values CountdownResult starts with.
        /// </summary>
        private CountdownResult ExtractNumberAndSurroundingStrings(string input)
        {
            CountdownResult result = new CountdownResult();

            // 构建正则表达式：匹配 任意字符 + {0} + 任意字符
            // ^(.*?)      : 捕获 {0} 前面的任意字符
            // \{0\}       : 匹配 {0}
            // (.*)$       : 捕获 {0} 后面的任意字符


            string pattern = @"^(.*?)\{0\}(.*)$";
            // The lazy ^(.*?) makes the split happen at the first "{0}" when there are several.
            // The one-second timeout makes a long match throw RegexMatchTimeoutException rather
            // than block.
            Match match = Regex.Match(input, pattern, RegexOptions.None, TimeSpan.FromSeconds(1));

            // On success both groups always take part, but they can be empty: an input of just
            // "{0}" gives two empty strings.
            if (match.Success)
            {
                // 假设输入是 "请{0}秒后返回"，匹配结果如下 --> "请" + {0} + "秒后返回"
                // match.Groups[0] --> "请{0}秒后返回"
                // match.Groups[1] --> "请"
                // match.Groups[2] --> "秒后返回" 
                if (match.Groups.Count >= 2 && match.Groups[1].Success)
                {
                    result.BeforeNumber = match.Groups[1].Value; // {0} 前面的文本
                }

                if (match.Groups.Count >= 3 && match.Groups[2].Success)
                {
                    result.AfterNumber = match.Groups[2].Value; // {0} 后面的文本
                }
            }

            return result;
        }

        private ObservableCollection<WidgetMediaStore> _fileItems = new ObservableCollection<WidgetMediaStore>();
        private ObservableCollection<WidgetMediaStore> _allFileItems = new ObservableCollection<WidgetMediaStore>();


        bool isLoadRelated = true;
        bool isSelectRelated = true;
        bool isErrorRelated = true;
        private int _offlineCount;



        private bool _isPublishButtonEnabled;
        public bool IsPublishButtonEnabled
        {
            get
            {
                return _isPublishButtonEnabled;
            }
            set
            {
                SetProperty(ref _isPublishButtonEnabled, value);
            }
        }

        /// <summary>
        /// Evaluates to false when no scene is selected, because the null-propagated count compared
        /// with 0 is false. The property raises no change notification of its own.
        /// </summary>
        public bool ClearIsEnabled
        {
            get
            {
                return SelectedSceneListItem?.Page.WidgetContainers.Count > 0;
            }
        }

        private bool _isBatchPublishButtonEnabled;
        public bool IsBatchPublishButtonEnabled
        {
            get
            {
                return _isBatchPublishButtonEnabled;
            }
            set
            {
                SetProperty(ref _isBatchPublishButtonEnabled, value);
            }
        }

        private bool _isShowTaskRunning;

        public bool IsShowTaskRunning
        {
            get { return _isShowTaskRunning; }
            set { SetProperty(ref _isShowTaskRunning, value); }
        }

        private int _publishProgress;

        public int PublishProgress
        {
            get { return _publishProgress; }
            set { SetProperty(ref _publishProgress, value); }
        }

        private int _completedCount;

        public int CompletedCount
        {
            get { return _completedCount; }
            set { SetProperty(ref _completedCount, value); }
        }

        private int _taskCount;

        public int TaskCount
        {
            get { return _taskCount; }
            set { SetProperty(ref _taskCount, value); }
        }

        /// <summary>
        /// With TaskCount 5 and CompletedCount 3 this yields "(3/5)". When TaskCount is 0 or less
        /// it yields an empty string. Changing either count does not by itself notify this
        /// property.
        /// </summary>
        public string TaskProgressText
        {
            get
            {
                if (_taskCount > 0)
                {
                    return $"({_completedCount}/{_taskCount})";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves the localized template on every read, so a language switch only needs a
        /// PropertyChanged (see LangChanged). With progress present, "{0}" is filled by
        /// string.Format, so a template "Publishing{0}" becomes "Publishing(3/5)". Without
        /// progress, the placeholder is removed by Replace instead, giving "Publishing".
        /// </summary>
        public string PublishRunningText
        {
            get
            {
                string publishText = ResourceDictionaryManager.GetResource(
                    "TaskCenter_PublishRunning_Static");

                if (!string.IsNullOrEmpty(TaskProgressText))
                {
                    return string.Format(publishText, TaskProgressText);
                }
                else
                {
                    return publishText.Replace("{0}", string.Empty);
                }
            }
        }

        private string jtProtocolText;

        public string JtProtocolText
        {
            get { return jtProtocolText; }
            set { SetProperty(ref jtProtocolText, value); }
        }

        private bool _isShowTaskSuccess;

        public bool IsShowTaskSuccess
        {
            get { return _isShowTaskSuccess; }
            set { SetProperty(ref _isShowTaskSuccess, value); }
        }

        private bool _isShowTaskError;

        public bool IsShowTaskError
        {
            get { return _isShowTaskError; }
            set { SetProperty(ref _isShowTaskError, value); }
        }

        private bool _isShowSenceToolBar = true;

        public bool IsShowSenceToolBar
        {
            get { return _isShowSenceToolBar; }
            set
            {
                SetProperty(ref _isShowSenceToolBar, value);
            }
        }

        /// <summary>
        /// Plain auto-property, so changing it raises no PropertyChanged.
        /// </summary>
        public bool IsExsitPublishError { get; set; }

        private int _countdown;

        public int Countdown
        {
            get { return _countdown; }
            set { SetProperty(ref _countdown, value); }
        }

        private string _beforeCountdown;

        public string BeforeCountdown
        {
            get { return _beforeCountdown; }
            set { SetProperty(ref _beforeCountdown, value); }
        }

        private string _afterCountdown;

        public string AfterCountdown
        {
            get { return _afterCountdown; }
            set { SetProperty(ref _afterCountdown, value); }
        }

        private bool _isShowTextEdit;

        /// <summary>
        /// Unlike the SetProperty-based properties, this setter always stores the value and always
        /// raises PropertyChanged, even when the value does not change.
        /// </summary>
        public bool IsShowTextEdit
        {
            get { return _isShowTextEdit;}
            set {
                _isShowTextEdit = value;
                RaisePropertyChanged(nameof(IsShowTextEdit));
            }
        }

        public TextEditControl TextEdit { get; set; }

        private double _conHeight;

        private bool _isJtProgram;

        public bool IsJtProgram
        {
            get { return _isJtProgram; }
            set { SetProperty(ref _isJtProgram, value); }
        }

        private bool _isHDMIInSupport;

        public bool IsHDMIInSupport
        {
            get { return _isHDMIInSupport; }
            set { SetProperty(ref _isHDMIInSupport, value); }
        }

        private ProgramType _programType;

        /// <summary>
        /// Keeps IsJtProgram in step with the type. Setting ProgramType.JtProgram makes IsJtProgram
        /// true, and any other type makes it false.
        /// </summary>
        public ProgramType ProgramType
        {
            get { return _programType; }
            set
            {
                SetProperty(ref _programType, value);
                IsJtProgram = value == ProgramType.JtProgram;
            }
        }

        private string _JtProgramProtocol;

        /// <summary>
        /// Every assignment, even of the same text, calls GetJtProtocolModels, which rebuilds the
        /// protocol line list from _jtProgram.
        /// </summary>
        public string JtProgramProtocol
        {
            get { return _JtProgramProtocol; }
            set
            {
                SetProperty(ref _JtProgramProtocol, value);
                GetJtProtocolModels();
            }
        }

        private ICommand _durationChangedCommand;

        /// <summary>
        /// Created lazily on first read and then reused; its can-execute check always returns true.
        /// </summary>
        public ICommand DurationChangedCommand
        {
            get
            {
                if (_durationChangedCommand == null)
                {
                    _durationChangedCommand = new DelegateCommand<object>(DurationChanged, arg =>
                    {
                        return true;
                    });
                }

                return _durationChangedCommand;
            }
        }

        /// <summary>
        /// Ignores its argument. It saves through SaveData(true) for JT programs and does nothing
        /// for any other program type.
        /// </summary>
        public void DurationChanged(object obj)
        {
            if (ProgramType.IsJtProgram())
            {
                SaveData(true);
            }
        }

        /// <summary>
        /// A null argument is ignored and the previously stored play list is kept.
        /// </summary>
        public void UpdatePlayListModel(PlayListData playListData)
        {
            if (playListData != null)
            {
                playListModel = playListData;
                UpdateJtProgramProtocol();
            }
        }

        /// <summary>
        /// Builds a JtProgram sized from the play list, with width and height truncated by the int
        /// cast (1920.7 becomes 1920). If the conversion does not return Success, the previous
        /// _jtProgram and protocol stay as they were. _jtProgram is assigned before
        /// JtProgramProtocol because that setter calls GetJtProtocolModels, which reads _jtProgram.
        /// </summary>
        public void UpdateJtProgramProtocol()
        {
            if (ProgramType.IsJtProgram() && playListModel!=null)
            {
                JtProgram jtProgram = new JtProgram((int)playListModel.Width, (int)playListModel.Height);
                if (jtProgram.ToTrafficModel(playListModel) == JtTranslatorCode.Success)
                {
                    _jtProgram = jtProgram;
                    JtProgramProtocol = jtProgram.ToTrafficProtocol();
                }

            }
        }

        /// <summary>
        /// Line break used inside a widget's protocol text: image widgets are split on it, and
        /// other widgets have it stripped so each yields a single line.
        /// </summary>
        private const string Jt_Protocol_Separator = "\r\n";
        private JtProgram _jtProgram;
        private const int MaxRetry = 100;
        private DispatcherTimer _timer;
        private int _allCount;
        private int _onlineLoggedCount;
        private int _onlineNotLoggedCount;

        private PlayListData playListModel;
        private MediumDragHandler _mediumDragHandler;
        private MediumDropHandler mediumDropHandler;
        private bool _isSuperWideProgram;
        private bool _importing;
        private ProgramImportFromDeviceTask _importTask;
        private WidgetContainerData containerSelected;
        private SceneData _selectedSceneListItem;
        private WidContainerSettingControlViewModel _widContainerSettingControlViewModel;
        private WidgetData _selectedWidget;
        private bool _isUserCustomerLayout;
        private bool _isShowNoWid;
        private WindowCM.UserControl _currentControl;
        private bool _mediumImportVisibility;
        private bool _noFindMediumVisibility;
        private bool _canvasPanelVisibility;
        private bool _mediumHeaderVisibility;

        private ICommand tabSelectionChangedCommand;
        private ICommand publishCommand;
        private ICommand batchPublishCommand;
        private volatile bool IsUpdating;
        private volatile bool IsDruging;
        private DateTime _datePickerTime;
        private ICommand _CancelCommand;
        private ICommand _againImportCommand;
        private ICommand _deleteCommand;
        private ICommand _publishingTaskCenterClickCommand;
        private ICommand _publisherrorTaskCenterClickCommand;
        private ICommand _toolbarCommand;
        private ICommand _programPreviewCommand;
        private bool _isJT;
        private ICommand _partialUpdateCommand;
        private bool _isShowResolutionTip;

        public ObservableCollection<JtProtocolModel> JtProtocolModels
        {
            get
            {
                return _jtProtocolModels;
            }

            set
            {
                SetProperty(ref _jtProtocolModels, value);
            }
        }

        /// <summary>
        /// Rebuilds the numbered lines that mirror the protocol: "[all]", "items=&lt;page
        /// count&gt;", then for each page with widgets a "[itemK]" header, a "param=" line with the
        /// page duration, and that page's widget lines, ending with "info=W,H". It returns early
        /// and keeps the old list when the protocol is blank or no JtProgram exists.
        /// </summary>
        private void GetJtProtocolModels()
        {
            if (string.IsNullOrWhiteSpace(JtProgramProtocol) || _jtProgram == null)
            {
                return;
            }

            // selectedUid stays null when no widget is selected. It is used to mark the lines that
            // belong to the selected widget so the view can highlight them.
            Guid? selectedUid = null;
            if (SelectedWidgetItem != null) selectedUid = SelectedWidgetItem?.Uuid;

            List<JtProtocolModel> jtProtocols = new List<JtProtocolModel>();
            jtProtocols.Add(new JtProtocolModel() { Index = 1, Context = "[all]" });
            // Counts every page, including pages without widgets, which produce no "[item]"
            // section.
            jtProtocols.Add(new JtProtocolModel() { Index = 2, Context = $"items={_jtProgram.Pages.Count}" });

            int index = 3;
            int itemCount = 1;

            // itemCount advances for every page, even pages without widgets, so section names
            // follow page position: three pages with 2, 0 and 3 widgets give "[item1]" and
            // "[item3]".
            foreach (var page in _jtProgram.Pages)
            {
                if (page.Widgets.Count > 0)
                {
                    jtProtocols.Add(new JtProtocolModel() { Index = index++, Context = $"[item{itemCount}]" });
                    jtProtocols.Add(new JtProtocolModel() { Index = index++, Context = $"param={page.Duration},1,1,1,0,5,1" });
                    foreach (var widget in page.Widgets)
                    {
                        if (widget is JtImageWidget imageWidget)
                        {
                            // An image widget's protocol spans lines, and its first two lines
                            // become two separate numbered entries.
                            var protocols = imageWidget.ToTrafficProtocol().Split(Jt_Protocol_Separator);

                            jtProtocols.Add(new JtProtocolModel() { Index = index++, Context = $"{protocols[0]}", IsSelected = widget.Uuid == selectedUid });
                            jtProtocols.Add(new JtProtocolModel() { Index = index++, Context = $"{protocols[1]}", IsSelected = widget.Uuid == selectedUid });
                        }
                        else
                            jtProtocols.Add(new JtProtocolModel() { Index = index++, Context = $"{widget.ToTrafficProtocol().Replace(Jt_Protocol_Separator, "")}", IsSelected = widget.Uuid == selectedUid });
                    }
                }
                itemCount++;
            }

            // Uses index without incrementing, because this is the last line and no later entry
            // needs the next number.
            jtProtocols.Add(new JtProtocolModel() { Index = index, Context = $"info={_jtProgram.W},{_jtProgram.H}" });

            // Collects the lines into a fresh collection and assigns it once, so bindings see a
            // single collection replacement rather than one notification per line.
            ObservableCollection<JtProtocolModel> models = new ObservableCollection<JtProtocolModel>();
            foreach (var model in jtProtocols)
            {
                models.Add(model);
            }
            JtProtocolModels = models;
            JtProtocolText = JtProgramProtocol;
        }

        /// <summary>
        /// Has an effect only when the current play list is a JtPlayListData; for any other play
        /// list the id is dropped.
        /// </summary>
        public void UpdateSelectedJtProgramId(int id)
        {
            if (playListModel is JtPlayListData jtProgram)
            {
                jtProgram.JTProgramId = id;
            }
        }


        /// <summary>
        /// Returns a new command on every read. It copies JtProgramProtocol to the clipboard and
        /// reports success or failure.
        /// </summary>
        public ICommand ProtocolExportCommand
        {
            get 
            {
                return new DelegateCommand<object>((res) =>
                {
                    // The command parameter must be the TwoImageToggleButton that triggered it;
                    // any other parameter makes the command do nothing.
                    if (!(res is TwoImageToggleButton importButton)) return;

                    // Runs the copy on a dedicated thread so the retry sleeps do not freeze the
                    // UI, and disables the button while the copy is in progress.
                    Thread thread = new Thread(() =>
                    {
                        // The button belongs to the UI thread, so it is changed through the
                        // dispatcher rather than directly from this worker thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            importButton.IsEnabled = false;
                            return;
                        });

                        bool isCopySuccess = false;

                        //复制文本
                        for (int i = 0; i < 10; i++)
                        {
                            // Clipboard.SetText throws when the clipboard cannot be opened, for
                            // example while another process holds it. Each failure is logged,
                            // followed by a 50 ms pause, for up to 10 tries, about half a second
                            // in the worst case. A null protocol also throws on every try, so all
                            // tries run and the failure message is shown.
                            try
                            {
                                Clipboard.SetText(JtProgramProtocol);
                                isCopySuccess = true;
                            }
                            catch (Exception exp)
                            {
                                NLogHelper.LogError(LogModuleType.UI, "复制失败:" + JtProgramProtocol + ";\n", exp);
                                Thread.Sleep(50);
                                continue;
                            }

                            break;
                        }

                        // Re-enables the button before showing the result, so it comes back
                        // whether or not the copy succeeded.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            importButton.IsEnabled = true;

                            if (!isCopySuccess)
                            {
                                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_CopyClipboard_Fail"), ResultType.Error);
                                return;
                            }

                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_CopyClipboard"), ResultType.Success);

                            return;
                        });
                        return;
                    });
                    // The clipboard API needs a single-threaded apartment, so the thread is set to
                    // STA before it starts.
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                },arg =>
                {
                    return true;
                });
            }
        }

        /// <summary>
        /// Reads the localized publish-success template from the resource dictionary; each call
        /// reads it fresh, so the current language is used.
        /// </summary>
        private string GetLocalizedCountdownString()
        {
            return ResourceDictionaryManager.GetResource(
                "TaskCenter_PublishSuccess_Static");
        }

        #region 边框
        /// <summary>
        /// The reference is readonly, so the list object itself is fixed while its contents can
        /// still change.
        /// </summary>
        private readonly List<LayoutBorderModel> DefautLayoutBorders = new List<LayoutBorderModel>();
        /// <summary>
        /// Initial and maximum count of 1, so at most one caller holds the lock at a time.
        /// </summary>
        private readonly SemaphoreSlim _loadParamsLock = new SemaphoreSlim(1, 1);

        private ObservableCollection<LayoutBorderModel> customLayoutBorders;

        private DateTime _lastInvokeTime = DateTime.MinValue;
        /// <summary>
        /// Debouncer with a zero delay. It carries the play list, an index and two callbacks
        /// together as a single tuple.
        /// </summary>
        private readonly ActionDebouncer<(PlayListData data, int index, Action action, Action sceneDataQtChanged)> _loadParamsDebouncer = new ActionDebouncer<(PlayListData, int, Action, Action)>(TimeSpan.Zero);
        private Action _sceneDataChanged;
        private Action _sceneDataQtChanged;
        private int _selectSceneIndex = 0;
        private int _selectedTabIndex = 0;
        private int _selectedPropertySettingIndex = 0;
        /// <summary>
        /// Default border options: scroll speed 2, width 1, two colors and clockwise direction.
        /// </summary>
        private double _borderScrollSpeed = 2;
        private double _borderWidth = 1;
        private string _firstBColor = "#FF0000";
        private string _secondBColor = "#00FF00";
        private bool _isClockWise = true;
        private ObservableCollection<MemberValue> _borderTypes;
        private MemberValue _borderTypeSelected;
        private ObservableCollection<MemberValue> _borderStyles;
        private MemberValue _borderStylesSelected;
        private ObservableCollection<MemberValue> _patternStyles;
        private MemberValue _patternStylesSelected;
        /// <summary>
        /// Separate flag for the opposite direction; it starts false while _isClockWise starts
        /// true.
        /// </summary>
        private bool _isAntiClockWise;
        private bool _isHasBorder;
        private bool _isHasBorderColor;
        #endregion


        #region 场景列表
        private bool _mediumVisibility = true;
        private bool _layoutHeaderVisibility = true;
        #endregion

        /// <summary>
        /// Calls only the base constructor. Nothing is subscribed or created here, so drop
        /// handlers, border lists and the settings view model stay null.
        /// </summary>
        public PlayListEditViewModel() : base(true)
        {
        }

        /// <summary>
        /// Subscribes to events, binds commands and builds the default and custom border lists
        /// before attaching the caller's callbacks.
        /// </summary>
        public PlayListEditViewModel(Action<LayoutBorderModel, bool> action, Action initQt) : base(true)
        {
            SubscribeEvent();
            BindingCommand();
            InitDefalutLayoutBorder();
            InitCustomLayoutBorder();

            // Removing the delegate before adding it stops the same callback from being attached
            // twice if it was already registered.
            AddLayoutBorderAction -= action;
            AddLayoutBorderAction += action;
            InitQtAction -= initQt;
            InitQtAction += initQt;

            this.MediumDropHandler = new MediumDropHandler();
            MediumDragHandler = new MediumDragHandler();

            BkMusicDropHandler = new DropHandler<AudioDetail>();
            BkMusicDropHandler.DataChanged += DeviceDropHandler_DataChanged;
            WidgetDropHandler = new DropHandler<WidgetData>();
            WidgetDropHandler.DataChanged += DeviceDropHandler_DataChanged;

            BorderTypes = MemberValue.GetBorderType();
            BorderStyles = MemberValue.GetColorBorderStyles();
            PatternStyles = MemberValue.PatternBorderStyles;

            // Subscribes to a static event, so the event keeps a reference to this instance for as
            // long as the subscription lasts.
            CommonAppConfig.AppLanguageChanged += LangChanged;

            WidContainerSettingControlViewModel = new WidContainerSettingControlViewModel();

            // Every handler is registered with DataBind dispatcher priority. These topics carry
            // publish-button state, device counts, device program reads, task status and progress,
            // retries, media adds and real-time checks.
            MessageCenter.Instance.Subscribe("Program_PublishBtnIsEnableMessage", OnPublishBtnIsEnableAction, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("Program_BatchPublishBtnIsEnableMessage", OnBatchPublishBtnIsEnableAction, false, DispatcherPriority.DataBind);
            // Registers the delete callback on the shared ProgramCheckManager instance.
            ProgramCheckManager.GetInstance().SetProgramCheckAction(OnProgramCheckDeleteAction);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_AllCount", OnAllCountAction, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_OnlineLoggedCount", OnOnlineLoggedCountAction, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_OnlineNotLoggedCount", OnOnlineNotLoggedCountAction, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_OfflineCount", OnOfflineAction, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("DeviceReadProgram", OnDeviceReadProgram, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("TaskCenter_TaskStatusChanged", OnTaskCenter_TaskStatusChanged, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("TaskCenter_TaskGroupProgressChanged", OnTaskCenter_TaskGroupProgressChanged, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("TaskCenterRetryMessage", OnTaskCenter_RetryMessageChanged, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("AddMediaToScreenMessage", OnAddMediaToScreenAction, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("ProgramRealTimeCheckMessage", OnProgramRealTimeCheckAction, false, DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Refreshes the localized text of the border option lists, then re-announces each
        /// selection. Setting the property to null and then restoring the backing field directly,
        /// followed by RaisePropertyChanged, makes bound selectors re-read the same item under its
        /// new text. Exceptions are logged rather than rethrown, so a failure here does not reach
        /// the code that raised the language event.
        /// </summary>
        private void LangChanged(object sender, LanguageType e)
        {
            try
            {
                NLogHelper.LogDebug($"Init LangChanged {e}");

                MemberValue.UpdateMember(BorderTypes.ToList());
                MemberValue borderType = BorderTypeSelected;
                BorderTypeSelected = null;
                _borderTypeSelected = borderType;
                RaisePropertyChanged(nameof(BorderTypeSelected));

                MemberValue.UpdateColorBorderStyles(BorderStyles.ToList());
                MemberValue borderStyle = BorderStylesSelected;
                BorderStylesSelected = null;
                _borderStylesSelected = borderStyle;
                RaisePropertyChanged(nameof(BorderStylesSelected));

                // Raised because PublishRunningText looks up its template on every read, so this
                // picks up the new language.
                RaisePropertyChanged(nameof(PublishRunningText));
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("多语言异常", ex);
            }
        }
    }

}
