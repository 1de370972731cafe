/*
 * Represents one monitored item of a device: its value, unit, index, display name, state and
 * warning kind. Each setter stores the value and raises a change for its own property every time,
 * even when the value is unchanged. Setting WarnInfoType also fills Name with the localized label
 * for that warning kind, so callers can set the kind and let the name follow.
 */
using System;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.Models
{
    public class MonitorInfo : ViewModelBase
    {
        /// <summary>
        /// Starts empty rather than null, so a bound text shows nothing before the first reading.
        /// </summary>
        private string _value = string.Empty;
        public string Value
        {
            get => _value;
            set 
            {
                _value = value;
                this.RaisePropertyChanged("Value");
            }
        }
        private int index;

        public int Index
        {
            get { return index; }
            set 
            {
                index = value;
                this.RaisePropertyChanged("Index");
            }
        }

        private string _unit;
        public string Unit 
        {
            get => _unit;
            set 
            {
                _unit = value;
                this.RaisePropertyChanged("Unit");
            }
        }
        private string _name;
        public string Name 
        { 
            get => _name;
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }
        private StateEnum _state;
        public StateEnum State 
        {
            get => _state;
            set
            {
                _state = value;
                this.RaisePropertyChanged("State");
            }
        }

        private WarnInfoEnum _warnInfoType;

        /// <summary>
        /// Setting this property raises no change of its own; only the Name it assigns notifies
        /// bindings.
        /// </summary>
        public WarnInfoEnum WarnInfoType 
        {
            get => _warnInfoType;
            set
            {
                _warnInfoType = value;
                // Each listed kind looks up its resource key, passing a Chinese default label as
                // the second argument. A kind not listed here leaves Name as it was, for example
                // still showing the previous warning's name.
                switch (_warnInfoType)
                {
                    case WarnInfoEnum.MainboardTemp:
                        this.Name = ResourceDictionaryManager.GetResource("Monitor_MainboardTemp", "主板温度");
                        break;
                    case WarnInfoEnum.ChassisFan:
                        this.Name = ResourceDictionaryManager.GetResource("Monitor_ChassisFan", "机箱风扇");
                        break;
                    case WarnInfoEnum.CPUChipTemp:
                        this.Name = ResourceDictionaryManager.GetResource("Monitor_CPUChipTemp", "CPU芯片温度");
                        break;
                    case WarnInfoEnum.CPU:
                        this.Name = ResourceDictionaryManager.GetResource("Monitor_CPU", "CPU");
                        break;
                    case WarnInfoEnum.Memory:
                        this.Name = ResourceDictionaryManager.GetResource("Monitor_Memory", "内存");
                        break;
                    case WarnInfoEnum.FPGA_Load_Status_On_SendingCard:
                        this.Name = ResourceDictionaryManager.GetResource("Monitor_FPGA_Load_Status_On_SendingCard", "发送卡FPGA加载状态");
                        break;
                    case WarnInfoEnum.FPGA_DDR_Init_Status_On_SendingCard:
                        this.Name = ResourceDictionaryManager.GetResource("Monitor_FPGA_DDR_Init_Status_On_SendingCard", "发送卡FPGA_ddr初始化状态");
                        break;
                    case WarnInfoEnum.NetworkCableDisconnect:
                        this.Name = ResourceDictionaryManager.GetResource("Monitor_NetworkCableDisconnect", "网线断连");
                        break;
                    case WarnInfoEnum.HDMI_Disconnect:
                        this.Name = ResourceDictionaryManager.GetResource("Monitor_HDMI_Disconnect", "HDMI 掉线");
                        break;
                }
            }
        }
    }
}
