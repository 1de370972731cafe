/*
 * Process-wide singleton, created lazily on first access to Instance, that holds the current
 * stream media address, its playback display state and one state-change handler.
 */
using System;

namespace Brireria.Bll.DisplayEcho
{
    public class StreamManager
    {
        private static readonly Lazy<StreamManager> _lazy = new(() => new StreamManager());
        public static StreamManager Instance => _lazy.Value;
        private StreamManager() { }

        private Uri _mediaUri;
        /// <summary>
        /// 视频流播放状态
        /// </summary>

        public MediaDisplayState DisplayState { get; set; }


        private EventHandler<MediaDisplayState> _onMediaDisplayStateChanged;
        public EventHandler<MediaDisplayState> GetOnMediaDisplayStateChanged()
        {
            return _onMediaDisplayStateChanged;
        }

        /// <summary>
        /// Replaces the stored handler instead of adding to it, so only the last one set is kept;
        /// passing null removes it.
        /// </summary>
        public void SetOnMediaDisplayStateChanged(EventHandler<MediaDisplayState> value)
        {
            _onMediaDisplayStateChanged = value;
        }


        public Uri MediaUri => _mediaUri;
        public void UpdateStreamMedia(string url)
        {
            _mediaUri = new Uri(url);
        }
    }




}
