/*
 * An image that spins without end about its center once loaded, one full turn every two seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace Brireria.UI.Common.View
{
    public class CircleLoadingAnimationControl : Image
    {
        public CircleLoadingAnimationControl()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            StartLoadingAnimation();
        }

        private void StartLoadingAnimation()
        {
            Stretch = Stretch.Fill;
            // 创建旋转动画
            var rotateAnimation = new DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = TimeSpan.FromSeconds(2),
                RepeatBehavior = RepeatBehavior.Forever
            };


            // 设置动画目标
            RenderTransform = new RotateTransform();
            // The 0.5,0.5 origin pivots the rotation around the middle. Each Loaded sets a fresh
            // RotateTransform, so re-adding the control restarts the spin from 0.
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);
        }
    }
}
