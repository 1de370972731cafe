/*
 * A filter bar panel for a media list that exposes import and clear commands for binding, toggles
 * type and sort menus, swaps its main content for a search box in narrow windows, and drives a
 * resolution popup. Loaded subscribes to the app theme change event and to the popup's IsOpen
 * changes, and Unloaded removes both. Each IsOpen change, and each theme change, sets the
 * IconButton image to the checked or unchecked resource. Closing the popup runs the view model's
 * MediumResolutionsCommand.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.UI.Common.Component.Menus;
using Brireria.UI.Program.ViewModel.BottomTab;

namespace Brireria.UI.Program.View.BottomTab
{
    /// <summary>
    /// MediaFilterControl.xaml 的交互逻辑
    /// </summary>
    public partial class MediaFilterControl : StackPanel
    {
        public MediaFilterControl()
        {
            InitializeComponent();
            // The theme event is reached through a type name and the IsOpen handler through
            // DependencyPropertyDescriptor, and both hold a reference to this control, so they are
            // detached when it leaves the tree.
            Unloaded += (s, e) =>
            {
                Config.CommonAppConfig.AppThemeTypeChanged -= OnAppThemeTypeChanged;
                if (mediunpopup != null)
                {
                    DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).RemoveValueChanged(mediunpopup, PopupIsOpenChanged);
                }
            };
        }

        /// <summary>
        /// A theme switch replaces resource images, so the icon is reloaded for the popup's current
        /// state.
        /// </summary>
        private void OnAppThemeTypeChanged(object sender, Config.AppThemeType e)
        {
            PopupIsOpenChanged(mediunpopup,null);
        }


        /// <summary>
        /// 导入命令
        /// </summary>
        public static readonly DependencyProperty ImportClickCommandProperty =
        DependencyProperty.Register("ImportCommand", typeof(ICommand), typeof(MediaFilterControl),
            new FrameworkPropertyMetadata(null, null));

        /// <summary>
        /// 清除命令
        /// </summary>
        public static readonly DependencyProperty ClearCommandProperty =
            DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(MediaFilterControl),
                new FrameworkPropertyMetadata(null, null));

        public ICommand ImportCommand
        {
            // The property is registered with type ICommand, so this cast only yields null when
            // nothing is set.
            get => GetValue(ImportClickCommandProperty) as ICommand;
            set => SetValue(ImportClickCommandProperty, value);
        }

        public ICommand ClearCommand
        {
            get => (ICommand)GetValue(ClearCommandProperty);
            set => SetValue(ClearCommandProperty, value);
        }

        /// <summary>
        /// 避免按钮被激活
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as MediaListControlViewModel;
            // The view model flag is set and the click is marked handled so it does not reach an
            // enclosing clickable element.
            dataContext.IsClickRes = true;
            e.Handled = true; // 阻止事件传播
        }

        /// <summary>
        /// 设置类型菜单项点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemType_Click(object sender, RoutedEventArgs e)
        {
            if (sender is TopMenuItem currMenuItem)
            {
                if (currMenuItem != null)
                {
                    // If the item starts closed and unchecked, one click leaves it checked and
                    // open. A second click closes it and clears the check, so the check shows only
                    // while the submenu is open.
                    currMenuItem.IsChecked = !currMenuItem.IsChecked;
                    currMenuItem.IsSubmenuOpen = !currMenuItem.IsSubmenuOpen;
                    if (!currMenuItem.IsSubmenuOpen)
                    {
                        currMenuItem.IsChecked = false;
                    }
                }

            }
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            // ActualWidth is in device-independent units. At 1600 or less, the main stack is
            // hidden and the search box shown in its place and focused.
            if (Application.Current.MainWindow.ActualWidth <= 1600) 
            {
                if (mainStack != null) 
                {
                    mainStack.Visibility = Visibility.Collapsed;
                }

                if (SearchTextBox != null) 
                {
                    SearchTextBox.Visibility = Visibility.Visible;
                    SearchTextBox.Focus();
                }
            }
        }

        /// <summary>
        /// 设置排序菜单项点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemSort_Click(object sender, RoutedEventArgs e)
        {
            if (sender is TopMenuItem currMenuItem)
            {
                if (currMenuItem != null)
                {
                    // This toggles the named menusort item directly, with the same open-and-check
                    // pairing as the type menu.
                    menusort.IsChecked = !menusort.IsChecked;
                    menusort.IsSubmenuOpen = !menusort.IsSubmenuOpen;
                    if (!menusort.IsSubmenuOpen)
                    {
                        menusort.IsChecked = false;
                    }
                }

            }
        }

        private void IconButton_OnChecked(object sender, RoutedEventArgs e)
        {

        }

        private void IconButton_Click(object sender, RoutedEventArgs e)
        {
            // The popup is resolved by its XAML name and toggled.
            var popup = FindName("mediunpopup") as Popup;
            if (popup != null)
            {
                popup.IsOpen = !popup.IsOpen;
                // Removing before adding keeps exactly one Closed handler, however many times the
                // button is clicked.
                popup.Closed -= TemplatePopupOnClosed;
                popup.Closed += TemplatePopupOnClosed;
            }
        }

        private void TemplatePopupOnClosed(object sender, EventArgs e)
        {
            var popup = DataContext as MediaListControlViewModel;
            if (popup != null)
            {
                // The command is run with a null parameter each time the popup closes, whatever
                // closed it.
                popup.MediumResolutionsCommand.Execute(null);
            }
        }

        private void SearchTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            SearchText();
        }

        private void SearchText() 
        {
            var key = SearchTextBox?.Text;
        }

        private void SearchTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            SearchText();
        }


        private void searchtext_LostFocus(object sender, RoutedEventArgs e)
        {
            // This reverses ImageButton_Click only for an empty or whitespace query, so a typed
            // search stays visible after focus moves away.
            if (Application.Current.MainWindow.ActualWidth <= 1600) 
            {
                if (SearchTextBox != null && string.IsNullOrWhiteSpace(SearchTextBox.Text)) 
                {
                    if (mainStack != null) 
                    {
                        mainStack.Visibility= Visibility.Visible;
                    }
                    SearchTextBox.Visibility= Visibility.Collapsed;
                }
            }
        }

        private void MediaFilterControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once for the same control, so unsubscribing first prevents
            // duplicate handlers.
            Config.CommonAppConfig.AppThemeTypeChanged -= OnAppThemeTypeChanged;
            Config.CommonAppConfig.AppThemeTypeChanged += OnAppThemeTypeChanged;
            if (mediunpopup != null)
            {
                // AddValueChanged tracks every IsOpen change, including the popup closing itself
                // when StaysOpen is false, so the icon always matches the popup state. Unloaded
                // removes it again.
                DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).RemoveValueChanged(mediunpopup, PopupIsOpenChanged);
                DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).AddValueChanged(mediunpopup, PopupIsOpenChanged);
                // The icon is synced once here, because the value-changed handler only reacts to
                // later changes.
                PopupIsOpenChanged(mediunpopup, null);
            }
        }  
            void PopupIsOpenChanged(object sender, EventArgs e)
        {
            // The handler does nothing if the sender is not a Popup or the icon button is absent.
            // It does the same when a theme change arrives with no popup.
            Popup temp = sender as Popup;
            if (temp == null)
                return;

            if (IconButton == null)
                return;

            if (temp.IsOpen)
            {
                // The image is looked up by resource key on each call, so the current theme's
                // version is used. If the lookup returns null, the existing image is kept.
                var img = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Filter_Resolution_CheckedDrawingImage");

                if (img is not null)
                    IconButton.ToggleImagePath = img ;
            }
            else
            {
                var img = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Filter_Resolution_DrawingImage");

                if (img is not null)
                    IconButton.ToggleImagePath = img;
            }
        }
    }
}
