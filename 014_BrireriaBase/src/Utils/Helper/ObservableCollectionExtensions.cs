/*
 * Sorts an ObservableCollection in place by a key, using Move so observers get move notifications
 * on the same instance rather than a replaced collection. Every outcome, including skipped sorts,
 * is logged under the Setting module, and exceptions are logged and swallowed, so a failed sort
 * can leave the items partly reordered.
 */
using System.Collections.ObjectModel;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper;

public static class ObservableCollectionExtensions
{
    public static void Sort<T>(this ObservableCollection<T> collection, Func<T, IComparable> keySelector)
    {
        if (collection == null)
        {
            NLogHelper.LogDebug(LogModuleType.Setting, "ObservableCollection.Sort 失败: 集合为空");
            return;
        }

        if (collection.Count <= 1)
        {
            NLogHelper.LogDebug(LogModuleType.Setting, "ObservableCollection.Sort 取消: 集合元素数量 <= 1, 无需排序");
            return; // 无需排序
        }

        // originalCount is the baseline for spotting items added or removed while the moves run; a
        // mismatch stops the sort with the items partly ordered.
        var originalCount = collection.Count;
        NLogHelper.LogDebug(LogModuleType.Setting, $"开始对 ObservableCollection 排序: 元素数量={originalCount}, 类型={typeof(T).Name}");

        // OrderBy is stable, so equal keys keep their current relative order, and the snapshot
        // list fixes the target order for the moves.
        try
        {
            // 创建一个排序后的列表
            var sortedList = collection.OrderBy(keySelector).ToList();
            
            // 验证排序后的数量与原始数量是否一致
            if (sortedList.Count != originalCount)
            {
                NLogHelper.LogInfo(LogModuleType.Setting, $"ObservableCollection.Sort 警告: 排序前后数量不一致 - 原始={originalCount}, 排序后={sortedList.Count}");
            }

            // 使用 Move 方法将元素按排序顺序移动到正确位置
            for (int i = 0; i < sortedList.Count; i++)
            {
                // 检查集合是否在迭代过程中被修改
                if (collection.Count != originalCount)
                {
                    NLogHelper.LogInfo(LogModuleType.Setting, $"ObservableCollection.Sort 失败: 排序过程中集合被修改 - 原始={originalCount}, 当前={collection.Count}, 索引={i}");
                    return;
                }

                // Each step pulls the i-th sorted element to position i. Example: [c, a, b] sorted
                // to [a, b, c]: i=0 moves a from 1 to 0 giving [a, c, b], i=1 moves b from 2 to 1,
                // and i=2 finds c already in place.
                int currentIndex = collection.IndexOf(sortedList[i]);
                if (currentIndex == -1)
                {
                    // 元素不在集合中，跳过处理
                    NLogHelper.LogInfo(LogModuleType.Setting, $"ObservableCollection.Sort 警告: 元素不在集合中 - 索引={i}, 元素={sortedList[i]}");
                    continue;
                }
                
                if (currentIndex != i)
                {
                    // 验证索引是否有效
                    if (currentIndex >= collection.Count || i >= collection.Count)
                    {
                        NLogHelper.LogInfo(LogModuleType.Setting, $"ObservableCollection.Sort 失败: 索引越界 - currentIndex={currentIndex}, targetIndex={i}, count={collection.Count}");
                        return;
                    }
                    
                    collection.Move(currentIndex, i);
                }
            }
            
            NLogHelper.LogDebug(LogModuleType.Setting, $"ObservableCollection.Sort 完成: 排序成功, 元素数量={collection.Count}");
        }
        catch (ArgumentOutOfRangeException ex)
        {
            NLogHelper.LogError(LogModuleType.Setting, $"ObservableCollection.Sort 异常: 索引越界 - 当前数量={collection.Count}, 原始数量={originalCount}", ex);
        }
        catch (InvalidOperationException ex)
        {
            NLogHelper.LogError(LogModuleType.Setting, $"ObservableCollection.Sort 异常: 集合在迭代过程中被修改 - 当前数量={collection.Count}, 原始数量={originalCount}", ex);
        }
        catch (Exception ex)
        {
            NLogHelper.LogError(LogModuleType.Setting, $"ObservableCollection.Sort 异常: 未知错误 - 类型={ex.GetType().Name}, 当前数量={collection.Count}, 原始数量={originalCount}", ex);
        }
    }
}
