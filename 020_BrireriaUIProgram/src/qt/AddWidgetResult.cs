/*
 * Plain data shapes mapped to JSON through Newtonsoft attributes with lowercase property names.
 * AddWidgetResult carries a layout rectangle, z-order, parent uuid and a list of type/uuid widget
 * entries. DragInfoChangedResult pairs an id with two layout rectangles.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brireria.UI.Program.qt
{
    public class AddWidgetResult
    {
        [JsonProperty("layout")]
        public WidgetLayout Layout { get; set; }

        [JsonProperty("zOrder")]
        public int ZOrder { get; set; }

        [JsonProperty("parentUuid")]
        public string ParentUuid { get; set; }

        [JsonProperty("widgets")]
        public List<WidgetItem> WidgetList { get; set; }

    }

    public class WidgetLayout
    {
        [JsonProperty("x")]
        public int X { get; set; }

        [JsonProperty("y")]
        public int Y { get; set; }

        [JsonProperty("width")]
        public int Width { get; set; }

        [JsonProperty("height")]
        public int Height { get; set; }
    }

    public class WidgetItem
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("uuid")]
        public string Uuid { get; set; }
    }

    public class DragInfoChangedResult
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Pressed and Released reuse the WidgetLayout shape, holding integer x, y, width and
        /// height for each of the two drag states.
        /// </summary>
        [JsonProperty("pressed")]
        public WidgetLayout Pressed { get; set; }

        [JsonProperty("released")]
        public WidgetLayout Released { get; set; }
    }
}
