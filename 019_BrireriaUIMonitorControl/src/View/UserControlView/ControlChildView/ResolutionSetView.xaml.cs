/*
 * Code-behind for a dialog where the resolution of an input source is chosen or typed in; it
 * expects an InputSourceControlVM as DataContext and reads and writes its InputSourceInfo. When
 * the width or height box loses focus, a matching entry in the input resolution list is selected
 * if there is one. Otherwise, for V2 sources with a custom resolution, the edited side is clamped
 * to the HDMI size limits, a width × height ceiling and the pixel clock limit, and the
 * refresh-rate list is cut down to the rates the new size allows. The full rate list is saved in
 * InRefreshRateListTemp on the first cut and restored before each later cut, so rates removed for
 * a large size come back for a smaller one.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using brireria.Core.Device.Control.VideoSource.Model;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using Brireria.Base.Log;
using Brireria.UI.Common.ViewModel;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// 分辨率设置
    /// </summary>
    public partial class ResolutionSetView : MaskWindow
    {
        public ResolutionSetView()
        {
            InitializeComponent();
            if (comboBox_resolution != null)
            {
                // Picking the top entry of the combo box puts the stored custom resolution back as
                // the selection, through OnTopItemSelected.
                comboBox_resolution.TopItemSelected += OnTopItemSelected;
            }
        }
        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is InputSourceControlVM vm)
            {
                // Confirm does not close the window itself; it hands a close callback to
                // InputSourceInfo, so the window closes only when that callback is invoked
                // elsewhere. With any other DataContext the click does nothing.
                vm.InputSourceInfo.CloseDialogAction = () => OnCloseDialogAction();
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            OnCloseDialogAction();
        }
        /// <summary>
        /// 关闭对话框
        /// </summary>
        private void OnCloseDialogAction()
        {
            Close();
        }

        private void OnTopItemSelected(object sender, System.EventArgs e)
        {
            if(DataContext is InputSourceControlVM vm)
            {
                // With no custom resolution stored, the current selection is left as it is.
                if(vm.InputSourceInfo.CustomResolution != null)
                {
                    vm.InputSourceInfo.SelectResolution = vm.InputSourceInfo.CustomResolution;
                }
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as UIElement).Focus();
            this.Close();
        }

        private void InputSourceInfo_WidthLostFocus(object sender, RoutedEventArgs e)
        {
            // IsExsitResolution casts DataContext directly and would throw for another type, so
            // this guard has to come first.
            if (DataContext is not InputSourceControlVM)
            {
                return;
            }

            // 如果存在相同的输入分辨率就不需要计算了
            if (IsExsitResolution())
            {
                return;
            }

            // true makes width the side that is clamped and written back, while height is held as
            // typed.
            CalculateFrameRate(true);
        }

        private void InputSourceInfo_HeightLostFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext is not InputSourceControlVM)
            {
                return;
            }

            // 如果存在相同的输入分辨率就不需要计算了
            if (IsExsitResolution())
            {
                return;
            }

            // false makes height the side that is clamped and written back.
            CalculateFrameRate(false);
        }

        /// <summary>
        /// Returns true and also sets SelectResolution when the typed width and height appear in
        /// InResolutionsList. For a V1 source whose selected source model has IsInside false, it
        /// returns false without searching, so the caller goes on to CalculateFrameRate.
        /// </summary>
        public bool IsExsitResolution()
        {
            var vm = (InputSourceControlVM)DataContext;
            if (vm.InputSourceInfo.Version == InputSourceVersion.V1)
            {
                if (vm.InputSourceInfo.SelectSourceModel != null && vm.InputSourceInfo.SelectSourceModel.IsInside == false)
                {
                    return false;
                }
            }

            // This matches "WxH" as a whole size within an entry, so "1920x108" does not match an
            // entry such as "1920x1080". The first hit becomes the selection and skips recalculation.
            var inResolution = vm.InputSourceInfo.InResolutionsList.FirstOrDefault(x => Regex.IsMatch(x,
                $@"(?<!\d){vm.InputSourceInfo.CustomerWidth}x{vm.InputSourceInfo.CustomerHeight}(?!\d)"));
            if (inResolution != null)
            {
                vm.InputSourceInfo.SelectResolution = inResolution;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only V2 sources with IsCustomResolution set are adjusted; all others return unchanged.
        /// Any exception, such as a rate string that does not parse, is logged, and the stored
        /// width and height keep their typed values.
        /// </summary>
        private void CalculateFrameRate(bool isWidth = false)
        {
            if (DataContext is not InputSourceControlVM inputSourceConfigViewModel)
            {
                return;
            }

            if (inputSourceConfigViewModel.InputSourceInfo.Version != InputSourceVersion.V2 
                || !inputSourceConfigViewModel.InputSourceInfo.IsCustomResolution)
            {
                return;
            }

            try
            {
                var currentModel = inputSourceConfigViewModel.CurrentInputSourceModel;
                if (currentModel == null)
                {
                    NLogHelper.LogInfo("当前输入源为空");
                    return;
                }
                if (inputSourceConfigViewModel.InputSourceInfo.Version != InputSourceVersion.V2)
                {
                    NLogHelper.LogInfo("当前输入源版本能力集 false");
                    return;
                }

                var videoSourceInfo = currentModel.VideoSourceInfo;
                var hdmiInfo = videoSourceInfo.HdmiInfo;
                if (hdmiInfo == null)
                {
                    NLogHelper.LogInfo("当前输入源信息为空");
                    return;
                }

                var isInSide = inputSourceConfigViewModel.InputSourceInfo.SelectSourceModel?.IsInside;

                var width = inputSourceConfigViewModel.InputSourceInfo.CustomerWidth;
                var height = inputSourceConfigViewModel.InputSourceInfo.CustomerHeight;
                if (inputSourceConfigViewModel.InputSourceInfo.FrameRateStr == null)
                {
                    // With no rate chosen yet, the first listed rate is used, or 60Hz when the
                    // list is empty.
                    inputSourceConfigViewModel.InputSourceInfo.FrameRateStr = inputSourceConfigViewModel.InputSourceInfo.InRefreshRateList.FirstOrDefault() ?? "60Hz";

                }
                // The unit is dropped and the value is truncated, so "59.94Hz" becomes 59.
                var rate = (int)double.Parse(inputSourceConfigViewModel.InputSourceInfo.FrameRateStr.Replace("Hz", string.Empty));
                
                var bandWidth = hdmiInfo.MaxBandWidth;
                // Size limits and the width × height ceiling are applied before the pixel clock
                // check, so the clock is computed for an already clamped size.
                CheckResolution(hdmiInfo, bandWidth, isWidth, ref width, ref height);
                CheckPixelUpperLimit(hdmiInfo, videoSourceInfo, ref width, ref height, rate, inputSourceConfigViewModel, isWidth);

                // 最终检测一遍修改过的值与税贴纸不一样时
                // 同步修改 输入源的储存 数据防止再次计算跳变
                if (isWidth)
                {
                    // Only the edited side is written back, and it is made even. The other side
                    // may have been clamped locally, but it keeps its stored value. For example, a
                    // width of 1921 is stored as 1920.
                    inputSourceConfigViewModel.InputSourceInfo.CustomerWidth = CheckEvenNumber(width);
                }
                else
                {
                    inputSourceConfigViewModel.InputSourceInfo.CustomerHeight = CheckEvenNumber(height);
                }
            }
            catch (System.Exception ex)
            {
                NLogHelper.LogError($"CalculateFrameRate Exception {ex.Message}\n{ex.StackTrace}", ex);
            }
        }

        /// <summary>
        /// If the pixel clock for the size at the current rate fits the limit, only the rate list
        /// is trimmed. If it does not fit, the edited side is replaced by the largest value the
        /// helper finds for the fixed other side and rate, and the rate list is then trimmed for
        /// that new size.
        /// </summary>
        private static void CheckPixelUpperLimit(HdmiInfo hdmiInfo, VideoSourceInfo videoSourceInfo, ref int width, ref int height,
            int rate, InputSourceControlVM inputSourceConfigViewModel, bool isWidth)
        {
            var algorithmType = hdmiInfo.AlgorithmType;

            // A PixelUpperLimit of 0 is treated as no limit.
            var pixelUpperLimit = hdmiInfo.PixelUpperLimit == 0 ? int.MaxValue : hdmiInfo.PixelUpperLimit;
            var bandWidth = hdmiInfo.MaxBandWidth;
            var pixClock = global::Base.TimingCalculations.TimingCalculationsHelper.GetPixClock(width, height, rate, algorithmType);
            // A non-positive clock leaves both the size and the rate list untouched.
            if (pixClock <= 0)
            {
                return;
            }

            // 如果像素时钟小于最大值，只刷新频率
            if (pixClock <= pixelUpperLimit)
            {
                var maxVFreq = global::Base.TimingCalculations.TimingCalculationsHelper.GetMaxVFreq(width, height, pixelUpperLimit, bandWidth,
                    algorithmType);

                // 更新帧率
                UpdateRatePfs(inputSourceConfigViewModel, maxVFreq);
                return;
            }

            // 否则就要根据宽或高计算

            // 将高固定,查找最大宽度
            if (isWidth)
            {
                var maxWidth = global::Base.TimingCalculations.TimingCalculationsHelper.GetMaxHPixs(height, rate, pixelUpperLimit,
                    bandWidth, algorithmType);
                // A non-positive result keeps the width unchanged, but the rate list is still
                // trimmed below.
                if (maxWidth > 0)
                {
                    width = maxWidth;
                }
            }
            else // 将宽固定,查找最大高度
            {
                var maxHeight = global::Base.TimingCalculations.TimingCalculationsHelper.GetMaxVPixs(width, rate, pixelUpperLimit,
                    bandWidth, algorithmType);
                if (maxHeight > 0)
                {
                    height = maxHeight;
                }
            }

            var vFreq = global::Base.TimingCalculations.TimingCalculationsHelper.GetMaxVFreq(width, height, pixelUpperLimit, bandWidth,
                algorithmType);
            // 更新帧率
            UpdateRatePfs(inputSourceConfigViewModel, vFreq);
        }

        /// <summary>
        /// Clamps both sides to the HDMI minimum and maximum, using 16 and 4096 where a limit is 0.
        /// It then treats bandWidth as a ceiling on width × height and shrinks only the edited side
        /// by integer division. Example: with a ceiling of 8294400, a size of 4096 × 2160 and the
        /// width edited, the product 8847360 is over the ceiling, so width becomes 8294400 / 2160 =
        /// 3840.
        /// </summary>
        private static void CheckResolution(HdmiInfo hdmiInfo, int bandWidth, bool isWidth, ref int width, ref int height)
        {
            var maxWidth = hdmiInfo.MaxWidth == 0 ? 4096 : hdmiInfo.MaxWidth;
            width = width > maxWidth ? maxWidth : width;
            var minWidth = hdmiInfo.MinWidth == 0 ? 16 : hdmiInfo.MinWidth;
            width = width < minWidth ? minWidth : width;
            var maxHeight = hdmiInfo.MaxHeight == 0 ? 4096 : hdmiInfo.MaxHeight;
            height = height > maxHeight ? maxHeight : height;
            var minHeight = hdmiInfo.MinHeight == 0 ? 16 : hdmiInfo.MinHeight;
            height = height < minHeight ? minHeight : height;
            if (isWidth)
            {
                if (width * height > bandWidth)
                {
                    width = bandWidth / height;
                }
            }
            else
            {
                if (width * height > bandWidth)
                {
                    height = bandWidth / width;
                }
            }
        }

        /// <summary>
        /// Odd values are rounded down by one, so 1081 becomes 1080.
        /// </summary>
        private static int CheckEvenNumber(int number)
        {
            if (number % 2 == 0) { return number; }
            return number - 1;
        }
        /// <summary>
        /// Rebuilds InRefreshRateList without the rates above maxVFreq and keeps FrameRateStr
        /// pointing at a listed rate. Example: from 30Hz, 60Hz and 120Hz with maxVFreq 75, only
        /// 30Hz and 60Hz remain.
        /// </summary>
        private static void UpdateRatePfs(InputSourceControlVM inputSourceConfigViewModel, int maxVFreq)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            InputSourceBase inputSourceInfo = inputSourceConfigViewModel.InputSourceInfo;
            // 首次备份完整帧率列表，之后每次从备份恢复
            if (inputSourceInfo.InRefreshRateListTemp.Count == 0)
            {
                // A copy of the full list is kept. If that list is empty, the backup stays empty
                // too, and every call lands here again.
                inputSourceInfo.InRefreshRateListTemp = inputSourceInfo.InRefreshRateList.ToList();
            }
            else
            {
                // A new collection built from the backup replaces the list, so rates cut by an
                // earlier call return before this call trims.
                inputSourceInfo.InRefreshRateList = new System.Collections.ObjectModel.ObservableCollection<string>(inputSourceInfo.InRefreshRateListTemp);
            }

            for (int i = inputSourceConfigViewModel.InputSourceInfo.InRefreshRateList.Count - 1; i >= 0; i--)
            {
                string rate = inputSourceConfigViewModel.InputSourceInfo.InRefreshRateList[i];
                var refreshRate = (int)double.Parse(rate.Replace("Hz", ""));
                if (refreshRate > maxVFreq)
                {
                    // Rates are collected first and removed afterwards, so the list is not changed
                    // while it is being read.
                    list.Add(rate);
                }
            }

            foreach (string rate2 in list)
            {
                inputSourceConfigViewModel.InputSourceInfo.InRefreshRateList.Remove(rate2);
            }

            if (!inputSourceConfigViewModel.InputSourceInfo.InRefreshRateList.Contains(inputSourceConfigViewModel.InputSourceInfo.FrameRateStr))
            {
                // When the chosen rate was removed, the first remaining rate is chosen instead, or
                // an empty string when none remain.
                inputSourceConfigViewModel.InputSourceInfo.FrameRateStr = inputSourceConfigViewModel.InputSourceInfo.InRefreshRateList.FirstOrDefault() ?? "";
            }
        }
    }
}
