/*
 * Newtonsoft.Json data shape for weather text styling: colour, font, shadow, stroke and letter
 * spacing, each a plain property named after its JSON key. No setter validates or notifies, so
 * values pass through unchecked and bound views are not told of changes.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.UI.Program.Helper;
using System.CodeDom;
using System.Drawing;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Brireria.UI.Program.ViewModel.RightProperty.Weather
{
    public class FontProperty
    {
        /// <summary>
        /// Colours are kept as strings exactly as in the JSON; this class does no conversion.
        /// </summary>
        private string textColor;
        [Newtonsoft.Json.JsonProperty("textColor")]
        public string TextColor
        {
            set
            {
                textColor = value;
            }
            get
            {
                return textColor;
            }
        }
        /// <summary>
        /// Null when 'font' is absent from the JSON.
        /// </summary>
        private CustomFont font;
        [Newtonsoft.Json.JsonProperty("font")]
        public CustomFont Font
        {
            set
            {
                font = value;
            }
            get
            {
                return font;
            }
        }
        /// <summary>
        /// The shadow flag and its radius, offsets and colour are separate fields. Nothing here
        /// ties them together, so the other values survive while the flag is false.
        /// </summary>
        private bool shadowEnable;
        [Newtonsoft.Json.JsonProperty("shadowEnable")]
        public bool ShadowEnable
        {
            set
            {
                shadowEnable = value;
            }
            get
            {
                return shadowEnable;
            }
        }
        /// <summary>
        /// Integer keys missing from the JSON leave 0; missing string keys leave null.
        /// </summary>
        private int shadowRadius;
        [Newtonsoft.Json.JsonProperty("shadowRadius")]
        public int ShadowRadius
        {
            set
            {
                shadowRadius = value;
            }
            get
            {
                return shadowRadius;
            }
        }
        private int shadowDx;
        [Newtonsoft.Json.JsonProperty("shadowDx")]
        public int ShadowDx
        {
            set
            {
                shadowDx = value;
            }
            get
            {
                return shadowDx;
            }
        }
        private int shadowDy;
        [Newtonsoft.Json.JsonProperty("shadowDy")]
        public int ShadowDy
        {
            set
            {
                shadowDy = value;
            }
            get
            {
                return shadowDy;
            }
        }
        private string shadowColor;
        [Newtonsoft.Json.JsonProperty("shadowColor")]
        public string ShadowColor
        {
            set
            {
                shadowColor = value;
            }
            get
            {
                return shadowColor;
            }
        }
        /// <summary>
        /// Stroke follows the shadow pattern: a flag with width and colour stored beside it, each
        /// independent.
        /// </summary>
        private bool _strokeEnable;
        [Newtonsoft.Json.JsonProperty("strokeEnable")]
        public bool StrokeEnable
        {
            set
            {
                _strokeEnable = value;
            }
            get
            {
                return _strokeEnable;
            }
        }

        private int _strokeWidth;
        [Newtonsoft.Json.JsonProperty("strokeWidth")]
        public int StrokeWidth
        {
            set
            {
                _strokeWidth = value;
            }
            get
            {
                return _strokeWidth;
            }
        }
        private string _strokeColor;
        [Newtonsoft.Json.JsonProperty("strokeColor")]
        public string StrokeColor
        {
            set
            {
                _strokeColor = value;
            }
            get
            {
                return _strokeColor;
            }
        }
        /// <summary>
        /// Read straight from 'letterSpacing'; 0 when the key is absent, and negative values are
        /// not rejected.
        /// </summary>
        private int _letterSpacing;
        [Newtonsoft.Json.JsonProperty("letterSpacing")]
        public int LetterSpacing
        {
            set
            {
                _letterSpacing = value;
            }
            get
            {
                return _letterSpacing;
            }
        }
    }
}
