/*
 * Dialog that collects an ambient brightness range (MinAB/MaxAB), a screen brightness range
 * (MinSB/MaxSB) and a section count. Confirm checks that each maximum is not below its minimum. If
 * a check fails, it shows a warning and keeps the dialog open; otherwise it sets DialogResult to
 * true. The caller then reads GetBrightnessMappingInfo, which splits both ranges into evenly
 * stepped rows ordered from highest to lowest.
 */
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// QuickSectionView.xaml 的交互逻辑
    /// </summary>
    public partial class QuickSectionView : Window
    {
        public QuickSectionView()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // A failed check shows a three-second warning and returns without closing the dialog.
            if (this.numeric_MaxAB.Value < this.numeric_MinAB.Value)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_MinInvirGreaterTip", null), ResultType.Warning, 3, null);
                return;
            }

            if (this.numeric_MaxSB.Value < this.numeric_MinSB.Value)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_MinScreenGreaterTip", null), ResultType.Warning, 3, null);
                return;
            }

            // When the dialog is shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }

        public ObservableCollection<BrightnessMappingInfo> GetBrightnessMappingInfo()
        {
            List<BrightnessMappingInfo> infolist = new List<BrightnessMappingInfo>();

            // The subtraction and division are done in integers before the result becomes a float,
            // so the step is truncated. For example, a range of 0 to 100 with 4 sections gives 100
            // / 3 = 33.
            float failAB = ((int)numeric_MaxAB.Value - (int)numeric_MinAB.Value) / ((int)sectionCount.Value - 1);
            // A step of 0, which happens when the range is smaller than sectionCount - 1, becomes
            // 1. For example, 10 to 12 with 5 sections gives 10, 11, 12, 13 and 14, and the last
            // two are clamped to 12 below.
            failAB = failAB > 0 ? failAB : 1;
            float failSB = ((int)numeric_MaxSB.Value - (int)numeric_MinSB.Value) / ((int)sectionCount.Value - 1);
            failSB = failSB > 0 ? failSB : 1;

            for (int i = 0; i < (int)sectionCount.Value; i++)
            {
                BrightnessMappingInfo info = new BrightnessMappingInfo();
                int ambientBValue = Convert.ToInt32((int)numeric_MinAB.Value + i * failAB);
                // Values that step past the maximum are clamped back to it.
                info.AmbientBrightnessInt = ambientBValue > this.numeric_MaxAB.Value ? Convert.ToInt32(this.numeric_MaxAB.Value) : ambientBValue;
                info.AmbientBrightness = info.AmbientBrightnessInt.ToString();

                int screenBValue = Convert.ToInt32((int)numeric_MinSB.Value + i * failSB);
                info.ScreenBrightnessFloat = screenBValue > this.numeric_MaxSB.Value ? Convert.ToSingle(this.numeric_MaxSB.Value) : screenBValue;
                info.ScreenBrightness = info.ScreenBrightnessFloat.ToString();
                // Generated rows start out of edit mode.
                info.IsEditAmbientBrightness = false;
                info.IsEditScreenBrightness = false;
                infolist.Add(info);
            }

            // The list is reversed so that rows run from highest brightness to lowest.
            infolist.Reverse();

            // After the reverse, the first row is the top one. It is forced to the exact maximums
            // to absorb the truncated steps: 0 to 100 in 4 sections gives 0, 33, 66 and 99, and
            // the top row becomes 100.
            BrightnessMappingInfo lastInfo = infolist.FirstOrDefault();
            if (lastInfo != null)
            {
                lastInfo.AmbientBrightnessInt = Convert.ToInt32(this.numeric_MaxAB.Value);
                lastInfo.AmbientBrightness = this.numeric_MaxAB.Value.ToString();
                lastInfo.ScreenBrightnessFloat = Convert.ToInt32(this.numeric_MaxSB.Value);
                lastInfo.ScreenBrightness = this.numeric_MaxSB.Value.ToString();
            }

            return new ObservableCollection<BrightnessMappingInfo>(infolist);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Numeric_MaxAB_OnLostFocus(object sender, RoutedEventArgs e)
        {
            NumericControl numeric = sender as NumericControl;
            // A value below 20 is raised to 20 when the field loses focus, so the upper ambient
            // bound is never below 20.
            if (numeric != null && numeric.Value < 20)
            {
                numeric.Value = 20;
            }
        }
    }
}
