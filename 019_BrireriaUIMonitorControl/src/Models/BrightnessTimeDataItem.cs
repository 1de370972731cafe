/*
 * Display row for one scheduled brightness task.
 */
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.UI.MonitorControl.Models
{
    public class BrightnessTimeDataItem:ViewModelBase
    {
        private bool _isSelected;
        /// <summary>
        /// Only IsSelected raises PropertyChanged; the other properties are auto-properties, so a
        /// bound view shows their values as read at binding time unless it is refreshed.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; RaisePropertyChanged(); }
        }

        public int Index { get; set; }

        public string ExecuteTime { get; set; }

        public string AdjustMethod { get; set; }

        public bool ShowIcon { get; set; }

        public string RepeatMode { get; set; }

        public string ValidDate { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabled { get; set; }


    }
}
