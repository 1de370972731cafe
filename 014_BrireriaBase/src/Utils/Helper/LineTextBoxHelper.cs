/*
 * Measures how tall each line of text would be inside a TextBox when wrapped at the box's inner
 * width in its own font, and fills an ItemsControl with numbered LineInfo entries from those
 * measurements. UpdateLinesInfo stores each line's height in pixels, while UpdateFixedLinesInfo
 * stores the number of wrapped rows, found by dividing by the height of a single-row string. Both
 * replace ItemsSource with a new collection numbered from 1 in the order of contexts, and both
 * rely on the TextBox already having a layout width.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brireria.Base.Utils.Models;

namespace Brireria.Base.Utils.Helper;

public class LineTextBoxHelper
{
    /// <summary>
    /// 计算文本高度
    /// </summary>
    /// <param name="textEditor"></param>
    /// <param name="context"></param>
    /// <param name="page">表示可视化元素（图形、视频、图像）的类型</param>
    /// <returns></returns>
    public static double CalculateTextHeight(TextBox textEditor, string context, Visual page)
    {
        // The TextBox's own font settings and size are reused, so the measured wrapping follows
        // the control's text.
        var typeface = new Typeface(textEditor.FontFamily, textEditor.FontStyle, textEditor.FontWeight, textEditor.FontStretch);
        FormattedText ft = new(
            context,
            CultureInfo.CurrentCulture,
            FlowDirection.RightToLeft,
            typeface, // 使用 TextBox 的字体属性
            textEditor.FontSize,
            Brushes.Black,
            new NumberSubstitution(),
            VisualTreeHelper.GetDpi(page).PixelsPerDip);

        // 需要减去两边边框宽度, Padding, 和 5 像素的容错宽度
        double availableWidth = textEditor.ActualWidth - (textEditor.BorderThickness.Left +
                                                          textEditor.BorderThickness.Right) - textEditor.Padding.Left -
                                textEditor.Padding.Right - 5;
        // Before layout ActualWidth is 0 and the difference goes negative, so the floor of 10
        // keeps MaxTextWidth valid. Example: width 300, borders 1 and 1, padding 2 and 2 give 300
        // - 2 - 4 - 5 = 289.
        ft.MaxTextWidth = Math.Max(10, availableWidth);
        ft.MaxTextHeight = double.MaxValue;
        ft.Trimming = TextTrimming.None;

        // A zero height falls back to 16 pixels, so no line gets a zero-height entry.
        return ft.Height != 0 ? ft.Height : 16;
    }

    public static void UpdateLinesInfo(string[] contexts, TextBox textEditor, ItemsControl itemsControl, Visual page)
    {
        // 更新 LinesInfo 集合
        var linesInfo = new ObservableCollection<LineInfo>();
        var lineNumber = 1;
        foreach (var context in contexts)
        {
            linesInfo.Add(new LineInfo
            {
                LineNumber = lineNumber.ToString(),
                LineHeight = CalculateTextHeight(textEditor, context, page)
            });
            lineNumber++;
        }
        itemsControl.ItemsSource = linesInfo;
    }
    
    public static void UpdateFixedLinesInfo(string[] contexts, TextBox textEditor, ItemsControl itemsControl, Visual page, int fixedLineHeight = 22)
    {
        // 更新 LinesInfo 集合
        var linesInfo = new ObservableCollection<LineInfo>();
        var lineNumber = 1;
        // LineHeight here is a row count, not pixels: the line's height divided by one row's
        // height, rounded up. Example: 50 / 16 = 3.125, stored as 4.
        foreach (var context in contexts)
        {
            // 计算单行文字高度
            double singleRowHeight = GetSingleLinesRowHeight(textEditor, page);
            // 添加到集合
            linesInfo.Add(new LineInfo
            {
                LineNumber = lineNumber.ToString(),
                LineHeight = Math.Ceiling(CalculateTextHeight(textEditor, context, page) / singleRowHeight)
            });
            lineNumber++;
        }
        itemsControl.ItemsSource = linesInfo;
    }

    /// <summary>
    /// 取单行的文字高度
    /// </summary>
    /// <param name="textEditor"></param>
    /// <param name="page"></param>
    /// <returns></returns>
    private static double GetSingleLinesRowHeight(TextBox textEditor, Visual page)
    {
        // A single character measures one unwrapped row in the current font, used as the divisor
        // for row counts.
        return CalculateTextHeight(textEditor, "x", page);
    }
}
