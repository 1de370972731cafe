/*
 * Implements list selection for plain, Ctrl, Shift and Ctrl+Shift clicks by writing each item's
 * IsSelected property through reflection. The selection is stored on the items, and the manager
 * only remembers the anchor item used for ranges. HandleClick, SelectAll and ClearSelection change
 * flags, while the query methods read them again on every call. The list is held by reference, so
 * range indices come from its contents at the moment of the click.
 */
using System.Reflection;

namespace Brireria.UI.Common.Component
{
    /// <summary>
    /// 选择管理器，用于处理列表项的选择逻辑
    /// </summary>
    /// <typeparam name="T">列表项类型，必须是引用类型且包含IsSelected属性</typeparam>
    public class SelectionManager<T> where T : class
    {
        private readonly IList<T> _items;
        /// <summary>
        /// Anchor for Shift ranges. Plain clicks, Ctrl clicks that select, SelectAll and
        /// UpdateLastSelectedItem set it; Shift ranges keep it, and ClearSelection does not reset
        /// it.
        /// </summary>
        private T? _lastSelectedItem;


        /// <summary>
        /// 初始化SelectionManager
        /// </summary>
        /// <param name="items">列表项集合</param>
        public SelectionManager(IList<T> items)
        {
            _items = items;
        }

        /// <summary>
        /// 获取底层项目集合
        /// </summary>
        internal IList<T> GetItems() => _items;

