/*
 * Tracks TCP connection state for devices over two TcpManager sessions: the system-settings
 * session, reported as LoginType.Setting, and the main business session, reported as
 * LoginType.Screen. Creating the singleton installs its own handlers on both session managers.
 * Each handler logs and raises CompleteEvent with the serial number, an outcome code and the login
 * type; on connect or connect failure it also sends a connect-terminal tracking point. Connect and
 * IsConnected pick the session by the same LoginType rule.
 */
using System;
using BaseComponent.Services.NetworkServices;
using Brireria.Base.Log;
using Brireria.Base.Network.Tcp;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Models.Properties;
using Brireria.Base.TrackingPoint.Models.Enums;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;

namespace Brireria.Core.Device.Util
{
    public class TcpConnectManager
    {
        /// <summary>
        /// 操作tcp的回调函数
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="tcpConnectError"></param>
        /// <param name="loginType"></param>
        public delegate void ConnectCallback(string sn,TcpConnectErrorCode tcpConnectError, LoginType loginType);

        //单例模式
        private static TcpConnectManager _instance;
        /// <summary>
        /// Used for the Screen session only when Connect is called with isUseDeaultPort true;
        /// otherwise the device's own TcpPort applies.
        /// </summary>
        private const int DEFAULT_TCP_PORT = 16606;
        public static TcpConnectManager Instance
        {
            // Created on first access, which is also when the session callbacks get installed;
            // until then CompleteEvent cannot fire.
            get { return _instance ??= new TcpConnectManager(); }
        }

        private TcpConnectManager()
        {
            // These are plain assignments, not +=, so they replace any handler already set on the
            // session managers. Any later assignment elsewhere would replace these in turn.
            TcpManager.Instance.SyssetSessionManager.DidConnected = OnSysConnected;
            TcpManager.Instance.SyssetSessionManager.DidDisconnected = OnSysDisconnected;
            TcpManager.Instance.SyssetSessionManager.DidError = OnSysConnectError;

            TcpManager.Instance.MainBusinessSessionManager.DidConnected = OnConnected;
            TcpManager.Instance.MainBusinessSessionManager.DidDisconnected = OnDisconnected;
            TcpManager.Instance.MainBusinessSessionManager.DidError = OnConnectError;
        }

        void OnSysConnectError(string sn, ConnectionInfo info, DetailDescription description)
        {
            NLogHelper.LogInfo(LogModuleType.DEVICE, $"{sn} setting：tcp连接失败");
            // Subscribers receive every outcome through this one event and tell the sessions apart
            // by the LoginType argument.
            CompleteEvent?.Invoke(sn, TcpConnectErrorCode.Failed, LoginType.Setting);

            // 发送埋点：连接终端失败
            string reason = description?.Message ?? "TCP连接失败";
            // The same tracking call serves both sessions, so the tracking data does not record
            // which session failed.
            SendConnectTerminalTrackingPoint(sn, false, reason);
        }

        void OnSysDisconnected(string sn, ConnectionInfo info)
        {
            NLogHelper.LogInfo(LogModuleType.DEVICE, $"{sn} setting：tcp断开连接");
            // A disconnect only raises the event; no tracking point is sent for it.
            CompleteEvent?.Invoke(sn, TcpConnectErrorCode.Disconnect,LoginType.Setting);
        }

        void OnSysConnected(string sn, ConnectionInfo info)
        {
            NLogHelper.LogInfo(LogModuleType.DEVICE, $"{sn} setting：tcp连接成功");
            CompleteEvent?.Invoke(sn, TcpConnectErrorCode.Success, LoginType.Setting);

            // 发送埋点：连接终端成功
            SendConnectTerminalTrackingPoint(sn, true, string.Empty);
        }

        void OnConnectError(string sn, ConnectionInfo info, DetailDescription description)
        {
            NLogHelper.LogInfo(LogModuleType.DEVICE, $"{sn} Screen：tcp连接失败");
            CompleteEvent?.Invoke(sn, TcpConnectErrorCode.Failed, LoginType.Screen);

            // 发送埋点：连接终端失败
            string reason = description?.Message ?? "TCP连接失败";
            // Identical to the settings-session handler apart from the log text and
            // LoginType.Screen.
            SendConnectTerminalTrackingPoint(sn, false, reason);
        }

        void OnDisconnected(string sn, ConnectionInfo info)
        {
            NLogHelper.LogInfo(LogModuleType.DEVICE, $"{sn} Screen：tcp断开连接");
            CompleteEvent?.Invoke(sn, TcpConnectErrorCode.Disconnect, LoginType.Screen);
        }

        /// <summary>
        /// Subscribers run before the tracking point is sent, so an exception thrown by a
        /// subscriber would skip it.
        /// </summary>
        void OnConnected(string sn, ConnectionInfo info)
        {
            NLogHelper.LogInfo(LogModuleType.DEVICE, $"{sn} Screen：tcp连接成功");
            CompleteEvent?.Invoke(sn, TcpConnectErrorCode.Success,LoginType.Screen);

            // 发送埋点：连接终端成功
            SendConnectTerminalTrackingPoint(sn, true, string.Empty);
        }

