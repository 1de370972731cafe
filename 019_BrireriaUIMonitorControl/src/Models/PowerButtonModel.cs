/*
 * Describes a power button: its name, device type, timing policy switch, the power outputs it
 * controls and a list of per-action booleans.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Brireria.Base.Uitls.Models;


namespace Brireria.UI.MonitorControl.Models
{
    public class PowerButtonModel : ViewModelBase
    {
        /// <summary>
        /// Keeps the given collection itself, so the caller's later changes to it show in
        /// PowerActionList.
        /// </summary>
        public PowerButtonModel(string powerName, ObservableCollection<bool> powerActionList)
        {
            PowerName = powerName;
            PowerActionList = powerActionList;
        }

        /// <summary>
        /// Leaves the defaults in place: an empty name and a new empty action list.
        /// </summary>
        public PowerButtonModel()
        {
        }

        private string _powerName = string.Empty;

        public string PowerName { get => _powerName; set => SetProperty(ref _powerName, value); }

        /// <summary>
        /// 控制设备类型
        /// </summary>
        /// <value>The type of the device.</value>
        public int DeviceType { get; set; }

        public enum PowerBtnType
        {
            Board,
            MFN
        }

        private bool _timePolicyEnable;

        public bool TimePolicyEnable
        {
            get => _timePolicyEnable;
            set
            {
                SetProperty(ref _timePolicyEnable, value);
            }
        }

        /// <summary>
        /// A public field rather than a property, so it raises no notification and WPF bindings
        /// cannot target it.
        /// </summary>
        public List<OnePowerMode> PowerModeList = new List<OnePowerMode>();

        private ObservableCollection<bool> _powerActionList = new ObservableCollection<bool>();

        public ObservableCollection<bool> PowerActionList { get => _powerActionList; set => SetProperty(ref _powerActionList, value); }
    }
}
