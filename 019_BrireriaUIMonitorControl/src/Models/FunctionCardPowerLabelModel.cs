/*
 * Bindable label data for one function card: its name, the connect and port indices it sits at,
 * and names for eight routes. Each property stands alone with no cross-field logic. The name
 * properties assign and raise PropertyChanged on every set, while the two indices go through the
 * base SetProperty helper.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.MonitorControl.Models
{
    /// <summary>
    /// 功能卡丝印标签模型
    /// </summary>
    public class FunctionCardPowerLabelModel : ViewModelBase
    {
        /// <summary>
        /// 功能卡名称
        /// </summary>
        private string _functionCardName = string.Empty;
        /// <summary>
        /// Starts as an empty string, unlike the route names, which start null until assigned.
        /// </summary>
        public string FunctionCardName
        {
            get { return _functionCardName; }
            // Raises PropertyChanged even when the new name equals the old one.
            set { _functionCardName = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 接入端口键
        /// </summary>
        private int _connectIndex;
        /// <summary>
        /// ConnectIndex and PortIndex default to 0 until set.
        /// </summary>
        public int ConnectIndex
        {
            get => _connectIndex;
            set => SetProperty(ref _connectIndex, value);
        }
        private int _portIndex;
        public int PortIndex
        {
            get => _portIndex;
            set => SetProperty(ref _portIndex, value);
        }


        /// <summary>
        /// 线路1名称
        /// </summary>
        private string _route1Name;
        /// <summary>
        /// Route1Name to Route8Name share one pattern and are separate properties, not a
        /// collection, so adding a route means adding a field and a property.
        /// </summary>
        public string Route1Name
        {
            get { return _route1Name; }
            set { _route1Name = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 线路2名称
        /// </summary>
        private string _route2Name;
        public string Route2Name
        {
            get { return _route2Name; }
            set { _route2Name = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 线路3名称
        /// </summary>
        private string _route3Name;
        public string Route3Name
        {
            get { return _route3Name; }
            set { _route3Name = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 线路4名称
        /// </summary>
        private string _route4Name;
        public string Route4Name
        {
            get { return _route4Name; }
            set { _route4Name = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 线路5名称
        /// </summary>
        private string _route5Name;
        public string Route5Name
        {
            get { return _route5Name; }
            set { _route5Name = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 线路6名称
        /// </summary>
        private string _route6Name;
        public string Route6Name
        {
            get { return _route6Name; }
            set { _route6Name = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 线路7名称
        /// </summary>
        private string _route7Name;
        public string Route7Name
        {
            get { return _route7Name; }
            set { _route7Name = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 线路8名称
        /// </summary>
        private string _route8Name;
        /// <summary>
        /// The last of the eight route names; no count or index property ties them together.
        /// </summary>
        public string Route8Name
        {
            get { return _route8Name; }
            set { _route8Name = value; RaisePropertyChanged(); }
        }
    }
}
