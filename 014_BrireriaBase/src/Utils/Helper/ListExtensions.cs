/*
 * Extension methods over IList that add items without duplicates, group items into a dictionary,
 * project them to another type, and search strings ignoring case. Grouping and projection build
 * new ObservableCollection results and leave the source unchanged.
 */
using System.Collections.ObjectModel;

namespace Brireria.Base.Utils.Helper;

public static class ListExtensions
{
    /// <summary>
    ///     扩展方法来尝试添加一个项目，并检查是否已经存在以避免重复
    /// </summary>
    /// <param name="source"> The source list </param>
    /// <param name="items">The item to try add</param>
    /// <param name="comparer">比较器 能控制本次新增的多个元素不会相同的</param>
    /// <typeparam name="TSource"></typeparam>
    public static void TryAddAll<TSource>(this IList<TSource> source, IEnumerable<TSource> items,
        IEqualityComparer<TSource> comparer = null)
    {
        // Null or empty items leave source untouched.
        if (items == null || items.Count() == 0)
            return;

        // 如果没有提供比较器，使用默认比较器
        if (comparer == null)
            comparer = EqualityComparer<TSource>.Default;

        // The set is seeded with source's current elements, so an item is added only if it equals
        // nothing already in source and nothing added earlier in this call. Example: source [a, b]
        // with items [b, c, c] gains a single c.
        var set = new HashSet<TSource>(source, comparer);
        foreach (var item in items)
            if (set.Add(item))
                source.Add(item);
    }

    public static Dictionary<TKey, IList<TSource>> GroupToDic<TKey, TSource>(this IList<TSource> source,
        Func<TSource, TKey> keySelector)
    {
        var res = new Dictionary<TKey, IList<TSource>>();
        foreach (var item in source)
        {
            var key = keySelector.Invoke(item);
            // Items whose key is null are dropped, since Dictionary cannot hold a null key.
            if (key == null)
                continue;

            if (res.TryGetValue(key, out var list))
                list.Add(item);
            else
            {
                // Each group is an ObservableCollection holding its items in source order.
                var outList = new ObservableCollection<TSource> { item };
                res.Add(key, outList);
            }
        }

        return res;
    }

    /// <summary>
    /// 转换列表类型
    /// </summary>
    /// <param name="source"></param>
    /// <param name="convert"></param>
    /// <typeparam name="TSource"></typeparam>
    /// <typeparam name="TTarget"></typeparam>
    /// <returns></returns>
    public static IList<TTarget> ConvertAll<TSource, TTarget>(this IList<TSource> source, Func<TSource, TTarget> convert)
    {
        var res = new ObservableCollection<TTarget>();
        foreach (var item in source)
        {
            var tmp = convert.Invoke(item);
            res.Add(tmp);
        }

        return res;
    }

    public static bool ContainsIgnoreCase(this IList<string> list, string value)
    {
        // The comparison is ordinal and ignores case; a null value matches a null element.
        foreach (var item in list)
            if (string.Equals(item, value, StringComparison.OrdinalIgnoreCase))
                return true;

        return false;
    }
}