        /// <summary>
        /// 处理点击事件
        /// </summary>
        /// <param name="clickedItem">被点击的项目</param>
        /// <param name="isCtrlPressed">Ctrl键是否按下</param>
        /// <param name="isShiftPressed">Shift键是否按下</param>
        /// <returns> true 表示应当触发命令（如切换页面）， false 表示仅选中不触发命令 </returns>
        public bool HandleClick(T clickedItem, bool isCtrlPressed, bool isShiftPressed)
        {
            if (clickedItem == null)
                return false;

            // 单击 - 清除所有选择并选中当前项
            if (!isCtrlPressed && !isShiftPressed)
            {
                ClearSelection();
                SetSelected(clickedItem, true);
                this._lastSelectedItem = clickedItem;

                return true; // 单击时触发命令
            }
            // Ctrl+单击 - 切换当前项的选择状态
            else if (isCtrlPressed && !isShiftPressed)
            {
                // Deselecting with Ctrl leaves the anchor where it was, which may be the item just
                // deselected.
                bool wasSelected = IsSelected(clickedItem);
                SetSelected(clickedItem, !wasSelected);

                // 只有选中时才更新锚点
                if (wasSelected == false) // 原本未选中，现在选中了
                {
                    this._lastSelectedItem = clickedItem;
                }
                return false;
            }
            // Shift+单击 - 范围选择
            else if (isShiftPressed && !isCtrlPressed)
            {
                if (this._lastSelectedItem == null) // 没有范围起点，则调用单击选中逻辑
                {
                    ClearSelection();
                    SetSelected(clickedItem, true);              // 单选
                    this._lastSelectedItem = clickedItem;        // 更新锚点
                }
                else
                {
                    // Example: with items A to E and anchor B, a Shift click on D gives indices 1
                    // and 3, so B, C and D end up selected and everything else is cleared.
                    // Clicking A instead gives 0 and 1 and selects A and B. The anchor stays B
                    // either way.
                    int startIndex = _items.IndexOf(this._lastSelectedItem);
                    int endIndex = _items.IndexOf(clickedItem);

                    // An index of -1 means the anchor or the clicked item is not in the list, for
                    // instance after the anchor was removed. The click then selects only the
                    // clicked item and moves the anchor there.
                    if (startIndex >= 0 && endIndex >= 0)
                    {
                        int minIndex = Math.Min(startIndex, endIndex);
                        int maxIndex = Math.Max(startIndex, endIndex);

                        // 清除当前选择
                        ClearSelection();

                        // 选中范围内的所有项
                        for (int i = minIndex; i <= maxIndex; i++)
                        {
                            SetSelected(_items[i], true);
                        }
                    }
                    else
                    {
                        // 如果索引无效，则选择当前项
                        ClearSelection();
                        SetSelected(clickedItem, true);
                        this._lastSelectedItem = clickedItem;
                    }
                }
                return false;
            }
            // Ctrl+Shift+单击 - 延续选择范围
            else if (isCtrlPressed && isShiftPressed)
            {
                if (this._lastSelectedItem == null) // 没有范围起点，则调用单击选中逻辑
                {
                    SetSelected(clickedItem, true);              // 单选（追加，不清空）
                    this._lastSelectedItem = clickedItem;        // 更新锚点
                }
                else
                {
                    // Same range as a Shift click, but earlier selections are kept. For example,
                    // with A selected by Ctrl and anchor C, a Ctrl+Shift click on E leaves A, C, D
                    // and E selected.
                    int startIndex = _items.IndexOf(this._lastSelectedItem);
                    int endIndex = _items.IndexOf(clickedItem);

                    if (startIndex >= 0 && endIndex >= 0)
                    {
                        int minIndex = Math.Min(startIndex, endIndex);
                        int maxIndex = Math.Max(startIndex, endIndex);

                        // 不清空之前选中的项，在之前选择的基础上扩展范围
                        for (int i = minIndex; i <= maxIndex; i++)// 从起始项到当前项
                        {
                            SetSelected(_items[i], true);
                        }

                        // 注意：这里不更新_lastSelectedItem，保持起始锚点不变以延续范围选择
                    }
                    else if (startIndex < 0 || endIndex < 0)
                    {
                        // 如果索引无效，则将当前项设为起点
                        SetSelected(clickedItem, true);
                        this._lastSelectedItem = clickedItem;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 选择所有项
        /// </summary>
        public void SelectAll()
        {
            foreach (var item in _items)
            {
                SetSelected(item, true);
            }

            // An empty list leaves the anchor unchanged.
            if (_items.Count > 0)
            {
                this._lastSelectedItem = _items.Last();
            }
        }

        /// <summary>
        /// 清除所有选择
        /// </summary>
        public void ClearSelection()
        {
            foreach (var item in _items)
            {
                SetSelected(item, false);
            }
        }

        /// <summary>
        /// 获取所有选中的项
        /// </summary>
        public IEnumerable<T> GetSelectedItems()
        {
            // Where is lazy, so the flags are read when the result is enumerated, not when this
            // method returns.
            return _items.Where(item => IsSelected(item));
        }

        /// <summary>
        /// 获取选中项的数量
        /// </summary>
        public int GetSelectedCount()
        {
            return _items.Count(item => IsSelected(item));
        }

        /// <summary>
        /// 更新最后选中的项
        /// </summary>
        /// <param name="item">最后选中的项</param>
        public void UpdateLastSelectedItem(T item)
        {
            this._lastSelectedItem = item;
        }

        /// <summary>
        /// 检查是否处于多选状态（即选中项大于1个时表示多选）
        /// </summary>
        public bool IsMultiSelect()
        {
            return GetSelectedCount() >= 2;
        }

        /// <summary>
        /// 设置项目的选择状态
        /// </summary>
        private void SetSelected(T item, bool isSelected)
        {
            if (item == null) return;

            // The property is looked up on the runtime type, so T can be object, as in the list
            // control. An item without a writable IsSelected is left as it is.
            var propInfo = item.GetType().GetProperty("IsSelected");
            if (propInfo != null && propInfo.CanWrite)
            {
                propInfo.SetValue(item, isSelected);
            }
        }

        /// <summary>
        /// 获取项目的选择状态
        /// </summary>
        private bool IsSelected(T item)
        {
            if (item == null) return false;

            var propInfo = item.GetType().GetProperty("IsSelected");
            // A missing, unreadable or non-bool IsSelected counts as not selected.
            if (propInfo != null && propInfo.CanRead && propInfo.GetValue(item) is bool isSelected)
            {
                return isSelected;
            }
            return false;
        }
    }
}
