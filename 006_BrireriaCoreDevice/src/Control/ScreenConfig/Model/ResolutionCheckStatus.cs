/*
 * Response of CheckResolutionStatus: a status code, a message and, in Side, lists of widths and
 * heights.
 */
using Brireria.Core.Device.Control.ScreenConfig.Model;

namespace Brireria.Core.Device.Control.ScreenConfig.Model
{
    /// <summary>
    /// 分辨率检查响应
    /// </summary>
    public class ResolutionCheckStatus
    {
        public int status { get; set; }
        public Side side { get; set; }
        public string message { get; set; }
    }
}
