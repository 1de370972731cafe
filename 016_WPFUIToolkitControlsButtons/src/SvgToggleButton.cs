/*
 * A ToggleButton subclass that adds only dependency properties for its template to bind to: an
 * icon geometry and its brush, a hover brush, a short text, edit and delete commands, a corner
 * radius and a busy state with a loading image. It draws nothing itself. Each CLR property reads
 * and writes its registered property through GetValue and SetValue, so styles, bindings and
 * animations all go through the property system. The IsSetting setter is the one wrapper with a
 * side effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    /// <summary>
    /// 切换按钮
    /// </summary>
    public class SvgToggleButton : ToggleButton
    {
        /// <summary>
        /// A uniform radius of 4 applied to all four corners when CornerRadius is not set; being a
        /// const, its value is copied into any code that references it.
        /// </summary>
        public const int DEFAULT_CORNERRADIUS = 4;

        /// <summary>
        /// ToggleButton展开后显示的矢量图
        /// </summary>
        public Geometry ToggleIconGeometry
        {
            get { return (Geometry)GetValue(ToggleIconGeometryProperty); }
            set { SetValue(ToggleIconGeometryProperty, value); }
        }
        /// <summary>
        /// With empty metadata the default is null, so any template binding to this geometry sees
        /// null until a value is assigned.
        /// </summary>
        public static readonly DependencyProperty ToggleIconGeometryProperty =
            DependencyProperty.Register("ToggleIconGeometry", typeof(Geometry), typeof(SvgToggleButton), new PropertyMetadata());

        /// <summary>
        /// ToggleButton颜色
        /// </summary>
        public Brush ToggleIconColor
        {
            get { return (Brush)GetValue(ToggleIconColorProperty); }
            set { SetValue(ToggleIconColorProperty, value); }
        }
        public static readonly DependencyProperty ToggleIconColorProperty =
            DependencyProperty.Register("ToggleIconColor", typeof(Brush), typeof(SvgToggleButton), new PropertyMetadata());

        /// <summary>
        /// 鼠标经过时的颜色
        /// </summary>
        public Brush MouseOverColor
        {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
        public static readonly DependencyProperty MouseOverColorProperty =
            DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(SvgToggleButton), new PropertyMetadata());

        /// <summary>
        /// 一句话概括按钮
        /// </summary>
        public string InfoStr
        {
            get { return (string)GetValue(InfoStrProperty); }
            set { SetValue(InfoStrProperty, value); }
        }
        public static readonly DependencyProperty InfoStrProperty =
            DependencyProperty.Register("InfoStr", typeof(string), typeof(SvgToggleButton), new PropertyMetadata());

        /// <summary>
        /// 编辑配置信息
        /// </summary>
        public ICommand EditCommand
        {
            // The class only stores the edit and delete commands; running them is left to whatever
            // binds to them.
            get { return (ICommand)GetValue(EditCommandProperty); }
            set { SetValue(EditCommandProperty, value); }
        }
        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(SvgToggleButton), new PropertyMetadata());

        /// <summary>
        /// 删除配置信息
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(SvgToggleButton), new PropertyMetadata());

        /// <summary>
        /// 控件圆角
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        /// <summary>
        /// The default new CornerRadius(4) gives every corner a radius of 4.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(SvgToggleButton), new PropertyMetadata(new CornerRadius(DEFAULT_CORNERRADIUS)));

        /// <summary>
        /// 设置中
        /// </summary>
        public bool IsSetting
        {
            get { return (bool)GetValue(IsSettingProperty); }
            // IsEnabled follows only when this CLR setter runs; XAML bindings, styles and direct
            // SetValue calls write IsSettingProperty without it, so they leave IsEnabled
            // unchanged. Setting false always sets IsEnabled to true, even if the button had been
            // disabled for some other reason.
            set { SetValue(IsSettingProperty, value); IsEnabled = !value; }
        }
        /// <summary>
        /// Defaults to false, which matches the button starting out enabled.
        /// </summary>
        public static readonly DependencyProperty IsSettingProperty =
            DependencyProperty.Register("IsSetting", typeof(bool), typeof(SvgToggleButton), new PropertyMetadata(false));

        /// <summary>
        /// 加载动画
        /// </summary>
        public ImageSource LoadingSource
        {
            get { return (ImageSource)GetValue(LoadingSourceProperty); }
            set { SetValue(LoadingSourceProperty, value); }
        }
        /// <summary>
        /// No default is given, so the loading image is null until assigned.
        /// </summary>
        public static readonly DependencyProperty LoadingSourceProperty =
            DependencyProperty.Register("LoadingSource", typeof(ImageSource), typeof(SvgToggleButton), new PropertyMetadata());
    }
}