        /// <summary>
        /// tcp连接状态回调
        /// </summary>
        public event ConnectCallback CompleteEvent;


        /// <summary>
        /// 开始建立tcp通信
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <param name="loginType"></param>
        public void Connect(DeviceModel deviceModel, LoginType loginType = LoginType.Setting, bool isUseDeaultPort = false)
        {
            // Only LoginType.Setting picks the settings session; any other LoginType value goes to
            // the main business session.
            if(loginType == LoginType.Setting)
            {
                // The settings session always uses SyssetTcpPort; isUseDeaultPort has no effect
                // here.
                TcpManager.Instance.SyssetSessionManager.ConnectAsync(deviceModel.Sn, new ConnectionInfo(deviceModel.IpAddress, deviceModel.SyssetTcpPort), deviceModel.Privacy);
            }
            else
            {
                // Example: with isUseDeaultPort true, a device whose TcpPort is 8000 still
                // connects on 16606. The connect is asynchronous, and its outcome arrives later
                // through CompleteEvent.
                TcpManager.Instance.MainBusinessSessionManager.ConnectAsync(deviceModel.Sn, new ConnectionInfo(deviceModel.IpAddress, isUseDeaultPort? DEFAULT_TCP_PORT: deviceModel.TcpPort), deviceModel.Privacy);
            }
        }

        /// <summary>
        /// tcp是否有已经建立连接
        /// </summary>
        /// <returns></returns>
        public bool IsConnected(string sn,LoginType loginType = LoginType.Setting)
        {
            // Connected means the session manager holds a request queue for the serial number; a
            // null queue counts as not connected.
            return (loginType == LoginType.Setting ? TcpManager.Instance.SyssetSessionManager.GetRequestQueue(sn) : TcpManager.Instance.MainBusinessSessionManager.GetRequestQueue(sn)) != null;
        }

        /// <summary>
        /// 发送连接终端埋点
        /// </summary>
        /// <param name="sn">设备SN</param>
        /// <param name="success">是否成功</param>
        /// <param name="reason">失败原因</param>
        private void SendConnectTerminalTrackingPoint(string sn, bool success, string reason)
        {
            try
            {
                DeviceModel deviceModel = null;
                // An unknown serial number sends nothing, since every tracking property is taken
                // from the device model.
                DeviceManager.Instance.QueryDeviceModelsBySn(sn, out deviceModel);
                if (deviceModel == null)
                {
                    return;
                }

                // 构建版本信息
                string osVersionVar = string.Empty;
                // Initialized empty so the tracking call gets empty strings, never null, for the
                // version fields.
                string appVersionVar = string.Empty;
                string terminalFpgaVersionVar = string.Empty;
                string recieveCardMcuVersionVar = string.Empty;
                string recieveCardFpgaVersionVar = string.Empty;

                // Version fields are filled only on success. Failures report them as empty
                // strings, as they do when the device has no Version.
                if (success && deviceModel.Version != null)
                {
                    osVersionVar = deviceModel.Version.OsVersion ?? string.Empty;
                    appVersionVar = deviceModel.Version.SystemVersionName ?? string.Empty;
                    terminalFpgaVersionVar = deviceModel.Version.FpgaVersion ?? string.Empty;
                    recieveCardMcuVersionVar = deviceModel.Version.McuVersion ?? string.Empty;
                    recieveCardFpgaVersionVar = deviceModel.Version.FpgaVersion ?? string.Empty;
                }

                // 发送埋点
                TrackingPointManager.Instance.TryTrackConnectTerminal(
                    ConnectTerminalOperationType.ConnectTerminal,
                    () => TrackingPointBuilder.BuildConnectTerminalProperties(
                        terminalConnectType: string.Empty,
                        terminalName: deviceModel.AliasName ?? string.Empty,
                        terminalType: deviceModel.DeviceType == DeviceType.VirtualDevice
                        ? OperationTypeConverter.ToTerminalTypeString(TerminalType.VirtualPlayer)
                        : OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer),
                        terminalIp: deviceModel.IpAddress ?? string.Empty,
                        sn: sn,
                        success: success,
                        reason: reason,
                        modelId: deviceModel.ModelId.ToString(),
                        modelVar: deviceModel.ProductName ?? string.Empty,
                        terminalHeightVar: deviceModel.Height.ToString(),
                        terminalWidthVar: deviceModel.Width.ToString(),
                        osVersionVar: osVersionVar,
                        appVersionVar: appVersionVar,
                        terminalFpgaVersionVar: terminalFpgaVersionVar,
                        recieveCardMcuVersionVar: recieveCardMcuVersionVar,
                        recieveCardFpgaVersionVar: recieveCardFpgaVersionVar,
                        heightVar: deviceModel.Height.ToString(),
                        widthVar: deviceModel.Width.ToString()
                    )
                );
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a tracking failure does not escape into
                // the TCP callback that triggered it.
                NLogHelper.LogError(LogModuleType.DEVICE_MANAGER, $"发送连接终端埋点失败: Sn={sn}", ex);
            }
        }
    }
}
