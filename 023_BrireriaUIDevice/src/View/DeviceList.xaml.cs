/*
 * Drives the device group tree: it sizes the tree, forwards search text and tree clicks to an
 * AbsDeviceListViewModel in DataContext, opens the IP search dialog, toggles expansion and renames
 * groups inline. Renaming spans several handlers sharing IsEditing and the TextBox Tag: Loaded
 * stores the name in Tag and focuses the box while editing, Enter and LostFocus validate and
 * persist the trimmed text, and a row click ends editing. A rejected name is written back to the
 * model and the box.
 */
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Device.ViewModel.List;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Device.View
{
    /// <summary>
    /// DeviceList.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceList
    {
        public DeviceList()
        {
            InitializeComponent();
        }

        /// <summary>
        ///  控件重绘
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The tree gets the control's height minus 94, floored at zero: an ActualHeight of 600
            // gives 506, while 50 gives 0 rather than a negative height.
            deviceTree.Height = Math.Max(0, ActualHeight - 94);
            NLogHelper.LogDebug("分组树重绘控件高度:" + ActualHeight);
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox && DataContext is AbsDeviceListViewModel viewModel)
            {
                string keyword = textBox.Text;
                viewModel.SearchDevices(keyword);
            }
        }

        private void DeviceTree_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            NLogHelper.LogDebug("点击分组树");
            if (DataContext is AbsDeviceListViewModel viewModel)
            {
                // The click usually lands on an inner element of the item template, so the visual
                // tree is walked up to its TreeViewItem; a click on no item, or on an item without
                // data, executes nothing.
                TreeViewItem treeViewItems = GetClickedTreeViewItem(e.OriginalSource as DependencyObject);
                if (treeViewItems != null && treeViewItems.DataContext != null)
                {
                    NLogHelper.LogDebug("点击分组树,有效区域");
                    viewModel.LeftClickCommand.Execute(treeViewItems.DataContext);
                }
            }
            else
            {
                NLogHelper.LogDebug("分组设备未绑定数据上下文，不触发事件");
            }
        }

        private void DeviceTree_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is AbsDeviceListViewModel viewModel)
            {
                TreeViewItem treeViewItems = GetClickedTreeViewItem(e.OriginalSource as DependencyObject);
                if (treeViewItems != null)
                {
                    // Selecting the item makes the right-clicked row the selected one, and marking
                    // the event handled stops further routing.
                    treeViewItems.IsSelected = true;
                    e.Handled = true;
                }
                // The left-click command runs first, with the item's data or null for a blank
                // area; the right-click command then runs only for an item with data.
                if (treeViewItems != null && treeViewItems.DataContext != null)
                {
                    NLogHelper.LogDebug("点击分组树,有效区域");
                    viewModel.LeftClickCommand.Execute(treeViewItems.DataContext);
                }
                else
                {
                    NLogHelper.LogDebug("点击分组树,空白区域");
                    viewModel.LeftClickCommand.Execute(null);
                }
                
                if (treeViewItems != null && treeViewItems.DataContext != null)
                {
                    viewModel.RightClickCommand.Execute(treeViewItems.DataContext);
                }
            }
        }

        /// <summary>
        /// Returns obj itself if it is a TreeViewItem, else its nearest TreeViewItem ancestor, or
        /// null when obj is null or the walk passes the root.
        /// </summary>
        private TreeViewItem GetClickedTreeViewItem(DependencyObject obj)
        {
            while (obj != null && !(obj is TreeViewItem))
                obj = VisualTreeHelper.GetParent(obj);
            return obj as TreeViewItem;
        }

        private void Hyperlink_SearchingNoDevice(object sender, RoutedEventArgs routedEventArgs)
        {
            // Passing nulls works because Image_MouseDown reads neither argument.
            Image_MouseDown(null, null);
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SearchDeviceByIp ipSearchWindow = new SearchDeviceByIp();
            // The callbacks are wired only when both data contexts have the expected types;
            // otherwise the dialog still opens without them.
            if (ipSearchWindow.DataContext is SearchDeviceByIpViewModel viewModel)
                if (DataContext is DeviceListViewModel deviceViewModel)
                {
                    viewModel.CloseAction = deviceViewModel.StartSearch;
                    viewModel.ConfirmAction = brireria.Core.Device.DeviceManager.Instance.AddSearchIps;
                }

            ipSearchWindow.ShowDialog();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {

        }

        // 组名称编辑修改
        private void EditName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && DataContext is AbsDeviceListViewModel)
            {
                if (sender is TextBox textBox)
                {
                    string newName = textBox.Text.Trim();

                    // A name that is empty after trimming shows an error and returns, leaving the
                    // model and box as they are.
                    if (string.IsNullOrEmpty(newName))
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameEmpty"),
                            Common.Enum.ResultType.Error);
                        return;
                    }

                    if (textBox.DataContext is TreeGroupItemModel treeItemModel)
                    {
                        // oldName is the model's name when Enter is pressed and is written back on
                        // each rejection below.
                        string oldName = treeItemModel.Name;
                        NLogHelper.LogDebug($"分组名称修改;旧值:{oldName}；新值:{newName};");
                        // 1 ~ 64位，allow any unicode, space, number, letters
                        if (!RegexHelper.IsTryMatch(newName, @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]{1,64}$"))
                        {

                            // A name failing the pattern, such as "a/b" (slash not allowed) or one
                            // of 65 characters, is rolled back in both model and box.
                            textBox.Text = treeItemModel.Name = oldName;
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameFailed"),
                                Common.Enum.ResultType.Error);
                            NLogHelper.LogDebug("分组名称长度不符,旧值为：" + oldName);
                            return;
                        }

                        NLogHelper.LogDebug("分组名称修改，新值为：" + newName);
                        // The candidate goes onto the model before the duplicate check because
                        // CheckGroupNameExists receives the model, not the text; a duplicate is
                        // then reverted.
                        treeItemModel.Name = newName;
                        if(DeviceListService.CheckGroupNameExists(textBox.DataContext as TreeItemModel))
                        {
                            NLogHelper.LogDebug("分组名称已存在,旧值为：" + oldName);
                            textBox.Text = treeItemModel.Name = oldName;
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("GroupNameExit"),
                                Common.Enum.ResultType.Error);
                            return;
                        }

                        NLogHelper.LogDebug("分组名称修改成功，新值为：" + newName);
                        if (treeItemModel.IsEditing)
                        {
                            treeItemModel.IsEditing = false;
                        }
                        DeviceListService.Instance.UpdateDeviceGroupModel(treeItemModel, null);
                    }
                }
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                if (border.DataContext is TreeGroupItemModel treeItemModel)
                {
                    // The click ends editing unless the group is being edited and the click landed
                    // on the element named editName. For example, clicking elsewhere on the row
                    // while editing clears IsEditing, while clicking into the name box keeps it.
                    if (!(treeItemModel.IsEditing &&
                          e.OriginalSource == border.FindName("editName")))
                    {
                        treeItemModel.IsEditing = false;
                    }
                }
            }
        }

        // 加载时记录原名称，编辑状态下聚焦并全选
        private void EditName_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                try
                {
                    // Name and IsEditing are read by reflection, so any DataContext exposing them
                    // works; a null DataContext or a missing IsEditing property throws and is
                    // logged by the catch.
                    string name = (string)textBox.DataContext.GetType().GetProperty("Name")
                        ?.GetValue(textBox.DataContext);
                    if (name != null)
                    {
                        // The Tag keeps the loaded name, which editName_LostFocus restores on
                        // rejection.
                        textBox.Tag = name;
                        if ((bool)textBox.DataContext.GetType().GetProperty("IsEditing")
                                .GetValue(textBox.DataContext))
                        {
                            // Focus and selection are queued at Background priority so they run
                            // after pending loading and layout work.
                            textBox.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                textBox.Focus();
                                textBox.SelectAll();
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                    }
                }
                catch (Exception exception)
                {
                    NLogHelper.LogDebug(exception.Message);
                }
            }
        }

        // 点击子组名，失去焦点
        private void editName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (DataContext is AbsDeviceListViewModel)
                {
                    // The old name comes from the Tag set on load or after the last commit, not
                    // from the model.
                    var treeGroupItem = textBox.DataContext as TreeGroupItemModel;
                    string newName = textBox.Text.Trim();
                    string oldName = textBox.Tag as string;
                    // An empty name resets the model to the Tag, or to an empty string if none was
                    // stored, and returns before the Tag changes.
                    if (string.IsNullOrEmpty(newName) && treeGroupItem != null)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameEmpty"),
                            Common.Enum.ResultType.Error);
                        treeGroupItem.Name = oldName ?? string.Empty;
                        return;
                    }

                    if (treeGroupItem != null)
                    {
                        NLogHelper.LogDebug($"分组名称修改;旧值:{oldName}；新值:{newName};");
                        // Same pattern and duplicate check as the Enter handler: failure writes
                        // oldName back, success ends editing and saves the group.
                        if (!RegexHelper.IsTryMatch(newName, @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]{1,64}$"))
                        {
                            textBox.Text = treeGroupItem.Name = oldName;
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameFailed"),
                                Common.Enum.ResultType.Error);
                            NLogHelper.LogDebug("分组名称长度不符,旧值为：" + oldName);
                        }
                        else
                        {
                            NLogHelper.LogDebug("分组名称修改，新值为：" + newName);
                            treeGroupItem.Name = newName;
                            if (DeviceListService.CheckGroupNameExists(textBox.DataContext as TreeItemModel))
                            {
                                NLogHelper.LogDebug("分组名称已存在,旧值为：" + oldName);
                                textBox.Text = treeGroupItem.Name = oldName;
                                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("GroupNameExit"),
                                    Common.Enum.ResultType.Error);
                            }
                            else
                            {
                                NLogHelper.LogDebug("分组名称修改成功，新值为：" + newName);
                                if (treeGroupItem.IsEditing)
                                {
                                    treeGroupItem.IsEditing = false;
                                }
                                DeviceListService.Instance.UpdateDeviceGroupModel(treeGroupItem, null);
                            }
                        }
                        // The Tag takes what the box now shows, the saved name or the restored
                        // one, so the next rollback starts from it.
                        textBox.Tag = textBox.Text;
                    }
                }
            }
        }

        private void editName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Each time the box becomes visible it takes focus with all text selected, so
                // typing replaces the whole name.
                if (textBox.IsVisible)
                {
                    textBox.Focus();
                    textBox.SelectAll();
                }
            }
        }

        /// <summary>
        ///  扩展器图标点击事件
        /// </summary>
        private void ExpanderImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Image image)
            {
                if (image.DataContext is TreeGroupItemModel groupItemModel)
                {
                    // Only images bound to a group toggle anything; others are ignored.
                    groupItemModel.Expand = !groupItemModel.Expand;
                }
            }
        }
    }
}
