/*
 * View model for adding a brightness time period. It holds one RepeatMode object and, on
 * construction, fills its RepeatType list with four localized repeat choices. Two commands stamp
 * the current moment into that object's effective start or end date-time.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class BrightTimeSetAddVM : ViewModelBase
    {
        /// <summary>
        /// Both command fields start null and are filled on the first read of the matching property
        /// through ??=, so every later read returns that same command instance.
        /// </summary>
        public ICommand _goToTodayCommand;
        public ICommand _endTimeGoToTodayCommand;
        /// <summary>
        /// 调度版-屏幕亮度调节之-时间段信息
        /// </summary>
        private RepeatMode _repeatModeInfo = new RepeatMode();

        /// <summary>
        /// The setter raises change notification only when the whole object is replaced; changes to
        /// properties inside RepeatModeInfo are not raised here.
        /// </summary>
        public RepeatMode RepeatModeInfo
        {
            get => _repeatModeInfo;
            set
            {
                _repeatModeInfo = value;
                this.RaisePropertyChanged("RepeatModeInfo");
            }
        }


        /// <summary>
        /// 构建 输入框默认值
        /// </summary>
        public BrightTimeSetAddVM()
        {
            // The field initializer already created RepeatModeInfo, so the four options are added
            // once per view model, in the order the resource keys are listed.
            SetRepeatDefault();
        }
        private void SetRepeatDefault()
        {
            // The null-conditional skips an Add if RepeatModeInfo has been set to null.
            RepeatModeInfo?.RepeatType.Add(ResourceDictionaryManager.GetResource("Control_NoRepeat"));
            RepeatModeInfo?.RepeatType.Add(ResourceDictionaryManager.GetResource("Control_EveryDay"));
            RepeatModeInfo?.RepeatType.Add(ResourceDictionaryManager.GetResource("Control_EveryWeek"));
            RepeatModeInfo?.RepeatType.Add(ResourceDictionaryManager.GetResource("Control_EveryMonth"));
        }
        public ICommand GoToTodayCommand
        {
            get
            {
                // The can-execute delegate always returns true, so the bound control is never
                // disabled by this command.
                return _goToTodayCommand ??= new DelegateCommand<object>((arg) => { GoToToday(arg); }, (arg) =>
                {
                    return true;
                });
            }
        }
        private void GoToToday(object obj)
        {
            if (RepeatModeInfo != null)
            {
                // DateTime.Now gives local time including the time of day, not only the date.
                RepeatModeInfo.EffectiveStartDateTime = DateTime.Now;
            }
        }
        public ICommand EndTimeGoToTodayCommand
        {
            get
            {
                return _endTimeGoToTodayCommand ??= new DelegateCommand<object>((arg) => { EndGoToToday(arg); }, (arg) =>
                {
                    return true;
                });
            }
        }

        private void EndGoToToday(object obj)
        {
            if (RepeatModeInfo != null)
            {
                RepeatModeInfo.EffectiveEndDateTime = DateTime.Now;
            }
        }
    }
}
