/*
 * Sends clicks on an error row's Delete and Ignore buttons to callbacks carried by the
 * ErrorContent bound to that button, and passes the item back to its own callback.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.Core.Program.ProgramCheck.Models;

namespace Brireria.UI.Program.View;

/// <summary>
/// PublishCheckError.xaml 的交互逻辑
/// </summary>
public partial class PublishCheckError : UserControl
{
    public PublishCheckError()
    {
        InitializeComponent();
    }

    private void DeleteButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender == null)
            return;

        var btn = sender as Button;
        if (btn == null)
            return;
        // The button's DataContext should be its row's ErrorContent. Any other object, or a
        // callback that is not set, makes the click do nothing.
        var errcontent = btn.DataContext as ErrorContent;
        if (errcontent == null)
            return;
        errcontent.DeleteAction?.Invoke(errcontent);

    }

    private void IgnoreButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender == null)
            return;

        var btn = sender as Button;
        if (btn == null)
            return;
        var errcontent = btn.DataContext as ErrorContent;
        if (errcontent == null)
            return;
        // The callback receives the same item whose button was clicked.
        errcontent.IngoreAction?.Invoke(errcontent);
    }
}
