/*
 * Keyed cache that holds its values through weak references, so an entry never keeps its value
 * alive. Every member takes the same lock. Dead entries are dropped when a lookup hits them, when
 * Cleanup runs, or when Count is read.
 */
using System;
using System.Collections.Generic;

namespace Brireria.Base.Utils.Helper
{
	/// <summary>
	/// 基于弱引用的缓存池，支持自动清理无引用对象
	/// </summary>
	public class WeakReferenceCache<TKey, TValue>
		where TValue : class
	{
		private readonly Dictionary<TKey, WeakReference<TValue>> _cache = new Dictionary<TKey, WeakReference<TValue>>();
		private readonly object _lock = new object();

		/// <summary>
		/// 添加或替换缓存项
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			lock (_lock)
			{
				// Adding an existing key replaces its old reference.
				_cache[key] = new WeakReference<TValue>(value);
			}
		}

		/// <summary>
		/// 尝试获取缓存项
		/// </summary>
		public bool TryGetValue(TKey key, out TValue value)
		{
			lock (_lock)
			{
				if (_cache.TryGetValue(key, out var weakRef))
				{
					if (weakRef.TryGetTarget(out value))
					{
						return true;
					}
					_cache.Remove(key); // 自动清理已回收的引用
				}

				// Both a missing key and a collected target end here with value set to default, so
				// the caller has to load the value again.
				value = default;
				return false;
			}
		}

		/// <summary>
		/// 清理已回收的引用
		/// </summary>
		public void Cleanup()
		{
			lock (_lock)
			{
				var keysToRemove = new List<TKey>();
				foreach (var kvp in _cache)
				{
					if (!kvp.Value.TryGetTarget(out _))
					{
						keysToRemove.Add(kvp.Key);
					}
				}

				foreach (var key in keysToRemove)
				{
					_cache.Remove(key);
				}
			}
		}

		/// <summary>
		/// 清空所有缓存
		/// </summary>
		public void Clear()
		{
			lock (_lock)
			{
				_cache.Clear();
			}
		}

		/// <summary>
		/// 尝试移除指定的缓存项
		/// </summary>
		public void TryRemove(TKey key)
		{
			lock (_lock)
			{
				_cache.Remove(key);
			}
		}

		/// <summary>
		/// 当前有效缓存项数量（自动执行清理）
		/// </summary>
		public int Count
		{
			get
			{
				lock (_lock)
				{
					// Cleanup takes _lock again on the same thread, which C# lock allows because
					// the monitor is reentrant.
					Cleanup(); // 自动清理无效引用
					return _cache.Count;
				}
			}
		}
	}
}
