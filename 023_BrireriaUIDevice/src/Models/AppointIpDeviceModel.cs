/*
 * A bindable row for one device found by address: it holds serial, number, name, product name and
 * address, and a selection flag. Every setter goes through SetProperty from ViewModelBase rather
 * than writing the field directly.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.Device.Models
{
    public class AppointIpDeviceModel : ViewModelBase
    {
        private string _sn;
        private int _number;
        private string _name;
        private string _productName;
        private string _ipAddress;
        /// <summary>
        /// Each new row starts selected, so a list built from these has every device checked until
        /// the user clears some.
        /// </summary>
        private bool _isSelected = true;

        /// <summary>
        /// Selection is not a parameter here, so constructed rows keep the default of true.
        /// </summary>
        public AppointIpDeviceModel(string sn, int number, string name, string productName, string ipAddress)
        {
            Sn = sn;
            Number = number;
            Name = name;
            ProductName = productName;
            IpAddress = ipAddress;
        }
        public string Sn
        {
            get => _sn;
            set => SetProperty(ref _sn, value);
        }
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
        public int Number
        {
            get => _number;
            set => SetProperty(ref _number, value);
        }
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public string ProductName
        {
            get => _productName;
            set => SetProperty(ref _productName, value);
        }
        public string IpAddress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
        }
    }
}
