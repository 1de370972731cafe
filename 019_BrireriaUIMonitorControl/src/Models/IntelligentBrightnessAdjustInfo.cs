/*
 * Describes one timed brightness adjustment entry: start time, adjust type, brightness and a
 * percentage label. Setting BrightValue truncates the value to a whole number and rebuilds
 * TimedBrightStr. The base class's time change hook writes the chosen time into BeginTime as text.
 */
using System;

namespace Brireria.UI.MonitorControl.Models
{
    public class IntelligentBrightnessAdjustInfo : TimeSetModelBase
    {
        /// <summary>
        /// The string fields are set directly so a new entry never exposes null text, and IsUsed
        /// starts true.
        /// </summary>
        public IntelligentBrightnessAdjustInfo()
        {
            this._beginTime = string.Empty;
            this._adjustType = string.Empty;
            this._timedBrightStr = string.Empty;
            this._typeValue = string.Empty;
            this.IsUsed = true;
        }
        private bool _showIcon;
        public bool ShowIcon { get => _showIcon; set => SetProperty(ref _showIcon, value); }

        private string _beginTime;

        public string BeginTime { get => _beginTime; set => SetProperty(ref _beginTime, value); }

        private string _adjustType;

        public string AdjustType { get => _adjustType; set => SetProperty(ref _adjustType, value); }

        private double _brightValue;

        public double BrightValue
        {
            get
            {
                return this._brightValue;
            }
            set
            {
                // The cast drops the fraction toward zero, so 45.7 is stored as 45 and
                // TimedBrightStr becomes "45%".
                base.SetProperty(ref this._brightValue, (double)((int)value), true, "BrightValue");
                this.TimedBrightStr = this._brightValue.ToString() + "%";
            }
        }
        private string _timedBrightStr;

        public string TimedBrightStr
        {
            get => _timedBrightStr;
            set
            {
                SetProperty(ref _timedBrightStr, value);
            }
        }

        private string _typeValue;
        public string TypeValue { get => _typeValue; set => SetProperty(ref _typeValue, value); }

        private bool _isUsed;

        public bool IsUsed { get => _isUsed; set => SetProperty(ref _isUsed, value); }

        /// <summary>
        /// TimeSpan.ToString gives the constant format, so 8 h 30 min becomes "08:30:00".
        /// </summary>
        protected override void OnSetTimeChanged(TimeSpan value)
        {
            this.BeginTime = value.ToString();
        }
    }
}
