/*
 * A rounded-corner user control that wraps the inner grid named TaskDataGrid. It exposes
 * ItemsSource, RowStyle and Columns as dependency properties so that a host can set them. The
 * constructor sets an empty CommonDataGridVM as DataContext, then binds the inner grid's
 * ItemsSource to this control's own ItemsSource property. Each render size change rebuilds a clip
 * with rounded corners.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TaskCenterViewModel = Brireria.UI.TaskCenter.ViewModel.CommonDataGridVM;

namespace Brireria.UI.TaskCenter.View
{
    /// <summary>
    /// CommonDataGrid.xaml 的交互逻辑
    /// </summary>
    public partial class CommonDataGrid : UserControl
    {
        // ItemsSource 依赖属性
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                nameof(ItemsSource),
                typeof(IEnumerable),
                typeof(CommonDataGrid),
                new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            // The default value is null, so the inner grid stays empty until a host sets or binds
            // this property.
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }


        public static readonly DependencyProperty RowStyleProperty =
          DependencyProperty.Register("RowStyle", typeof(Style), typeof(CommonDataGrid));

        public Style RowStyle
        {
            get => (Style)GetValue(RowStyleProperty);
            set => SetValue(RowStyleProperty, value);
        }

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(ObservableCollection<DataGridColumn>), typeof(CommonDataGrid));

        public ObservableCollection<DataGridColumn> Columns
        {
            get => (ObservableCollection<DataGridColumn>)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public CommonDataGrid()
        {
            InitializeComponent();
            var ViewModel = new TaskCenterViewModel();
            // The next binding sets Source to this control, so the inner grid takes its rows from
            // the host-set ItemsSource and not from this DataContext.
            this.DataContext = ViewModel;
            // 绑定 ItemsSource 依赖属性
            TaskDataGrid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ItemsSource") { Source = this });

        }
       

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The clip is rebuilt on each size change because it is made from the current
            // ActualWidth and ActualHeight. For a 300×200 control it becomes a 300×200 rectangle
            // with 6-pixel corner radii on both axes.
            this.Clip = new System.Windows.Media.RectangleGeometry(
                new Rect(0, 0, this.ActualWidth, this.ActualHeight),
                6,
                6);
        }
    }
}
