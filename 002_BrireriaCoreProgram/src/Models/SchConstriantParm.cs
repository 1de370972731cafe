/*
 * Bindable schedule-constraint settings: an overlap count that starts at 1 and a pin order that
 * starts at 0. Each setter stores the value and calls RaisePropertyChanged, with no check for an
 * unchanged value.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models
{
    public class SchConstriantParm : ViewModelBase
    {
        private int _overlapCount = 1;

        /// <summary>
        /// 重叠数
        /// </summary>
        public int OverlapCount
        {
            get => _overlapCount;
            set
            {
                _overlapCount = value;
                RaisePropertyChanged();
            }
        }


        private int _marginIndex = 0;

        /// <summary>
        /// 置顶顺序
        /// </summary>
        public int MarginIndex
        {
            get => _marginIndex;
            set
            {
                _marginIndex = value;
                RaisePropertyChanged();
            }
        }
    }
}
