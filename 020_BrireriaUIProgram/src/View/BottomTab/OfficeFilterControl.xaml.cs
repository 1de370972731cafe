/*
 * Code-behind for a filter bar with sort and type menus, a search box, and clear and import
 * commands, all exposed as dependency properties so a parent view can bind them. FilterText,
 * FilterType and SortModel bind two-way by default, so a value the control writes is pushed back
 * to the bound source. Typed text reaches FilterText through the text box's change and key events.
 * Each menu item toggles its own submenu on click. On windows at most 1600 wide, clicking the
 * image button swaps the search box in for mainStack, and the box is swapped back when it loses
 * focus while empty.
 */
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.ViewModel.BottomTab;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Brireria.UI.Program.View.BottomTab
{
    public partial class OfficeFilterControl : UserControl
    {
        /// <summary>
        /// Two-way by default, so the text that OnSearchTextChanged copies in flows back to the
        /// bound source; starts as an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty FilterTextProperty =
            DependencyProperty.Register(
                nameof(FilterText),
                typeof(string),
                typeof(OfficeFilterControl),
                new FrameworkPropertyMetadata(
                    "",
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                ));

        /// <summary>
        /// Starts at OfficeFilterType.All and is two-way by default, like FilterText.
        /// </summary>
        public static readonly DependencyProperty FilterTypeProperty =
            DependencyProperty.Register(
                nameof(FilterType),
                typeof(OfficeFilterType),
                typeof(OfficeFilterControl),
                new FrameworkPropertyMetadata(
                    OfficeFilterType.All,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                ));

        /// <summary>
        /// Default sort is "Time" ascending. The metadata default is one SortModel object, shared
        /// by every control that does not set its own value.
        /// </summary>
        public static readonly DependencyProperty SortModelProperty =
            DependencyProperty.Register(
                nameof(SortModel),
                typeof(SortModel),
                typeof(OfficeFilterControl),
                new FrameworkPropertyMetadata(
                    new SortModel("Time", SortType.Asc),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                ));

        public OfficeFilterControl()
        {
            InitializeComponent();
        }

          public string FilterText
        {
            get => (string)GetValue(FilterTextProperty);
            set => SetValue(FilterTextProperty, value);
        }

        public OfficeFilterType FilterType
        {
            get => (OfficeFilterType)GetValue(FilterTypeProperty);
            set => SetValue(FilterTypeProperty, value);
        }

        public SortModel SortModel
        {
            get => (SortModel)GetValue(SortModelProperty);
            set => SetValue(SortModelProperty, value);
        }


        private ICommand? _menuItemClickCommand;
        /// <summary>
        /// Created on first read and then cached, so every binding to this property gets the same
        /// DelegateCommand instance.
        /// </summary>
        public ICommand MenuItemClickCommand
        {
            get
            {
                if (_menuItemClickCommand == null)
                {
                    _menuItemClickCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnMenuItemClickCommand);
                }

                return _menuItemClickCommand;
            }
        }

        public static readonly DependencyProperty ClearCommandProperty =
                DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(OfficeFilterControl),
                new FrameworkPropertyMetadata(null, null));
        /// <summary>
        /// 删除事件
        /// </summary>
        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }

        /// <summary>
        /// Registered under the name "ImportCommand", which is the name XAML and bindings use; the
        /// field's own name does not affect that.
        /// </summary>
        public static readonly DependencyProperty ImportClickCommandProperty =
               DependencyProperty.Register("ImportCommand", typeof(ICommand), typeof(OfficeFilterControl),
               new FrameworkPropertyMetadata(null, null));
        /// <summary>
        /// 导入
        /// </summary>
        public ICommand? ImportCommand
        {
            get { return GetValue(ImportClickCommandProperty) as ICommand; }
            set { SetValue(ImportClickCommandProperty, value); }
        }

        void OnMenuItemClickCommand(object obj)
        {
        }

        void OnClearCommand(object obj)
        {
        }

        #region 排序

        /// <summary>
        /// Trace: with the submenu closed and unchecked, a click opens it and leaves it checked.
        /// With it open, a click closes it, and the final assignment forces IsChecked to false, so
        /// a closed submenu always ends unchecked even if the two flags had drifted apart.
        /// </summary>
        private void MenuItemSort_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (menusort != null)
            {
                menusort.IsChecked = !menusort.IsChecked;
                menusort.IsSubmenuOpen = !menusort.IsSubmenuOpen;
                if (!menusort.IsSubmenuOpen)
                {
                    menusort.IsChecked = false;
                }
            }
        }
        #endregion
        #region 类型筛选

        /// <summary>
        /// Same toggle as MenuItemSort_Click, applied to menutype.
        /// </summary>
        private void MenuItemType_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (menutype != null)
            {
                menutype.IsChecked = !menutype.IsChecked;
                menutype.IsSubmenuOpen = !menutype.IsSubmenuOpen;
                if (!menutype.IsSubmenuOpen)
                {
                    menutype.IsChecked = false;
                }
            }
        }

        #endregion
        #region 搜索
        /// <summary>
        /// Both this handler and SearchTextBox_KeyDown push the box's full text into FilterText, so
        /// the same value may be set repeatedly. Setting an unchanged dependency property value
        /// raises no change notification.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            OnSearchTextChanged();
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            OnSearchTextChanged();
        }

        private void OnSearchTextChanged()
        {
            var text = SearchText.Text;
            FilterText = text;
        }

        #endregion
        /// <summary>
        /// Acts only when the main window's actual width is at most 1600. It hides mainStack, then
        /// shows and focuses SearchText; on wider windows the click changes nothing here.
        /// </summary>
        private void ImageButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Application.Current.MainWindow.ActualWidth <= 1600)
            {
                if (mainStack != null)
                {
                    mainStack.Visibility = Visibility.Collapsed;
                }
                if (SearchText != null)
                {
                    SearchText.Visibility = Visibility.Visible;
                    SearchText.Focus(); // 确保 TextBox 获取焦点
                }
            }
        }

        /// <summary>
        /// Reverses ImageButton_Click only while the window is still at most 1600 wide and the box
        /// holds nothing but whitespace. For example, "  " counts as empty and restores mainStack,
        /// while any real filter text keeps the box shown.
        /// </summary>
        private void SearchText_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Application.Current.MainWindow.ActualWidth <= 1600 && SearchText != null && string.IsNullOrWhiteSpace(SearchText.Text))
            {
                if (mainStack != null)
                {
                    mainStack.Visibility = Visibility.Visible;
                }
                SearchText.Visibility = Visibility.Collapsed;
            }
        }
    }
}
