/*
 * Bindable settings for one black-screen entry: icon display, chosen HDMI input, black-screen type
 * and whether it is in use. It hooks the time-set base class so that each reported time change is
 * mirrored into the OpreateTime text.
 */
using System;

namespace Brireria.UI.MonitorControl.Models
{
    public class BlackScreenInfo : TimeSetModelBase
    {
        /// <summary>
        /// 是否显示图标
        /// </summary>
        private bool _showIcon;
        public bool ShowIcon
        {
            get { return _showIcon; }
            set { SetProperty(ref _showIcon, value); }
        }

        /// <summary>
        /// 操作时间
        /// </summary>
        private string _opreateTime;
        public string OpreateTime
        {
            get { return _opreateTime; }
            set { SetProperty(ref _opreateTime, value); }
        }

        /// <summary>
        /// 选中的HDMI类型
        /// </summary>
        private InputTimeTempData _selectedHDMI;
        public InputTimeTempData SelectedHDMI
        {
            get { return _selectedHDMI; }
            set { SetProperty(ref _selectedHDMI, value); }
        }

        /// <summary>
        /// 黑屏类型
        /// </summary>
        private BlackScreen _screenType;
        public BlackScreen ScreenType
        {
            get { return _screenType; }
            set { SetProperty(ref _screenType, value); }
        }

        /// <summary>
        /// 是否使用
        /// </summary>
        private bool _isUsed;
        public bool IsUsed
        {
            get { return _isUsed; }
            set { SetProperty(ref _isUsed, value); }
        }

        /// <summary>
        /// Plain setter wrapper, so callers can set the type by method call instead of through the
        /// property.
        /// </summary>
        public void SetBlackScreenType(BlackScreen blackType)
        {
            ScreenType = blackType;
        }

        /// <summary>
        /// Formats with TimeSpan.ToString, so 1 hour 30 minutes becomes "01:30:00" in OpreateTime.
        /// </summary>
        protected override void OnSetTimeChanged(TimeSpan value)
        {
            OpreateTime = value.ToString();
        }
    }
}
