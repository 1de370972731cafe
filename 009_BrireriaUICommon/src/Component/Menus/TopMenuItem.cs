/*
 * Extends MenuItem with bindable values for a style or template: a caption, one image per visual
 * state, and the flags IsShowImg, IsShowBad and IsShowArrowRight. The only behaviour in code is
 * OnClick, which lets a click through only while IsNormal is true. Every other property is stored
 * for XAML and is read nowhere in this class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Menus
{
    public class TopMenuItem : MenuItem
    {
        /// <summary>
        /// The caption is kept apart from MenuItem.Header and defaults to null, so a template bound
        /// to it gets nothing until it is set.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(
            "Text", typeof(string), typeof(TopMenuItem), new PropertyMetadata(null));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }


        /// <summary>
        /// Five ImageSource properties follow, for the normal, hover, disabled, pressed and checked
        /// looks. All default to null, and this class never switches between them, so choosing one
        /// by state is left to triggers in the template.
        /// </summary>
        public static readonly DependencyProperty IconSourceProperty =
        DependencyProperty.Register(
            "IconSource", typeof(ImageSource), typeof(TopMenuItem), new PropertyMetadata(null));

        public ImageSource IconSource
        {
            get { return (ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        public static readonly DependencyProperty IconHoverSourceProperty =
        DependencyProperty.Register(
            "IconHoverSource", typeof(ImageSource), typeof(TopMenuItem), new PropertyMetadata(null));

        public ImageSource IconHoverSource
        {
            get { return (ImageSource)GetValue(IconHoverSourceProperty); }
            set { SetValue(IconHoverSourceProperty, value); }
        }

        public static readonly DependencyProperty IconDisabledSourceProperty =
        DependencyProperty.Register(
            "IconDisabledSource", typeof(ImageSource), typeof(TopMenuItem), new PropertyMetadata(null));

        public ImageSource IconDisabledSource
        {
            get { return (ImageSource)GetValue(IconDisabledSourceProperty); }
            set { SetValue(IconDisabledSourceProperty, value); }
        }

        public static readonly DependencyProperty IconPressedSourceProperty =
        DependencyProperty.Register(
            "IconPressedSource", typeof(ImageSource), typeof(TopMenuItem), new PropertyMetadata(null));

        public ImageSource IconPressedSource
        {
            get { return (ImageSource)GetValue(IconPressedSourceProperty); }
            set { SetValue(IconPressedSourceProperty, value); }
        }

        public static readonly DependencyProperty IconCheckedSourceProperty =
        DependencyProperty.Register(
            "IconCheckedSource", typeof(ImageSource), typeof(TopMenuItem), new PropertyMetadata(null));

        public ImageSource IconCheckedSource
        {
            get { return (ImageSource)GetValue(IconCheckedSourceProperty); }
            set { SetValue(IconCheckedSourceProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so a new item is clickable; setting it to false makes OnClick below
        /// skip the base call.
        /// </summary>
        public static readonly DependencyProperty IsNormalProperty =
        DependencyProperty.Register(
            "IsNormal", typeof(bool), typeof(TopMenuItem), new PropertyMetadata(true));

        public bool IsNormal
        {
            get { return (bool)GetValue(IsNormalProperty); }
            set { SetValue(IsNormalProperty, value); }
        }

        /// <summary>
        /// Defaults to true, while IsShowBad and IsShowArrowRight below default to false.
        /// </summary>
        public static readonly DependencyProperty IsShowImgProperty =
        DependencyProperty.Register(
            "IsShowImg", typeof(bool), typeof(TopMenuItem), new PropertyMetadata(true));

        public bool IsShowImg
        {
            get { return (bool)GetValue(IsShowImgProperty); }
            set { SetValue(IsShowImgProperty, value); }
        }

        public static readonly DependencyProperty IsShowBadProperty =
        DependencyProperty.Register(
            "IsShowBad", typeof(bool), typeof(TopMenuItem), new PropertyMetadata(false));

        public bool IsShowBad
        {
            get { return (bool)GetValue(IsShowBadProperty); }
            set { SetValue(IsShowBadProperty, value); }
        }

        public static readonly DependencyProperty IsShowArrowRightProperty =
        DependencyProperty.Register(
            "IsShowArrowRight", typeof(bool), typeof(TopMenuItem), new PropertyMetadata(false));

        public bool IsShowArrowRight
        {
            get { return (bool)GetValue(IsShowArrowRightProperty); }
            set { SetValue(IsShowArrowRightProperty, value); }
        }

        /// <summary>
        /// When IsNormal is false, base.OnClick is skipped, so MenuItem neither raises its Click
        /// event nor runs the item's Command. IsEnabled is not touched, so the item is not disabled
        /// in the usual sense.
        /// </summary>
        protected override void OnClick()
        {
            if (IsNormal)
            {
                base.OnClick();
            }
        }
    }
}
