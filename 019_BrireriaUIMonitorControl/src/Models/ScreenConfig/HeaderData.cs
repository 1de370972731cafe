/*
 * A bindable list item with an index, a selection flag and a width-or-height scale value. Unlike
 * the SetProperty-based models, each setter assigns its field and raises the change event
 * unconditionally, so assigning the same value still notifies listeners.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.MonitorControl.Models.ScreenConfig
{
    /// <summary>
    ///screen 尺寸设置视图模型
    /// </summary>
    public class HeaderData : ViewModelBase
    {
        private int index;

        public int Index
        {
            get { return index; }
            set { index = value; RaisePropertyChanged(nameof(Index)); }
        }

        private bool isSelected;
        /// <summary>
        /// 选中当前item
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged(nameof(IsSelected)); }
        }
        /// <summary>
        /// Starts at 0, and the setter enforces no range.
        /// </summary>
        private int scaleWidthOrHeight = 0;

        public int ScaleWidthOrHeight
        {
            get { return scaleWidthOrHeight; }
            set
            {
                scaleWidthOrHeight = value;
                RaisePropertyChanged(nameof(ScaleWidthOrHeight));
            }
        }
    }
}
