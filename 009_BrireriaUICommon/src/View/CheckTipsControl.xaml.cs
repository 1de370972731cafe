/*
 * A popup bubble that lists input rules for a text box and marks each one as passed, failed or not
 * yet checked. Setting PlacementTarget to a TextBox subscribes to that box's text changes. Each
 * change copies the text into Context and opens the popup only while the box has focus. A Context
 * change rebuilds CheckResultInfo from the CheckInfo rules by regex matching and then sets
 * IsCheckError. When the bubble is resized, its content is pushed in from the side facing the
 * target, and a small triangle pointer is drawn there at a spot set by the offset percentages.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// CheckTipsControl.xaml 的交互逻辑
    /// </summary>
    public partial class CheckTipsControl : Popup
    {
        /// <summary>
        /// Display list for the view. It is rebuilt on every Context change from the rules in
        /// CheckInfo.
        /// </summary>
        public ObservableCollection<CheckResultData> CheckResultInfo { get; set; }
        public CheckTipsControl()
        {
            InitializeComponent();
            CheckResultInfo = new ObservableCollection<CheckResultData>();
        }

        /// <summary>
        /// Fraction along the bubble's width where the pointer sits for top and bottom placement.
        /// It is clamped to 0..1 when used; the default 0 puts it at the left edge.
        /// </summary>
        public static readonly DependencyProperty XOffsetPercentProperty =
            DependencyProperty.Register("XOffsetPercent", typeof(float), typeof(CheckTipsControl),
                new PropertyMetadata(0.0f));
        public float XOffsetPercent
        {
            get { return (float)GetValue(XOffsetPercentProperty); }
            set { SetValue(XOffsetPercentProperty, value); }
        }


        /// <summary>
        /// Fraction along the bubble's height where the pointer sits for left and right placement.
        /// The default 0.5 centers it.
        /// </summary>
        public static readonly DependencyProperty YOffsetPercentProperty =
            DependencyProperty.Register("YOffsetPercent", typeof(float), typeof(CheckTipsControl),
                new PropertyMetadata(0.5f));
        public float YOffsetPercent
        {
            get { return (float)GetValue(YOffsetPercentProperty); }
            set { SetValue(YOffsetPercentProperty, value); }
        }

        /// <summary>
        /// True when at least one rule failed against the current Context.
        /// </summary>
        public static readonly DependencyProperty IsCheckErrorProperty =
            DependencyProperty.Register("IsCheckError", typeof(bool), typeof(CheckTipsControl),
                new PropertyMetadata());
        public bool IsCheckError
        {
            get { return (bool)GetValue(IsCheckErrorProperty); }
            set { SetValue(IsCheckErrorProperty, value); }
        }
        
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(string), typeof(CheckTipsControl),
                new PropertyMetadata(OnContextChanged));
        public string Context
        {
            get => (string)GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        public static readonly DependencyProperty CheckInfoStrProperty =
            DependencyProperty.Register("CheckInfo", typeof(ObservableCollection<CheckResultData>), typeof(CheckTipsControl),
                new PropertyMetadata());
        /// <summary>
        /// Input rules: each item supplies RegexInfo and TipsInfo. Changing this collection does
        /// not by itself rebuild the display list; only a Context change does.
        /// </summary>
        public ObservableCollection<CheckResultData> CheckInfo
        {
            get => (ObservableCollection<CheckResultData>)GetValue(CheckInfoStrProperty);
            set => SetValue(CheckInfoStrProperty, value);
        }
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (CheckTipsControl)d;
            // If trimming changed the string, writing it back re-enters this callback once. The
            // nested run writes an equal value, which raises no further change, so both runs
            // rebuild from the same trimmed text.
            instance.Context = e.NewValue?.ToString().Trim() ??"";
            // The list is cleared first. With null or empty CheckInfo it therefore ends empty, and
            // IsCheckError becomes false.
            instance.CheckResultInfo.Clear();
            if (instance.CheckInfo != null && instance.CheckInfo.Count > 0)
            {
                // Empty text means nothing has been checked yet, so every rule shows the
                // undetected image with BorderColor7 text.
                if(string.IsNullOrEmpty(instance.Context))
                {
                    foreach (var info in instance.CheckInfo)
                    {
                        var data = new CheckResultData();
                        data.IamgePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("undetectedDrawingImage");

                        data.TipsInfo = info.TipsInfo;
                        data.TextColor= ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("BorderColor7");
                        instance.CheckResultInfo.Add(data);
                    }
                }
                else 
                {
                    foreach (var info in instance.CheckInfo)
                    {
                        var data = new CheckResultData();

                        // A null RegexInfo becomes an empty pattern, which matches any text, so
                        // that rule passes. The one-second timeout makes a runaway pattern throw
                        // RegexMatchTimeoutException instead of stalling the UI thread. Example:
                        // with a one-digit pattern, Context "abc1" passes and "abc" fails.
                        if (Regex.IsMatch(instance.Context, info.RegexInfo??"", RegexOptions.None, TimeSpan.FromSeconds(1)))
                        {
                            data.IamgePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("checkSuccessDrawingImage");

                            data.TipsInfo = info.TipsInfo;
                            data.TextColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SucessColor5");
                        }
                        else
                        {
                            data.IamgePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("checkErrorDrawingImage");

                            data.TipsInfo = info.TipsInfo;
                            data.TextColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DangerColor1");
                        }
                        instance.CheckResultInfo.Add(data);
                    }
                }
            }
            // The failure flag is read back from the brushes just assigned. For SolidColorBrush,
            // == compares references, so this depends on the lookup returning the same
            // DangerColor1 object used above.
            instance.IsCheckError=instance.CheckResultInfo.Any(x=>x.TextColor==ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DangerColor1"));
        }
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Returns early until the template parts exist.
            if (ContentBorder == null || Triangle == null)
                return;
            // The pointer measures 6 by 12, or 12 by 6 for top and bottom: border 8 minus margin
            // 2. This matches the 6-deep, 12-long triangles from CreateTriangleGeometry. The
            // triangle starts 2 units from the popup edge and ends where the 8-unit content margin
            // begins.
            int triangleBorder = 8;
            int triangleMargin = 2;
            if (Placement == PlacementMode.Left || Placement == PlacementMode.Right)
            {
                Triangle.Width = triangleBorder - triangleMargin;
                Triangle.Height = (triangleBorder - triangleMargin) * 2;
            }
            else
            {
                Triangle.Width = (triangleBorder - triangleMargin) * 2;
                Triangle.Height = triangleBorder - triangleMargin;
            }
            // Centers the pointer on the chosen fraction after clamping it to 0..1. Example: width
            // 200 and XOffsetPercent 0.5 give 200*0.5 - 12/2 = 94.
            int HorizontalOffset = (int)(ContentBorder.ActualWidth * Math.Min(Math.Max(0, XOffsetPercent), 1) -
                                         Triangle.Width / 2);
            int VerticalOffset =
                (int)(ContentBorder.ActualHeight * Math.Min(Math.Max(0, YOffsetPercent), 1) - Triangle.Height / 2);

            // Placement says where the popup sits relative to its target, so the pointer goes on
            // the opposite edge and points back at the target. For example, Bottom draws an upward
            // triangle at the top edge. Other placement modes keep the existing margins and
            // geometry.
            switch (Placement)
            {
                case PlacementMode.Bottom:
                    ContentBorder.Margin = new Thickness(0, triangleBorder, 0, 0);
                    Triangle.Data = CreateTriangleGeometry(TriangleDirection.Top);
                    Triangle.Margin = new Thickness(HorizontalOffset, triangleMargin, 0, 0);
                    Triangle.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case PlacementMode.Right:
                    ContentBorder.Margin = new Thickness(triangleBorder, 0, 0, 0);
                    Triangle.Data = CreateTriangleGeometry(TriangleDirection.Left);
                    Triangle.Margin = new Thickness(triangleMargin, VerticalOffset, 0, 0);
                    Triangle.VerticalAlignment = VerticalAlignment.Top;
                    Triangle.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case PlacementMode.Left:
                    ContentBorder.Margin = new Thickness(0, 0, triangleBorder, 0);
                    Triangle.Data = CreateTriangleGeometry(TriangleDirection.Right);
                    Triangle.Margin = new Thickness(0, VerticalOffset, triangleMargin, 0);
                    Triangle.VerticalAlignment = VerticalAlignment.Top;
                    Triangle.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case PlacementMode.Top:
                    ContentBorder.Margin = new Thickness(0, 0, 0, triangleBorder);
                    Triangle.Data = CreateTriangleGeometry(TriangleDirection.Bottom);
                    Triangle.Margin = new Thickness(HorizontalOffset, 0, 0, triangleMargin);
                    Triangle.VerticalAlignment = VerticalAlignment.Bottom;
                    break;
            }
        }
        /// <summary>
        /// Each triangle has a 12-unit base and is 6 units deep, with its apex toward the named
        /// direction. For example, Top starts at the apex (6,0) and runs to the base corners (0,6)
        /// and (12,6).
        /// </summary>
        public PathGeometry CreateTriangleGeometry(TriangleDirection direction)
        {
            PathFigure figure = new PathFigure();
            PathGeometry geometry = new PathGeometry();

            switch (direction)
            {
                case TriangleDirection.Left:
                    figure.StartPoint = new Point(0, 6);
                    figure.Segments.Add(new LineSegment(new Point(6, 0), true));
                    figure.Segments.Add(new LineSegment(new Point(6, 12), true));
                    break;
                case TriangleDirection.Right:
                    figure.StartPoint = new Point(0, 0);
                    figure.Segments.Add(new LineSegment(new Point(6, 6), true));
                    figure.Segments.Add(new LineSegment(new Point(0, 12), true));
                    break;
                case TriangleDirection.Top:
                    figure.StartPoint = new Point(6, 0);
                    figure.Segments.Add(new LineSegment(new Point(0, 6), true));
                    figure.Segments.Add(new LineSegment(new Point(12, 6), true));
                    break;
                case TriangleDirection.Bottom:
                    figure.StartPoint = new Point(6, 6);
                    figure.Segments.Add(new LineSegment(new Point(0, 0), true));
                    figure.Segments.Add(new LineSegment(new Point(12, 0), true));
                    break;
            }

            geometry.Figures.Add(figure);
            return geometry;
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // When PlacementTarget becomes a TextBox, the handler is removed before it is added,
            // so assigning the same box again does not subscribe twice. A target that is not a
            // TextBox is ignored.
            if (e.Property.Name == "PlacementTarget")
            {
                var oldControl = e.NewValue as TextBox;
                if (oldControl != null)
                {
                    oldControl.TextChanged -= OnTextChangedEvent;
                    oldControl.TextChanged += OnTextChangedEvent;
                }
            }
        }

        private void OnTextChangedEvent(object sender, TextChangedEventArgs e)
        {
            // The PasswordImageBox test comes first and reads Password instead of Text. Focus
            // decides IsOpen, so the tips show only while that box has focus.
            if(sender is Brireria.UI.Common.Component.Textboxs.PasswordImageBox p)
            {
                Context = p.Password;
                IsOpen = p.IsFocused;
            }else if (sender is TextBox t)
            {
                Context = t.Text;
                IsOpen = t.IsFocused;
            }
        }
    }
}
