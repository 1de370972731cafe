/*
 * Holds the display state of one Wi-Fi access point for a list view, turning raw values into
 * localized text, images and flags. The constructor takes the name, lock marker, signal level,
 * security text and connection state. From these it derives StateMsg, the three visibility flags,
 * the lock image and the signal image, all looked up from resources by key. Assigning State later
 * reruns only the visibility-flag logic; StateMsg and the images keep the values the constructor
 * set. Property setters go through SetProperty from the base class.
 */
using Brireria.Base.Uitls.Models;
using System;
using System.Windows;
using System.Windows.Media;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.NetWork;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class WifiConfigInfo : ViewModelBase
    {
        #region 属性

        private string _sn;

        private string _name;

        private ImageSource _lockImg;

        private ImageSource _settingImg;

        private int _signalLevel;

        private ImageSource _signalLevelImg;

        private bool _connectedVisibility;

        private bool _connectingVisibility;

        private string _security;

        private bool _configuredVisibility;

        public string Security
        {
            get { return _security; }
            set { SetProperty(ref _security , value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public ImageSource LockImg
        {
            get { return _lockImg; }
            set { SetProperty(ref _lockImg, value); }
        }

        public int SignalLevel
        {
            get { return _signalLevel; }
            set { SetProperty(ref _signalLevel, value); }
        }

        public ImageSource SignalLevelImg
        {
            get { return _signalLevelImg; }
            set { SetProperty(ref _signalLevelImg, value); }
        }

        public bool ConnectedVisibility
        {
            get { return _connectedVisibility; }
            set { SetProperty(ref _connectedVisibility, value); }
        }

        public bool ConnectingVisibility
        {
            get { return _connectingVisibility; }
            set { SetProperty(ref _connectingVisibility, value); }
        }

        public bool ConfiguredVisibility
        {
            get { return _configuredVisibility; }
            set { SetProperty(ref _configuredVisibility, value); }
        }

        private AccessPointState _state;
        public AccessPointState State
        {
            get { return _state; }
            // JugeWifiState runs before the new value is stored and reads only its argument, so
            // the flags reflect the incoming state even while _state still holds the old one.
            set {JugeWifiState(value); SetProperty(ref _state, value); }
        }

        private string _stateMsg;
        public string StateMsg
        {
            get { return _stateMsg; }
            set { SetProperty(ref _stateMsg, value); }
        }
        #endregion

        public WifiConfigInfo()
        {

        }
        /// <summary>
        /// The parameter named _signalLevel hides the field of the same name, so the field is
        /// filled only through the SignalLevel setter. SignalLevel is assigned before the image
        /// step that reads it.
        /// </summary>
        public WifiConfigInfo( string name, string locked, int _signalLevel, string security , AccessPointState state)
        {
            Name = name;
            SignalLevel = _signalLevel;
            // Null or empty security leaves _security null. Otherwise every colon becomes a comma,
            // so "WPA:WPA2" shows as "WPA,WPA2". The field is written directly, bypassing
            // SetProperty.
            if (!string.IsNullOrEmpty(security))
            {
                _security = security?.Replace(':', ',');
            }
            // Stored in the field rather than through State, which skips the setter's
            // JugeWifiState call; the calls below derive the text and flags from it explicitly.
            _state = state;
            // The returned text is discarded here; what matters is that the call sets StateMsg.
            ConverStateToShow(state);
            JugeWifiState(state);
            UpdateLockStateImg(locked);
            // Uses the level just assigned; a failed state switches to the alternate icon set.
            UpdateSignalIntensityImg(SignalLevel, state);
        }
        /// <summary>
        /// 将wifi状态转化为可显示内容
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private string ConverStateToShow(AccessPointState state)
        {
            // Starts empty and receives at most one localized string, so a state that reaches the
            // default branch leaves the message empty.
            string msg = "";
            switch (state)
            {
                case AccessPointState.Idle:
                    msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_Idle");
                    break;
                case AccessPointState.Configured:
                    msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_Configured");
                    break;
                case AccessPointState.Connecting:
                    msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_Connecting");
                    break;
                case AccessPointState.Authoring:
                    msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_Authoring");
                    break;
                case AccessPointState.ObtainingIpAddress:
                    msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_ObtainingIpAddress");
                    break;
                case AccessPointState.Connected:
                    msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_Connected");
                    break;
                case AccessPointState.PasswordError:
                    msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_PasswordError");
                    break;
                case AccessPointState.OtherFailed:
                    msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_OtherFailed");
                    break;
                case AccessPointState.Disconnected:
                    msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_Disconnected");
                    break;
                case AccessPointState.Disconnecting:
                   msg += ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_Disconnecting");
                    break;
                default:
                    break;
            }
            // StateMsg is assigned even for an unmatched state, so the bound label then shows
            // empty text.
            StateMsg = msg;
            return msg ?? "";
        }

        /// <summary>
        /// 更新锁的状态
        /// </summary>
        /// <param name="locked"></param>
        private void UpdateLockStateImg(string locked)
        {
            // The marker's content is not inspected. Any non-empty string means the network is
            // locked and gets the lock icon, while null or empty means open and no icon.
            if (string.IsNullOrEmpty(locked))
            {
                LockImg = null;
                return;
            }
            // If the lookup returns null, the icon is cleared instead of keeping an older image.
            var res = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFILock");
            if (res != null)
            {
                LockImg = res;
            }
            else
            {
                LockImg = null;
            }
        }
        /// <summary>
        /// 信号强度值（取值范围：0~4，0表示无信号，4表示信号满格）
        /// </summary>
        /// <param name="signalLevel"></param>
        private void UpdateSignalIntensityImg(int signalLevel, AccessPointState state)
        {
            // PasswordError and OtherFailed use the "A" icon series, picked by the same 0 to 4
            // level as the normal series. The early return keeps the normal switch below from
            // overwriting that choice.
            if (state == AccessPointState.PasswordError || state == AccessPointState.OtherFailed)
            {
                NLogHelper.LogDebug("显示异常情况图标：" + state.ToString() + " ；信号强度等级：" + signalLevel.ToString());
                switch (signalLevel)
                {
                    case 0:
                        SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIStateA0");
                        break;
                    case 1:
                        SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIStateA1");
                        break;
                    case 2:
                        SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIStateA2");
                        break;
                    case 3:
                        SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIStateA3");
                        break;
                    case 4:
                        SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIStateA4");
                        break;
                    // Any level outside 0 to 4, such as -1 or 7, falls back to the level 0 failure
                    // icon.
                    default:
                        SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIStateA0");
                        break;
                }
                return;
            }
            // Every other state, including Idle, Connected and Disconnected, uses the normal
            // series; for example, Connected at level 3 gets the level 3 normal icon.
            switch (signalLevel)
            {
                case 0:
                    SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIState0");
                    break;
                case 1:
                    SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIState1");
                    break;
                case 2:
                    SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIState2");
                    break;
                case 3:
                    SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIState3");
                    break;
                case 4:
                    SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIState4");
                    break;
                // Out-of-range levels show the level 0 icon, the same as no signal.
                default:
                    SignalLevelImg = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkWIFIState0");
                    break;
            }
        }
        //判断wifi状态
        public void JugeWifiState(AccessPointState state)
        {
            // Sets at most one of the three flags, so the view shows at most one status marker:
            // Connected, in progress (Authoring, Connecting or ObtainingIpAddress), or Configured.
            // The method is public, so callers can refresh the flags without rebuilding the
            // object.
            switch (state)
            {
                case AccessPointState.Connected:
                    {
                        ConnectedVisibility = true;
                        ConnectingVisibility = false;
                        ConfiguredVisibility = false;
                        break;
                    }
                case AccessPointState.Authoring:
                    {
                        ConnectingVisibility = true;
                        ConnectedVisibility = false;
                        ConfiguredVisibility = false;
                        break;
                    }
                case AccessPointState.Connecting:
                    {
                        ConnectingVisibility = true;
                        ConnectedVisibility = false;
                        ConfiguredVisibility = false;
                        break;
                    }
                case AccessPointState.ObtainingIpAddress:
                    {
                        ConnectingVisibility = true;
                        ConnectedVisibility = false;
                        ConfiguredVisibility = false;
                        break;
                    }
                case AccessPointState.Configured:
                    {
                        ConfiguredVisibility = true;
                        ConnectedVisibility = false;
                        ConnectingVisibility = false;
                        break;
                    }
                // Idle, Disconnected, Disconnecting, PasswordError, OtherFailed and any other
                // value hide all three markers.
                default:
                    {
                        ConnectedVisibility = false;
                        ConnectingVisibility = false;
                        ConfiguredVisibility = false;
                        break;
                    }
            }
        }
    }
}
