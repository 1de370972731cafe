/*
 * Code-behind for a column header user control. It loads its XAML and exposes one string
 * dependency property, HeaderContent, which defaults to null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls;

/// <summary>
/// ColumnHeaderControl.xaml 的交互逻辑
/// </summary>
public partial class ColumnHeaderControl
{
    public static readonly DependencyProperty HeaderContentProperty =
        DependencyProperty.Register("HeaderContent", typeof(string), typeof(ColumnHeaderControl), new PropertyMetadata(null));

    public ColumnHeaderControl()
    {
        InitializeComponent();
    }

    public string HeaderContent
    {
        get => (string)GetValue(HeaderContentProperty);
        set => SetValue(HeaderContentProperty, value);
    }
}
