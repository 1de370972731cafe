/*
 * Holds bindable state for a master port and an optional slave port: port numbers, link flags,
 * selection flags and a load percentage. Each property notifies through SetProperty. Nothing here
 * ties the master and slave values together or limits their ranges.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.MonitorControl.Models
{
    public class PortUIMode : ViewModelBase
    {
        private bool _masterLinkEnable;

        /// <summary>
        /// Port numbers start at 1 for both the master and the slave.
        /// </summary>
        private int _masterPortInt = 1;

        public int MasterPortInt { get => _masterPortInt; set => SetProperty(ref _masterPortInt, value); }

        public bool MasterLinkEnable
        {
            get => _masterLinkEnable;
            set
            {
                SetProperty(ref _masterLinkEnable, value);
            }
        }

        private int _portPercent;
        /// <summary>
        /// Backed by _portPercent. There is no clamping, so any int, including values above 100, is
        /// stored as given.
        /// </summary>
        public int PortLoadPercent { get => _portPercent; set => SetProperty(ref _portPercent, value); }

        private bool _isMasterSelected = false;

        public bool IsMasterSelected { get => _isMasterSelected; set => SetProperty(ref _isMasterSelected, value); }

        private bool haveSlavePort = false;

        public bool HaveSlavePort { get => haveSlavePort; set => SetProperty(ref haveSlavePort, value); }

        private int _slavePortInt = 1;
        public int SlavePortInt { get => _slavePortInt; set => SetProperty(ref _slavePortInt, value); }

        private bool _slaveLinkEnable;

        public bool SlaveLinkEnable { get => _slaveLinkEnable; set => SetProperty(ref _slaveLinkEnable, value); }

        private bool _isSlaveSelected = false;

        public bool IsSlaveSelected { get => _isSlaveSelected; set => SetProperty(ref _isSlaveSelected, value); }
    }
}
