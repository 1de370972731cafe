/*
 * Backs a WPF notice dialog that has a title, a message, an icon, two buttons and an optional
 * retry area. Callers choose a DialogType through SetDialogType or ImageFlag. A PropertyChanged
 * handler then runs LoadFlag, which looks up the icon, the right-button brush and the title for
 * that type in resource dictionaries, and OnLoaded runs LoadFlag again when the view loads. The
 * button commands take the dialog's Window as their parameter, close it and then call
 * ConfirmCallback or CancelCallback. HasCloseAction is shared between those commands and
 * OnClosing, so a close made by a button is not reported a second time as a cancel.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Enum;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Device.ViewModel
{
    public class DialogBoxViewModel : ViewModelBase
    {
        /// <summary>
        /// 提示类型
        /// </summary>
        private DialogType _imageFlage;
        /// <summary>
        /// 提示图片
        /// </summary>
        private ImageSource _imagSource;
        /// <summary>
        /// 提示内容
        /// </summary>
        private string _content;
        /// <summary>
        /// 提示文字
        /// </summary>
        private string _contentTip;
        /// <summary>
        /// 提示框标题
        /// </summary>
        private string _title;
        /// <summary>
        /// 左边按建文字
        /// </summary>
        private string _leftButtonText;
        /// <summary>
        /// 右边按键文字
        /// </summary>
        private string _rightButtomText;
        /// <summary>
        /// 左边按键是否显示
        /// </summary>
        private Visibility _leftButtonIsVisial;
        /// <summary>
        /// 右边按键是否显示
        /// </summary>
        private Visibility _rightButtonIsVisial;

        /// <summary>
        /// Backing fields for IsCheckMuti and IsShowMuti; this class only stores them for binding
        /// and never reads them.
        /// </summary>
        private bool _isCheckMuti;
        private bool _isShowMuti;

        /// <summary>
        /// Starts Collapsed, and nothing in this class changes it, so a caller must set it to show
        /// the tips area.
        /// </summary>
        private Visibility _tipsVisibility = Visibility.Collapsed;
        public Visibility TipsVisibility
        {
            get => _tipsVisibility;
            set => SetProperty(ref _tipsVisibility, value);
        }


        /// <summary>
        /// The defaults give a Notice title and Cancel/Confirm texts before any type is chosen.
        /// Every command's can-execute returns true, so the commands themselves never disable a
        /// button.
        /// </summary>
        public DialogBoxViewModel()
        {
            Title = ResourceDictionaryManager.GetResource("DialogTitle_Notice");
            LeftButtonText = ResourceDictionaryManager.GetResource("DialogTitle_Cancel");
            RightButtomText = ResourceDictionaryManager.GetResource("DialogTitle_Confirm");
            LeftButtonIsVisible = Visibility.Visible;

            //右边按键点击事件
            RightButtonCommand = new DelegateCommand<object>(OnRightButton, arg => true);
            //取消按键点击
            CloseCommand = new DelegateCommand<object>(OnCloseCommand, arg => true);
            //加载
            Loaded = new DelegateCommand<object>(OnLoaded, arg => true);
            //界面关闭
            Closing = new DelegateCommand<object>(OnClosing, arg => true);
            // Starts false, and this class only ever sets it to true, so once an instance has
            // closed its dialog it stays marked as closed.
            this.HasCloseAction = false;
            // Subscribed after the initial assignments; from here on, every ImageFlag change
            // reloads the type styling.
            this.PropertyChanged += ModelPropertyChanged;
        }

        /// <summary>
        /// 设置提示类型
        /// </summary>
        /// <param name="type"></param>
        /// <param name="content"></param>
        public void SetDialogType(DialogType type, string content = "")
        {
            // ImageFlag is set before Content, and its change notification runs LoadFlag, which
            // changes the title, icon and buttons but not Content. When content is left out,
            // Content becomes the empty string.
            ImageFlag = type;
            Content = content;
        }

        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //根据类型来加载图片
            if (e.PropertyName == "ImageFlag")
            {
                LoadFlag(ImageFlag);
            }
        }

        /// <summary>
        /// 提示类型
        /// </summary>
        public DialogType ImageFlag
        {
            get { return _imageFlage; }
            set { SetProperty(ref _imageFlage, value); }
        }

        /// <summary>
        /// 提示图片
        /// </summary>
        public ImageSource ImagSource
        {
            get { return _imagSource; }
            set { SetProperty(ref _imagSource, value); }
        }

        /// <summary>
        /// 提示内容
        /// </summary>
        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        /// <summary>
        /// 提示文字
        /// </summary>
        public string ContentTip
        {
            get { return _contentTip; }
            set { SetProperty(ref _contentTip, value); }
        }

        /// <summary>
        /// 提示框标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// 左边按建文字
        /// </summary>
        public string LeftButtonText
        {
            get { return _leftButtonText; }
            set { SetProperty(ref _leftButtonText, value); }
        }

        /// <summary>
        /// 左边按键是否显示
        /// </summary>
        public Visibility LeftButtonIsVisible
        {
            get { return _leftButtonIsVisial; }
            set { SetProperty(ref _leftButtonIsVisial, value); }
        }

        /// <summary>
        /// 右边按键文字
        /// </summary>
        public string RightButtomText
        {
            get { return _rightButtomText; }
            set { SetProperty(ref _rightButtomText, value); }
        }

        /// <summary>
        /// 右边按键是否显示
        /// </summary>
        public Visibility RightButtonIsVisible
        {
            get { return _rightButtonIsVisial; }
            set { SetProperty(ref _rightButtonIsVisial, value); }
        }

        private SolidColorBrush _rightButtonColor;

        public SolidColorBrush RightButtonColor
        {
            get { return _rightButtonColor; }
            set { SetProperty(ref _rightButtonColor, value); }
        }


        #region Loading
        /// <summary>
        /// Retry-area defaults: the label comes from the TaskCenter_Retry resource, and the idle
        /// and busy icons both start from the same drawing resource.
        /// </summary>
        private string _loadContentText = ResourceDictionaryManager.GetResource("TaskCenter_Retry");
        private ImageSource _loadSource = ResourceDictionaryManager.GetResourceObj<ImageSource>("Toolkit.RedoThemeBgDrawingImage");
        private ImageSource _loadingSource = ResourceDictionaryManager.GetResourceObj<ImageSource>("Toolkit.RedoThemeBgDrawingImage");
        private Visibility _loadButtonIsVisible = Visibility.Collapsed;
        private bool _isLoading;

        /// <summary>
        /// 加载框-文字
        /// </summary>
        public string LoadContentText
        {
            get => _loadContentText;
            set => SetProperty(ref _loadContentText, value);
        }

        /// <summary>
        /// 重试方法
        /// </summary>
        public Func<Task<bool>> LoadFunc { get; set; }

        /// <summary>
        /// 重试逻辑
        /// </summary>
        public ICommand LoadCommand
        {
            // The getter builds a new DelegateCommand on every read, so each binding that reads it
            // receives a different command object.
            get
            {
                return new DelegateCommand<object>(async res =>
                {
                    // If the parameter is anything other than a Window, the command does nothing
                    // and IsLoading is left unchanged.
                    if (res is Window window)
                    {
                        IsLoading = true;

                        // With no LoadFunc, loadTask is null, so the window stays open and
                        // IsLoading simply goes true and then back to false.
                        var loadTask = LoadFunc?.Invoke();
                        // Only a task result of true closes the window; a result of false keeps it
                        // open for another retry.
                        if (loadTask != null && await loadTask)
                        {
                            window.Close();
                        }

                        // Reset after the close as well, so the flag ends false whether the retry
                        // returned true or false.
                        IsLoading = false;
                    }
                }, arg => true);
            }
        }

        /// <summary>
        /// 是否真在加载
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// 加载前图标
        /// </summary>
        public ImageSource LoadSource
        {
            get => _loadSource;
            set => SetProperty(ref _loadSource, value);
        }

        /// <summary>
        /// 加载中图标
        /// </summary>
        public ImageSource LoadingSource
        {
            get => _loadingSource;
            set => SetProperty(ref _loadingSource, value);
        }

        /// <summary>
        /// 重试按钮是否显示
        /// </summary>
        public Visibility LoadButtonIsVisible
        {
            get => _loadButtonIsVisible;
            set => SetProperty(ref _loadButtonIsVisible, value);
        }
        #endregion

        public bool IsCheckMuti
        {
            get => _isCheckMuti;
            set => SetProperty(ref _isCheckMuti, value);
        }

        public bool IsShowMuti
        {
            get => _isShowMuti;
            set => SetProperty(ref _isShowMuti, value);
        }

        /// <summary>
        /// 右边按键点击事件
        /// </summary>
        public Action ConfirmCallback { get; set; }

        /// <summary>
        /// 右边按建点击事件
        /// </summary>
        public ICommand RightButtonCommand { get; set; }

        /// <summary>
        /// 右边按键点击事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnRightButton(object obj)
        {
            // A null or non-Window parameter makes the click do nothing, and neither
            // ConfirmCallback nor HasCloseAction changes.
            var window = obj as Window;
            if (window != null)
            {
                // OnClosing calls CancelCallback only while this flag is false, so setting it
                // before Close keeps a confirm from also being reported as a cancel.
                HasCloseAction = true;
                window.Close();
                // The callback runs after Close has been called on the window.
                ConfirmCallback?.Invoke();
            }
        }

        /// <summary>
        /// 是否点击了Close条件
        /// </summary>
        public bool HasCloseAction { get; set; }

        /// <summary>
        /// 取消回调
        /// </summary>
        public Action CancelCallback { get; set; }

        /// <summary>
        /// 取消按键点击
        /// </summary>
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// 取消按建点击
        /// </summary>
        /// <param name="obj"></param>
        public void OnCloseCommand(object obj)
        {
            var window = obj as Window;
            if (window != null)
            {
                // Set before Close for the same reason as in OnRightButton, so CancelCallback runs
                // here once and not again from OnClosing.
                HasCloseAction = true;
                window.Close();
                CancelCallback?.Invoke();
            }
        }

        /// <summary>
        /// 界面加载完毕
        /// </summary>
        public ICommand Loaded { get; set; }

        /// <summary>
        /// 界面加载完毕
        /// </summary>
        /// <param name="obj"></param>
        public void OnLoaded(object obj)
        {
            // Reapplies the type styling when the view loads, replacing Title, ImagSource and
            // RightButtonColor with the values that LoadFlag derives from ImageFlag, so a title
            // set earlier does not survive loading.
            LoadFlag(ImageFlag);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public ICommand Closing { get; set; }

        /// <summary>
        /// 关闭窗口方法
        /// </summary>
        /// <param name="obj"></param>
        public void OnClosing(object obj)
        {
            // Handles closes that the two buttons did not make. CancelCallback runs once, and
            // HasCloseAction is set first so that a later pass through here does not run it again.
            // If a button has already set the flag, no callback runs here.
            Window window = obj as Window;
            if (window != null)
            {
                window.Close();
                if (!HasCloseAction && CancelCallback != null)
                {
                    HasCloseAction = true;
                    CancelCallback();
                }
            }
        }

        /// <summary>
        /// 根据类型显示对应的图片
        /// </summary>
        /// <param name="f"></param>
        private void LoadFlag(DialogType f)
        {
            // Each entry holds the icon resource key, the right-button brush key, the title
            // resource key and the left-button visibility, and the table is rebuilt on every call.
            // For example, Warning loads AlterDialogWaringDrawingImage, the DialogNoticeTipColor
            // brush and the DialogTitle_Warning text.
            var dict = new Dictionary<DialogType, (string Icon, string ButColor, string Title, Visibility LeftVisible)>()
            {
                [DialogType.Notice] = ("AlterDialogNoticeDrawingImage", "DialogNoticeTipColor", "DialogTitle_Notice", Visibility.Visible),
                [DialogType.Warning] = ("AlterDialogWaringDrawingImage", "DialogNoticeTipColor", "DialogTitle_Warning", Visibility.Visible),
                [DialogType.Error] = ("AlertDialogErrDrawingImage", "DialogErrorTipColor", "DialogTitle_Error", Visibility.Hidden),
                [DialogType.CancelError] = ("AlertDialogErrDrawingImage", "DialogErrorTipColor", "DialogTitle_Error", Visibility.Visible),
            };

            if (dict.TryGetValue(f, out var config))
            {
                ImagSource = ResourceDictionaryManager.GetResourceObj<ImageSource>(config.Icon);
                RightButtonColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>(config.ButColor);
                Title = ResourceDictionaryManager.GetResource(config.Title);
                LeftButtonIsVisible = config.LeftVisible;
                // Blank button texts are filled in here, after the table values have been applied.
                SetDefaultButtonProperties();
            }
            else
            {
                // Any type that is not in the table clears the icon, brush and title and hides the
                // left button, leaving the button texts as they were.
                ImagSource = null;
                RightButtonColor = null;
                Title = string.Empty;
                LeftButtonIsVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 设置默认按钮属性
        /// </summary>
        private void SetDefaultButtonProperties()
        {
            // Only blank or whitespace texts are replaced, so custom texts survive a type change:
            // a LeftButtonText of "  " becomes the DialogTitle_Cancel resource text, while "Later"
            // stays as it is.
            if (string.IsNullOrWhiteSpace(LeftButtonText))
            {
                LeftButtonText = ResourceDictionaryManager.GetResource("DialogTitle_Cancel");
            }
            if (string.IsNullOrWhiteSpace(RightButtomText))
            {
                RightButtomText = ResourceDictionaryManager.GetResource("DialogTitle_Confirm");
            }
            LeftButtonIsVisible = Visibility.Visible;
        }
    }
}
