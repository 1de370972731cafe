using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Brireria.UI.Toolsmenu.View.SSHResource.Resource
{
    /// <summary>
    /// Whether buffer lines are added or removed at the top or the bottom.
    /// </summary>
    internal enum BufferResizeKind
    {
        AddRemoveTop,
        AddRemoveBottom
    }

    /// <summary>
    /// Kinds of terminal output: plain text, CSI, OSC, single escape, or control code.
    /// </summary>
    internal enum SequenceType
    {
        Text,
        Csi,
        Osc,
        SingleEscape,
        ControlCode
    }
}
