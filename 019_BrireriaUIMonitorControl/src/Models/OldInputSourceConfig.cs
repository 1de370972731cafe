/*
 * Snapshots an input source's resolution, frame rate, custom size and zoom state, then reports
 * whether new values differ from that snapshot.
 */
namespace Brireria.UI.MonitorControl.Models
{
    public class OldInputSourceConfig
    {
        private readonly string _selectResolution;
        private readonly string _frameRate;
        private readonly int _customWidth;
        private readonly int _customHeight;
        private readonly bool _zoomState;

        public OldInputSourceConfig(string selectResolution, string frameRate, int customWidth, int customHeight,
            bool zoomState)
        {
            _selectResolution = selectResolution;
            _frameRate = frameRate;
            _customWidth = customWidth;
            _customHeight = customHeight;
            _zoomState = zoomState;
        }

        /// <summary>
        /// Checks in this order: the resolution and frame rate text, then the custom width and
        /// height (only when the stored resolution is the custom marker), then zoom. For example, a
        /// stored 1920x1080 at 60 compared with the same text and a 1280x720 custom size returns
        /// false, because size is ignored for non-custom resolutions.
        /// </summary>
        public bool IsConfigChanged(string selectResolution, string frameRate,
            int customWidth, int customHeight, bool zoomState)
        {
            //验证分辨率和刷新率的变化
            if (_selectResolution != selectResolution ||
                _frameRate != frameRate)
            {
                //变化
                return true;
            }

            if (_selectResolution ==
                InputSourceBase.Customerstr)
            {
                //自定义分辨率相关 
                if (_customWidth != customWidth ||
                    _customHeight != customHeight)
                {
                    return true;
                }
            }

            //缩放状态
            if (_zoomState != zoomState)
            {
                return true;
            }

            return false;
        }
    }
}
