/*
 * Holds the fixed catalogue of draggable widgets for a bottom tab and exposes a filtered copy of
 * it for binding. The constructor builds thirteen items and assigns them through WidgetItems. That
 * setter, like the setters of IsJtProgram, IsSuperWideProgram and IsHDMIInSupport, calls
 * UpdateFilteredWidgetItems, which rebuilds FilteredWidgetItems from scratch. The filter applies
 * three passes in order: program type, super-wide restriction, then HDMI IN support. A
 * language-change handler attached in the constructor rewrites each item's name and tooltip in
 * place. The filtered collection holds the same item objects, so it shows the new text without
 * being rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Brireria.Base.Log;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Program.Models;

namespace Brireria.UI.Program.ViewModel.BottomTab
{
    public class WidgetListControlViewModel : AbsTabWidgetListControlViewModel
    {
        #region 变更通知

        private ObservableCollection<DragWidgetItem<DragItemData>> widgetItems;

        public ObservableCollection<DragWidgetItem<DragItemData>> WidgetItems
        {
            get { return widgetItems; }
            // Replacing the collection refreshes the filtered view. Adding to or removing from the
            // existing collection does not pass through this setter, so it does not trigger that
            // refresh.
            set
            {
                widgetItems = value;
                RaisePropertyChanged(nameof(WidgetItems));
                UpdateFilteredWidgetItems();
            }
        }

        private ObservableCollection<DragWidgetItem<DragItemData>> _filteredWidgetItems;
        /// <summary>
        /// UpdateFilteredWidgetItems always replaces this with a new collection. Views therefore
        /// see a property change here, not per-item collection changes.
        /// </summary>
        public ObservableCollection<DragWidgetItem<DragItemData>> FilteredWidgetItems
        {
            get => _filteredWidgetItems;
            set
            {
                _filteredWidgetItems = value;
                RaisePropertyChanged("FilteredWidgetItems");
            }
        }

        private bool _isSuperWideProgram;

        public bool IsSuperWideProgram
        {
            get => _isSuperWideProgram;
            // Setting this, even to its current value, raises the notification and rebuilds the
            // filter.
            set
            {
                _isSuperWideProgram = value;
                RaisePropertyChanged("IsSuperWideProgram");
                UpdateFilteredWidgetItems(); // 当属性改变时更新过滤后的集合
            }
        }

        private bool _isJtProgram;

        /// <summary>
        /// When true, the HDMI IN and RSS widgets are hidden and the countdown and database widgets
        /// are kept. When false, countdown and database are hidden and RSS is kept.
        /// </summary>
        public bool IsJtProgram
        {
            get => _isJtProgram;
            set
            {
                SetProperty(ref _isJtProgram, value, true, nameof(IsJtProgram));
                UpdateFilteredWidgetItems();
            }
        }

        private bool _isHDMIInSupport;

        // 当前机型是否支持HDMI IN
        public bool IsHDMIInSupport
        {
            get => _isHDMIInSupport;
            set
            {
                // The filter is rebuilt after SetProperty whether or not the value actually
                // changed, the same as for IsJtProgram.
                SetProperty(ref _isHDMIInSupport, value, true, nameof(IsHDMIInSupport));
                UpdateFilteredWidgetItems();
            }
        }

        #endregion

        /// <summary>
        /// Every item is created under WidgetTabType.Other. Assigning through the property runs the
        /// filter immediately with all three flags still false. That removes DATABASE, COUNT_DOWNER
        /// and HDMI, so ten of the thirteen items are shown at first.
        /// </summary>
        public WidgetListControlViewModel()
        {
            WidgetItems = new ObservableCollection<DragWidgetItem<DragItemData>>()
            {
                new DragWidgetItem<DragItemData>(WidgetTabType.Other, new DragItemData(MediaTypeEnum.TABLE,
                    ResourceDictionaryManager.GetResource("PlayList_Excel", "表格"), true,
                    ResourceDictionaryManager.GetResource("PlayList_Excel", null), "PlayList_Excel")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other,
                    new DragItemData(MediaTypeEnum.DATABASE,
                        ResourceDictionaryManager.GetResource("PlayList_DataBase", "数据库"), true,
                        ResourceDictionaryManager.GetResource("PlayList_DataBase", null),
                        "PlayList_DataBase")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other,
                    new DragItemData(MediaTypeEnum.HTML,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_Html", "网页"), true,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_Html", null),
                        "PlayList_Edit_Html")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other, new DragItemData(
                    MediaTypeEnum.STREAM_VIDEO,
                    ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO", "流媒体"), true,
                    ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO", null),
                    "PlayList_Edit_STREAM_VIDEO")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other,
                    new DragItemData(MediaTypeEnum.SIMPLE_WEATHER,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_weather", "天气"), true,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_weather", null),
                        "PlayList_Edit_weather")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other, new DragItemData(
                    MediaTypeEnum.ANALOG_CLOCK,
                    ResourceDictionaryManager.GetResource("AnalogClock_Text", "AnalogClock_Text"), true,
                    ResourceDictionaryManager.GetResource("AnalogClock_Text", "AnalogClock_Text"),
                    "AnalogClock_Text")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other, new DragItemData(
                    MediaTypeEnum.DIGITAL_CLOCK,
                    ResourceDictionaryManager.GetResource("PlayList_Edit_DigitalClock", "数字时钟"), true,
                    ResourceDictionaryManager.GetResource("PlayList_Edit_DigitalClock",
                        "PlayList_Edit_DigitalClock"), "PlayList_Edit_DigitalClock")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other,
                    new DragItemData(MediaTypeEnum.HDMI,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_HDMIIN", "HDMI IN"), true,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_HDMIIN", null),
                        "PlayList_Edit_HDMIIN")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other,
                    new DragItemData(MediaTypeEnum.RT_MEDIA,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_RT_MEDIA", "环境监测"), true,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_RT_MEDIA", null),
                        "PlayList_Edit_RT_MEDIA")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other, new DragItemData(
                    MediaTypeEnum.TimerCountUp,
                    ResourceDictionaryManager.GetResource("PlayList_Edit_Timer_CountUp", "正计时"), true,
                    ResourceDictionaryManager.GetResource("PlayList_Edit_Timer_CountUp", null),
                    "PlayList_Edit_Timer_CountUp")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other, new DragItemData(
                    MediaTypeEnum.TimerCountDown,
                    ResourceDictionaryManager.GetResource("PlayList_Edit_Timer_CountDown", null), true,
                    ResourceDictionaryManager.GetResource("PlayList_Edit_Timer_CountDown", null),
                    "PlayList_Edit_Timer_CountDown")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other, new DragItemData(
                    MediaTypeEnum.COUNT_DOWNER,
                    ResourceDictionaryManager.GetResource("Countdown_Text", null), true,
                    ResourceDictionaryManager.GetResource("Countdown_Text", null), "Countdown_Text")),
                new DragWidgetItem<DragItemData>(WidgetTabType.Other,
                    new DragItemData(MediaTypeEnum.SIMPLE_RSS,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_RSS", null), true,
                        ResourceDictionaryManager.GetResource("PlayList_Edit_RSS", null), "PlayList_Edit_RSS")),
            };
            // Detaching before attaching keeps this instance's handler attached to
            // AppLanguageChanged only once.
            Config.CommonAppConfig.AppLanguageChanged -= LangChanged;
            Config.CommonAppConfig.AppLanguageChanged += LangChanged;
        }

        /// <summary>
        /// Each pass copies its survivors into a new List, and the final list is published as a new
        /// ObservableCollection. Items whose ItemData is null are dropped in every pass. Example:
        /// with IsJtProgram true, IsSuperWideProgram false and IsHDMIInSupport true, HDMI and
        /// SIMPLE_RSS are removed and the other eleven items are shown.
        /// </summary>
        private void UpdateFilteredWidgetItems()
        {
            // When WidgetItems is null, returning here leaves the previous FilteredWidgetItems in
            // place.
            if (WidgetItems == null) return;

            // 先根据节目类型过滤
            var filteredByProgramType = IsJtProgram
                ? new List<DragWidgetItem<DragItemData>>(WidgetItems.Where(item =>
                {
                    var data = item.ItemData;
                    return data != null && data.MediaType != MediaTypeEnum.HDMI &&
                           data.MediaType != MediaTypeEnum.SIMPLE_RSS;
                }))
                : new List<DragWidgetItem<DragItemData>>(WidgetItems.Where(item =>
                {
                    var data = item.ItemData;
                    return data != null && data.MediaType != MediaTypeEnum.COUNT_DOWNER &&
                           data.MediaType != MediaTypeEnum.DATABASE;
                }));

            // 再根据是否为 SuperWide 过滤
            var filteredBySuperWide = IsSuperWideProgram
                ? new List<DragWidgetItem<DragItemData>>(filteredByProgramType.Where(item =>
                {
                    // This pass works on the program-type result. Whatever IsJtProgram is, the
                    // super-wide list holds at most the weather, analog clock and digital clock
                    // widgets.
                    var data = item.ItemData;
                    return data != null &&
                           (data.MediaType == MediaTypeEnum.SIMPLE_WEATHER ||
                            data.MediaType == MediaTypeEnum.ANALOG_CLOCK ||
                            data.MediaType == MediaTypeEnum.DIGITAL_CLOCK);
                }))
                : new List<DragWidgetItem<DragItemData>>(filteredByProgramType);

            // 当前机型不支持HDMI IN, 需要过滤掉这个组件
            if (!IsHDMIInSupport)
            {
                NLogHelper.LogInfo("IsHDMIInSupport 不支持HDMI IN,过滤HDMI IN");
                // HDMI is removed here even if the program-type pass kept it. For Jt programs it
                // is already gone by this point.
                var tmp = new List<DragWidgetItem<DragItemData>>(filteredBySuperWide.Where(item =>
                {
                    var data = item.ItemData;
                    return data != null && data.MediaType != MediaTypeEnum.HDMI;
                }));
                FilteredWidgetItems = new ObservableCollection<DragWidgetItem<DragItemData>>(tmp);
            }
            else
            {
                FilteredWidgetItems = new ObservableCollection<DragWidgetItem<DragItemData>>(filteredBySuperWide);
            }
        }

        public override void OnRefreshList()
        {
        }

        /// <summary>
        /// Re-translates every item in WidgetItems, not only the filtered ones. Any exception ends
        /// the loop and is logged, for example from an item without ItemData or a null WidgetItems.
        /// Items after that point keep their previous names.
        /// </summary>
        private void LangChanged(object sender, Config.LanguageType e)
        {
            try
            {
                foreach (var item in WidgetItems)
                {
                    // The current name is passed as GetResource's second argument. The tooltip is
                    // then copied from the resulting name, so both stay the same.
                    item.ItemData.WidgetName =
                        ResourceDictionaryManager.GetResource(item.ItemData.LangKey, item.ItemData.WidgetName);
                    item.ItemData.ToolTips = item.ItemData.WidgetName;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("组件名称翻译异常", ex);
            }
        }
    }
}
