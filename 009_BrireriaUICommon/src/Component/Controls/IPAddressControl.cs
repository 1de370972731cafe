/*
 * Edits a dotted IPv4-style address in four templated numeric boxes and keeps them in step with
 * the two-way IP dependency property. Edits flow from the boxes through TextBoxBase_OnTextChanged,
 * which rebuilds IP and raises IPValidated. Setting IP from outside runs IPChangedCallback and
 * UpdateParts, which split the string back into the boxes. Key handlers move focus between boxes
 * in the list order built by OnApplyTemplate. They use currentNumbericTextBox, which each box's
 * GotFocus updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component.Textboxs;

namespace Brireria.UI.Common.Component.Controls;

public class IpAddressControl : Control
{
    /// <summary>
    /// Binds two-way by default, so a bound source receives the address rebuilt on every box edit
    /// without Mode being set explicitly.
    /// </summary>
    public static readonly DependencyProperty IPProperty =
        DependencyProperty.Register("IP", typeof(string), typeof(IpAddressControl),
            new FrameworkPropertyMetadata("127.0.0.1", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                IPChangedCallback));

    public static readonly Regex IpRegex = new(
        @"^(((\d{1,2})|(1\d{1,2})|(2[0-4]\d)|(25[0-5])|(\s*))\.){3}((\d{1,2})|(1\d{1,2})|(2[0-4]\d)|(25[0-5])|(\s*))",
        RegexOptions.None, TimeSpan.FromSeconds(1));

    public static readonly Regex IpOrDomain = new(
        @"^((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$|^(?=.{1,253})(?!-)[A-Za-z0-9-]{1,63}(?<!-)(\.[A-Za-z]{2,})+$",
        RegexOptions.None, TimeSpan.FromSeconds(1));


    private const string DefaultIP = "127.0.0.1";
    private IPNumbericTextBox? currentNumbericTextBox;
    private IPNumbericTextBox? IPPart1;
    private IPNumbericTextBox? IPPart2;
    private IPNumbericTextBox? IPPart3;
    private IPNumbericTextBox? IPPart4;
    private readonly List<IPNumbericTextBox> numbericTextBoxs = [];

    /// <summary>
    /// Accepts text made of 0–255 octets or blanks, each optionally wrapped in dots, such as
    /// "192.168." or ".5". The preview handler uses it to recognize multi-part entries.
    /// </summary>
    private static readonly Regex PartIpRegex = new(
        @"^(\.?(2[0-4]\d|25[0-5]|(1\d{2})|([1-9]?[0-9])|(\s*))\.?)+$",
        RegexOptions.None, TimeSpan.FromSeconds(1));


    static IpAddressControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(IpAddressControl), new FrameworkPropertyMetadata(typeof(IpAddressControl)));
    }

    public IpAddressControl()
    {
        KeyUp += IpAddressControlKeyUp;
        KeyDown += IpAddressControlKeyDown;
        GotFocus += IpAddressControl_GotFocus;
    }

    public string IP
    {
        get => (string)GetValue(IPProperty);
        set => SetValue(IPProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // IPPart1 becomes the initial current box, so focusing the control before any box has been
        // clicked lands in the first part.
        IPPart1 = GetTemplateChild("IPPart1") as IPNumbericTextBox;
        if (IPPart1 != null)
        {
            numbericTextBoxs.Add(IPPart1);
            currentNumbericTextBox = IPPart1;
        }

        IPPart2 = GetTemplateChild("IPPart2") as IPNumbericTextBox;
        if (IPPart2 != null) numbericTextBoxs.Add(IPPart2);

        IPPart3 = GetTemplateChild("IPPart3") as IPNumbericTextBox;
        if (IPPart3 != null) numbericTextBoxs.Add(IPPart3);

        IPPart4 = GetTemplateChild("IPPart4") as IPNumbericTextBox;
        if (IPPart4 != null) numbericTextBoxs.Add(IPPart4);

        // Shows the IP set before the parts existed.
        UpdateParts(this);

        // Handlers are attached only after UpdateParts, so filling the boxes from the initial IP
        // does not run TextBoxBase_OnTextChanged and write a rebuilt string back into IP.
        foreach (var item in numbericTextBoxs)
        {
            item.PreviewTextChanged += IPNumbericTextBox_OnPreviewTextChanged;
            item.GotFocus += NumbericTextBox_GotFocus;
        }

        // 绑定所有文本框的TextChanged事件
        foreach (var item in numbericTextBoxs)
            item.TextChanged += TextBoxBase_OnTextChanged;
    }

    private void IpAddressControl_GotFocus(object sender, RoutedEventArgs e)
    {
        if (currentNumbericTextBox != null) currentNumbericTextBox.Focus();
    }

    /// <summary>
    /// Holds the current box's index at KeyDown. KeyUp compares against it, so auto-advance happens
    /// only when focus did not move between the two events.
    /// </summary>
    private int indexOfTextBox;

    private void IpAddressControlKeyDown(object sender, KeyEventArgs e)
    {
        indexOfTextBox = numbericTextBoxs.IndexOf(currentNumbericTextBox);
        // Tab moves to the next box and is handled. In the last box it is left unhandled, so
        // normal tab navigation leaves the control.
        if (e.Key == Key.Tab)
        {
            var index = numbericTextBoxs.IndexOf(currentNumbericTextBox);
            if (index % numbericTextBoxs.Count == numbericTextBoxs.Count - 1)
                return;
            var newindex = (index + 1) % numbericTextBoxs.Count;
            numbericTextBoxs[newindex].Focus();
            if (!string.IsNullOrEmpty(numbericTextBoxs[newindex].Text))
                numbericTextBoxs[newindex].SelectAll();
            e.Handled = true;
        }
        else if (e.Key == Key.Space)
        {
            e.Handled = true;
        }
    }

    private void IpAddressControlKeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Tab)
        {
            e.Handled = true;
        }
        else if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
        {
            // 如果触发Decimal或NumPadDecimal，则手动跳转至下一个文本框
            if (currentNumbericTextBox != null && currentNumbericTextBox.Text.Length > 0)
            {
                // A period in a non-empty box normalizes it ("007" becomes "7") and jumps onward.
                // An empty box keeps focus, so a leading period does not skip a part.
                ProcessLeadingZeros(currentNumbericTextBox);
                var indexITem = numbericTextBoxs.IndexOf(currentNumbericTextBox);
                if (indexITem % numbericTextBoxs.Count == numbericTextBoxs.Count - 1) return;

                var newIndex = (indexITem + 1) % numbericTextBoxs.Count;
                numbericTextBoxs[newIndex].Focus();
                if (!string.IsNullOrEmpty(numbericTextBoxs[newIndex].Text)) numbericTextBoxs[newIndex].SelectAll();
            }
        }
        else if (e.Key == Key.Delete || e.Key == Key.Back)
        {
            // Backspace or Delete in an already empty box moves to the previous box with the caret
            // after its text, so deleting continues across parts. In the first box the key is left
            // unhandled.
            if (currentNumbericTextBox != null && currentNumbericTextBox.Text.Length == 0)
            {
                var indexItem = numbericTextBoxs.IndexOf(currentNumbericTextBox);
                if (indexItem > 0)
                {
                    var newIndex = (indexItem - 1) % numbericTextBoxs.Count;
                    numbericTextBoxs[newIndex].Focus();

                    if (!string.IsNullOrEmpty(numbericTextBoxs[newIndex].Text))
                        numbericTextBoxs[newIndex].SelectionStart = numbericTextBoxs[newIndex].Text.Length;

                    e.Handled = true;
                }
            }
        }
        else if (currentNumbericTextBox != null)
        {
            var index = numbericTextBoxs.IndexOf(currentNumbericTextBox);
            if (index == indexOfTextBox)
            {
                // Text is captured before normalizing, so a third digit still advances when zeros
                // shrink it. Typing "007" stores "7" and moves on, while "19" stays put until
                // "192".
                var oldText = currentNumbericTextBox.Text;
                ProcessLeadingZeros(currentNumbericTextBox);

                if (oldText.Length < 3) return;
                if (!((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))) return;

                if (index % numbericTextBoxs.Count == numbericTextBoxs.Count - 1) return;

                var newIndex = (index + 1) % numbericTextBoxs.Count;
                numbericTextBoxs[newIndex].Focus();
                if (!string.IsNullOrEmpty(numbericTextBoxs[newIndex].Text))
                    numbericTextBoxs[newIndex].SelectAll();
            }
        }
    }


    /// <summary>
    /// Collapses an all-zero part to "0" and strips leading zeros through int parsing, so "000"
    /// becomes "0" and "012" becomes "12". Empty or non-numeric text is left as is because TryParse
    /// fails.
    /// </summary>
    private void ProcessLeadingZeros(IPNumbericTextBox textBox)
    {
        // 处理全为零的情况
        var text = textBox.Text;
        if (text.Length > 1)
            if (text.All(c => c == '0'))
            {
                textBox.Text = "0";
                return;
            }

        // 处理非全为零的情况
        if (int.TryParse(text, out var number)) textBox.Text = number.ToString();
    }

    public event EventHandler<string> IPValidated;
    public event EventHandler<string> IPInvalidated;

    private void NumbericTextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        // Uses OriginalSource so the box that actually received focus is recorded; a source that
        // is not a box sets the field to null.
        currentNumbericTextBox = e.OriginalSource as IPNumbericTextBox;
    }

    private void IPNumbericTextBox_OnPreviewTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is not IPNumbericTextBox textbox) return;

        if (PartIpRegex.IsTryMatch(textbox.Text))
        {
            var parts = textbox.Text.Split('.');

            if (parts.Length == 1) return;

            var currentIndex = numbericTextBoxs.IndexOf(textbox);
            var j = 0;

            for (var i = currentIndex; i < numbericTextBoxs.Count; i++)
            {
                while (j < parts.Length && string.IsNullOrEmpty(parts[j]))
                    j++;

                if (j >= parts.Length)
                    break;
                var part = parts[j];
                if (part.Length > 1)
                    if (part.All(c => c == '0'))
                    {
                        part = "0";
                    }
                    else if (int.TryParse(part, out var result))
                    {
                        part = result.ToString();
                    }

                numbericTextBoxs[i].Text = part;
                j++;
            }
        }
    }

    private void TextBoxBase_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        var part1 = IPPart1?.Text ?? string.Empty;
        var part2 = IPPart2?.Text ?? string.Empty;
        var part3 = IPPart3?.Text ?? string.Empty;
        var part4 = IPPart4?.Text ?? string.Empty;

        if (part1.All(c => c == '0') && part1.Length > 1) part1 = "0";
        if (part2.All(c => c == '0') && part2.Length > 1) part2 = "0";
        if (part3.All(c => c == '0') && part3.Length > 1) part3 = "0";
        if (part4.All(c => c == '0') && part4.Length > 1) part4 = "0";

        if (int.TryParse(part1, out var part1num))
            part1 = part1num.ToString();
        if (int.TryParse(part2, out var part2num))
            part2 = part2num.ToString();
        if (int.TryParse(part3, out var part3num))
            part3 = part3num.ToString();
        if (int.TryParse(part4, out var part4num))
            part4 = part4num.ToString();

        var ip = $"{part1}.{part2}.{part3}.{part4}";
        IP = ip;
        OnIPValidated(ip);
    }

    /// <summary>
    /// Ignores null and whitespace values, so clearing IP leaves the boxes showing their previous
    /// parts.
    /// </summary>
    private static void IPChangedCallback(DependencyObject dependencyObject,
        DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyPropertyChangedEventArgs.NewValue == null) return;

        if (dependencyObject is IpAddressControl control)
        {
            if (string.IsNullOrWhiteSpace(control.IP)) return;
            control.UpdateParts(control);
        }
    }

    private void UpdateParts(IpAddressControl control)
    {
        try
        {
            var parts = control.IP.Split('.');
            for (var i = 0; i < parts.Length && i < 4; i++)
            {
                var part = parts[i];
                if (part.Length > 1)
                    if (part.All(c => c == '0'))
                    {
                        part = "0";
                    }
                    else if (int.TryParse(part, out var result))
                    {
                        part = result.ToString();
                    }

                switch (i)
                {
                    case 0:
                        if (control.IPPart1 != null) control.IPPart1.Text = part;
                        break;
                    case 1:
                        if (control.IPPart2 != null) control.IPPart2.Text = part;
                        break;
                    case 2:
                        if (control.IPPart3 != null) control.IPPart3.Text = part;
                        break;
                    case 3:
                        if (control.IPPart4 != null) control.IPPart4.Text = part;
                        break;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    protected virtual void OnIPValidated(string ip)
    {
        IPValidated?.Invoke(this, ip);
    }

    protected virtual void OnIPInvalidated(string ip)
    {
        IPInvalidated?.Invoke(this, ip);
    }
}
