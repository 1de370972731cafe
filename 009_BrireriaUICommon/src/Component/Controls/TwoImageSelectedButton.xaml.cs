/*
 * A selectable button that shows one of two images, text brushes and backgrounds depending on
 * IsSelected. Each change of IsSelected runs OnIsSelectedChanged, which calls UpdateVisualState to
 * copy the matching image and brushes onto the border, image and textBlock elements. A click only
 * selects: it sets IsSelected to true, never to false, and then runs ClickCommand with a null
 * parameter. Returning to the unselected state has to come from setting IsSelected from outside
 * the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Controls
{
    public partial class TwoImageSelectedButton : UserControl
    {
        public TwoImageSelectedButton()
        {
            InitializeComponent();
        }
        #region 依赖属性定义
        /// <summary>
        /// 未选中状态下的图片
        /// </summary>
        public static readonly DependencyProperty ImageSourceUnSelectedProperty =
            DependencyProperty.Register(
                nameof(ImageSourceUnSelected),
                typeof(ImageSource),
                typeof(TwoImageSelectedButton),
                new PropertyMetadata(null));

        /// <summary>
        /// Shown while IsSelected is false. It is read only in UpdateVisualState, at the moment
        /// IsSelected changes.
        /// </summary>
        public ImageSource ImageSourceUnSelected
        {
            get => (ImageSource)GetValue(ImageSourceUnSelectedProperty);
            set => SetValue(ImageSourceUnSelectedProperty, value);
        }

        /// <summary>
        /// 选中状态下的图片
        /// </summary>
        public static readonly DependencyProperty ImageSourceSelectedProperty =
            DependencyProperty.Register(
                nameof(ImageSourceSelected),
                typeof(ImageSource),
                typeof(TwoImageSelectedButton),
                new PropertyMetadata(null));

        public ImageSource ImageSourceSelected
        {
            get => (ImageSource)GetValue(ImageSourceSelectedProperty);
            set => SetValue(ImageSourceSelectedProperty, value);
        }

        /// <summary>
        /// 按钮上显示的文字
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(TwoImageSelectedButton),
                new PropertyMetadata(string.Empty));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// 未选中时文字颜色
        /// </summary>
        public static readonly DependencyProperty TextColorUnSelectedProperty =
            DependencyProperty.Register(
                nameof(TextColorUnSelected),
                typeof(Brush),
                typeof(TwoImageSelectedButton),
                new PropertyMetadata(Brushes.Black));

        public Brush TextColorUnSelected
        {
            get => (Brush)GetValue(TextColorUnSelectedProperty);
            set => SetValue(TextColorUnSelectedProperty, value);
        }

        /// <summary>
        /// 选中时文字颜色
        /// </summary>
        public static readonly DependencyProperty TextColorSelectedProperty =
            DependencyProperty.Register(
                nameof(TextColorSelected),
                typeof(Brush),
                typeof(TwoImageSelectedButton),
                new PropertyMetadata(Brushes.White));

        /// <summary>
        /// Together with the other defaults this gives black text on white when unselected and
        /// white text on blue when selected.
        /// </summary>
        public Brush TextColorSelected
        {
            get => (Brush)GetValue(TextColorSelectedProperty);
            set => SetValue(TextColorSelectedProperty, value);
        }

        /// <summary>
        /// 未选中时背景色
        /// </summary>
        public static readonly DependencyProperty BackgroundColorUnSelectedProperty =
            DependencyProperty.Register(
                nameof(BackgroundColorUnSelected),
                typeof(Brush),
                typeof(TwoImageSelectedButton),
                new PropertyMetadata(Brushes.White));

        public Brush BackgroundColorUnSelected
        {
            get => (Brush)GetValue(BackgroundColorUnSelectedProperty);
            set => SetValue(BackgroundColorUnSelectedProperty, value);
        }

        /// <summary>
        /// 选中时背景色
        /// </summary>
        public static readonly DependencyProperty BackgroundColorSelectedProperty =
            DependencyProperty.Register(
                nameof(BackgroundColorSelected),
                typeof(Brush),
                typeof(TwoImageSelectedButton),
                new PropertyMetadata(Brushes.Blue));
        public Brush BackgroundColorSelected
        {
            get => (Brush)GetValue(BackgroundColorSelectedProperty);
            set => SetValue(BackgroundColorSelectedProperty, value);
        }

        /// <summary>
        /// 文字大小
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register(
                nameof(FontSize),
                typeof(double),
                typeof(TwoImageSelectedButton),
                new PropertyMetadata(12.0));

        /// <summary>
        /// Declared with the same name as the inherited Control.FontSize, so in C# this separate
        /// property hides it when accessed through this type. Its default is 12.0.
        /// </summary>
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// 是否处于选中状态
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                nameof(IsSelected),
                typeof(bool),
                typeof(TwoImageSelectedButton),
                new PropertyMetadata(false, OnIsSelectedChanged));

        /// <summary>
        /// Setting this, from code or a binding, is what drives the look. Setting it to the value
        /// it already has does not run the callback.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// 按钮点击命令
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register(nameof(ClickCommand), typeof(ICommand), typeof(TwoImageSelectedButton), new PropertyMetadata(null));

        /// <summary>
        /// Both CanExecute and Execute receive null, so the command gets no parameter from this
        /// control.
        /// </summary>
        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        /// <summary>
        /// 当选中状态改变时更新视觉效果
        /// </summary>
        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast cannot fail, because the callback is registered only in this type's
            // metadata.
            var button = (TwoImageSelectedButton)d;
            button.UpdateVisualState();
        }
        #endregion

        #region 方法和事件处理
        /// <summary>
        /// 根据选中状态更新视觉效果
        /// </summary>
        private void UpdateVisualState()
        {
            // All six image and brush properties are read at the moment of the change. Changing
            // one of them later has no visible effect until IsSelected changes again. The callback
            // does not fire for the default false, so this code applies the unselected look only
            // after a change from true to false.
            if (IsSelected)
            {
                border.Background = BackgroundColorSelected;
                image.Source = ImageSourceSelected;
                textBlock.Foreground = TextColorSelected;
            }
            else
            {
                border.Background = BackgroundColorUnSelected;
                image.Source = ImageSourceUnSelected;
                textBlock.Foreground = TextColorUnSelected;
            }
        }

        /// <summary>
        /// 按钮点击事件处理
        /// </summary>
        private void OnButtonClick(object sender, MouseButtonEventArgs e)
        {
            // 切换选中状态
            if (IsSelected != true)
            {
                // A click on an already selected button leaves it selected, and
                // OnIsSelectedChanged does not run again.
                IsSelected = true;
            }

            // 执行点击命令
            if (ClickCommand != null && ClickCommand.CanExecute(null))
            {
                // Runs after the selection change, so the command's handler already sees
                // IsSelected as true.
                ClickCommand.Execute(null);
            }

            // Marking the click handled stops the mouse event from bubbling to parent elements.
            e.Handled = true;
        }
        #endregion
    }
}
