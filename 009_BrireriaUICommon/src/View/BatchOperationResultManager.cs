/*
 * Stacks result toasts as popups over the main window and closes them on timers. ShowPopup builds
 * a BatchOperationResultBox and its Popup on the dispatcher and gives it an increasing id. It
 * records the popup in activePopups and at the front of popupOrder, opens it and restacks every
 * open popup. The two collections must stay in step, because UpdateAllPositions looks up each
 * ordered id in the dictionary. A popup leaves through ClosePopup or its timer; each path removes
 * the id from both collections and restacks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using static Brireria.UI.Common.View.BatchOperationResultBox;

namespace Brireria.UI.Common.View
{
    public class BatchOperationResultManager
    {
        private readonly Dictionary<int, Popup> activePopups = new();
        private readonly List<int> popupOrder = new(); // 记录顺序
        private static BatchOperationResultManager _instance;
        private static readonly object InstanceLock = new object();
        /// <summary>
        /// Lazily created shared instance. Once it is set, the unlocked check returns fast. The
        /// lock around ??= builds only one instance when several threads race on the first read.
        /// </summary>
        public static BatchOperationResultManager Instance
        {
            get
            {
                if (_instance != null) return _instance;

                lock (InstanceLock)
                {
                    _instance ??= new BatchOperationResultManager();
                }

                return _instance;
            }
        }
        private const int VerticalSpacing = 4; // 每个弹窗间距
        private const int BaseTopOffset = 100; // 初始顶部偏移
        /// <summary>
        /// Last id handed out. It starts at 0, so the first popup gets id 1.
        /// </summary>
        private int _currentId = 0;
        /// <summary>
        /// Returns the id to pass to ClosePopup. Success and Failed popups close after timeout
        /// seconds. Any other status, here Loading, ignores timeout and closes after a fixed 10
        /// seconds.
        /// </summary>
        public int ShowPopup(OperationStatus status, string message, Action detailAction = null, int timeout = 3)
        {
            // 创建控件实例
            var popupContent = Application.Current.Dispatcher.Invoke(() => new BatchOperationResultBox(message, status, detailAction, timeout));
            _currentId++;
            // 创建 Popup 实例
            var popup = Application.Current.Dispatcher.Invoke(() => new System.Windows.Controls.Primitives.Popup
            {
                Child = popupContent,
                PlacementTarget = Application.Current.MainWindow,
                AllowsTransparency = true,
                Placement = PlacementMode.Relative,
                IsHitTestVisible = true,
            });

            Application.Current.Dispatcher.Invoke(() =>
            {
                var id = _currentId;
                activePopups.Add(id, popup);
                // Inserting at index 0 keeps popupOrder newest first, which UpdateAllPositions
                // turns into newest on top.
                popupOrder.Insert(0, id); 
                popup.IsOpen = true;
                UpdateAllPositions();
                if (status == OperationStatus.Success|| status == OperationStatus.Failed)
                {
                    // The timer is created inside the dispatcher block, so its DispatcherTimer
                    // ticks on the UI thread.
                    StartAutoCloseTimer(id, popup, timeout);
                }
                else
                {
                    StartAutoCloseTimer(id, popup,10);
                }
            });
            return _currentId;
        }
        /// <summary>
        /// Unknown or already removed ids are ignored, so a call after the auto-close timer has
        /// fired does nothing.
        /// </summary>
        public void ClosePopup(int id)
        {
            if (activePopups.ContainsKey(id))
            {
                activePopups[id].IsOpen = false;
                activePopups.Remove(id);
                popupOrder.Remove(id);
                UpdateAllPositions();
            }
        }
        /// <summary>
        /// Fires once, since the tick handler stops the timer. If ClosePopup already removed the
        /// id, both removals find nothing and only the restack runs.
        /// </summary>
        private void StartAutoCloseTimer(int id, Popup popup, int timeout)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(timeout) };
            timer.Tick += (s, e) =>
            {
                popup.IsOpen = false;
                activePopups.Remove(id);
                popupOrder.Remove(id);
                timer.Stop();
                // 关闭后更新位置
                UpdateAllPositions();
            };
            timer.Start();
        }

        /// <summary>
        /// Centers each popup across the main window and stacks them downward from 100, the newest
        /// first. Example: window width 800 and two popups 300 wide with heights 40 (newest) and
        /// 50. Both get horizontal offset 250; the newest sits at 100 and the older at 140.
        /// </summary>
        private void UpdateAllPositions()
        {
            var windowWidth = Application.Current.MainWindow.ActualWidth;
            double currentOffset = BaseTopOffset;

            // 最新的在最上面
            foreach (var id in popupOrder)
            {
                var popup = activePopups[id];
                if (popup.Child is FrameworkElement content)
                {
                    popup.HorizontalOffset = windowWidth/2 - content.ActualWidth / 2;
                    popup.VerticalOffset = currentOffset;
                    currentOffset += (popup.Child as FrameworkElement)?.ActualHeight ?? VerticalSpacing;
                }
            }
        }
    }
}
