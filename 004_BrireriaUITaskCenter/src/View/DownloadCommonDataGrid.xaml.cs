/*
 * A rounded-corner user control around the inner grid named TaskDataGrid that exposes only
 * ItemsSource. The constructor sets an empty CommonDataGridVM as DataContext and binds the inner
 * grid's ItemsSource to this control's property, with the control itself as Source.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TaskCenterViewModel = Brireria.UI.TaskCenter.ViewModel.CommonDataGridVM;
namespace Brireria.UI.TaskCenter.View
{
    /// <summary>
    /// DownloadCommonDataGrid.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadCommonDataGrid : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(DownloadCommonDataGrid),
            new PropertyMetadata(null));
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        public DownloadCommonDataGrid()
        {
            InitializeComponent();
            var ViewModel = new TaskCenterViewModel();
            // The binding that follows names this control as Source, so the rows come from
            // ItemsSource and not from this empty DataContext.
            this.DataContext = ViewModel;
            // 绑定 ItemsSource 依赖属性
            TaskDataGrid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ItemsSource") { Source = this });

        }


        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The clip follows the current actual size with 6-pixel corner radii, so it is rebuilt
            // whenever the size changes.
            this.Clip = new System.Windows.Media.RectangleGeometry(
                new Rect(0, 0, this.ActualWidth, this.ActualHeight),
                6,
                6);
        }
    }
}
