/*
 * Pairs one fixed text string with one TextProperty style, serialized under the JSON keys "text"
 * and "textAttributes"; both setters go through the base class SetProperty.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.JsonModel.RichText;

namespace Brireria.Core.Program.Models.JsonModel.RealTimeMedia
{
    public class FixedTextInfo : ViewModelBase
    {
        private string _fixedText = "";
        [JsonProperty("text")]
        public string FixedText
        {
            get
            {
                return _fixedText;
            }
            set
            {
                SetProperty(ref _fixedText, value, true);
            }
        }

        /// <summary>
        /// Starts as a new TextProperty carrying that class's defaults, so TextInfo is non-null
        /// unless a null is assigned or deserialized.
        /// </summary>
        private TextProperty _textInfo = new TextProperty();
        [JsonProperty("textAttributes")]
        public TextProperty TextInfo
        {
            get
            {
                return _textInfo;
            }
            set
            {
                SetProperty(ref _textInfo, value, true);
            }
        }
    }
}
