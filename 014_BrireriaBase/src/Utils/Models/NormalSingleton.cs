/*
 * Lazily creates one instance of T per closed generic type on the first Instance read, using
 * double-checked locking and reflection instead of a new() constraint.
 */
using System.Reflection;

namespace Brireria.Base.Utils.Models
{
    /// <summary>
    /// 普通单例：
    /// 在单例创建的时候就进行初始化，并且将单例实例创建出来
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class NormalSingleton<T> where T : class
    {
        /// <summary>
        /// 单例实例。我们通过Instance访问器去访问单例
        /// </summary>
        private static T? _instance;

        /// <summary>
        /// 创建实例需要加锁，保证全局只存在唯一一个
        /// </summary>
        private static readonly object _initLock = new object();

        /// <summary>
        /// Instance访问器，当外部调用时，先判断是否已经实例化该单例，如果没有，那么通过CreateInstance方法进行创建
        /// </summary>
        public static T Instance
        {
            get
            {
                // The unlocked check keeps reads after creation free of locking.
                if (_instance == null)
                {
                    CreateInstance();
                }

                return _instance!;
            }
        }

        /// <summary>
        /// 创建实例
        /// </summary>
        private static void CreateInstance()
        {
            lock (_initLock)
            {
                // Re-checked inside the lock, so threads that raced past the first check create
                // only one instance.
                if (_instance == null)
                {
                    Type type = typeof(T);
                    ConstructorInfo[] constructorInfos = type.GetConstructors();
                    // GetConstructors lists public constructors only. If any exist, Activator
                    // needs a public parameterless one and throws MissingMethodException
                    // otherwise; a type with only non-public constructors is built through its
                    // non-public parameterless constructor.
                    if (constructorInfos.Length > 0)
                    {
                        _instance = Activator.CreateInstance(type, false) as T;
                    }
                    else
                    {
                        _instance = Activator.CreateInstance(type, true) as T;
                    }
               
                }
            }
        }
    }
}
