/*
 * Extends ImageToggleButton with one extra image source for the checked state, with the two images
 * meant for a vertical layout. The class has no logic beyond this dependency-property wrapper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    /// <summary>
    /// 两张图片竖着放置切换
    /// </summary>
    public class TwoImageToggleVerticalButton : ImageToggleButton
    {
        /// <summary>
        /// ToggleButton背景图片(鼠标索引状态)
        /// </summary>
        public ImageSource ToggleImageIsCheckedPath
        {
            get { return (ImageSource)GetValue(ToggleImageIsCheckedPathProperty); }
            set { SetValue(ToggleImageIsCheckedPathProperty, value); }
        }
        /// <summary>
        /// No default is given, so this image is null until assigned.
        /// </summary>
        public static readonly DependencyProperty ToggleImageIsCheckedPathProperty =
            DependencyProperty.Register("ToggleImageIsCheckedPath", typeof(ImageSource), typeof(TwoImageToggleVerticalButton), new PropertyMetadata());
    }
}
