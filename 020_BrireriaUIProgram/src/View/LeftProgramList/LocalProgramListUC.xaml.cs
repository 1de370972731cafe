/*
 * Code-behind for a program list that relays right-clicks and multi-select changes to its
 * LocalProgramListUCViewModel, opens the import popups, and toggles the type menu. Adding a
 * program first switches filtered mode off, calls AddPlayList, and then animates whatever is first
 * in PlayLists on the named list view. For local resources in filtered mode, that add is delayed
 * 200 ms and run on the UI thread. A name box that loses focus hands itself to its program's
 * LostFocusCommand.
 */
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.Base.Log;
using Brireria.UI.Program.ViewModel.LeftProgramList;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation; // 动画相关命名空间
using Brireria.UI.Common.Component;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Program.ViewModel;
using Brireria.UI.Common;
using Brireria.UI.Program.Models;

namespace Brireria.UI.Program.View.LeftProgramList
{
    /// <summary>
    /// LocalProgramListUC.xaml 的交互逻辑
    /// </summary>
    public partial class LocalProgramListUC : LifecycleUserControl
    {
        public LocalProgramListUC()
        {
            NLogHelper.LogDebug($"节目测试：初始化 开始");
            InitializeComponent();
            NLogHelper.LogDebug($"节目测试：初始化 完成");
        }

        
        #region 右键菜单
        /// <summary>
        /// Marking the event handled stops the list's own right-click processing before the view
        /// model checks multi-select.
        /// </summary>
        private void ListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 取消右键默认
            e.Handled = true;
            if (DataContext is LocalProgramListUCViewModel vm)
            {
                vm.CheckIsMultiSelect();
            }
        }

        private void CurrentListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ListView_PreviewMouseRightButtonDown(sender, e);
        }

        private void CurrentListView_IsMultiSelectChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var mainVm = this.DataContext as LocalProgramListUCViewModel;
            if(mainVm!=null)
            {
                // A NewValue that is not a bool, such as null, leaves the view model's flag
                // unchanged.
                if(e.NewValue is bool)
                {
                    bool isMultiSelect = (bool)e.NewValue;
                    mainVm.IsMultiSelect = isMultiSelect;
                }
            }
        }

        #endregion
        #region 二维码添加,小程序，公众号
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            ImportPopup.IsOpen = true;
        }
        private void Button_MouseLevel(object sender, MouseEventArgs e)
        {
            ImportPopup.IsOpen = false;
        }
        private void ImportBtnClick(object sender, RoutedEventArgs e)
        {
            ImportBtnPopup.IsOpen = true;
        }
#endregion
        private void Menutype_Click(object sender, RoutedEventArgs e)
        {
            // Checked and submenu-open states flip together, and a closed submenu always ends
            // unchecked. Example: checked false and open true becomes checked true and open false,
            // then the final check resets checked to false.
            menutype.IsChecked = !menutype.IsChecked;
            menutype.IsSubmenuOpen = !menutype.IsSubmenuOpen;
            if (!menutype.IsSubmenuOpen)
            {
                menutype.IsChecked = false;
            }
        }
        private void InsertItemAtTopWithAnimation()
        {
            if (DataContext is not LocalProgramListUCViewModel vm)
                return;

            // This branch runs only when filtered mode is on, and it is switched off before the
            // program is added.
            if (vm.IsFilteredMode)
            {
                vm.IsFilteredMode = false;
                if(vm.CurrentExplorerType == ExplorerTypeEnum.LOCAL_RESOURCE)
                {
                    // The continuation runs on a thread-pool thread, so the add and the animation
                    // are marshalled back through Dispatcher.Invoke. WPF objects must be touched
                    // on their dispatcher thread.
                    Task.Delay(200).ContinueWith(_ =>
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            vm.AddPlayList(null);
                            // If PlayLists is null or empty, nothing is animated.
                            var programModel = vm.PlayLists?.FirstOrDefault();
                            if (programModel != null)
                            {
                                // FindName resolves the list at call time. If it is not a
                                // ReusableProgramList, the program is still added, just without
                                // animation.
                                if (this.FindName("currentListView") is ReusableProgramList currentListView)
                                    currentListView.AddItemWithAnimation(programModel);
                            }
                        });
                    });
                    
                    // Returning here keeps the immediate add below from also running.
                    return;
                }
            }
            // Every other case adds synchronously on the calling thread.
            vm.AddPlayList(null);
            var newProgramModel = vm.PlayLists?.FirstOrDefault();
            if (newProgramModel != null)
            {
                if (this.FindName("currentListView") is ReusableProgramList currentListView)
                    currentListView.AddItemWithAnimation(newProgramModel);
            }
        }

        /// <summary>
        /// 添加节目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TwoImageToggleButton_Click(object sender, RoutedEventArgs e)
        {
            InsertItemAtTopWithAnimation();
        }



        /// <summary>
        /// Hands the name box to the program's LostFocusCommand, which relocks it and saves the name.
        /// </summary>
        private void NameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox && textBox.DataContext is ProgramModel programModel)
            {
                // After the command runs, the local IsReadOnly value is cleared so the property
                // falls back to its style or binding value.
                programModel.LostFocusCommand.Execute(textBox);
                // The box stays locked (not focusable, not hit-testable); it becomes editable again on the next rename.
                textBox.ClearValue(TextBox.IsReadOnlyProperty);
            }
        }

        private void MenuItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            // The work is queued at Input priority, so the menu closes and mouse capture is
            // released only after the current mouse-up has been processed.
            this.Dispatcher.InvokeAsync(() =>
            {
                menutype.IsSubmenuOpen = false;
                menutype.IsChecked = false;
                Mouse.Capture(null);
            }, System.Windows.Threading.DispatcherPriority.Input);

        }
    }
}
