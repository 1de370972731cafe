/*
 * Keeps a fixed-size character grid for an SSH terminal and feeds it one character at a time
 * through a small escape-sequence state machine. Write hands each character to Process, which
 * places text at the cursor, moves the cursor for control codes, or collects CSI and OSC sequences
 * until they end. Finished CSI sequences go to ExecuteCsi for cursor moves, erasures and in-line
 * edits. Resize, Write and GetLines all lock one object, so a reader never sees half a write.
 * Keyboard text goes the other way: SendInput raises Input and never touches the grid.
 */
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Brireria.UI.Toolsmenu.View.SSHResource.Resource
{
    internal enum BufferResizeKind
    {
        AddRemoveTop,
        AddRemoveBottom
    }

    internal enum SequenceType
    {
        Text,
        Csi,
        Osc,
        SingleEscape,
        ControlCode
    }

    /// <summary>
    /// Character grid of the shell: output written to it is laid out as text with the cursor
    /// moves and erasures of its escape sequences; keys typed go out through Input.
    /// </summary>
    public class TerminalBase
    {
        private readonly object _sync = new object();
        private readonly List<char[]> _lines = new List<char[]>();
        private readonly System.Text.StringBuilder _sequence = new System.Text.StringBuilder();
        /// <summary>
        /// Text means no escape is open; _sequence holds the characters collected for the open CSI,
        /// or the one extra character after ESC ( ) or #.
        /// </summary>
        private SequenceType _state = SequenceType.Text;
        private int _columns;
        /// <summary>
        /// Zero-based cursor. The column may equal _columns after the last cell of a row is
        /// written, so the wrap waits for the next printable character.
        /// </summary>
        private int _cursorRow;
        private int _cursorColumn;

        /// <summary>
        /// 键盘输入（发送到远端）
        /// </summary>
        public event Action<string> Input;

        public TerminalBase(int columns, int rows)
        {
            // Both sizes are clamped to at least 1, and the grid starts as blank rows added at the
            // bottom.
            _columns = Math.Max(1, columns);
            ResizeBuffer(Math.Max(1, rows), BufferResizeKind.AddRemoveBottom);
        }

        public int Columns => _columns;
        public int Rows => _lines.Count;

        /// <summary>
        /// 发送键盘输入
        /// </summary>
        public void SendInput(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                Input?.Invoke(text);
            }
        }

        /// <summary>
        /// Rows shrink from the top while the cursor would fall off the bottom, then from the
        /// bottom; new rows are added at the bottom.
        /// </summary>
        public void Resize(int columns, int rows)
        {
            lock (_sync)
            {
                _columns = Math.Max(1, columns);
                for (int i = 0; i < _lines.Count; i++)
                {
                    // Every row is copied into a new array of the new width, cut short or padded
                    // with spaces.
                    _lines[i] = Widen(_lines[i]);
                }
                rows = Math.Max(1, rows);
                // top is how many rows to drop from the top so the cursor row still fits. With 24
                // rows, the cursor on row 23 and a new height of 10, it is min(14, 14) = 14,
                // leaving the cursor on row 9. With the cursor on row 5 it is 0 and the extra rows
                // go from the bottom; when growing it is negative and nothing is dropped.
                int top = Math.Min(Math.Max(0, _cursorRow - rows + 1), _lines.Count - rows);
                if (top > 0)
                {
                    ResizeBuffer(_lines.Count - top, BufferResizeKind.AddRemoveTop);
                }
                ResizeBuffer(rows, BufferResizeKind.AddRemoveBottom);
                _cursorRow = Math.Min(_cursorRow, rows - 1);
                // This also pulls a pending-wrap column back onto the last cell.
                _cursorColumn = Math.Min(_cursorColumn, _columns - 1);
            }
        }

        /// <summary>
        /// 写入终端输出
        /// </summary>
        public void Write(string text)
        {
            lock (_sync)
            {
                foreach (char c in text)
                {
                    Process(c);
                }
            }
        }

        /// <summary>
        /// 当前屏幕内容（行尾空格已去掉）与光标位置
        /// </summary>
        public string[] GetLines(out int cursorRow, out int cursorColumn)
        {
            lock (_sync)
            {
                cursorRow = _cursorRow;
                cursorColumn = _cursorColumn;
                // Each row becomes a new string with trailing spaces trimmed; the reported cursor
                // column may lie past the trimmed text or equal Columns.
                return _lines.Select(l => new string(l).TrimEnd()).ToArray();
            }
        }

        private void Process(char c)
        {
            switch (_state)
            {
                case SequenceType.SingleEscape:
                    // ESC ( B and its kin take one more character; other escapes end here.
                    if (_sequence.Length == 0 && (c == '(' || c == ')' || c == '#'))
                    {
                        _sequence.Append(c);
                        return;
                    }
                    // The first character after ESC picks the state: [ starts CSI, ] starts OSC.
                    // Anything else, including the character after ( ) or #, ends the escape and
                    // is dropped.
                    _state = _sequence.Length == 0 && c == '[' ? SequenceType.Csi
                        : _sequence.Length == 0 && c == ']' ? SequenceType.Osc : SequenceType.Text;
                    _sequence.Clear();
                    return;
                case SequenceType.Csi:
                    // Parameters and intermediates are collected until a final character from @ to
                    // ~, which runs the command.
                    if (c >= '@' && c <= '~')
                    {
                        ExecuteCsi(c, _sequence.ToString());
                        _sequence.Clear();
                        _state = SequenceType.Text;
                    }
                    else
                    {
                        _sequence.Append(c);
                    }
                    return;
                case SequenceType.Osc:
                    // A title ends with BEL or with ESC \.
                    if (c == '\a')
                    {
                        _state = SequenceType.Text;
                    }
                    else if (c == '\x1b')
                    {
                        // ESC inside a title returns to the escape state, where the following
                        // backslash ends it.
                        _state = SequenceType.SingleEscape;
                    }
                    return;
            }

            switch (c)
            {
                case '\x1b':
                    _state = SequenceType.SingleEscape;
                    break;
                case '\r':
                    _cursorColumn = 0;
                    break;
                case '\n':
                    LineFeed();
                    break;
                case '\b':
                    _cursorColumn = Math.Max(0, _cursorColumn - 1);
                    break;
                case '\t':
                    // Tabs stop at multiples of 8 but never past the last column: column 5 goes to
                    // 8, and with 10 columns column 9 stays at 9.
                    _cursorColumn = Math.Min(_columns - 1, (_cursorColumn / 8 + 1) * 8);
                    break;
                default:
                    // Other control characters, BEL among them, are ignored.
                    if (c < ' ')
                    {
                        break;
                    }
                    // The pending wrap happens here, before the character is stored, so a full row
                    // scrolls only when more text arrives.
                    if (_cursorColumn >= _columns)
                    {
                        _cursorColumn = 0;
                        LineFeed();
                    }
                    _lines[_cursorRow][_cursorColumn++] = c;
                    break;
            }
        }

        private void ExecuteCsi(char command, string parameters)
        {
            // Leading ? and > markers are stripped, and each ;-separated parameter that fails to
            // parse, empty ones included, becomes 0. For example "5;10" gives [5, 10], and ""
            // gives [0], so count is 1.
            var args = parameters.TrimStart('?', '>').Split(';').Select(p => int.TryParse(p, out int v) ? v : 0).ToArray();
            int first = args[0];
            int count = Math.Max(1, first);
            // The cursor row before the command; only the erase and edit cases use it, and none of
            // them move the cursor.
            var line = _lines[_cursorRow];
            // Other final characters, such as m for colours, change nothing.
            switch (command)
            {
                case 'A': _cursorRow = Math.Max(0, _cursorRow - count); break;
                case 'B': _cursorRow = Math.Min(Rows - 1, _cursorRow + count); break;
                case 'C': _cursorColumn = Math.Min(_columns - 1, _cursorColumn + count); break;
                case 'D': _cursorColumn = Math.Max(0, Math.Min(_cursorColumn, _columns) - count); break;
                case 'G': _cursorColumn = Math.Min(_columns - 1, count - 1); break;
                case 'd': _cursorRow = Math.Min(Rows - 1, count - 1); break;
                case 'H':
                case 'f':
                    _cursorRow = Math.Min(Rows - 1, count - 1);
                    // Positions are 1-based and clamped into the grid: "5;10" puts the cursor on
                    // row 4, column 9.
                    _cursorColumn = Math.Min(_columns - 1, Math.Max(1, args.Length > 1 ? args[1] : 1) - 1);
                    break;
                case 'J':
                    for (int r = 0; r < Rows; r++)
                    {
                        // Mode 0 blanks the rows below the cursor, 1 the rows above, and 2 or 3
                        // the whole screen. Modes 0 and 1 then also erase the cursor row from the
                        // cursor or up to it.
                        if (first == 2 || first == 3 || (first == 0 && r > _cursorRow) || (first == 1 && r < _cursorRow))
                        {
                            Array.Fill(_lines[r], ' ');
                        }
                    }
                    if (first < 2)
                    {
                        EraseInLine(first, line);
                    }
                    break;
                case 'K': EraseInLine(first, line); break;
                // Blanks count cells from the cursor without shifting the rest of the row.
                case 'X': Array.Fill(line, ' ', Math.Min(_cursorColumn, _columns), Math.Min(count, _columns - Math.Min(_cursorColumn, _columns))); break;
                case 'P':
                case '@':
                    // The column is clamped because the cursor may sit at _columns awaiting a
                    // wrap.
                    int at = Math.Min(_cursorColumn, _columns);
                    int n = Math.Min(count, _columns - at);
                    // P deletes n cells, shifting the rest left and blanking the right end; @
                    // inserts n blanks, shifting right and losing cells past the end. With 10
                    // columns, the cursor at 3 and count 2, P moves cells 5..9 to 3..7 and blanks
                    // 8..9.
                    if (command == 'P')
                    {
                        Array.Copy(line, at + n, line, at, _columns - at - n);
                        Array.Fill(line, ' ', _columns - n, n);
                    }
                    else
                    {
                        Array.Copy(line, at, line, at + n, _columns - at - n);
                        Array.Fill(line, ' ', at, n);
                    }
                    break;
            }
        }

        private void EraseInLine(int mode, char[] line)
        {
            int at = Math.Min(_cursorColumn, _columns);
            // Mode 0 blanks from the cursor to the end, 1 from the start through the cursor cell,
            // and any other value the whole row.
            if (mode == 0)
            {
                Array.Fill(line, ' ', at, _columns - at);
            }
            else
            {
                Array.Fill(line, ' ', 0, mode == 1 ? Math.Min(at + 1, _columns) : _columns);
            }
        }

        private void LineFeed()
        {
            if (_cursorRow < Rows - 1)
            {
                _cursorRow++;
                return;
            }
            // 到达底部时整屏上移一行
            _lines.RemoveAt(0);
            // The top row is discarded, so nothing is kept as scrollback, and the cursor stays on
            // the last row.
            _lines.Add(Widen(Array.Empty<char>()));
        }

        private void ResizeBuffer(int rows, BufferResizeKind kind)
        {
            while (_lines.Count > rows)
            {
                _lines.RemoveAt(kind == BufferResizeKind.AddRemoveTop ? 0 : _lines.Count - 1);
                // Removing from the top moves the cursor up with each removed row so it stays on
                // the same text, stopping at 0.
                if (kind == BufferResizeKind.AddRemoveTop)
                {
                    _cursorRow = Math.Max(0, _cursorRow - 1);
                }
            }
            while (_lines.Count < rows)
            {
                _lines.Insert(kind == BufferResizeKind.AddRemoveTop ? 0 : _lines.Count, Widen(Array.Empty<char>()));
            }
        }

        /// <summary>
        /// Returns a copy at the current width; given an empty array it yields a blank row.
        /// </summary>
        private char[] Widen(char[] line)
        {
            var result = new char[_columns];
            Array.Fill(result, ' ');
            Array.Copy(line, result, Math.Min(line.Length, _columns));
            return result;
        }
    }
}
