/*
 * Models a multifunction card at one connection and port, with lists of relay and sensor view
 * models. Each relay wraps a OnePower whose Type is rewritten whenever a group menu item is
 * picked. Each sensor wraps an MFNSensor whose device type is set from the picked item's integer
 * data. ConnectIndex and PortIndex serialize under camel-case JSON names.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.ExternalDevice.Model;
using Brireria.Core.Device.Control.Power.Model;
using Brireria.UI.Common.Component.Controls;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.Models
{
    public class MFNModel
    {
        /// <summary>
        /// Name and both collections are created here so callers can add relays and sensors without
        /// null checks.
        /// </summary>
        public MFNModel()
        {
            this.Name = "";
            this.RelayVMs = new ObservableCollection<MFNRelayVM>();
            this.SensorVMs = new ObservableCollection<MFNSensorVM>();
        }

        /// <summary>
        /// 连接索引
        /// </summary>
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }

        /// <summary>
        /// 端口索引
        /// </summary>
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }

        public string Name { get; set; }

        public ObservableCollection<MFNRelayVM> RelayVMs { get; set; }

        public bool IsSensorEnable { get; set; }

        /// <summary>
        /// 传感器
        /// </summary>
        public ObservableCollection<MFNSensorVM> SensorVMs { get; set; }
    }

    public class MFNRelayVM : ViewModelBase
    {
        /// <summary>
        /// Public field behind OnePower. Because OnePower is required, an object initializer must
        /// assign it, which replaces this default instance.
        /// </summary>
        public OnePower _onePower = new OnePower();

        public required OnePower OnePower
        {
            get
            {
                return _onePower;
            }
            set
            {
                this.SetProperty(ref _onePower, value);
            }
        }
        /// <summary>
        /// 连接索引
        /// </summary>
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }

        /// <summary>
        /// 端口索引
        /// </summary>
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }

        public ICommand OpenCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        private ComboBoxMenuItem _selectedMenuItem;
        public ComboBoxMenuItem SelectedMenuItem
        {
            get => _selectedMenuItem;
            // Stores the item and notifies on every set, then maps the item to OnePower.Type. The
            // UnGroup label or a null item clears Type, and any other item's Name is copied. The
            // PTDY branch assigns the same localized text it compared against, so its result
            // matches the general case.
            set
            {
                _selectedMenuItem = value;
                this.RaisePropertyChanged("SelectedMenuItem");
                if (_selectedMenuItem != null)
                {
                    if (_selectedMenuItem.Name == ResourceDictionaryManager.GetResource("Control_MFN_Grid_DefaultLabel_UnGroup"))
                    {
                        this.OnePower.Type = string.Empty;
                    }
                    else if (_selectedMenuItem.Name == ResourceDictionaryManager.GetResource("Control_MFN_Grid_DefaultLabel_PTDY"))
                    {
                        this.OnePower.Type = ResourceDictionaryManager.GetResource("Control_MFN_Grid_DefaultLabel_PTDY");
                    }
                    else
                    {
                        this.OnePower.Type = _selectedMenuItem.Name;
                    }
                }
                else
                {
                    this.OnePower.Type = string.Empty;
                }
            }
        }
    }

    public class MFNSensorVM : ViewModelBase
    {
        public required MFNSensor MFNSensorData { get; set; }

        private ComboBoxMenuItem _selectedMenuItem;
        public ComboBoxMenuItem SelectedMenuItem
        {
            get => _selectedMenuItem;
            set
            {
                _selectedMenuItem = value;
                this.RaisePropertyChanged(nameof(SelectedMenuItem));
                // Only items whose Data is an int change the sensor's device type; a null item or
                // other data leaves MFNSensorData as it was.
                if (_selectedMenuItem != null)
                {
                    if (_selectedMenuItem.Data is int)
                    {
                        var type = (int)_selectedMenuItem.Data;
                        MFNSensorData.SetDeviceType(type);
                    }
                }
            }
        }
    }
}
