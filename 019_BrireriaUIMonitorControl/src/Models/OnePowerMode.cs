/*
 * Extends OnePower with the connection and port index it belongs to, with no change notification.
 */
using Brireria.Core.Device.Control.Power.Model;

namespace Brireria.UI.MonitorControl.Models
{
    public class OnePowerMode : OnePower
    {
        /// <summary>
        /// 连接索引
        /// </summary>
        public int ConnectIndex { get; set; }

        /// <summary>
        /// 端口索引
        /// </summary>
        public int PortIndex { get; set; }
    }
}
