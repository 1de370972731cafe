using Newtonsoft.Json;
using Brireria.Base.Log;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace brireria.Core.Device.Model.Device
{
    /// <summary>
    /// Raw discovery result with lowercase public fields, matching the names of the reply it is
    /// filled from.
    /// </summary>
    public class SearchResultDeviceModel
    {
        public string productName;//产品硬件类型

        public string platform;//产品版本号

        public string sn;//设备SN  UniqueId

        public int width;//屏幕分辨率

        public int height;

        public string aliasName;//设备别名

        public string key;//解密key

        public int ftpPort;//X-Streamline FTP 端口号

        public int tcpPort;//X-Streamline tcp 端口号

        public int syssetFtpPort;//原有系统设置FTP 端口号

        public int syssetTcpPort;//原有系统设置 TCP 端口号

        public int modelId;//产品型号

        public bool privacy;//用户隐私

        public int terminalEntrancePortHttps;//双向认证通道端口

        public int terminalEntrancePortWebSocket;//web 通信端口

        public int maxWidth;

        /// <summary>
        /// The field name is spelled "maxHeght"; renaming it would change the member that
        /// serialization and callers bind to.
        /// </summary>
        public int maxHeght;

        /// <summary>
        /// May be null when the reply carries no connection list.
        /// </summary>
        public List<DeviceConnectInfo> ipBeans;
    }
}
