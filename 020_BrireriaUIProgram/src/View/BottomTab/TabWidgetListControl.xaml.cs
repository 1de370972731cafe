/*
 * Code-behind for a list control with drag and drop support that exposes its items, style, drag
 * and drop switches and handlers, an import command with its texts, and program size and type as
 * bindable dependency properties. The constructor installs a TabItemDragHandler as DragHandler.
 * The change callbacks of ProgramWidth, ProgramHeight and ProgramType forward each new value into
 * that handler, with sizes cut to whole numbers. Forwarding happens only while DragHandler is
 * still a TabItemDragHandler. UpdateProgramSize pushes the current sizes on demand, which covers
 * values a change callback never reported, such as the defaults of 100.
 */
using GongSolutions.Wpf.DragDrop;
using Brireria.UI.Program.Helper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using UserControl = System.Windows.Controls.UserControl;

namespace Brireria.UI.Program.View.BottomTab
{
    /// <summary>
    /// TabWidgetListControl.xaml 的交互逻辑
    /// </summary>
    public partial class TabWidgetListControl : FileDragUserControl
    {
        public static readonly DependencyProperty TabListItemsProperty =
            DependencyProperty.Register("TabListItems", typeof(System.Collections.IEnumerable), typeof(TabWidgetListControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TabListStyleProperty =
            DependencyProperty.Register("TabListStyle", typeof(Style), typeof(TabWidgetListControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsDropTargetProperty =
               DependencyProperty.Register("IsDropTarget", typeof(bool), typeof(TabWidgetListControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDragSourceProperty =
               DependencyProperty.Register("IsDragSource", typeof(bool), typeof(TabWidgetListControl), new PropertyMetadata(false));

        /// <summary>
        /// Declared with new, so this registration and the DragHandler property below hide the
        /// same-named members of FileDragUserControl. Code that reaches the control through its
        /// base type sees the base members instead.
        /// </summary>
        public new static readonly DependencyProperty DragHandlerProperty =
               DependencyProperty.Register(nameof(DragHandler), typeof(IDragSource), typeof(TabWidgetListControl), new PropertyMetadata(null));

        public static readonly DependencyProperty DropHandlerProperty =
               DependencyProperty.Register("DropHandler", typeof(IDropTarget), typeof(TabWidgetListControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ImportCommandProperty =
           DependencyProperty.Register("ImportCommand", typeof(ICommand), typeof(TabWidgetListControl),
           new FrameworkPropertyMetadata(null, null));

        public static readonly DependencyProperty ImportClickTextProperty =
              DependencyProperty.Register("ImportClickText", typeof(string), typeof(TabWidgetListControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ImportClickBeforeTextProperty =
              DependencyProperty.Register("ImportClickBeforeText", typeof(string), typeof(TabWidgetListControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ImportClickAlterTextProperty =
             DependencyProperty.Register("ImportClickAlterText", typeof(string), typeof(TabWidgetListControl), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to 100. WPF does not run the change callback for a default value, so the
        /// handler does not receive this width until a value is set or UpdateProgramSize runs.
        /// </summary>
        public static readonly DependencyProperty ProgramWidthProperty =
            DependencyProperty.Register(
            nameof(ProgramWidth),
            typeof(double),
            typeof(TabWidgetListControl),
            new PropertyMetadata(100d, OnProgramWidthPropertyChanged));

        /// <summary>
        /// Same default and callback behavior as ProgramWidth, applied to height.
        /// </summary>
        public static readonly DependencyProperty ProgramHeightProperty =
            DependencyProperty.Register(
            nameof(ProgramHeight),
            typeof(double),
            typeof(TabWidgetListControl),
            new PropertyMetadata(100d, OnProgramHeightPropertyChanged));

        /// <summary>
        /// Starts at the enum's default value, which likewise never reaches the handler through the
        /// callback.
        /// </summary>
        public static readonly DependencyProperty ProgramTypeProperty =
            DependencyProperty.Register(
                nameof(ProgramType),
                typeof(Core.Program.Model.Data.ProgramType),
                typeof(TabWidgetListControl),
                new PropertyMetadata(default(Core.Program.Model.Data.ProgramType), OnProgramTypePropertyChanged));

        public TabWidgetListControl()
        {
            // DragHandler is assigned only after InitializeComponent, so a width, height or type
            // set while this control's XAML loads is not forwarded to the handler. Values set on
            // the finished control are forwarded.
            InitializeComponent();
            // 设置拖拽处理器
            DragHandler = new TabItemDragHandler();
        }

        // 公开绑定属性
        public System.Collections.IEnumerable? TabListItems
        {
            get => (System.Collections.IEnumerable?)GetValue(TabListItemsProperty);
            set => SetValue(TabListItemsProperty, value);
        }

        public Style TabListStyle
        {
            get => (Style)GetValue(TabListStyleProperty);
            set => SetValue(TabListStyleProperty, value);
        }

        public bool IsDropTarget
        {
            get => (bool)GetValue(IsDropTargetProperty);
            set => SetValue(IsDropTargetProperty, value);
        }

        public bool IsDragSource
        {
            get => (bool)GetValue(IsDragSourceProperty);
            set => SetValue(IsDragSourceProperty, value);
        }

        /// <summary>
        /// 拖放
        /// </summary>
        public new IDragSource? DragHandler
        {
            get => GetValue(DragHandlerProperty) as IDragSource;
            set => SetValue(DragHandlerProperty, value);
        }

        public IDropTarget DropHandler
        {
            get => (IDropTarget)GetValue(DropHandlerProperty);
            set => SetValue(DropHandlerProperty, value);
        }

        /// <summary>
        /// 导入
        /// </summary>
        public ICommand? ImportCommand
        {
            get { return GetValue(ImportCommandProperty) as ICommand; }
            set { SetValue(ImportCommandProperty, value); }
        }

        public string ImportClickText
        {
            get { return (string)GetValue(ImportClickTextProperty); }
            set { SetValue(ImportClickTextProperty, value); }
        }

        public string ImportClickBeforeText
        {
            get { return (string)GetValue(ImportClickBeforeTextProperty); }
            set { SetValue(ImportClickBeforeTextProperty, value); }
        }

        public string ImportClickAlterText
        {
            get { return (string)GetValue(ImportClickAlterTextProperty); }
            set { SetValue(ImportClickAlterTextProperty, value); }
        }

        public double ProgramWidth
        {
            get => (double)GetValue(ProgramWidthProperty);
            set => SetValue(ProgramWidthProperty, value);
        }

        /// <summary>
        /// Trace: a new width of 250.9 is stored in the handler as 250, because the cast to int
        /// drops the fraction. Nothing happens if d is not this control type or if DragHandler has
        /// been replaced by another IDragSource.
        /// </summary>
        private static void OnProgramWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TabWidgetListControl;
            if (control is not null && control.DragHandler is TabItemDragHandler tabItemDragHandler)
            {
                if (e.NewValue is double width)
                {
                    tabItemDragHandler.ProgramWidth = (int)width;
                }
            }
        }

        /// <summary>
        /// Mirrors OnProgramWidthPropertyChanged for height, with the same truncation to int.
        /// </summary>
        private static void OnProgramHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TabWidgetListControl;
            if (control is not null && control.DragHandler is TabItemDragHandler tabItemDragHandler)
            {
                if (e.NewValue is double height)
                {
                    tabItemDragHandler.ProgramHeight = (int)height;
                }
            }
        }

        public double ProgramHeight
        {
            get => (double)GetValue(ProgramHeightProperty);
            set => SetValue(ProgramHeightProperty, value);
        }

        private void TabWidgetListControl_OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Copies both current sizes, truncated to int, whether or not they changed since the last
        /// callback. It does nothing when DragHandler is not a TabItemDragHandler.
        /// </summary>
        public void UpdateProgramSize()
        {
            // 确保 DragHandler 已正确初始化
            if (DragHandler is TabItemDragHandler tabItemDragHandler)
            {
                // 将 ProgramWidth 和 ProgramHeight 的值传递给 TabItemDragHandler
                tabItemDragHandler.ProgramWidth = (int)ProgramWidth;
                tabItemDragHandler.ProgramHeight = (int)ProgramHeight;
            }
        }

        public Core.Program.Model.Data.ProgramType ProgramType
        {
            get => (Core.Program.Model.Data.ProgramType)GetValue(ProgramTypeProperty);
            set => SetValue(ProgramTypeProperty, value);
        }

        /// <summary>
        /// Forwards the new type unchanged; the pattern match skips it when the handler is not a
        /// TabItemDragHandler.
        /// </summary>
        private static void OnProgramTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TabWidgetListControl;
            if (control is not null && control.DragHandler is TabItemDragHandler tabItemDragHandler)
            {
                if (e.NewValue is Core.Program.Model.Data.ProgramType type)
                {
                    tabItemDragHandler.ProgramType = type;
                }
            }
        }
    }
}
