/*
 * Code-behind for a file list with a select-all header checkbox, wiring mouse and click events to
 * the FileManagementViewModel found in DataContext. Row checkboxes are toggled here by hand and
 * the view model reports the resulting header state, while the header checkbox pushes its state
 * down through SelectAll.
 */
using Brireria.UI.Toolsmenu.Models.DebugToolsSubItem;
using Brireria.UI.Toolsmenu.ViewModel.DebugToolsSubItem;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.UI.Common.Component.Lifecycle;

namespace Brireria.UI.Toolsmenu.View.DebugToolsSubItem;

/// <summary>
/// FileManagementUC.xaml 的交互逻辑
/// </summary>
public partial class FileManagementUC : LifecycleUserControl
{
    public FileManagementUC()
    {
        InitializeComponent();
        // The view model is looked up on Loaded, so a DataContext assigned after construction is
        // still picked up.
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is FileManagementViewModel vm)
        {
            vm.ParentWindow = Window.GetWindow(this);
            // Gives the view model a way to set the header checkbox's IsChecked from its side.
            vm.SetIsSelectAllAction = (isSelectAll) => { headerCheckBox.IsChecked = isSelectAll; };
        }
    }

    /// <summary>
    /// 操作选框、实际不选中复选框
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is FileManagementViewModel vm)
        {
            if (sender is CheckBox checkBox)
            {
                if (checkBox.DataContext is FileInfoItem selectModel)
                {
                    // The row model is toggled here in the tunnelling event, and setting Handled
                    // stops the CheckBox's own click from toggling it a second time.
                    selectModel.IsChecked = !selectModel.IsChecked;
                    headerCheckBox.IsChecked = vm.SelectChanged();
                    e.Handled = true;
                }
            }
        }
    }

    private void CheckBoxHeader_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is FileManagementViewModel vm)
        {
            if (sender is CheckBox checkBox)
            {
                // IsChecked is nullable, and a null (indeterminate) header counts as not selected.
                vm.SelectAll(checkBox.IsChecked == true);
                e.Handled = true;
            }
        }
    }
}
