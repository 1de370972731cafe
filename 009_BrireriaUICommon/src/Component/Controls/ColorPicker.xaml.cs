/*
 * A WPF color picker that keeps one selected color in step across several dependency properties,
 * with SelectedColor at the center: its change callback derives the hex string, the brush, the
 * opaque copy and the marker position. Input arrives from clicks and drags on the palette canvas
 * (X gives saturation, Y gives value), the hue slider, the alpha slider, the preset buttons, or a
 * SelectedColorBrush set from outside, which is copied back into SelectedColor only when the color
 * differs. Two static helpers convert between RGB and HSV with hue in degrees. A converter picks
 * one of two image resources from a boolean.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Controls;

/// <summary>
/// ColorPicker.xaml 的互動邏輯
/// </summary>
public partial class ColorPicker : UserControl
{
    /// <summary>
    /// Central property; every change runs OnColorChanged, which refreshes all derived properties
    /// and the marker.
    /// </summary>
    public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
        nameof(SelectedColor), typeof(Color), typeof(ColorPicker),
        new FrameworkPropertyMetadata(Colors.Red, FrameworkPropertyMetadataOptions.AffectsRender,
            OnColorChanged));

    /// <summary>
    /// Same RGB as SelectedColor with alpha forced to 255 by Color.FromRgb; OnColorChanged is the
    /// only code here that sets it.
    /// </summary>
    public static readonly DependencyProperty SelectedColorNoAplhaProperty = DependencyProperty.Register(
        nameof(SelectedColorNoAplha), typeof(Color), typeof(ColorPicker),
        new FrameworkPropertyMetadata(Colors.Red, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty SelectedColorHexProperty = DependencyProperty.Register(
        nameof(SelectedColorHex), typeof(string), typeof(ColorPicker), new PropertyMetadata("#FFFF0000"));

    /// <summary>
    /// Percentage form of Alpha, recomputed by OnAlphaChanged; the default 100 matches Alpha's
    /// default 1.0.
    /// </summary>
    public static readonly DependencyProperty AlphaIntProperty = DependencyProperty.Register(
        nameof(AlphaInt), typeof(int), typeof(ColorPicker), new PropertyMetadata(100));

    /// <summary>
    /// Opacity from 0 to 1, turned into the alpha byte whenever a color is built from the canvas or
    /// the alpha slider.
    /// </summary>
    public static readonly DependencyProperty AlphaProperty = DependencyProperty.Register(
        nameof(Alpha), typeof(double), typeof(ColorPicker), new PropertyMetadata(1.0, OnAlphaChanged));

    /// <summary>
    /// Linked both ways with SelectedColor: OnColorChanged stores a new brush, and
    /// OnSelectedColorBrushChanged writes the brush color back only when it differs, so the round
    /// trip ends after one pass.
    /// </summary>
    public static readonly DependencyProperty SelectedColorBrushProperty =
        DependencyProperty.Register(nameof(SelectedColorBrush), typeof(SolidColorBrush),
            typeof(ColorPicker),
            new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Red),
                FrameworkPropertyMetadataOptions.AffectsRender, OnSelectedColorBrushChanged));

    public static readonly DependencyProperty ShowTransparentProperty = DependencyProperty.Register(
        nameof(ShowTransparent), typeof(bool), typeof(ColorPicker),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, null));

    public static readonly DependencyProperty IsTexColorStyleProperty =
        DependencyProperty.Register(nameof(IsTexColorStyle), typeof(bool), typeof(ColorPicker),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, null));

    /// <summary>
    /// Last canvas point used, so a hue change keeps the saturation and value of the previous
    /// click; it starts at (0,0), which maps to white.
    /// </summary>
    private Point _lastPosition;

    public ColorPicker()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the hue strip and then the palette, which reads the current HueSlider.Value.
    /// </summary>
    private void ColorPicker_OnLoaded(object sender, RoutedEventArgs e)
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
        var ctrl = (ColorPicker)d;
        // Example: Alpha 0.456 gives 45.6, rounded to 46.
        ctrl.AlphaInt = (int)Math.Round(ctrl.Alpha * 100);
    }

    private static void OnSelectedColorBrushChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is ColorPicker ctrl)
        {
            if (e.NewValue is SolidColorBrush brush)
            {
                // This equality check is what stops the brush and color callbacks from setting
                // each other again.
                if (ctrl.SelectedColor.Equals(brush.Color) == false)
                {
                    ctrl.SelectedColor = brush.Color;
                }
            }
        }
    }

    public SolidColorBrush SelectedColorBrush
    {
        get => (SolidColorBrush)GetValue(SelectedColorBrushProperty);
        set => SetValue(SelectedColorBrushProperty, value);
    }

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
        // Capturing keeps move and up events coming when the pointer leaves the canvas; points
        // outside it are clamped in UpdateSelectedColor.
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
        // Redraws the palette for the new hue, then recomputes the color at the last point, so
        // only the hue changes.
        UpdateSelectedColor(_lastPosition);
    }

    private void AlphaSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Keeps RGB and replaces only alpha; the cast truncates, so Alpha 0.5 gives 127, not 128.
        SelectedColor = Color.FromArgb((byte)(Alpha * 255), SelectedColor.R, SelectedColor.G,
            SelectedColor.B);
    }

    private void PresetColor_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button button && button.Background is SolidColorBrush brush)
        {
            // Any fully transparent preset becomes transparent black, whatever RGB its brush
            // holds.
            SelectedColor = brush.Color.A == 0
                ? Color.FromArgb(0, 0, 0, 0)
                : brush.Color;
        }
    }

    private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var ctrl = (ColorPicker)d;
        var color = (Color)e.NewValue;
        // Uppercase AARRGGBB, two hex digits per channel; opaque red gives FFFF0000.
        ctrl.SelectedColorHex = $"{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        // The marker is placed from the color itself, so colors set from outside also move it.
        ctrl.UpdateColorPointer();
        ctrl.SelectedColorBrush = new SolidColorBrush(color);

        ctrl.SelectedColorNoAplha = Color.FromRgb(color.R, color.G, color.B);
    }

    private void UpdateHueGradient()
    {
        var gradient = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 0)
        };

        // Seven stops at 0, 60, ..., 360 degrees; 360 falls into HsvToRgb's last branch with x =
        // 0, so the strip ends on red as it began.
        for (int i = 0; i <= 360; i += 60)
        {
            gradient.GradientStops.Add(new GradientStop(HsvToRgb(i, 1, 1), i / 360.0));
        }

        HueSlider.Background = gradient;
    }

    private void UpdateColorPalette()
    {
        var hue = HueSlider.Value;
        var gradient = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 1)
        };

        // Diagonal from white (saturation 0) at the top-left corner to the full hue at 80 percent
        // of the way, held to the bottom-right corner.
        gradient.GradientStops.Add(new GradientStop(HsvToRgb(hue, 0, 1), 0));
        gradient.GradientStops.Add(new GradientStop(HsvToRgb(hue, 1, 1), 0.8));
        gradient.GradientStops.Add(new GradientStop(HsvToRgb(hue, 1, 1), 1.0));

        SaturationGradient.Fill = gradient;
    }

    private void UpdateSelectedColor(Point position)
    {
        _lastPosition = position;
        // Example: on a 200 by 100 canvas, point (50,25) gives saturation 0.25 and value 1 - 0.25
        // = 0.75.
        var saturation = Math.Clamp(position.X / ColorCanvas.ActualWidth, 0, 1);
        var value = 1 - Math.Clamp(position.Y / ColorCanvas.ActualHeight, 0, 1);
        var hue = HueSlider.Value;
        var argbColor = HsvToRgb(hue, saturation, value);

        // Keeps the current opacity; the HSV result itself is always opaque.
        SelectedColor =
            Color.FromArgb((byte)(Alpha * 255), argbColor.R, argbColor.G, argbColor.B);
        UpdateColorPointer();
    }

    private void UpdateColorPointer()
    {
        // Only saturation and value place the marker; the returned hue is unused, so any gray
        // lands on the left edge.
        var (hue, saturation, value) = RgbToHsv(SelectedColor.R, SelectedColor.G, SelectedColor.B);

        var x = saturation * ColorCanvas.ActualWidth;
        var y = (1 - value) * ColorCanvas.ActualHeight;

        // Shifts the marker 5 units up and left of the computed point.
        SelectedPoint.Margin = new Thickness(x - 5, y - 5, 0, 0);
        SelectedPoint.Visibility = Visibility.Visible;
    }

    private static (double hue, double saturation, double value) RgbToHsv(byte r, byte g, byte b)
    {
        double rd = r / 255.0;
        double gd = g / 255.0;
        double bd = b / 255.0;
        double max = Math.Max(rd, Math.Max(gd, bd));
        double min = Math.Min(rd, Math.Min(gd, bd));
        double delta = max - min;
        double hue = 0;

        // A delta of zero means a gray, whose hue stays 0.
        if (delta != 0)
        {
            if (max == rd)
            {
                // Can be negative when blue exceeds green; for (255,0,128) it gives about -0.502,
                // times 60 is -30.1, and adding 360 gives 329.9.
                hue = ((gd - bd) / delta) % 6;
            }
            else if (max == gd)
            {
                hue = (bd - rd) / delta + 2;
            }
            else if (max == bd)
            {
                hue = (rd - gd) / delta + 4;
            }

            hue *= 60;
            if (hue < 0) hue += 360;
        }

        // Saturation is delta/max, taken as 0 for black so max = 0 never divides.
        return (hue, max == 0 ? 0 : delta / max, max);
    }

    /// <summary>
    /// Expects hue in degrees from 0 to 360 and s, v from 0 to 1; c is the chroma, x the
    /// second-largest component, m the amount added to lift all three. Example: h 30, s 1, v 1
    /// gives c 1, x 0.5, m 0, so (255,127,0).
    /// </summary>
    private static Color HsvToRgb(double h, double s, double v)
    {
        double c = v * s;
        double x = c * (1 - Math.Abs((h / 60) % 2 - 1));
        double m = v - c;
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

        // Casting truncates rather than rounds, and the result is always opaque.
        return Color.FromRgb(
            (byte)((r + m) * 255),
            (byte)((g + m) * 255),
            (byte)((b + m) * 255));
    }

    private void ColorPickerButton_Click(object sender, RoutedEventArgs e)
    {
        // Each click flips the popup between open and closed.
        ColorPickerPopup.IsOpen = !ColorPickerPopup.IsOpen;
    }

    private void ColorCanvas_MouseMove(object sender, MouseEventArgs e)
    {
        // Acts only while the left button is held, and reasserts capture on each move.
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
            // Hover switches the outer border and the button together to the BorderColor4
            // resource; leaving sets both back to BorderColor2.
            border.Background = Base.Utils.Helper.ResourceDictionaryManager
                .GetResourceObj<SolidColorBrush>("BorderColor4");
            ColorPickerButton.Background = Base.Utils.Helper.ResourceDictionaryManager
                .GetResourceObj<SolidColorBrush>("BorderColor4");
        }
    }

    private void Outer_MouseLeave(object sender, MouseEventArgs e)
    {
        if (sender is Border border)
        {
            border.Background = Base.Utils.Helper.ResourceDictionaryManager
                .GetResourceObj<SolidColorBrush>("BorderColor2");
            ColorPickerButton.Background = Base.Utils.Helper.ResourceDictionaryManager
                .GetResourceObj<SolidColorBrush>("BorderColor2");
        }
    }
}

/// <summary>
/// Maps false to the background drawing image and true to the foreground one; any non-boolean value
/// gives null.
/// </summary>
internal class BooleanToColorStyleImageConverter : System.Windows.Data.IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
    {
        if (value is bool isShow)
        {
            if (isShow == false)
            {
                return Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>(
                    "Program_BackgroundDrawingImage");
            }

            return Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>(
                "Program_ForegroundDrawingImage");
        }

        return null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
    {
        // Gives false whatever the input, so a two-way binding always writes false back.
        return false;
    }
}
