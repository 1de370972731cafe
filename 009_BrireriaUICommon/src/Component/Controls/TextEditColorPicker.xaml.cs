/*
 * A popup colour picker: hue comes from a slider, saturation and brightness from a point on a
 * canvas, opacity from the alpha value, or a whole colour from a preset button, and each path ends
 * by writing SelectedColor. Each change to SelectedColor runs OnColorChanged, which derives the
 * hex string, the pointer marker, the brush and the opaque copy from it. Assigning
 * SelectedColorBrush from outside feeds its colour back into SelectedColor, and an equality check
 * stops the two from looping. The RGB and HSV conversions are done locally, with hue in degrees
 * from 0 to 360 and saturation and value from 0 to 1.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Controls;

/// <summary>
/// TextEditColorPicker.xaml 的交互逻辑
/// </summary>
public partial class TextEditColorPicker : UserControl
{
    /// <summary>
    /// The picked colour, including alpha, defaulting to opaque red. Its change callback drives all
    /// the derived properties, so writing this property is how code changes the colour.
    /// </summary>
    public static readonly DependencyProperty SelectedColorProperty
        = DependencyProperty.Register(
            nameof(SelectedColor),
            typeof(Color),
            typeof(TextEditColorPicker),
            new FrameworkPropertyMetadata(
                defaultValue: Colors.Red,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                propertyChangedCallback: OnColorChanged)
        );

    /// <summary>
    /// Opaque copy of SelectedColor with alpha forced to 255. It is written by OnColorChanged, and
    /// setting it directly does not change SelectedColor.
    /// </summary>
    public static readonly DependencyProperty SelectedColorNoAplhaProperty
        = DependencyProperty.Register(
            nameof(SelectedColorNoAplha),
            typeof(Color),
            typeof(TextEditColorPicker),
            new FrameworkPropertyMetadata(
                defaultValue: Colors.Red,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
        );

    /// <summary>
    /// OnColorChanged writes eight uppercase hex digits in A, R, G, B order with no leading '#'.
    /// </summary>
    public static readonly DependencyProperty SelectedColorHexProperty
        = DependencyProperty.Register(
            nameof(SelectedColorHex),
            typeof(string),
            typeof(TextEditColorPicker),
            new PropertyMetadata("#FFFF0000")
        );

    /// <summary>
    /// Alpha as a whole percentage, kept in step by OnAlphaChanged. Nothing here copies it back
    /// into Alpha.
    /// </summary>
    public static readonly DependencyProperty AlphaIntProperty
        = DependencyProperty.Register(
            nameof(AlphaInt),
            typeof(int),
            typeof(TextEditColorPicker),
            new PropertyMetadata(100)
        );

    /// <summary>
    /// Opacity from 0 to 1. A change only updates AlphaInt; the colour's alpha byte is recomputed
    /// from this value in AlphaSlider_ValueChanged and UpdateSelectedColor.
    /// </summary>
    public static readonly DependencyProperty AlphaProperty
        = DependencyProperty.Register(
            nameof(Alpha),
            typeof(double),
            typeof(TextEditColorPicker),
            new PropertyMetadata(
                1.0,
                OnAlphaChanged)
        );

    /// <summary>
    /// Brush form of SelectedColor. OnColorChanged replaces it with a new brush on every colour
    /// change, and an outside assignment pushes its colour into SelectedColor.
    /// </summary>
    public static readonly DependencyProperty SelectedColorBrushProperty
        = DependencyProperty.Register(
            nameof(SelectedColorBrush),
            typeof(SolidColorBrush),
            typeof(TextEditColorPicker),
            new FrameworkPropertyMetadata(
                defaultValue: new SolidColorBrush(Colors.Red),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnSelectedColorBrushChanged)
            );

    public static readonly DependencyProperty ShowTransparentProperty
    = DependencyProperty.Register(
        nameof(ShowTransparent),
        typeof(bool),
        typeof(TextEditColorPicker),
        new FrameworkPropertyMetadata(
            defaultValue: false,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            propertyChangedCallback: null)
        );

    public static readonly DependencyProperty IsTexColorStyleProperty
        = DependencyProperty.Register(
            nameof(IsTexColorStyle),
            typeof(bool),
            typeof(TextEditColorPicker),
            new FrameworkPropertyMetadata(
                defaultValue: false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                propertyChangedCallback: null)
        );

    /// <summary>
    /// Last canvas point clicked or dragged, so a hue change keeps the same saturation and
    /// brightness. Before any click it is (0,0), which maps to saturation 0 and brightness 1, i.e.
    /// white.
    /// </summary>
    private Point _lastPosition;

    public TextEditColorPicker()
    {
        InitializeComponent();
    }

    private void TextEditColorPicker_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Both gradients are built once the control has loaded; the palette also reads the hue
        // slider's current value.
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
        var picker = (TextEditColorPicker)d;

        // Rounds to the nearest percent, so an Alpha of 0.456 gives 46.
        picker.AlphaInt = (int)Math.Round(picker.Alpha * 100);
    }

    private static void OnSelectedColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TextEditColorPicker textEditColorPicker)
        {
            if (e.NewValue is SolidColorBrush solidColorBrush)
            {
                // This check ends the round trip: OnColorChanged sets this brush, and without the
                // check its callback would set SelectedColor again. A null or non-solid brush is
                // ignored.
                if (!textEditColorPicker.SelectedColor.Equals(solidColorBrush.Color))
                {
                    textEditColorPicker.SelectedColor = solidColorBrush.Color;
                }
            }
        }
    }

    public SolidColorBrush SelectedColorBrush
    {
        get { return (SolidColorBrush)GetValue(SelectedColorBrushProperty); }
        set
        {
            SetValue(SelectedColorBrushProperty, value);
        }
    }

    public bool ShowTransparent
    {
        get { return (bool)GetValue(ShowTransparentProperty); }
        set { SetValue(ShowTransparentProperty, value); }
    }

    public bool IsTexColorStyle
    {
        get { return (bool)GetValue(IsTexColorStyleProperty); }
        set { SetValue(IsTexColorStyleProperty, value); }
    }

    private void ColorCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        UpdateSelectedColor(e.GetPosition(ColorCanvas));
        // Capture keeps move and up events coming to the canvas while the pointer is dragged
        // outside it; the clamps in UpdateSelectedColor hold the colour at the edge.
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
        // Recomputes the colour under the new hue at the same saturation and brightness point.
        UpdateSelectedColor(_lastPosition);
    }

    private void AlphaSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Keeps RGB and replaces only the alpha byte. The cast truncates, so an Alpha of 0.5 gives
        // 127, not 128.
        SelectedColor = Color.FromArgb(
            (byte)(Alpha * 255), SelectedColor.R, SelectedColor.G, SelectedColor.B);
    }

    private void PresetColor_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button btn && btn.Background is SolidColorBrush brush)
        {
            // 当点击透明色板块(A通道为0)时，确保设置为完全透明(0,0,0,0)
            SelectedColor = brush.Color.A == 0
                ? Color.FromArgb(0, 0, 0, 0) // 透明色专用处理
                : brush.Color;
        }
    }

    private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var picker = (TextEditColorPicker)d;
        var color = (Color)e.NewValue;
        // For example A=255, R=0, G=128, B=255 gives FF0080FF.
        picker.SelectedColorHex = $"{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        picker.UpdateColorPointer();

        // The new brush re-enters OnSelectedColorBrushChanged, which finds the same colour and
        // does nothing more.
        picker.SelectedColorBrush = new SolidColorBrush(color);
        picker.SelectedColorNoAplha = Color.FromRgb(color.R, color.G, color.B);
    }

    private void UpdateHueGradient()
    {
        var hueGradient = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 0)
        };

        // Seven stops at 0, 60, … 360 degrees, spread evenly along the track. 360 falls into
        // HsvToRgb's last branch and gives red again, so both ends match.
        for (int i = 0; i <= 360; i += 60)
        {
            hueGradient.GradientStops.Add(
                new GradientStop(HsvToRgb(i, 1, 1), i / 360.0));
        }

        HueSlider.Background = hueGradient;
    }

    private void UpdateColorPalette()
    {
        var hue = HueSlider.Value;
        var saturationGradient = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 1)
        };

        // The stops run along the top-left to bottom-right diagonal. This is only the visual;
        // UpdateSelectedColor reads saturation from X and brightness from Y separately.
        saturationGradient.GradientStops.Add(
            new GradientStop(HsvToRgb(hue, 0, 1), 0));  // 左上（白色）
        saturationGradient.GradientStops.Add(
            new GradientStop(HsvToRgb(hue, 1, 1), 0.8));
        saturationGradient.GradientStops.Add(
            new GradientStop(HsvToRgb(hue, 1, 1), 1));    // 右下（色相）

        SaturationGradient.Fill = saturationGradient;
    }

    private void UpdateSelectedColor(Point position)
    {
        _lastPosition = position;

        // On a 200×100 canvas, point (50,25) gives saturation 0.25 and brightness 0.75. Points
        // outside the canvas are clamped to its edges.
        double saturation = Math.Clamp(position.X / ColorCanvas.ActualWidth, 0, 1);
        double brightness = 1 - Math.Clamp(position.Y / ColorCanvas.ActualHeight, 0, 1);

        var rgb = HsvToRgb(HueSlider.Value, saturation, brightness);
        SelectedColor = Color.FromArgb(
            (byte)(Alpha * 255), rgb.R, rgb.G, rgb.B);

        // Called here as well because the property callback does not run when the new colour
        // equals the old one, and the marker must still follow the click.
        UpdateColorPointer();
    }

    private void UpdateColorPointer()
    {
        // Hue is ignored. The marker depends only on saturation for X and value for Y, the inverse
        // of the mapping in UpdateSelectedColor.
        var (h, s, v) = RgbToHsv(SelectedColor.R, SelectedColor.G, SelectedColor.B);

        double x = s * ColorCanvas.ActualWidth;
        double y = (1 - v) * ColorCanvas.ActualHeight;

        // Shifted 5 units left and up so the marker is drawn around the point instead of starting
        // at it.
        SelectedPoint.Margin = new Thickness(x - 5, y - 5, 0, 0);
        SelectedPoint.Visibility = Visibility.Visible;
    }

    #region 颜色转换算法

    private static (double h, double s, double v) RgbToHsv(byte r, byte g, byte b)
    {
        double rf = r / 255.0;
        double gf = g / 255.0;
        double bf = b / 255.0;

        double max = Math.Max(rf, Math.Max(gf, bf));
        double min = Math.Min(rf, Math.Min(gf, bf));
        double delta = max - min;

        double h = 0;
        if (delta != 0)
        {
            // C#'s % keeps the sign, so a negative hue is fixed by adding 360 below. For example,
            // (255,0,128) gives -0.502, then -30.1, then 329.9 degrees.
            if (max == rf) h = ((gf - bf) / delta) % 6;
            else if (max == gf) h = ((bf - rf) / delta) + 2;
            else if (max == bf) h = ((rf - gf) / delta) + 4;

            h *= 60;
            if (h < 0) h += 360;
        }

        // Saturation is the chroma divided by the largest channel, or 0 for black. Value is the
        // largest channel.
        return (h, max == 0 ? 0 : delta / max, max);
    }

    private static Color HsvToRgb(double h, double s, double v)
    {
        // c is the chroma, x the middle component, and m the amount added to all three channels to
        // reach brightness v.
        double c = v * s;
        double x = c * (1 - Math.Abs((h / 60) % 2 - 1));
        double m = v - c;

        (double r, double g, double b) = h switch
        {
            < 60 => (c, x, 0.0),
            < 120 => (x, c, 0.0),
            < 180 => (0.0, c, x),
            < 240 => (0.0, x, c),
            < 300 => (x, 0.0, c),
            _ => (c, 0.0, x)
        };

        // The casts truncate, so grey at v 0.5 yields 127 per channel. A hue of 300 or more,
        // including 360, falls to the final branch.
        return Color.FromRgb(
            (byte)((r + m) * 255),
            (byte)((g + m) * 255),
            (byte)((b + m) * 255));
    }

    #endregion

    private void TextEditColorPickerButton_Click(object sender, RoutedEventArgs e)
    {
        TextEditColorPickerPopup.IsOpen = !TextEditColorPickerPopup.IsOpen;
    }

    private void ColorCanvas_MouseMove(object sender, MouseEventArgs e)
    {
        // The colour is updated only while the left button is held, so plain hovering leaves it
        // unchanged.
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            UpdateSelectedColor(e.GetPosition(ColorCanvas));
            Mouse.Capture(ColorCanvas);
        }
    }
}
