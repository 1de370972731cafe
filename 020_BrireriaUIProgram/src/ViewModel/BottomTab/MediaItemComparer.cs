/*
 * Orders media drag-widget items for a non-generic sort by either file size or import time, with
 * the key and direction fixed at construction.
 */
using Brireria.UI.Program.Models;
using System.Collections;

namespace Brireria.UI.Program.ViewModel.BottomTab;

public class MediaItemComparer : IComparer
{
    private readonly bool _sortBySize;
    private readonly bool _ascending;

    public MediaItemComparer(bool sortBySize, bool ascending)
    {
        _sortBySize = sortBySize;
        _ascending = ascending;
    }
    
    public int Compare(object x, object y)
    {
        // Items of any other type, or with null ItemData, fall through and compare as equal.
        if (x is DragWidgetItem<WidgetMediaStore> itemA && 
            y is DragWidgetItem<WidgetMediaStore> itemB &&
            itemA.ItemData != null && itemB.ItemData != null)
        {
            int result;
            
            if (_sortBySize)
            {
                // 按文件大小排序
                result = itemA.ItemData.FileSize.CompareTo(itemB.ItemData.FileSize);
            }
            else
            {
                // 按时间排序
                result = itemA.ItemData.ImportTime.CompareTo(itemB.ItemData.ImportTime);
            }
            
            // Descending flips the sign, so for sizes 10 and 20, 10 sorts first ascending and 20
            // first descending.
            return _ascending ? result : -result;
        }
        
        return 0;
    }
}
