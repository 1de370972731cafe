/*
 * Runs upgrade-state checks in order on one background consumer. Callers queue a repository and
 * callback pair, and the single lazily created instance removes each pair and calls
 * GetUpgradeState on that repository with its callback. An error from one check is logged and the
 * loop moves on to the next. If reading the queue itself fails, the consumer logs the error and
 * stops.
 */
using Brireria.Base.Log;
using Brireria.Core.Device.Control.Upgrade.Online;
using Brireria.Core.Device.Model.Upgrade;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brireria.Bll.Device.Maintenance
{
    /// <summary>
    /// 升级信息确认
    /// </summary>
    public class UpgradeProgressCheck
    {
        /// <summary>
        /// 升级定时任务
        /// </summary>
        private struct CheckUpgradeProgressTask
        {
            public CheckUpgradeProgressTask(IOtaUpgradeRespository repository, Action<brireria.Core.Device.Model.Protocol.ResultData<OtaUpgradeState>> upgradeCallback)
            { 
                 Repository = repository;
                 UpgradeCallback = upgradeCallback;
            }
            /// <summary>
            /// 升级Repository
            /// </summary>
            public IOtaUpgradeRespository Repository { get; set; }

            /// <summary>
            /// 升级执行回调
            /// </summary>
            public Action<brireria.Core.Device.Model.Protocol.ResultData<OtaUpgradeState>> UpgradeCallback { get; set; }
        }

        /// <summary>
        /// 定时检查升级状态
        /// </summary>
        private static UpgradeProgressCheck? _upgradeProgressCheck;
        /// <summary>
        /// 请求消息队列
        /// </summary>
        private readonly BlockingCollection<CheckUpgradeProgressTask> _requestQueue;

        /// <summary>
        /// 获取 UpgradeProgressCheck 的单例实例
        /// </summary>
        public static UpgradeProgressCheck Instance
        {
            get
            {
                // This unlocked check lets callers skip the lock once the instance exists.
                if (_upgradeProgressCheck == null)
                {
                    lock (syncRoot) // 采用 double-checked locking 模式
                    {
                        // Two threads can both pass the first check, so this check inside the lock
                        // lets only one of them create the instance and start the one consumer
                        // task.
                        if (_upgradeProgressCheck == null)
                        {
                            _upgradeProgressCheck = new UpgradeProgressCheck();
                        }
                    }
                }
                return _upgradeProgressCheck;
            }
        }

        /// <summary>
        /// 私有构造函数，防止外部实例化
        /// </summary>
        private UpgradeProgressCheck()
        {
            // 创建请求消息队列
            _requestQueue = new BlockingCollection<CheckUpgradeProgressTask>();
            // 启动进度检查任务
            Task.Run(OnUpgradeProgressCheck);
        }

        private static readonly object syncRoot = new object();

        ~UpgradeProgressCheck()
        {
            _requestQueue?.Dispose();
        }

        /// <summary>
        /// 加入待检查式升级
        /// </summary>
        /// <param name="iOtaUpgradeRespository"></param>
        public void AddUpgradeProgressCheckTask(IOtaUpgradeRespository iOtaUpgradeRespository, Action<brireria.Core.Device.Model.Protocol.ResultData<OtaUpgradeState>> upgradeCallback)
        {
            // The queue has no capacity limit, so this call does not wait. GetUpgradeState runs
            // later on the consumer task, not on the caller's thread.
            _requestQueue.TryAdd(new CheckUpgradeProgressTask(iOtaUpgradeRespository, upgradeCallback));
        }

        /// <summary>
        /// 定时任务
        /// </summary>
        public void OnUpgradeProgressCheck()
        {
            try
            {
                // GetConsumingEnumerable blocks while the queue is empty and removes each item as
                // it is handed out, so the loop waits instead of spinning.
                foreach (var task in _requestQueue.GetConsumingEnumerable())
                {
                    // This try around each item keeps one failing check from ending the loop.
                    try
                    {
                        // 调用包装方法以防任何潜在的异常影响到队列处理
                        task.Repository.GetUpgradeState(task.UpgradeCallback);
                    }
                    catch (OperationCanceledException oce)
                    {
                        // 处理被取消的请求（如果适用）
                        NLogHelper.LogError("OperationCanceledException:", oce);
                    }
                    catch (Exception ex)
                    {
                        // 记录任何其他类型的异常
                        NLogHelper.LogError("Exception:", ex);
                    }
                }
            }
            catch (Exception e)
            {
                // This is reached only when enumerating the queue throws, for example after the
                // finalizer has disposed it; the consumer has exited by then.
                NLogHelper.LogError("GetUpgradeState", e);
            }
        }
    }
}
