/*
 * Checks a text edit against a 20-character limit that does not count CRLF line breaks, and
 * defines WidgetList, the JSON object with widgets, width and height keys that the drag handler
 * serializes.
 */
using System.Collections.Generic;
using Brireria.Core.Program.Model.Data;

namespace Brireria.UI.Program.Helper
{
    public static class TextLengthVerificationHelper
    {
        private const int InputMaxLength = 20;

        public static bool VerifyTextLength(string oldText, string newText, out int newTextLength)
        {
            // Both arguments must be non-null, because Replace is called on them.
            int oldTextLength = oldText.Replace("\r\n", "").Length;

            string trimmedNewText = newText.Replace("\r\n", "");

            newTextLength = trimmedNewText.Length;
            if (newTextLength > InputMaxLength)
            {
                return false;
            }

            // This runs once the new text fits the limit. It accepts the edit if the old text was
            // under the limit, or if the raw text did not grow. For example, going from 20 plain
            // characters to the same text plus a "\r\n" counts 20 but grows from 20 to 22 raw
            // characters, so it is rejected.
            return oldTextLength < InputMaxLength || !(newText.Length > oldText.Length);
        }
    }

    internal class WidgetList
    {
        public WidgetList (List<WidgetData> widgetDatas)
        {
            WidgetDataList = widgetDatas;
        }

        [Newtonsoft.Json.JsonProperty("widgets")]
        public List<WidgetData> WidgetDataList { get; set; }


        [Newtonsoft.Json.JsonProperty("width")]
        public int Width { get; set; }

        [Newtonsoft.Json.JsonProperty("height")]
        public int Height { get; set; }
    }
}
