/*
 * Keeps a bounded set of page instances keyed by page type, ordered by how recently each was
 * stored or fetched, and tears pages down when they leave the cache. A dictionary maps each type
 * to its linked-list node while the list holds entries most-recent-first; Put, TryGet, Remove and
 * Clear update both, so the two always hold the same entries. TryGet and Put place the touched
 * entry at the head, and Put evicts the tail once the count exceeds capacity. Eviction, Remove,
 * Clear and AddToBlacklist all go through OnRemoveNode, which sends OnNavigatedAway to the page
 * and its DataContext view model before Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brireria.Base.FrameRouter.ViewModel;
using Brireria.Base.FrameRouter.Views;

namespace Brireria.Base.FrameRouter.Cache;

/// <summary>
/// LRU(Least Recently Used) 页面缓存策略实现
/// <para>基于最近最少使用算法的缓存策略，当缓存满时自动移除最久未使用的页面</para>
/// <para>功能特性：</para>
/// <para>1. 可配置的缓存容量</para>
/// <para>2. 页面类型黑名单支持</para>
/// <para>3. 自动资源释放（IDisposable）</para>
/// <para>4. 缓存统计信息</para>
/// <para>5. ViewModel生命周期同步</para>
/// </summary>
public class LRUCacheStrategy : IPageCacheStrategy
{
    /// <summary>缓存容量</summary>
    private readonly int _capacity;
    
    /// <summary>缓存黑名单集合</summary>
    private readonly HashSet<Type> _cacheBlacklist;
    
    /// <summary>LRU链表，按访问时间排序</summary>
    private readonly LinkedList<CacheEntry> _lruList;
    
    /// <summary>页面缓存字典，用于快速查找</summary>
    private readonly Dictionary<Type, LinkedListNode<CacheEntry>> _pageCache;
    
    /// <summary>缓存移除回调</summary>
    private Action<Type> _onRemoveCallback;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="capacity">缓存容量</param>
    public LRUCacheStrategy(int capacity = 5)
    {
        // Capacity is not range-checked: with capacity 0 every Put evicts the page it just added,
        // so that page at once gets OnNavigatedAway and Dispose.
        _capacity = capacity;
        _lruList = new LinkedList<CacheEntry>();
        _cacheBlacklist = new HashSet<Type>();
        _pageCache = new Dictionary<Type, LinkedListNode<CacheEntry>>();
    }

    /// <summary>
    /// 添加页面类型到黑名单
    /// </summary>
    /// <param name="pageType">页面类型</param>
    public void AddToBlacklist(Type pageType)
    {
        _cacheBlacklist.Add(pageType);
        // Blacklisting a type that is already cached evicts and tears down its cached instance;
        // after that TryGet misses and Put ignores the type.
        Remove(pageType);
    }

    /// <summary>
    /// 判断页面类型是否应该被缓存
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <returns>true表示允许缓存，false表示在黑名单中被禁止缓存</returns>
    public bool ShouldCache(Type pageType)
    {
        return !_cacheBlacklist.Contains(pageType);
    }

    /// <summary>
    /// 尝试获取缓存的页面
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <param name="page">输出参数，缓存的页面实例</param>
    /// <returns>true表示获取成功，false表示缓存中不存在</returns>
    public bool TryGet(Type pageType, out object page)
    {
        page = null;

        // 检查是否在黑名单中
        if (!ShouldCache(pageType))
        {
            return false;
        }

        // 在缓存中查找页面
        if (!_pageCache.TryGetValue(pageType, out var node))
        {
            return false;
        }

        // 更新最近使用时间：将节点移到链表头部
        node.Value.LastAccessTime = DateTime.Now;
        // The same node object is moved rather than re-created, so the dictionary entry that
        // points to it stays valid without an update.
        _lruList.Remove(node);
        _lruList.AddFirst(node);
        page = node.Value.Page;
        return true;
    }

    /// <summary>
    /// 将页面缓存到缓存中
    /// <para>如果缓存已满，会自动移除最久未使用的页面</para>
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <param name="page">页面实例</param>
    public void Put(Type pageType, object page)
    {
        if (!ShouldCache(pageType))
        {
            return;
        }

        // 如果页面已存在于缓存中，先删除旧节点
        if (_pageCache.TryGetValue(pageType, out var existingNode))
        {
            // The replaced node is dropped without OnRemoveNode, so the old page instance gets no
            // OnNavigatedAway or Dispose from the cache.
            _lruList.Remove(existingNode);
            _pageCache.Remove(pageType);
        }

        // 创建新的缓存条目并添加到链表头部
        var entry = new CacheEntry(pageType, page);
        var newNode = new LinkedListNode<CacheEntry>(entry);
        _lruList.AddFirst(newNode);
        _pageCache[pageType] = newNode;

        // 如果缓存超出容量，移除最久未使用的页面
        if (_pageCache.Count > _capacity)
        {
            // The tail is the least recently touched entry, since TryGet and Put both put entries
            // at the head.
            var lastNode = _lruList.Last;
            if (lastNode != null)
            {
                _lruList.RemoveLast();
                _pageCache.Remove(lastNode.Value.PageType);
                OnRemoveNode(lastNode);
            }
        }
    }

    /// <summary>
    /// 从缓存中移除指定页面类型
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <returns>true表示移除成功，false表示缓存中不存在</returns>
    public bool Remove(Type pageType)
    {
        if (_pageCache.TryGetValue(pageType, out var node))
        {
            _lruList.Remove(node);
            _pageCache.Remove(pageType);

            OnRemoveNode(node);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 清空所有缓存
    /// <para>会释放所有实现IDisposable的页面资源</para>
    /// </summary>
    public void Clear()
    {
        // Teardown follows dictionary order, not recency, and both collections are cleared only
        // after every page has been notified.
        foreach (var node in _pageCache.Values)
        {
            OnRemoveNode(node);
        }

        _pageCache.Clear();
        _lruList.Clear();
    }

    /// <summary>
    /// 当节点被移除时的回调处理
    /// <para>如果页面实现了IDisposable接口，会自动调用Dispose方法</para>
    /// </summary>
    /// <param name="node">被移除的缓存节点</param>
    private static void OnRemoveNode(LinkedListNode<CacheEntry> node)
    {
        var page = node.Value.Page;

        if (page is IRouterPageLifecycle lifecycle)
        {
            lifecycle.OnNavigatedAway();
        }

        // The view model gets its leave callback only when the page is a FrameworkElement whose
        // DataContext implements the lifecycle interface.
        var targetContent = page as FrameworkElement;
        if (targetContent != null &&
            targetContent.DataContext is IRouterViewModelLifecycle viewModelLifecycle)
        {
            viewModelLifecycle.OnNavigatedAway();
        }

        // Dispose comes after the leave callbacks, so OnNavigatedAway still runs on a live page.
        if (page is IDisposable disposable)
        {
            disposable.Dispose();
        }
    }


    /// <summary>
    /// 检查页面类型是否在缓存中
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <returns>是否存在</returns>
    public bool Contains(Type pageType)
    {
        return _pageCache.ContainsKey(pageType);
    }

    /// <summary>
    /// 获取缓存中页面数量
    /// </summary>
    /// <returns>缓存页面数量</returns>
    public int Count()
    {
        return _pageCache.Count;
    }

    /// <summary>
    /// 获取缓存容量
    /// </summary>
    /// <returns>缓存容量</returns>
    public int Capacity()
    {
        return _capacity;
    }

    /// <summary>
    /// 获取所有缓存页面类型
    /// </summary>
    /// <returns>缓存的页面类型列表</returns>
    public List<(Type PageType, object Page, DateTime LastAccessTime)> GetAllCached()
    {
        // Entries come out head first, so the list starts with the most recently used page.
        return _lruList.Select(entry =>
                (entry.PageType, entry.Page, entry.LastAccessTime))
            .ToList();
    }

    /// <summary>
    /// 设置缓存移除回调
    /// </summary>
    /// <param name="callback">移除回调函数</param>
    public void OnRemoveCallback(Action<Type> callback)
    {
        _onRemoveCallback = callback;
    }

    /// <summary>
    /// 获取缓存统计信息
    /// </summary>
    /// <returns>统计信息字符串</returns>
    public string GetCacheStats()
    {
        var stats = $"LRU缓存统计:\n";
        stats += $"- 容量: {_capacity}\n";
        stats += $"- 当前数量: {_pageCache.Count}\n";
        stats += $"- 黑名单: {_cacheBlacklist.Count} 个类型\n";
        // Usage is count over capacity shown as a percentage with one decimal; 3 pages in a
        // capacity of 5 gives 60.0%.
        stats += $"- 使用率: {(double)_pageCache.Count / _capacity:P1}\n";

        if (_lruList.Count > 0)
        {
            stats += $"\n最近使用顺序:\n";
            var index = 1;
            foreach (var entry in _lruList)
            {
                // Index 1 is the most recently used page, matching the list order.
                stats += $"  {index}. {entry.PageType.Name} (最后访问: {entry.LastAccessTime:HH:mm:ss})\n";
                index++;
            }
        }

        return stats;
    }
}

/// <summary>
/// 缓存条目类，存储页面类型和实例信息
/// <para>包含页面类型、页面实例和最后访问时间</para>
/// </summary>
class CacheEntry
{
    /// <summary>页面类型</summary>
    public Type PageType { get; set; }

    /// <summary>页面实例</summary>
    public object Page { get; set; }

    /// <summary>最后访问时间</summary>
    public DateTime LastAccessTime { get; set; }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <param name="page">页面实例</param>
    public CacheEntry(Type pageType, object page)
    {
        PageType = pageType;
        Page = page;
        // The time starts at creation; TryGet refreshes it, and a Put for a type already cached
        // creates a new entry with a new time.
        LastAccessTime = DateTime.Now;
    }
}
