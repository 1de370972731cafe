/*
 * Replaces the standard Slider visuals with a templated track, placing the thumb by its left
 * margin and sizing the progress bar to follow it. Clicking the track or the thumb sets Value from
 * the pointer position, while dragging converts pixel movement into a value change. Value and size
 * changes re-run UpdateThumbPosition, and UpdateThumbImage chooses CurrentLeftIcon from the min,
 * max or default image for the template to show. All of this acts only once OnApplyTemplate has
 * found the named parts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Controls;

[TemplatePart(Name = "PART_TrackBackground", Type = typeof(Border))]
[TemplatePart(Name = "PART_ProgressTrack", Type = typeof(Border))]
[TemplatePart(Name = "PART_Thumb", Type = typeof(Thumb))]
[TemplatePart(Name = "PART_DefaultLeftIcon", Type = typeof(Image))]
public class ImageSlider : Slider
{
    /// <summary>
    /// Output of UpdateThumbImage for the template to bind. Setting it reruns the shared change
    /// callback, which stops there because WPF skips change callbacks when a property is set to the
    /// value it already has.
    /// </summary>
    public static readonly DependencyProperty CurrentLeftIconProperty =
        DependencyProperty.Register("CurrentLeftIcon",
            typeof(ImageSource),
            typeof(ImageSlider),
            new PropertyMetadata(null, OnThumbImageChanged));

    public static readonly DependencyProperty DefaultLeftIconProperty =
        DependencyProperty.Register("DefaultLeftIcon",
            typeof(ImageSource),
            typeof(ImageSlider),
            new PropertyMetadata(null, OnThumbImageChanged));

    public static readonly DependencyProperty ThumbImageProperty =
        DependencyProperty.Register("ThumbImage",
            typeof(ImageSource),
            typeof(ImageSlider),
            new PropertyMetadata(null, OnThumbImageChanged));

    public static readonly DependencyProperty MinThumbImageProperty =
        DependencyProperty.Register("MinThumbImage",
            typeof(ImageSource),
            typeof(ImageSlider),
            new PropertyMetadata(null, OnThumbImageChanged));

    public static readonly DependencyProperty MaxThumbImageProperty =
        DependencyProperty.Register("MaxThumbImage",
            typeof(ImageSource),
            typeof(ImageSlider),
            new PropertyMetadata(null, OnThumbImageChanged));

    /// <summary>
    /// Used as the thumb width in UpdateThumbPosition while the thumb's ActualWidth is still 0,
    /// such as before the first layout pass. Changing it repositions the thumb.
    /// </summary>
    public static readonly DependencyProperty ThumbSizeProperty =
        DependencyProperty.Register("ThumbSize",
            typeof(double),
            typeof(ImageSlider),
            new PropertyMetadata(14.0, OnThumbSizeChanged));

    public static readonly DependencyProperty TrackBackgroundColorProperty =
        DependencyProperty.Register("TrackBackgroundColor",
            typeof(Brush),
            typeof(ImageSlider),
            new PropertyMetadata(new SolidColorBrush(
                (Color)ColorConverter.ConvertFromString("#E5E5E5"))));

    public static readonly DependencyProperty ProgressForegroundColorProperty =
        DependencyProperty.Register("ProgressForegroundColor",
            typeof(Brush),
            typeof(ImageSlider),
            new PropertyMetadata(new SolidColorBrush(Colors.White)));

    static ImageSlider()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageSlider),
            new FrameworkPropertyMetadata(typeof(ImageSlider)));
    }

    public ImageSource CurrentLeftIcon
    {
        get => (ImageSource)GetValue(CurrentLeftIconProperty);
        set => SetValue(CurrentLeftIconProperty, value);
    }

    public ImageSource DefaultLeftIcon
    {
        get => (ImageSource)GetValue(DefaultLeftIconProperty);
        set => SetValue(DefaultLeftIconProperty, value);
    }

    public ImageSource ThumbImage
    {
        get => (ImageSource)GetValue(ThumbImageProperty);
        set => SetValue(ThumbImageProperty, value);
    }

    public ImageSource MinThumbImage
    {
        get => (ImageSource)GetValue(MinThumbImageProperty);
        set => SetValue(MinThumbImageProperty, value);
    }

    public ImageSource MaxThumbImage
    {
        get => (ImageSource)GetValue(MaxThumbImageProperty);
        set => SetValue(MaxThumbImageProperty, value);
    }

    public double ThumbSize
    {
        get => (double)GetValue(ThumbSizeProperty);
        set => SetValue(ThumbSizeProperty, value);
    }

    public Brush TrackBackgroundColor
    {
        get => (Brush)GetValue(TrackBackgroundColorProperty);
        set => SetValue(TrackBackgroundColorProperty, value);
    }

    public Brush ProgressForegroundColor
    {
        get => (Brush)GetValue(ProgressForegroundColorProperty);
        set => SetValue(ProgressForegroundColorProperty, value);
    }

    /// <summary>
    /// Shared by all five image properties, so each change recomputes the thumb position and
    /// re-chooses CurrentLeftIcon.
    /// </summary>
    private static void OnThumbImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ImageSlider slider) slider.UpdateThumbPosition();
        if (d is ImageSlider slider1) slider1.UpdateThumbImage();
    }

    private static void OnThumbSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ImageSlider slider) slider.UpdateThumbPosition();
    }

    private Border? _trackBackground;
    private Border? _progressTrack;
    private Thumb? _thumb;
    private Image? _defaultLeftIcon;
    private double _oldValue;

    /// <summary>
    /// Unhooks handlers from the previous parts before looking up new ones, so a reapplied template
    /// does not leave an old thumb or track driving this slider. Missing parts stay null, and the
    /// handlers below then return early.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // 清除之前的事件绑定
        if (_thumb != null)
        {
            _thumb.DragDelta -= Thumb_DragDelta;
            _thumb.MouseEnter -= Thumb_MouseEnter;
            _thumb.MouseLeave -= Thumb_MouseLeave;
            _thumb.MouseLeftButtonDown -= Thumb_MouseLeftButtonDown;
        }

        if (_trackBackground != null) _trackBackground.MouseLeftButtonDown -= TrackBackground_MouseLeftButtonDown;

        _trackBackground = GetTemplateChild("PART_TrackBackground") as Border;
        _progressTrack = GetTemplateChild("PART_ProgressTrack") as Border;
        _thumb = GetTemplateChild("PART_Thumb") as Thumb;
        _defaultLeftIcon = GetTemplateChild("PART_DefaultLeftIcon") as Image;

        if (_thumb != null)
        {
            _thumb.DragDelta += Thumb_DragDelta;
            _thumb.MouseEnter += Thumb_MouseEnter;
            _thumb.MouseLeave += Thumb_MouseLeave;
            // The thumb's preview press is routed to the track handler, so clicking the thumb
            // itself also sets Value from the click's position on the track.
            _thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
        }

        if (_trackBackground != null) _trackBackground.MouseLeftButtonDown += TrackBackground_MouseLeftButtonDown;

        UpdateThumbPosition();
        UpdateThumbImage();
    }

    private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        TrackBackground_MouseLeftButtonDown(sender, e);
    }

    /// <summary>
    /// Scales the drag by the thumb's travel distance (track width minus thumb width) over the
    /// value range, then clamps. Example: track 220, thumb 20, range 0–100, a drag of +20 px adds
    /// 10.
    /// </summary>
    private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        if (_thumb == null || _progressTrack == null || _trackBackground == null)
            return;

        var newValue = Value +
                       e.HorizontalChange /
                       (_trackBackground.ActualWidth - _thumb.ActualWidth) *
                       (Maximum - Minimum);
        newValue = Math.Max(Minimum, Math.Min(Maximum, newValue));
        Value = newValue;
        UpdateThumbImage();
    }

    private void TrackBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (_thumb == null || _progressTrack == null || _trackBackground == null)
            return;

        var position = e.GetPosition(_trackBackground);
        // Maps the click across the full track width, not the thumb travel used by dragging.
        // Example: x = 50 on a 200-wide track with range 0–100 gives 25.
        var newValue = Minimum + position.X / _trackBackground.ActualWidth * (Maximum - Minimum);
        newValue = Math.Max(Minimum, Math.Min(Maximum, newValue));

        // A result of 10 or less, in value units whatever the range, toggles instead of seeking. A
        // non-zero Value is saved in _oldValue and replaced by 0, and a Value of 0 is restored
        // from _oldValue. Example: Value 60, click near the left gives 0, click again gives 60.
        // _oldValue starts at 0, so such a click from 0 stays at 0.
        if (newValue <= 10)
        {
            if (Value == 0)
            {
                Value = _oldValue;
            }
            else
            {
                _oldValue = Value;
                Value = 0;
            }
        }
        else
        {
            Value = newValue;
        }

        UpdateThumbPosition();
        UpdateThumbImage();
    }

    private void Thumb_MouseEnter(object sender, MouseEventArgs e)
    {
        // OverrideCursor applies application-wide, so MouseLeave must reset it to null.
        Mouse.OverrideCursor = Cursors.Hand;
    }

    private void Thumb_MouseLeave(object sender, MouseEventArgs e)
    {
        Mouse.OverrideCursor = null;
    }

    protected override void OnValueChanged(double oldValue, double newValue)
    {
        base.OnValueChanged(oldValue, newValue);
        UpdateThumbPosition();
        UpdateThumbImage();
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        UpdateThumbPosition();
    }

    /// <summary>
    /// Needs all four parts, including the icon image, or nothing moves. Example: Value 50, range
    /// 0–100, track 200, thumb 20 gives margin 90 and progress width 100, which reaches the thumb's
    /// centre.
    /// </summary>
    private void UpdateThumbPosition()
    {
        if (_thumb == null || _progressTrack == null || _trackBackground == null || _defaultLeftIcon == null)
            return;

        var thumbWidth = _thumb.ActualWidth;
        var trackWidth = _trackBackground.ActualWidth;

        if (thumbWidth == 0 && _thumb.TemplatedParent is ImageSlider parentSlider1)
            thumbWidth = parentSlider1.ThumbSize;

        // Before layout the track width is taken as Maximum, so the thumb gets a rough position
        // until OnRenderSizeChanged recomputes it with real sizes.
        if (trackWidth == 0 && _trackBackground.TemplatedParent is ImageSlider parentSlider)
            trackWidth = parentSlider.Maximum;

        var position = (Value - Minimum) / (Maximum - Minimum) * (trackWidth - thumbWidth);
        _thumb.Margin = new Thickness(position, 0, 0, 0);
        _progressTrack.Width = position + thumbWidth / 2;
    }

    private void UpdateThumbImage()
    {
        if (_thumb == null)
            return;

        // Within 0.01 of the minimum with a MinThumbImage set, the min image is shown; within 0.01
        // of the maximum with a MaxThumbImage set, the max image is shown; every other case shows
        // DefaultLeftIcon.
        if (Value <= Minimum + 0.01 && MinThumbImage != null)
            CurrentLeftIcon = MinThumbImage;
        else if (Value >= Maximum - 0.01 && MaxThumbImage != null)
            CurrentLeftIcon = MaxThumbImage;
        else
            CurrentLeftIcon = DefaultLeftIcon;
    }
}
