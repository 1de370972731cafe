/*
 * Code-behind for a page with a read editor and a write editor, each paired with a line-number
 * column. Text and size changes rebuild the matching column: the lines go to LineTextBoxHelper,
 * and the column is sized to the line count's digit count. Scrolling shifts each column by its
 * scroller's vertical offset, so the numbers stay level with the text. Combo box selections run
 * commands on the DebugPageViewMode in DataContext, and do nothing when DataContext is another
 * type.
 */
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.Base.Utils.Helper;
using Brireria.UI.RealTimeDebug.ViewModel;

namespace Brireria.UI.RealTimeDebug.View;

/// <summary>
/// DebugPage.xaml 的交互逻辑
/// </summary>
public partial class DebugPage : LifecyclePage
{
    public DebugPage()
    {
        // The numbers are built here once after InitializeComponent, so text the editors start
        // with gets numbers before any TextChanged fires.
        InitializeComponent();
        UpdateReadLineNumbers();
        UpdateWriteLineNumbers();

        TextReadScrollViewer.ScrollChanged += (sender, e) =>
        {
            // Only vertical movement shifts the column; horizontal scrolling leaves it where it
            // is.
            if (e.VerticalChange != 0)
            {
                // 获取或创建TranslateTransform，并设置Y属性
                var translateTransform = ReadLineNumbersControl.RenderTransform as
                    System.Windows.Media.TranslateTransform ?? new System.Windows.Media.TranslateTransform();

                // The negative offset moves the numbers up as far as the text scrolled: an offset
                // of 120 gives Y = -120.
                translateTransform.Y = -e.VerticalOffset;
                ReadLineNumbersControl.RenderTransform = translateTransform;
            }
        };

        TextWriteScrollViewer.ScrollChanged += (sender, e) =>
        {
            // The write column follows its scroller the same way as the read column.
            if (e.VerticalChange != 0)
            {
                // 获取或创建TranslateTransform，并设置Y属性
                var translateTransform = WriteLineNumbersControl.RenderTransform as
                    System.Windows.Media.TranslateTransform ?? new System.Windows.Media.TranslateTransform();

                translateTransform.Y = -e.VerticalOffset;
                WriteLineNumbersControl.RenderTransform = translateTransform;
            }
        };
    }

    /// <summary>
    /// A new read type reads at once ("0": an automatic read, which waits for a slot when the
    /// type is partial update); a new publish type resets the number range.
    /// </summary>
    private void ReadComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        (DataContext as DebugPageViewMode)?.ReadSelectionChangedCommand.Execute("0");
    }

    /// <summary>
    /// Unlike the read command, this one is run with no parameter.
    /// </summary>
    private void PublishComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        (DataContext as DebugPageViewMode)?.PublishSelectionChangedCommand.Execute(null);
    }

    private void TextReadEditor_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        UpdateReadLineNumbers();
    }

    private void UpdateReadLineNumbers()
    {
        // Empty text clears the column instead of showing a lone "1".
        if (string.IsNullOrEmpty(TextReadEditor.Text))
        {
            ReadLineNumbersControl.ItemsSource = null;
            return;
        }

        // Text is split only on "\r\n", so the count equals CRLF breaks plus one.
        var lines = TextReadEditor.Text.Split("\r\n");
        int lineCount = lines.Length;

        LineTextBoxHelper.UpdateLinesInfo(lines, TextReadEditor, ReadLineNumbersControl, this);

        if (TextReadEditor != null)
        {
            double charWidth = TextReadEditor.FontSize / 2;
            // Each digit is estimated at half the font size, plus 15 padding: 250 lines at size 14
            // gives 3 * 7 + 15 = 36.
            double width = lineCount.ToString().Length * charWidth + 15;
            ReadLineNumbersControl.Width = width;
            ReadLineNumbersControl.FontSize = TextReadEditor.FontSize;
            ReadLineNumbersControl.FontFamily = TextReadEditor.FontFamily;
        }
    }

    private void TextWriteEditor_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        UpdateWriteLineNumbers();
    }

    private void UpdateWriteLineNumbers()
    {
        if (string.IsNullOrEmpty(TextWriteEditor.Text))
        {
            WriteLineNumbersControl.ItemsSource = null;
            return;
        }

        // The write editor's numbers follow the same rules as the read editor's.
        var lines = TextWriteEditor.Text.Split("\r\n");
        int lineCount = lines.Length;

        LineTextBoxHelper.UpdateLinesInfo(lines, TextWriteEditor, WriteLineNumbersControl, this);

        if (TextWriteEditor != null)
        {
            double charWidth = TextWriteEditor.FontSize / 2;
            double width = lineCount.ToString().Length * charWidth + 15;
            WriteLineNumbersControl.Width = width;
            WriteLineNumbersControl.FontSize = TextWriteEditor.FontSize;
            WriteLineNumbersControl.FontFamily = TextWriteEditor.FontFamily;
        }
    }

    private void TextReadEditor_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
        // A resize rebuilds the read numbers just as a text change does.
        UpdateReadLineNumbers();
    }

    private void TextWriteEditor_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
        UpdateWriteLineNumbers();
    }
}
