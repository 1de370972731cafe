/*
 * Base control for views that import files dropped from outside the application in the FileDrop
 * format. DragOver shows a Move effect while files are being dragged and None otherwise. Drop
 * takes the array of paths and passes it to the ImportFiles method of the DataContext when that is
 * an AbsTabWidgetListControlViewModel. Both handlers do nothing while AllowDrop is false, and
 * otherwise mark the event handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using UserControl = System.Windows.Controls.UserControl;
using NLogHelper = Brireria.Base.Log.NLogHelper;
using AbsTabWidgetListControlViewModel = Brireria.UI.Program.ViewModel.BottomTab.AbsTabWidgetListControlViewModel;
using Brireria.UI.Program.Helper;

namespace Brireria.UI.Program.View.BottomTab;

public abstract class FileDragUserControl : UserControl
{
    protected FileDragUserControl()
    {
        DragOver += FileDragUserControl_DragOver;
        Drop += FileDragUserControl_Drop;
        // A transparent background makes empty areas hit-testable, so drag events fire there too.
        Background = Brushes.Transparent;
    }


    private void FileDragUserControl_Drop(object sender, DragEventArgs e)
    {
        if (AllowDrop == false)
            return;

        NLogHelper.LogInfo("FileDragUserControl_Drop start ", "FileDragUserControl_Drop");
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            var files = (string[]?)e.Data.GetData(DataFormats.FileDrop);
            NLogHelper.LogInfo("FileDragUserControl_Drop end,files size " + files?.Length, "FileDragUserControl_Drop");
            // A null or empty array does not trigger an import.
            if (files != null && files.Length > 0) OnImportFiles(files);
        }
        else
        {
            NLogHelper.LogInfo("FileDragUserControl_Drop end,not contains files ", "FileDragUserControl_Drop");
        }

        // The event is marked handled even when it carries no files.
        e.Handled = true;
    }

    /// <summary>
    /// Any other DataContext type means the files are only logged and not imported.
    /// </summary>
    protected void OnImportFiles(string[] files)
    {
        NLogHelper.LogInfo("FileDragUserControl_Drop OnImportFiles start ", "OnImportFiles");
        if (DataContext is AbsTabWidgetListControlViewModel viewModel)
        {
            NLogHelper.LogInfo("FileDragUserControl_Drop AbsTabWidgetListControlViewModel OnImportFiles", "OnImportFiles");
            viewModel.ImportFiles(files);
        }
    }

    private void FileDragUserControl_DragOver(object sender, DragEventArgs e)
    {
        if (AllowDrop == false)
            return;

        // 判断文件是否放下
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Effects = DragDropEffects.Move;

            // 更新 Adorner 位置
            UpdateAdornerLayer(e);
        }
        else
        {
            e.Effects = DragDropEffects.None;
        }

        e.Handled = true; // 标记事件已被处理
    }


    private void UpdateAdornerLayer(DragEventArgs e)
    {
        var position = e.GetPosition(this);
    }
}
