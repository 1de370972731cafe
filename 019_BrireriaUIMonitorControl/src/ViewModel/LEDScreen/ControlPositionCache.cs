/*
 * Keeps a fixed-size hit box for each cabinet control on a canvas, and uses the cabinets' grid
 * data to pick a straight run of cabinets between two of them. UpdateAllPositions rebuilds the
 * cache from Canvas.Left and Canvas.Top, so it must be called again after cabinets move or are
 * added. Point lookup reads only the cache, while range selection reads the canvas children and
 * their CabnietData directly.
 */
using Brireria.Base.Log;
using Brireria.UI.MonitorControl.View.LEDScreen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.ViewModel.LEDScreen
{
    public class ControlPositionCache
    {
        /// <summary>
        /// Rectangle per cabinet; no other kind of canvas child is stored.
        /// </summary>
        private Dictionary<UIElement, Rect> _positions = new Dictionary<UIElement, Rect>();
        private Canvas _canvas;
        public ControlPositionCache(Canvas canvas)
        {
            _canvas = canvas;
            UpdateAllPositions();
        }

        public void UpdateAllPositions()
        {
            _positions.Clear();

            foreach (UIElement child in _canvas.Children)
            {
                if (child is CabinetControl cabinetControl)
                {
                    double left = Canvas.GetLeft(cabinetControl);
                    double top = Canvas.GetTop(cabinetControl);

                    // 计算控件的实际边界坐标
                    double right = 80d;
                    double bottom = 80d;
                    // An unset Canvas.Left or Canvas.Top reads as NaN and is treated as 0.
                    if (double.IsNaN(left))
                    {
                        left = 0;
                    }
                    if (double.IsNaN(top))
                    {
                        top = 0;
                    }
                    // The Rect constructor takes width and height, so every hit box is 80 by 80
                    // from left and top, whatever the control's real size.
                    _positions[cabinetControl] = new Rect(left, top, right, bottom);
                }
            }
        }

        /// <summary>
        /// Returns the first cached box that contains the point, edges included; when boxes
        /// overlap, the dictionary's enumeration order decides. Null means no cabinet is there.
        /// </summary>
        public UIElement GetControlAtPoint(Point point)
        {
            foreach (var kvp in _positions)
            {
                if (kvp.Value.Contains(point)) // 检查点是否在控件范围内
                {
                    return kvp.Key;
                }
            }
            return null;
        }
        /// <summary>
        /// Selects a straight run from the anchor left to the target right when they share a column
        /// or a row. The run includes right but not left, and left is added only when the run goes
        /// toward lower indices and holds more than one cabinet; the list is then sorted by index,
        /// descending. Example in one column: anchor row 4 and target row 1 give rows 1 to 3, then
        /// row 4 is added, for the order 4, 3, 2, 1. Anchor row 2 and target row 5 give rows 3 to 5
        /// in canvas order.
        /// </summary>
        public List<UIElement> GetControlAtPoint(UIElement left, UIElement right)
        {
            // Without an anchor, only the target is selected.
            if (left == null)
            {
                return new List<UIElement>() { right };
            }
            List<UIElement> controls = new List<UIElement>();
            try
            {
                Brireria.Bll.Model.ScreenConfig.CabnietData first = (right as UI.MonitorControl.View.LEDScreen.CabinetControl).DataContext as Brireria.Bll.Model.ScreenConfig.CabnietData;
                Brireria.Bll.Model.ScreenConfig.CabnietData last = (left as UI.MonitorControl.View.LEDScreen.CabinetControl).DataContext as Brireria.Bll.Model.ScreenConfig.CabnietData;
                // The column test runs first, so when both are the same cell this branch finds
                // nothing and the target alone is returned.
                if (first.ColIndex == last.ColIndex)
                {
                    foreach (var child in _canvas.Children)
                    {
                        if (child is CabinetControl)
                        {
                            Bll.Model.ScreenConfig.CabnietData cabnietData = (child as CabinetControl).DataContext as Bll.Model.ScreenConfig.CabnietData;
                            if (cabnietData == null)
                            {
                                continue;
                            }
                            //向上选择
                            if ((cabnietData.RowIndex > last.RowIndex && cabnietData.RowIndex <= first.RowIndex && first.ColIndex == cabnietData.ColIndex)
                                || (cabnietData.RowIndex < last.RowIndex && cabnietData.RowIndex >= first.RowIndex && first.ColIndex == cabnietData.ColIndex))
                            {
                                controls.Add((UIElement)child);
                            }
                        }
                    }
                    //向下选择
                    if (first.RowIndex < last.RowIndex && controls.Count > 1)
                    {
                        controls.Add(left);
                        controls = controls.OrderByDescending(r => ((r as UI.MonitorControl.View.LEDScreen.CabinetControl).DataContext as Brireria.Bll.Model.ScreenConfig.CabnietData).RowIndex).ToList();
                    }
                }
                else if (first.RowIndex == last.RowIndex)
                {

                    foreach (var child in _canvas.Children)
                    {
                        if (child is CabinetControl)
                        {
                            Bll.Model.ScreenConfig.CabnietData cabnietData = (child as CabinetControl).DataContext as Bll.Model.ScreenConfig.CabnietData;
                            if (cabnietData == null)
                            {
                                continue;
                            }
                            //往右选择
                            if ((cabnietData.ColIndex > last.ColIndex && cabnietData.ColIndex <= first.ColIndex && first.RowIndex == cabnietData.RowIndex)
                               || (cabnietData.ColIndex < last.ColIndex && cabnietData.ColIndex >= first.ColIndex && first.RowIndex == cabnietData.RowIndex))
                            {
                                controls.Add((UIElement)child);
                            }
                        }
                    }
                    //往左选择
                    if (first.ColIndex < last.ColIndex && controls.Count > 1)
                    {
                        controls.Add(left);
                        controls = controls.OrderByDescending(r => ((r as UI.MonitorControl.View.LEDScreen.CabinetControl).DataContext as Brireria.Bll.Model.ScreenConfig.CabnietData).ColIndex).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed cast or missing data is logged, and the list built so far is kept.
                NLogHelper.LogError("GetControlAtPoint", ex);
            }
            // Cabinets in neither the same row nor the same column, or an empty run, fall back to
            // the target alone.
            if (controls.Count == 0)
            {
                controls.Add(right);
            }
            return controls;
        }


    }
}
