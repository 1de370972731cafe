/*
 * Two ComboBox subclasses each add one dependency property, a popup width number and a watermark
 * text. Neither class reads its value, so it only takes effect where a style or template binds to
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;

namespace Brireria.UI.Common.Component.Combox
{
    public class DefaultComboBox : ComboBox
    {
        public double PopupWidth
        {
            get { return (double)GetValue(PopupWidthProperty); }
            set { SetValue(PopupWidthProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is 0.0 and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty PopupWidthProperty =
            DependencyProperty.Register(
                nameof(PopupWidth),
                typeof(double),
                typeof(DefaultComboBox)
            );
    }
    public class WatermarkComboBox : ComboBox
    {
        public string WatermarkTips
        {
            get { return (string)GetValue(WatermarkTipsProperty); }
            set { SetValue(WatermarkTipsProperty, value); }
        }

        /// <summary>
        /// No metadata either, so the default is null.
        /// </summary>
        public static readonly DependencyProperty WatermarkTipsProperty =
            DependencyProperty.Register(
                nameof(WatermarkTips),
                typeof(string),
                typeof(WatermarkComboBox)
            );
    }
}
