/*
 * Implements a WPF color picker whose canvas, hue slider, alpha slider and preset buttons all end
 * by setting SelectedColor. The SelectedColor change callback then derives the hex text, the
 * brush, the opaque copy and the pointer position from the new color. Setting SelectedColorBrush
 * from outside feeds back into SelectedColor only when the colors differ, so the two properties do
 * not loop. The canvas handlers record the last clicked point in _lastPosition, and a hue change
 * re-picks the color at that point. The Loaded handler paints the hue strip and palette once the
 * named parts exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;
using Helper = Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component.Buttons;

namespace Brireria.UI.Common.Component.Controls;

public partial class ColorPickerNoUpDown : UserControl
{
    /// <summary>
    /// Source of truth for the picker, defaulting to red. OnColorChanged recomputes every derived
    /// property from it.
    /// </summary>
    public static readonly DependencyProperty SelectedColorProperty =
        DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPickerNoUpDown),
            new FrameworkPropertyMetadata(Colors.Red, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnColorChanged));

    /// <summary>
    /// Written only by OnColorChanged, as the selected color with alpha forced to 255.
    /// </summary>
    public static readonly DependencyProperty SelectedColorNoAplhaProperty =
        DependencyProperty.Register("SelectedColorNoAplha", typeof(Color), typeof(ColorPickerNoUpDown),
            new FrameworkPropertyMetadata(Colors.Red, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// OnColorChanged writes eight hex digits in AARRGGBB order, for example "FFFF0000" for opaque
    /// red.
    /// </summary>
    public static readonly DependencyProperty SelectedColorHexProperty =
        DependencyProperty.Register("SelectedColorHex", typeof(string), typeof(ColorPickerNoUpDown),
            new PropertyMetadata("#FFFF0000"));


    /// <summary>
    /// Alpha as a rounded percentage, kept in step by OnAlphaChanged.
    /// </summary>
    public static readonly DependencyProperty AlphaIntProperty =
        DependencyProperty.Register("AlphaInt", typeof(int), typeof(ColorPickerNoUpDown),
            new PropertyMetadata(100));


    // 添加 Alpha 属性
    public static readonly DependencyProperty AlphaProperty =
        DependencyProperty.Register("Alpha", typeof(double), typeof(ColorPickerNoUpDown),
            new PropertyMetadata(1.0, OnAlphaChanged));


    /// <summary>
    /// Two-way brush view of SelectedColor. Each color change replaces it with a new
    /// SolidColorBrush.
    /// </summary>
    public static readonly DependencyProperty SelectedColorBrushProperty =
        DependencyProperty.Register("SelectedColorBrush", typeof(SolidColorBrush), typeof(ColorPickerNoUpDown),
            new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Red),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnSelectedColorBrushChanged));


    // 定义新的 DependencyProperty
    public static readonly DependencyProperty ShowTransparentProperty =
        DependencyProperty.Register(
            nameof(ShowTransparent),
            typeof(bool),
            typeof(ColorPickerNoUpDown),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                null));

    public static readonly DependencyProperty IsTexColorStyleProperty =
        DependencyProperty.Register(
            nameof(IsTexColorStyle),
            typeof(bool),
            typeof(ColorPickerNoUpDown),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                null));

    /// <summary>
    /// Last canvas point in pixels, stored before clamping. It starts at (0,0), which maps to
    /// saturation 0 and value 1.
    /// </summary>
    private Point _lastPosition;


    public ColorPickerNoUpDown()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The hue strip is built once, and the palette is rebuilt for the slider's current hue.
    /// </summary>
    private void ColorPickerNoUpDown_OnLoaded(object sender, RoutedEventArgs e)
    {
        UpdateHueGradient();
        UpdateColorPalette();
    }

    public Color SelectedColor
    {
        get => (Color)GetValue(SelectedColorProperty);
        set => SetValue(SelectedColorProperty, value);
    }

    public Color SelectedColorNoAplha
    {
        get => (Color)GetValue(SelectedColorNoAplhaProperty);
        set => SetValue(SelectedColorNoAplhaProperty, value);
    }

    public string SelectedColorHex
    {
        get => (string)GetValue(SelectedColorHexProperty);
        set => SetValue(SelectedColorHexProperty, value);
    }

    public double Alpha
    {
        get => (double)GetValue(AlphaProperty);
        set => SetValue(AlphaProperty, value);
    }

    public int AlphaInt
    {
        get => (int)GetValue(AlphaIntProperty);
        set => SetValue(AlphaIntProperty, value);
    }

    private static void OnAlphaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var self = (ColorPickerNoUpDown)d;
        // Example: Alpha 0.456 gives 45.6, which rounds to 46.
        self.AlphaInt = (int)Math.Round(self.Alpha * 100);
    }

    private static void OnSelectedColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ColorPickerNoUpDown self) return;
        if (e.NewValue is not SolidColorBrush brush) return;

        // OnColorChanged sets a fresh brush that re-enters this callback. The equality check stops
        // that round trip from setting SelectedColor again.
        if (!self.SelectedColor.Equals(brush.Color)) self.SelectedColor = brush.Color;
    }


    public SolidColorBrush SelectedColorBrush
    {
        get => (SolidColorBrush)GetValue(SelectedColorBrushProperty);
        set => SetValue(SelectedColorBrushProperty, value);
    }


    // 添加 ShowTransparent 属性
    public bool ShowTransparent
    {
        get => (bool)GetValue(ShowTransparentProperty);
        set => SetValue(ShowTransparentProperty, value);
    }

    public bool IsTexColorStyle
    {
        get => (bool)GetValue(IsTexColorStyleProperty);
        set => SetValue(IsTexColorStyleProperty, value);
    }


    private void ColorCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        UpdateSelectedColor(e.GetPosition(ColorCanvas));
        // Capturing the mouse keeps move and up events coming while dragging outside the canvas.
        // UpdateSelectedColor clamps the point to the canvas edge.
        Mouse.Capture(ColorCanvas);
    }

    private void ColorCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        UpdateSelectedColor(e.GetPosition(ColorCanvas));
        Mouse.Capture(null);
    }

    private void HueSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        UpdateColorPalette();
        // Keeps the same saturation and value point, so the selection follows the new hue.
        UpdateSelectedColor(_lastPosition);
    }

    private void AlphaSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Alpha is scaled and truncated to a byte: 0.5 gives 127.5, then 127. Only the alpha
        // channel changes.
        SelectedColor = Color.FromArgb(
            (byte)(Alpha * 255),
            SelectedColor.R,
            SelectedColor.G,
            SelectedColor.B);
    }


    private void PresetColor_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button) return;
        if (button.Background is not SolidColorBrush brush) return;
        // Any fully transparent preset becomes transparent black, whatever its RGB channels are.
        SelectedColor = brush.Color.A == 0 ? Color.FromArgb(0, 0, 0, 0) : brush.Color;
    }

    private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var self = (ColorPickerNoUpDown)d;
        var newColor = (Color)e.NewValue;

        self.SelectedColorHex = $"{newColor.A:X2}{newColor.R:X2}{newColor.G:X2}{newColor.B:X2}";
        // Runs for every color change, including values set by a binding, so the marker tracks
        // colors that were not picked on the canvas.
        self.UpdateColorPointer();
        self.SelectedColorBrush = new SolidColorBrush(newColor);
        self.SelectedColorNoAplha = Color.FromRgb(newColor.R, newColor.G, newColor.B);
    }

    private void UpdateHueGradient()
    {
        var hueGradient = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 0)
        };

        // Seven stops, at 0, 60, … 360 degrees, at offsets i/360. At 360 HsvToRgb takes its last
        // branch with x equal to 0, which gives red again, so both ends of the strip match.
        for (var i = 0; i <= 360; i += 60) hueGradient.GradientStops.Add(new GradientStop(HsvToRgb(i, 1, 1), i / 360.0));
        HueSlider.Background = hueGradient;
    }

    private void UpdateColorPalette()
    {
        var currentHue = HueSlider.Value;

        var gradient = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 1)
        };
        // Goes diagonally from white (saturation 0) at the top-left corner to the full hue at
        // offset 0.8, then stays at that hue to the corner.
        gradient.GradientStops.Add(new GradientStop(HsvToRgb(currentHue, 0, 1), 0));
        gradient.GradientStops.Add(new GradientStop(HsvToRgb(currentHue, 1, 1), 0.8));
        gradient.GradientStops.Add(new GradientStop(HsvToRgb(currentHue, 1, 1), 1));

        SaturationGradient.Fill = gradient;
    }

    private void UpdateSelectedColor(Point position)
    {
        _lastPosition = position;

        // 将像素坐标转换为百分比坐标
        var saturation = Math.Clamp(position.X / ColorCanvas.ActualWidth, 0, 1);
        // Y is inverted so the top edge is value 1. Example: on a 200×100 canvas, the point
        // (50,25) gives saturation 0.25 and value 0.75.
        var value = 1 - Math.Clamp(position.Y / ColorCanvas.ActualHeight,
            0, 1);
        // 根据坐标系变换后的百分比计算RGB颜色
        var rgb = HsvToRgb(HueSlider.Value, saturation, value);
        // Alpha comes from the Alpha property, not from the previous color.
        SelectedColor =
            Color.FromArgb((byte)(Alpha * 255), rgb.R,
                rgb.G,
                rgb.B);

        // WPF skips the property callback when the new color equals the old one, so this explicit
        // call still moves the pointer in that case.
        UpdateColorPointer();
    }

    private void UpdateColorPointer()
    {
        // The position is recomputed from the byte color, so the marker can sit slightly off the
        // exact click point. The 5-pixel offset shifts the marker up and to the left.
        var (_, saturation, value) = RgbToHsv(SelectedColor.R, SelectedColor.G, SelectedColor.B);
        var x = saturation * ColorCanvas.ActualWidth;
        var y = (1 - value) * ColorCanvas.ActualHeight;

        SelectedPoint.Margin = new Thickness(x - 5, y - 5, 0, 0);
        SelectedPoint.Visibility = Visibility.Visible;
    }


    /// <summary>
    /// Converts to hue in degrees and saturation and value in 0..1. A gray (delta 0) gets hue 0.
    /// Example: (0,0,255) has blue as its maximum, so h = (0 + 4) × 60 = 240, s = 1, v = 1.
    /// </summary>
    private static (double h, double s, double v) RgbToHsv(byte r, byte g, byte b)
    {
        var rd = r / 255.0;
        var gd = g / 255.0;
        var bd = b / 255.0;

        var max = Math.Max(rd, Math.Max(gd, bd));
        var min = Math.Min(rd, Math.Min(gd, bd));
        var delta = max - min;

        double h = 0;
        if (delta != 0)
        {
            if (max == rd)
                h = ((gd - bd) / delta % 6) * 60;
            else if (max == gd)
                h = ((bd - rd) / delta + 2) * 60;
            else if (max == bd)
                h = ((rd - gd) / delta + 4) * 60;

            // Only the red branch can go negative. Example: (255,0,128) gives -0.502 × 60 ≈ -30.1,
            // which becomes ≈ 329.9.
            if (h < 0) h += 360;
        }

        var s = max == 0 ? 0 : delta / max;
        var v = max;

        return (h, s, v);
    }

    /// <summary>
    /// Here c is the chroma, x is the middle component and m lifts all three channels to the value.
    /// Example: h = 120, s = 1, v = 1 gives c = 1 and x = 0, which lands in the h &lt; 180 branch
    /// as pure green. The byte casts truncate, so v = 0.5 with s = 0 gives 127.
    /// </summary>
    private static Color HsvToRgb(double h, double s, double v)
    {
        var c = v * s;
        var x = c * (1 - Math.Abs(h / 60 % 2 - 1));
        var m = v - c;

        double r, g, b;
        if (h < 60)
        {
            r = c;
            g = x;
            b = 0;
        }
        else if (h < 120)
        {
            r = x;
            g = c;
            b = 0;
        }
        else if (h < 180)
        {
            r = 0;
            g = c;
            b = x;
        }
        else if (h < 240)
        {
            r = 0;
            g = x;
            b = c;
        }
        else if (h < 300)
        {
            r = x;
            g = 0;
            b = c;
        }
        else
        {
            r = c;
            g = 0;
            b = x;
        }

        return Color.FromRgb(
            (byte)((r + m) * 255),
            (byte)((g + m) * 255),
            (byte)((b + m) * 255));
    }


    private void ColorPickerNoUpDownButton_Click(object sender, RoutedEventArgs e)
    {
        // IsOpen is bound two-way to the button's IsChecked, which the click has already toggled,
        // so the popup follows the button state, and StaysOpen false closes it on outside clicks.
        if (sender is System.Windows.Controls.Primitives.ToggleButton toggle)
            ColorPickerNoUpDownPopup.IsOpen = toggle.IsChecked == true;
        else
            ColorPickerNoUpDownPopup.IsOpen = !ColorPickerNoUpDownPopup.IsOpen;
    }

    private void ColorCanvas_MouseMove(object sender, MouseEventArgs e)
    {
        // Updates only while the left button is held, capturing the mouse again on each move.
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            UpdateSelectedColor(e.GetPosition(ColorCanvas));
            Mouse.Capture(ColorCanvas);
        }
    }

    private void Outer_MouseEnter(object sender, MouseEventArgs e)
    {
        if (sender is Border border)
        {
            // Hovering sets both the border and the toggle button to the BorderColor4 resource
            // brush.
            border.Background =
                Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("BorderColor4");
            ColorPickerNoUpDownButton.Background = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("BorderColor4");
        }
    }

    private void Outer_MouseLeave(object sender, MouseEventArgs e)
    {
        if (sender is Border border)
        {
            // Leaving restores both to the BorderColor2 resource brush.
            border.Background =
                Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("BorderColor2");
            ColorPickerNoUpDownButton.Background =
                Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("BorderColor2");
        }
    }
}
