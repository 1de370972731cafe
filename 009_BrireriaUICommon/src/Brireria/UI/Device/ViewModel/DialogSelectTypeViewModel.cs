/*
 * Shows a choice dialog: a message plus a list of DialogSelectedItem rows, where the checked row
 * is passed to the confirm callback. SetSeeting is the usual entry point; it applies the type, the
 * content and the rows, checks the first row and stores both callbacks. Setting ImageFlag triggers
 * LoadFlag through PropertyChanged to set the icon, title and button styling, and OnLoaded applies
 * it again. The save, close and window-closing commands share HasCloseAction, so a close made by a
 * button is not also reported as a cancel.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Device.ViewModel
{
    /// <summary>
    /// Dialog for choosing one item from a list. It has the same notice, warning and error styling
    /// as DialogBoxViewModel but inherits the device-selection base, loading at once.
    /// </summary>
    public class DialogSelectTypeViewModel : UiDeviceSelectedViewModel
    {
        private ObservableCollection<DialogSelectedItem> _dialogSelectedItems;

        /// <summary>
        /// Defaults and command wiring come before the PropertyChanged subscription. All four
        /// commands can always execute, and each expects the view's Window as its parameter.
        /// </summary>
        public DialogSelectTypeViewModel() : base(needLoad: true)
        {
            Title = ResourceDictionaryManager.GetResource("DialogTitle_Notice");
            LeftButtonText = ResourceDictionaryManager.GetResource("DialogTitle_Cancel");
            RightButtomText = ResourceDictionaryManager.GetResource("DialogTitle_Confirm");
            LeftButtonIsVisible = Visibility.Visible;
            //右边按键点击事件
            SaveCommand = new DelegateCommand<object>(OnSaveCommand, arg => true);
            //取消按键点击
            CloseCommand = new DelegateCommand<object>(OnCloseCommand, arg => true);
            //加载
            Loaded = new DelegateCommand<object>(OnLoaded, arg => true);
            //界面关闭
            Closing = new DelegateCommand<object>(OnClosing, arg => true);
            this.HasCloseAction = false;
            this.PropertyChanged += ModelPropertyChanged;
        }

        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //根据类型来加载图片
            if (e.PropertyName == "ImageFlag")
            {
                LoadFlag(ImageFlag);
            }
        }
        public ObservableCollection<DialogSelectedItem> DialogSelectedItems
        {
            get { return _dialogSelectedItems; }
            set { SetProperty(ref _dialogSelectedItems, value); }
        }

        /// <summary>
        /// One selectable row. It raises change notifications for Index, IsChecked and Content so
        /// that a bound view updates; Index is never assigned in this file.
        /// </summary>
        public class DialogSelectedItem : ViewModelBase
        {

            private int _index;
            public int Index
            {
                get => _index;
                set => SetProperty(ref _index, value);
            }
            private bool _isChecked;
            public bool IsChecked
            {
                get => _isChecked;
                set
                {
                    SetProperty(ref _isChecked, value);
                }
            }
            private string _content;
            public string Content
            {
                get => _content;
                set => SetProperty(ref _content, value);
            }
        }

        private string groupName;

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
        /// 提示内容
        /// </summary>
        private string _urlContent;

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
        /// 设置提示类型
        /// </summary>
        /// <param name="type"></param>
        /// <param name="content"></param>
        public void SetDialogType(DialogType type, string content = "")
        {
            // Setting ImageFlag triggers LoadFlag, and Content is then replaced, with the empty
            // string when content is left out.
            ImageFlag = type;
            Content = content;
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

        public string UrlContent
        {
            get { return _urlContent; }
            set { SetProperty(ref _urlContent, value); }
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
        /// 右边按键文字
        /// </summary>
        public string RightButtomText
        {
            get { return _rightButtomText; }
            set { SetProperty(ref _rightButtomText, value); }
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
        /// 是否点击了Close条件
        /// </summary>
        public bool HasCloseAction { get; set; }

        public string GroupName
        {
            get { return groupName; }
            set { SetProperty(ref groupName, value); }
        }

        private SolidColorBrush _rightButtonColor;

        public SolidColorBrush RightButtonColor
        {
            get { return _rightButtonColor; }
            set { SetProperty(ref _rightButtonColor, value); }
        }

        /// <summary>
        /// 右边按建点击事件
        /// </summary>
        public Action<DialogSelectedItem> ConfirmCallback { get; set; }

        /// <summary>
        /// 取消回调
        /// </summary>
        public Action CancelCallback { get; set; }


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
            // Reapplies the styling on load, replacing the title, icon and right-button brush with
            // the values for ImageFlag.
            LoadFlag(ImageFlag);
        }

        /// <summary>
        /// 根据类型显示对应的图片
        /// </summary>
        /// <param name="f"></param>
        private void LoadFlag(DialogType f)
        {
            // Holds the icon key, brush key, title key and left-button visibility for each type,
            // and is rebuilt on every call.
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
                // Fills in blank button texts after the table values have been applied.
                SetDefaultButtonProperties();
            }
            else
            {
                // Types that are not in the table clear the icon, brush and title and hide the
                // left button.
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
            // Only blank texts are replaced, so texts a caller set before choosing the type are
            // kept.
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

        /// <summary>
        /// 右边按键点击事件
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// 右边按键点击事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnSaveCommand(object obj)
        {
            // The parameter must be a Window: any other non-null object makes the cast throw, and
            // null makes the click do nothing.
            if (obj != null)
            {
                // Set before Close so that OnClosing does not also treat the confirm as a cancel.
                HasCloseAction = true;
                ((Window)obj).Close();
                // Passes the first checked row in collection order, or null when no row is
                // checked; DialogSelectedItems itself must not be null here. For example, rows A,
                // B and C with B and C checked give B.
                ConfirmCallback?.Invoke(DialogSelectedItems.FirstOrDefault(x => x.IsChecked));
            }
        }
        /// <summary>
        /// 取消按键点击
        /// </summary>
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// 取消按键点击
        /// </summary>
        /// <param name="obj"></param>
        public void OnCloseCommand(object obj)
        {
            if (obj != null)
            {
                // Same order as the save path: set the flag, close the window, then call
                // CancelCallback.
                HasCloseAction = true;
                ((Window)obj).Close();
                CancelCallback?.Invoke();
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public ICommand Closing { get; set; }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="obj"></param>
        public void OnClosing(object obj)
        {
            // Closes made outside the buttons run CancelCallback once; after any button close the
            // flag is already true, so nothing runs here.
            if (obj != null)
            {
                ((Window)obj).Close();
                if (!HasCloseAction && CancelCallback != null)
                {
                    HasCloseAction = true;
                    CancelCallback();
                }
            }
        }

        public void SetSeeting(DialogType dialogType, string content, ObservableCollection<DialogSelectedItem> dialogSelectedItems, Action<DialogSelectedItem> confirmCallback, Action cancelCallback)
        {
            // Called without content, so SetDialogType first clears Content, and the next line
            // sets the real text.
            SetDialogType(dialogType);
            Content = content;
            DialogSelectedItems = dialogSelectedItems;
            // Only the first row is checked here. Rows already checked in the passed collection
            // stay checked, and the confirm callback still receives the earliest checked row.
            if (DialogSelectedItems != null && DialogSelectedItems.Count > 0)
            {
                DialogSelectedItems.First().IsChecked = true;
            }
            // Both callbacks replace any that were set earlier.
            CancelCallback = cancelCallback;
            ConfirmCallback = confirmCallback;
        }

        /// <summary>
        /// Tree selection changes from the base class are ignored; the choice comes from
        /// DialogSelectedItems.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {

        }
    }
}
