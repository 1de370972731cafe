/*
 * A plain JSON holder pairing a scroll "effects" object with an "isShowInOneLine" flag; setters
 * store values directly without change notification, and the flag defaults to false.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia
{
    public class EffectProperty
    {
        private CopyOfScrollEffect _effects;

        /// <summary>
        /// 滚动显示属性
        /// </summary>
        [JsonProperty("effects")]
        public CopyOfScrollEffect Effects
        {
            get { return _effects; }
            set { _effects = value; }
        }

        private bool _isShowInOneLine;

        /// <summary>
        /// 在一行显示
        /// true:信息显示在一行
        ///  false:信息分两行显示
        /// </summary>
        [JsonProperty("isShowInOneLine")]
        public bool IsShowInOneLine
        {
            get { return _isShowInOneLine; }
            set { _isShowInOneLine = value; }
        }

    }
}
