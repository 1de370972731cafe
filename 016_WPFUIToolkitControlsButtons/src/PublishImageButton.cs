/*
 * Derives from ImageButton and lets clicks through only when IsNormal is true. IsNormal defaults
 * to false, so by default the base click handling is skipped.
 */
using System.Windows;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    /// <summary>
    /// Image Button
    /// </summary>
    public class PublishImageButton : ImageButton
    {
        public bool IsNormal
        {
            get { return (bool)GetValue(IsNormalProperty); }
            set { SetValue(IsNormalProperty, value); }
        }

        public static readonly DependencyProperty IsNormalProperty = DependencyProperty.Register("IsNormal", typeof(bool), typeof(PublishImageButton), new PropertyMetadata(false));

        /// <summary>
        /// With IsNormal false this returns without calling base, so the click handling in the base
        /// classes, such as raising Click or running Command, does not happen.
        /// </summary>
        protected override void OnClick()
        {
            if (IsNormal)
                base.OnClick();
        }

    }
}
