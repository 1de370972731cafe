/*
 * Extends ImageToggleButton with a second image source for the checked state and a flag for
 * whether an image is shown. Both are plain dependency-property wrappers, and how they are used is
 * left to the control's template or styles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    /// <summary>
    /// 两张图片切换
    /// </summary>
    public class TwoImageToggleButton : ImageToggleButton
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
        /// Empty metadata leaves the checked-state image null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty ToggleImageIsCheckedPathProperty =
            DependencyProperty.Register("ToggleImageIsCheckedPath", typeof(ImageSource), typeof(ImageToggleButton), new PropertyMetadata());

        /// <summary>
        /// 是否显示图片
        /// </summary>
        public bool IsShowImage
        {
            get { return (bool)GetValue(IsShowImageProperty); }
            set { SetValue(IsShowImageProperty, value); }
        }
        /// <summary>
        /// Defaults to false, so the flag stays off unless a caller or style sets it.
        /// </summary>
        public static readonly DependencyProperty IsShowImageProperty =
            DependencyProperty.Register("IsShowImage", typeof(bool), typeof(ImageToggleButton), new PropertyMetadata(false));
    }
}
