/*
 * Ambient-light brightness settings: jump filtering, sampling cycle and count, and the
 * ambient-to-screen mapping table, plus a single mapping row and a backup list of raw arguments.
 * Equals compares the four scalar settings and then the table row by row through
 * BrightnessMappingInfo.Equals. The single row and EnvironBrightArgs are left out of both equality
 * and hashing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;

namespace Brireria.UI.MonitorControl.Models
{
    public class EnvironBright : ViewModelBase
    {
        private bool _isLoseChecked = true;
        /// <summary>
        /// 启用光变化导致的亮度跳变过滤
        /// </summary>
        public bool IsLoseChecked
        {
            get { return _isLoseChecked; }
            set { _isLoseChecked = value; RaisePropertyChanged(); }
        }

        private double _loseBrightValue = 10;
        /// <summary>
        /// 过滤跳变值
        /// </summary>
        public double LoseBrightValue
        {
            get { return _loseBrightValue; }
            // The setter truncates to a whole number, so 12.8 is stored as 12.0 and -2.5 as -2.0.
            set { _loseBrightValue = (int)value; RaisePropertyChanged(); }
        }

        private int _collectCycle = 3;
        /// <summary>
        /// 采集周期(s)
        /// </summary>
        public int CollectCycle
        {
            get { return _collectCycle; }
            set { _collectCycle = value; RaisePropertyChanged(); }
        }

        private int _collectCount = 5;
        /// <summary>
        /// 检测次数
        /// </summary>
        public int CollectCount
        {
            get { return _collectCount; }
            set { _collectCount = value; RaisePropertyChanged(); }
        }

        private ObservableCollection<BrightnessMappingInfo> _brightnessMappingInfoList = new();
        /// <summary>
        /// 亮度映射关系列表
        /// </summary>
        public ObservableCollection<BrightnessMappingInfo> BrightnessMappingInfoList
        {
            get { return _brightnessMappingInfoList; }
            // Replacing the collection raises PropertyChanged for this property; changes inside
            // the collection are signalled by ObservableCollection itself.
            set { _brightnessMappingInfoList = value; RaisePropertyChanged(); }
        }

        private BrightnessMappingInfo _brightnessMappingInfo=new();
        public BrightnessMappingInfo BrightnessMappingInfo { get => _brightnessMappingInfo; set { _brightnessMappingInfo = value;RaisePropertyChanged(); } }

        private List<float> _environBrightArgs = new List<float>();

        /// <summary>
        /// 备份的环境亮度参数
        /// </summary>
        public List<float> EnvironBrightArgs
        {
            get { return _environBrightArgs; }
            set { _environBrightArgs = value; RaisePropertyChanged(); }
        }


        /// <summary>
        /// Starts from 17 * 23 and folds in each field by multiplying by 23 and adding its hash;
        /// the table contributes the hash of the collection object itself, or 0 when it is null.
        /// </summary>
        public override int GetHashCode()
        {
            // 组合各个属性的哈希码
            return (((((unchecked(17 * 23) + IsLoseChecked.GetHashCode()) * 23 +
                       LoseBrightValue.GetHashCode()) * 23 +
                       CollectCycle.GetHashCode()) * 23 +
                       CollectCount.GetHashCode()) * 23 +
                       (BrightnessMappingInfoList?.GetHashCode() ?? 0));
        }
        public override bool Equals(object obj)
        {
            if (obj is not EnvironBright other) return false;
            return this.IsLoseChecked == other.IsLoseChecked &&
                   this.LoseBrightValue == other.LoseBrightValue &&
                   this.CollectCycle == other.CollectCycle &&
                   this.CollectCount == other.CollectCount &&
                   AreListsEqual(this.BrightnessMappingInfoList, other.BrightnessMappingInfoList);
        }

        /// <summary>
        /// Null handling comes first: two null lists are equal, and one null list is not. A count
        /// mismatch returns false before the element-wise SequenceEqual, which compares rows in
        /// order with BrightnessMappingInfo.Equals.
        /// </summary>
        private static bool AreListsEqual(ObservableCollection<BrightnessMappingInfo> list1, ObservableCollection<BrightnessMappingInfo> list2)
        {
            if (list1 == null || list2 == null) return list1 == list2;
            if (list1.Count != list2.Count) return false;

            return list1.SequenceEqual(list2);
        }
    }
}
