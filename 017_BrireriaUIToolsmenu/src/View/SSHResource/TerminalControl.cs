using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.UI.Toolsmenu.View.SSHResource.Resource;

namespace Brireria.UI.Toolsmenu.View.SSHResource
{
    /// <summary>
    /// Draws the terminal's screen and sends the keys typed in it to the terminal.
    /// </summary>
    public class TerminalControl : FrameworkElement, ITerminalHandler
    {
        private const double Padding = 8;
        private TerminalBase _terminal;
        private int _changeDepth;

        public TerminalControl()
        {
            Focusable = true;
            DefaultFont = new TerminalFont();
        }

        public TerminalBase Terminal
        {
            get => _terminal;
            set
            {
                _terminal = value;
                Redraw();
            }
        }

        public TerminalFont DefaultFont { get; set; }

        /// <summary>
        /// 开始批量更新
        /// </summary>
        public void BeginChange()
        {
            Interlocked.Increment(ref _changeDepth);
        }

        /// <summary>
        /// 批量更新期间定时刷新
        /// </summary>
        public void CycleChange()
        {
            Redraw();
        }

        /// <summary>
        /// 结束批量更新
        /// </summary>
        public void EndChange()
        {
            if (Interlocked.Decrement(ref _changeDepth) <= 0)
            {
                Redraw();
            }
        }

        private void Redraw()
        {
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(DefaultFont.Background, null, new Rect(RenderSize));
            if (_terminal == null)
            {
                return;
            }
            var lines = _terminal.GetLines(out int cursorRow, out int cursorColumn);
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            var cell = CreateText("W", pixelsPerDip);
            for (int i = 0; i < lines.Length; i++)
            {
                drawingContext.DrawText(CreateText(lines[i], pixelsPerDip), new Point(Padding, i * cell.Height));
            }
            if (IsKeyboardFocused)
            {
                drawingContext.DrawRectangle(DefaultFont.Foreground, null,
                    new Rect(Padding + cursorColumn * cell.WidthIncludingTrailingWhitespace, cursorRow * cell.Height, cell.WidthIncludingTrailingWhitespace, cell.Height));
            }
        }

        private FormattedText CreateText(string text, double pixelsPerDip)
        {
            return new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                DefaultFont.Typeface, DefaultFont.Size, DefaultFont.Foreground, pixelsPerDip);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            InvalidateVisual();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            InvalidateVisual();
        }

        /// <summary>
        /// Keys that give no text are sent as their VT sequences; Tab stays in the terminal.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            string sequence = e.Key switch
            {
                Key.Tab => "\t",
                Key.Up => "\x1b[A",
                Key.Down => "\x1b[B",
                Key.Right => "\x1b[C",
                Key.Left => "\x1b[D",
                Key.Home => "\x1b[H",
                Key.End => "\x1b[F",
                Key.Delete => "\x1b[3~",
                _ => null,
            };
            if (sequence != null)
            {
                _terminal?.SendInput(sequence);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ctrl+letter arrives as control text (Ctrl+C is \x03).
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            _terminal?.SendInput(string.IsNullOrEmpty(e.Text) ? e.ControlText : e.Text);
            e.Handled = true;
        }
    }
}
