/*
 * A resizable block placed in a grid, carrying a Schedule2Playlist record in RelData and binding
 * to its own properties. The owner supplies drag callbacks for the top and bottom thumbs. The
 * block captures the mouse while a thumb drags and forwards each event with itself as sender.
 * Clicking notifies the owner and then toggles the record's selection, and overlap in grid rows
 * with another block can be tested.
 */
using Brireria.Base.Utils;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Schedule.View.Component
{
    /// <summary>
    /// ScheduleConstriant.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleConstriant : UserControl
    {
        public System.Windows.Controls.Primitives.DragDeltaEventHandler TopDragDeltaEventHandler { get; set; }
        public System.Windows.Controls.Primitives.DragCompletedEventHandler TopDragDeltaCompEventHandler { get; set; }
        public System.Windows.Controls.Primitives.DragDeltaEventHandler BottomDragDeltaEventHandler { get; set; }
        public System.Windows.Controls.Primitives.DragCompletedEventHandler BottomDragDeltaCompEventHandler { get; set; }
        /// <summary>
        /// Defaults to a no-op so invoking it needs no setup, though callers may still assign null.
        /// </summary>
        public Action SelectedChanged { get; set; } = () => { };
        public Schedule2Playlist RelData { get; set; } = new Schedule2Playlist();
        public SchConstriantParm ConstriantParm { get; set; } = new SchConstriantParm();

        public ScheduleConstriant()
        {
            InitializeComponent();
            // The XAML binds to this control's own properties, such as RelData and ConstriantParm.
            DataContext = this;
        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (RelData == null)
            {
                return;
            }
            // The callback runs before the toggle, so it sees RelData.IsSelected as it was before
            // this click.
            SelectedChanged?.Invoke();
            RelData.IsSelected = !RelData.IsSelected;
        }

        public bool IntersectsWith(ScheduleConstriant other)
        {

            int tRow1 = Grid.GetRow(this);
            int tRow2 = tRow1 + Grid.GetRowSpan(this);

            // 检查 other 元素的行范围是否有重叠
            int oRow1 = Grid.GetRow(other);
            int oRow2 = oRow1 + Grid.GetRowSpan(other);

            // 检查行范围是否有交集
            bool rowOverlap = tRow1 < oRow2 && oRow1 < tRow2;
            return rowOverlap;
        }


        private void ScheduleThumbTop_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            (sender as System.Windows.Controls.Primitives.Thumb)?.CaptureMouse();
            // The control itself is passed as sender instead of the thumb, so the owner knows
            // which block is being resized.
            TopDragDeltaEventHandler?.Invoke(this, e);
        }

        private void ScheduleThumbBottom_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            (sender as System.Windows.Controls.Primitives.Thumb)?.CaptureMouse();
            BottomDragDeltaEventHandler?.Invoke(this, e);
        }

        private void botTmb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            (sender as System.Windows.Controls.Primitives.Thumb)?.ReleaseMouseCapture();
            BottomDragDeltaCompEventHandler?.Invoke(this, e);
        }

        private void topTmb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            (sender as System.Windows.Controls.Primitives.Thumb)?.ReleaseMouseCapture();
            TopDragDeltaCompEventHandler?.Invoke(this, e);
        }
    }
}
