/*
 * A dialog that explains an upgrade and runs the caller's UpgradeAction only when the user
 * confirms.
 */
using System;
using System.Windows;

namespace Brireria.UI.Device.View.Configuration;

/// <summary>
/// UpdateExplanationWindow.xaml 的互動邏輯
/// </summary>
public partial class UpdateExplanationWindow : Window
{
    public UpdateExplanationWindow()
    {
        InitializeComponent();
    }
    public Action UpgradeAction { get; set; }
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// The action runs before Close, so it runs while the window is still open; the other button
    /// closes without running it.
    /// </summary>
    private void ConfirmButton_Click(object sender, RoutedEventArgs e)
    {
        this.UpgradeAction?.Invoke();
        this.Close();
    }
}
