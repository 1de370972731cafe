/*
 * Hands out WPF pages loaded from relative component paths and caches them by weak reference. A
 * page is reused while something else still holds it and is reloaded once it has been collected.
 * The cache key is the explicit key when one is given, otherwise the page path, so one page path
 * can back several instances under different keys.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.Base.Utils.Helper
{
	public class WpfPageHelper
	{
		private readonly WeakReferenceCache<string, Page> _pageCache = new WeakReferenceCache<string, Page>();

		/// <summary>
		/// 获取(或创建)Page。参数控制路径和id(例:VideoPlayPage/VideoPlayPage_0, ,照片路径）
		/// </summary>
		public Page? GetPage(string pagePath, string key = "")
		{
			return GetPageImpl(pagePath, key);
		}

		private Page? GetPageImpl(string pagePath, string key = "")
		{
			// A blank pagePath returns null even when key names a cached page.
			if (string.IsNullOrWhiteSpace(pagePath)) return null;

			// 存在则直接返回
			if (string.IsNullOrWhiteSpace(key))
			{
				if (_pageCache.TryGetValue(pagePath, out Page page))
				{
					return page;
				}
				// 缓存未命中则加载
			}
			//如果 key 不为空
			else
			{
				if (_pageCache.TryGetValue(key, out Page page))
				{
					return page;
				}
			}

			//不存在则创建
			var loadedPage = LoadPageWithPath(pagePath);
			if (loadedPage != null)
			{
				if (string.IsNullOrWhiteSpace(key))
				{
					_pageCache.Add(pagePath, loadedPage); 
				}
				else
				{
					_pageCache.Add(key, loadedPage);   
				}
			}
			return loadedPage;
		}

		/// <summary>
		/// 不创建对象，仅从缓存获取页面
		/// </summary>
		/// <param name="key">缓存键</param>
		/// <param name="page">输出参数：找到的页面实例</param>
		/// <returns>如果页面存在返回true，否则返回false</returns>
		public bool GetPageNoCreate(string key, out Page? page)
		{
			if (string.IsNullOrWhiteSpace(key))
			{
				page = null;
				return false;
			}
			// Looks up only by the given key; a page cached under its path is found by passing
			// that path as the key.
			return _pageCache.TryGetValue(key, out page);
		}


		/// <summary>
		/// 加载页面
		/// </summary>
		private static Page? LoadPageWithPath(string pagePath)
		{
			return (Page)Application.LoadComponent(new Uri(pagePath, UriKind.Relative));
		}

		/// <summary>
		/// 清空所有缓存
		/// </summary>
		public void ClearCache() => _pageCache.Clear();
	}
}
