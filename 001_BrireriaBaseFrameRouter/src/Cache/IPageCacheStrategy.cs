using System;
using System.Collections.Generic;

namespace Brireria.Base.FrameRouter.Cache;

/// <summary>
/// 页面缓存策略接口
/// <para>定义页面缓存的标准操作，所有缓存策略实现都必须实现此接口</para>
/// </summary>
public interface IPageCacheStrategy
{
    /// <summary>
    /// 添加页面类型到黑名单
    /// <para>黑名单中的页面类型不会被缓存，每次导航都会创建新实例</para>
    /// </summary>
    /// <param name="pageType">页面类型</param>
    void AddToBlacklist(Type pageType);

    /// <summary>
    /// 判断页面类型是否应该被缓存
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <returns>true表示允许缓存，false表示在黑名单中被禁止缓存</returns>
    bool ShouldCache(Type pageType);

    /// <summary>
    /// 尝试获取缓存的页面
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <param name="page">输出参数，缓存的页面实例</param>
    /// <returns>true表示获取成功，false表示缓存中不存在</returns>
    bool TryGet(Type pageType, out object page);

    /// <summary>
    /// 将页面缓存到缓存中
    /// <para>如果缓存已满，会根据具体策略移除部分页面</para>
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <param name="page">页面实例</param>
    void Put(Type pageType, object page);

    /// <summary>
    /// 从缓存中移除指定页面类型
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <returns>true表示移除成功，false表示缓存中不存在</returns>
    bool Remove(Type pageType);

    /// <summary>
    /// 清空所有缓存
    /// <para>会释放所有实现IDisposable的页面资源</para>
    /// </summary>
    void Clear();

    /// <summary>
    /// 检查页面类型是否在缓存中
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <returns>是否存在</returns>
    bool Contains(Type pageType);

    /// <summary>
    /// 获取缓存中页面数量
    /// </summary>
    /// <returns>缓存页面数量</returns>
    int Count();

    /// <summary>
    /// 获取缓存容量
    /// </summary>
    /// <returns>缓存容量</returns>
    int Capacity();

    /// <summary>
    /// 获取所有缓存页面类型
    /// </summary>
    /// <returns>缓存的页面类型列表</returns>
    List<(Type PageType, object Page, DateTime LastAccessTime)> GetAllCached();
}
