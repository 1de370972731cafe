/*
 * Draws a looping search pulse from three ellipses, each growing and fading over a three-second
 * cycle and started one second apart when the control loads. Instead of a storyboard, each ellipse
 * gets its own animation clock, and a handler on the clock's time changes sets the ellipse's size
 * from the control's current width and its opacity from the elapsed part of the cycle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Brush = System.Windows.Media.Brush;

namespace Brireria.UI.Device.View
{
    /// <summary>
    /// SearchAnimControl.xaml 的交互逻辑
    /// </summary>
    public partial class SearchAnimControl : UserControl
    {
        private const double AnimationDuration = 3; // Animation takes 3s to complete
        private double MaxAnimWidth => ActualWidth;

        public double InitialRadius { get; set; } = 25;

        public double MaxRadius { get; set; } = 100;

        public SearchAnimControl()
        {
            InitializeComponent();
            // Setting the control as its own data context lets the XAML bind to the control's own
            // properties.
            DataContext = this;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Start animation for each circle with different delays
            StartAnimation(Circle1, 0);
            // With one-second offsets in a three-second cycle, the rings stay a third of a cycle
            // apart.
            StartAnimation(Circle2, 1);
            StartAnimation(Circle3, 2);
        }

        private void StartAnimation(Ellipse circle, double beginTime)
        {
            var animation = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(AnimationDuration),
                BeginTime = TimeSpan.FromSeconds(beginTime),
                RepeatBehavior = RepeatBehavior.Forever
            };

            var clock = animation.CreateClock();

            // Don't use Storyboard - we need more control
            clock.CurrentTimeInvalidated += (sender, e) =>
            {
                var clock = sender as Clock;
                if (clock != null)
                {
                    if (clock.CurrentTime.HasValue)
                    {

                        var currTime = clock.CurrentTime.Value;
                        var x = currTime.TotalSeconds / AnimationDuration;

                        // 线性增长：宽度从最大宽度的 0.35 到 0.85
                        var y = 0.35 +
                              x / 2;

                        circle.Width = y * this.MaxAnimWidth;
                        circle.Height = y * this.MaxAnimWidth;

                        circle.Opacity = 1 - x;

                        circle.Visibility = Visibility.Visible;
                    }
                }
            };

            circle.RenderTransform = new ScaleTransform();

            circle.RenderTransform.ApplyAnimationClock(UIElement.OpacityProperty, clock);
        }
    }
}
