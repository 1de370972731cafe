/*
 * Code-behind for a user control that exposes two image dependency properties, ToggleImagePath and
 * ErrorImagePath, so a host can set or bind the images the layout shows. The CLR properties only
 * wrap GetValue and SetValue on the registered fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.UI.MonitorControl.View.UserControlView.MonitorOptionChildView
{
    /// <summary>
    /// MonitorHomeSettingItemView.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorHomeSettingItemView : UserControl
    {

        public ImageSource ToggleImagePath
        {
            get { return (ImageSource)GetValue(ToggleImagePathProperty); }
            set { SetValue(ToggleImagePathProperty, value); }
        }
        public ImageSource ErrorImagePath
        {
            get { return (ImageSource)GetValue(ErrorImagePathProperty); }
            set { SetValue(ErrorImagePathProperty, value); }
        }



        /// <summary>
        /// Both are registered with a null default, so each image stays empty until a value is set
        /// or bound.
        /// </summary>
        public static readonly DependencyProperty ToggleImagePathProperty =
            DependencyProperty.Register("ToggleImagePath", typeof(ImageSource), typeof(MonitorHomeSettingItemView), new PropertyMetadata(null));

        public static readonly DependencyProperty ErrorImagePathProperty =
            DependencyProperty.Register("ErrorImagePath", typeof(ImageSource), typeof(MonitorHomeSettingItemView), new PropertyMetadata(null));

        public MonitorHomeSettingItemView()
        {
            InitializeComponent();
        }
    }
}
