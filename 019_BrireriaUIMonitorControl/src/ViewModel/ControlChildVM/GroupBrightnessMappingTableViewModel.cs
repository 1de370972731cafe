/*
 * Edits a table of ambient-to-screen brightness pairs held in EnvironBrightInfo. It hands the
 * finished settings to callbacks rather than sending them itself. Rows can be added blank, toggled
 * into edit mode, removed, cleared, or replaced as a whole from the QuickSectionView dialog.
 * SendData checks that every row parses as a float, then builds an AutoBrightSolution and a
 * BrightnessAcquicent from the table and the loss and collection settings. It passes them to
 * ConfirmAction and then signals CloseAction with true; either action may be left null and is then
 * skipped.
 */
using brireria.Core.Device.Control.Brightness.Model;
using Brireria.Base.Uitls.Models;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class GroupBrightnessMappingTableViewModel : ViewModelBase
    {
        public GroupBrightnessMappingTableViewModel()
        {
            _environBrightInfo = new EnvironBright();
        }

        /// <summary>
        /// Invoked with true only after SendData has built and passed on the settings.
        /// </summary>
        public Action<bool> CloseAction { get; set; }

        /// <summary>
        /// Receives the built solution and the acquisition settings; what happens to them is up to
        /// the owner.
        /// </summary>
        public Action<AutoBrightSolution, BrightnessAcquicent> ConfirmAction { get; set; }

        private EnvironBright _environBrightInfo;

        /// <summary>
        /// 环境亮度对应映射
        /// </summary>
        public EnvironBright EnvironBrightInfo
        {
            get
            {
                return _environBrightInfo;
            }

            set
            {
                SetProperty(ref _environBrightInfo, value, true, "EnvironBrightInfo");
            }
        }


        private int _selectedIndex;

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                SetProperty(ref _selectedIndex, value, true, "SelectedIndex");
            }
        }

        /// <summary>
        /// 快速区间
        /// </summary>
        public ICommand QuickSectionCommand => new DelegateCommand<object>(QuickCommand, obj => true);

        public ICommand EditCommand => new DelegateCommand<object>(EditOpration, obj => true);
        public ICommand DeleteCommand => new DelegateCommand<object>(DeleteOpration, obj => true);

        public ICommand AddCommand => new DelegateCommand<object>(AddItem, (obj) => true);
        public ICommand ClearCommand => new DelegateCommand<object>(ClearItems, obj => true);
        public ICommand SendDataCommand => new DelegateCommand<object>(SendData, obj => true);

        private void SendData(object obj)
        {
            // Vaildation returns true when some row is bad, so true here shows an error and
            // neither callback runs.
            if (Vaildation())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ParameterEmptyTip"), ResultType.Error, 3);
                return;
            }
       
            // Each row is parsed again with float.Parse, which can rely on the Vaildation check
            // just above having passed. Row order is kept, so row n becomes segment n.
            var solution = new AutoBrightSolution()
            {
                SegmentList = EnvironBrightInfo.BrightnessMappingInfoList.Select(x =>
                    new Segment(float.Parse(x.AmbientBrightness), float.Parse(x.ScreenBrightness))).ToList(),
                OpticalFailureInfo = new OpticalFailureInfo()
                { Enable = EnvironBrightInfo.IsLoseChecked, ScreenBrightness = (float)EnvironBrightInfo.LoseBrightValue }
            };

            // CollectCycle is scaled by 1000, so a cycle of 5 gives 5000. The int cast applies
            // before the multiply, so a fractional cycle such as 2.7 gives 2000.
            var brightnessAcquicent = new BrightnessAcquicent((int)EnvironBrightInfo.CollectCycle * 1000,
                EnvironBrightInfo.CollectCount);

            ConfirmAction?.Invoke(solution,brightnessAcquicent);
            // ConfirmAction receives the data before CloseAction is signalled.
            CloseAction?.Invoke(true);
        }

        /// <summary>
        /// 快速区间
        /// </summary>
        /// <param name="obj"></param>
        private void QuickCommand(object obj)
        {
            var view = new QuickSectionView();
            // Only a dialog result of true replaces the table; false or null leaves the current
            // rows untouched.
            var result = view.ShowDialog();
            if (result == true)
            {
                var growdCollectionData = view.GetBrightnessMappingInfo();
                // The list is replaced rather than merged, so the existing rows are dropped.
                EnvironBrightInfo.BrightnessMappingInfoList = growdCollectionData;
            }
        }

        private void EditOpration(object obj)
        {
            // A command parameter that is not a BrightnessMappingInfo is ignored.
            var items = obj as BrightnessMappingInfo;
            if (items != null)
            {
                EnvironBrightInfo.BrightnessMappingInfo = items;
                // The clicked row's two edit flags are toggled, and every other row is then forced
                // out of edit mode. After an edit click, at most one row has its edit flags set.
                EnvironBrightInfo.BrightnessMappingInfo.IsEditScreenBrightness = !EnvironBrightInfo.BrightnessMappingInfo.IsEditScreenBrightness;
                EnvironBrightInfo.BrightnessMappingInfo.IsEditAmbientBrightness = !EnvironBrightInfo.BrightnessMappingInfo.IsEditAmbientBrightness;
                var lastItems = EnvironBrightInfo.BrightnessMappingInfoList.Where(x => x != EnvironBrightInfo.BrightnessMappingInfo)
                    .ToList();
                foreach (var item in lastItems)
                {
                    item.IsEditScreenBrightness = false;
                    item.IsEditAmbientBrightness = false;
                }

            }
        }
        private void DeleteOpration(object obj)
        {
            var items = obj as BrightnessMappingInfo;
            if (items != null)
            {
                EnvironBrightInfo.BrightnessMappingInfo = items;
                // After the removal the first remaining row becomes the current
                // BrightnessMappingInfo. If the list is now empty, the removed row stays as the
                // current item.
                EnvironBrightInfo.BrightnessMappingInfoList.Remove(EnvironBrightInfo.BrightnessMappingInfo);
                if (EnvironBrightInfo.BrightnessMappingInfoList?.Count > 0)
                {
                    EnvironBrightInfo.BrightnessMappingInfo = EnvironBrightInfo.BrightnessMappingInfoList[0];
                }

            }
        }
        private void AddItem(object obj)
        {
            // New rows start with empty strings and both edit flags on, so SendData refuses to
            // send until they hold numbers.
            BrightnessMappingInfo brightnessMappingInfo = new BrightnessMappingInfo
            {
                AmbientBrightness = "",
                ScreenBrightness = "",
                IsEditAmbientBrightness=true,
                IsEditScreenBrightness=true,
            };
           EnvironBrightInfo.BrightnessMappingInfoList.Add(brightnessMappingInfo);
        }

        private void ClearItems(object obj)
        {
            EnvironBrightInfo.BrightnessMappingInfoList.Clear();
        }

        /// <summary>
        /// True means some row has an empty or non-numeric ambient or screen value; an empty or null
        /// table gives false.
        /// </summary>
        private bool Vaildation()
        {
            bool isVaildation = false;
            float parsedValue;
            // Stops at the first bad row. Both parses share parsedValue because only success
            // matters here, not the parsed number.
            for (int i = 0; i < EnvironBrightInfo.BrightnessMappingInfoList?.Count; i++)
            {
                if (!float.TryParse(EnvironBrightInfo.BrightnessMappingInfoList[i].AmbientBrightness, out parsedValue)
                    ||!float.TryParse(EnvironBrightInfo.BrightnessMappingInfoList[i].ScreenBrightness, out parsedValue))
                {
                    isVaildation = true;
                    break;
                }
            }

            return isVaildation;
        }
    }
}
