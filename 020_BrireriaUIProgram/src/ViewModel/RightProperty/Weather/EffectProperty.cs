/*
 * Newtonsoft.Json data shape for weather text effect settings, mapping 'effects' and
 * 'isShowInOneLine' to plain properties.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Program.Helper;
using System.CodeDom;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Brireria.UI.Program.ViewModel.RightProperty.Weather
{
    public class EffectProperty
    {
        /// <summary>
        /// Null when 'effects' is absent from the JSON.
        /// </summary>
        private CopyOfScrollEffect _effects;
        [Newtonsoft.Json.JsonProperty("effects")]
        public CopyOfScrollEffect Effects
        {
            set
            {
                _effects = value;
            }
            get
            {
                return _effects;
            }
        }
        /// <summary>
        /// Stays false when the JSON omits 'isShowInOneLine'. As with Effects, setting it raises no
        /// change notification.
        /// </summary>
        private bool _isShowInOneLine;
        [Newtonsoft.Json.JsonProperty("isShowInOneLine")]
        public bool IsShowInOneLine
        {
            set
            {
                _isShowInOneLine = value;
            }
            get
            {
                return _isShowInOneLine;
            }
        }
    }
}
