/*
 * Code-behind for the real-time media property panel: it keeps slider values whole, passes
 * play-mode and list-selection changes to the view model's DataChangedCommand, and on load gives
 * the view model the display list control and resets its items.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Program.ViewModel;
using Brireria.UI.Program.ViewModel.RightProperty.EnvironmentalMonitoring;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// RealTimePropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class RealTimePropertyControl : UserControl
    {
        public RealTimePropertyControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 数值取整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Casting to int truncates toward zero, so 3.7 becomes 3 and -2.5 becomes -2; the
            // assignment raises ValueChanged once more, but the value is then already whole, so
            // the next assignment changes nothing.
            Slider slider = sender as Slider;
            if (slider != null)
            {
                slider.Value = (int)slider.Value;
            }
        }
        #region 播放方式
        /// <summary>
        /// 播放方式选中触发更新命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void playStatic_Click(object sender, RoutedEventArgs e)
        {
            // This handler and the selection handler below do nothing when DataContext is not a
            // RealTimePropertyControlViewModel.
            RealTimePropertyControlViewModel revm = this.DataContext as RealTimePropertyControlViewModel;
            revm?.DataChangedCommand.Execute(null);

        }
        #endregion

        #region 切换时间列表
        /// <summary>
        /// 选择列表子项，更改列表项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RealTimePropertyControlViewModel revm = this.DataContext as RealTimePropertyControlViewModel;
            revm?.DataChangedCommand.Execute(null);

        }
        #endregion

        #region 控件加载完成处理方法

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on each load: the view model receives this disList instance, its items are
            // cleared, and default real-time display items are built only when MediaInfo is set
            // and DisplayItems is still null, with IsJt choosing the defaults.
            if (this.DataContext is not RealTimePropertyControlViewModel revm) return;
            if (revm.MediaInfo != null)
            {
                revm.DisListControl = disList;
            }
            revm.DisListControl = disList;
            revm.ClearItems();
            if (revm.MediaInfo != null && revm.DisplayItems == null)
            {
                revm.DisplayItems = null;
                revm.DisplayItems = EnviromentDataViewModel.SetDefault(MediaTypeEnum.RT_MEDIA, revm.IsJt);
            }
        }

        #endregion
    }
}
