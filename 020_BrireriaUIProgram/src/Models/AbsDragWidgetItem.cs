using Brireria.Base.Uitls.Models;

namespace Brireria.UI.Program.Models
{
    /// <summary>
    /// 底部列表中可拖拽项的基类
    /// </summary>
    public abstract class AbsDragWidgetItem : ViewModelBase
    {
        private bool _isChecked;

        protected AbsDragWidgetItem(WidgetTabType type)
        {
            Type = type;
        }

        /// <summary>
        /// 所属页签
        /// </summary>
        public WidgetTabType Type { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }

    /// <summary>
    /// 携带数据的可拖拽项
    /// </summary>
    public class DragWidgetItem<T> : AbsDragWidgetItem where T : DragItemData
    {
        public DragWidgetItem(WidgetTabType type, T itemData) : base(type)
        {
            ItemData = itemData;
        }

        public T ItemData { get; }
    }
}
