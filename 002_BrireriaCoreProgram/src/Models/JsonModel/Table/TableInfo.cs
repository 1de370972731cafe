/*
 * Models a general table for JSON storage. TableInfo wraps a TableContent, which groups a display
 * style with lists of rows, columns, merged ranges, text attribute sets and cells, plus a border.
 * Building a TableInfo also builds the default DisplayStyle chain and sets its scroll speed, so
 * new content starts with a non-null DisplayStyle. TextAttributeComparer compares attribute sets
 * by value, which lets them be matched in hash-based collections.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.JsonModel.RichText;

namespace Brireria.Core.Program.Models.JsonModel.Table
{
    [Serializable]
    public class TableInfo : ViewModelBase
    {
        public TableInfo()
        {
            itemSource = "";

            content = new TableContent();

            // This line depends on DisplayStyle(true), called in TableContent's constructor,
            // having created ScrollAttributes and its Effect. If either were null, this line would
            // throw during construction.
            content.DisplayStyle.ScrollAttributes.Effect.Speed = 3;
        }

        private string itemSource;

        /// <summary>
        /// ItemSource has no JsonProperty, so Newtonsoft writes it under its C# name instead of a
        /// camel-case key.
        /// </summary>
        public string ItemSource
        {
            get { return itemSource; }
            set { SetProperty(ref itemSource, value); }
        }

        private TableContent content;

        [JsonProperty("content")]
        public TableContent Content
        {
            get { return content; }
            set { SetProperty(ref content, value); }
        }
    }



   


    [Serializable]
    public class TableContent : ViewModelBase
    {
        public TableContent()
        {
            // Only DisplayStyle is created here. The lists and Border stay null until they are
            // assigned or read from JSON.
            this.DisplayStyle = new DisplayStyle(true);
        }

        [JsonProperty("displayStyle")]
        public DisplayStyle DisplayStyle { get; set; }

        [JsonProperty("rows")]
        public List<TableRow> Rows { get; set; }

        [JsonProperty("columns")]
        public List<TableColumn> Columns { get; set; }

        [JsonProperty("multiCells")]
        public List<MultiCell> MultiCells { get; set; }

        [JsonProperty("border")]
        public CellBorder Border { get; set; }

        [JsonProperty("textAttributes")]
        public List<TextAttribute> TextAttributes { get; set; }

        [JsonProperty("cells")]
        public List<Cell> Cells { get; set; }
    }

    [Serializable]
    public class TableRow
    {
        /// <summary>
        /// This is the only constructor, so Newtonsoft builds rows through it, matching the JSON
        /// keys index and height to the parameter names. TableColumn below works the same way with
        /// width.
        /// </summary>
        public TableRow(int index, int height)
        {
            this.Index = index;
            this.Height = height;
        }

        [JsonProperty("index")]
        public int Index { get; set; }

        [JsonProperty("height")]
        public int Height { get; set; }
    }

    [Serializable]
    public class TableColumn
    {
        public TableColumn(int index, int width)
        {
            this.Index = index;
            this.Width = width;
        }

        [JsonProperty("index")]
        public int Index { get; set; }

        [JsonProperty("width")]
        public int Width { get; set; }
    }

    [Serializable]
    public class MultiCell
    {
        [JsonProperty("rowIndex")]
        public int RowIndex { get; set; }

        [JsonProperty("rowSpan")]
        public int RowSpan { get; set; }

        [JsonProperty("columnIndex")]
        public int ColumnIndex { get; set; }

        [JsonProperty("columnSpan")]
        public int ColumnSpan { get; set; }
    }

    [Serializable]
    public class Cell
    {
        /// <summary>
        /// Because Cell has a public parameterless constructor, Newtonsoft uses it and then sets
        /// the properties one by one.
        /// </summary>
        public Cell()
        {

        }


        public Cell(int ri, int ci)
        {
            this.RowIndex = ri;
            this.ColIndex = ci;
        }

        public Cell(int ri, int ci, string content)
        {
            this.RowIndex = ri;
            this.ColIndex = ci;
            this.Content = content;
        }

        [JsonProperty("rowIndex")]
        public int RowIndex { get; set; }

        [JsonProperty("colIndex")]
        public int ColIndex { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("textAttributeIndex")]
        public int TextAttributeIndex { get; set; }

        /// <summary>
        /// This property has no JsonProperty, so it is written under the key ScrollAttributes,
        /// unlike the camel-case keys beside it.
        /// </summary>
        public ScrollAttribute ScrollAttributes { get; set; }
    }

    [Serializable]
    public class CellBorder
    {
        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("style")]
        public string Style { get; set; }

        public CellBorder(string color, string style)
        {
            this.Color = color;
            this.Style = style;
        }

        public CellBorder()
        {

        }
    }

    [Serializable]
    public class CellFont
    {
        public CellFont()
        {

        }

        [JsonProperty("family")]
        public List<string> Family { get; set; }

        [JsonProperty("isBold")]
        public bool IsBold { get; set; }

        [JsonProperty("isUnderLine")]
        public bool IsUnderLine { get; set; }

        [JsonProperty("isItalic")]
        public bool IsItalic { get; set; }

        [JsonProperty("size")]
        public float Size { get; set; }

    }

    [Serializable]
    public class TextAttribute
    {
        public TextAttribute()
        {

        }

        [JsonProperty("horizontalAlignment")]
        public string HorizontalAlignment { get; set; }

        [JsonProperty("vertialAlignment")]
        public string VertialAlignment { get; set; }

        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }

        [JsonProperty("textColor")]
        public string TextColor { get; set; }

        [JsonProperty("font")]
        public CellFont Font { get; set; }
    }

    public class TextAttributeComparer : IEqualityComparer<TextAttribute>
    {
        /// <summary>
        /// A shared instance, so callers can pass this comparer without allocating a new one.
        /// </summary>
        public static TextAttributeComparer Default = new TextAttributeComparer();


        /// <summary>
        /// Requires x, y, their Font and Font.Family to be non-null. Family must match element by
        /// element in the same order. Sizes within 0.0001 count as equal, so 12 and 12.00005 match
        /// while 12 and 12.001 do not.
        /// </summary>
        public bool Equals(TextAttribute x, TextAttribute y)
        {
            var epsilon = 0.0001f;

            return
                x.BackgroundColor == y.BackgroundColor &&
                x.HorizontalAlignment == y.HorizontalAlignment &&
                x.TextColor == y.TextColor &&
                x.VertialAlignment == y.VertialAlignment &&
                x.Font.Family.SequenceEqual(y.Font.Family) &&
                x.Font.IsBold == y.Font.IsBold &&
                x.Font.IsItalic == y.Font.IsItalic &&
                x.Font.IsUnderLine == y.Font.IsUnderLine &&
                Math.Abs(x.Font.Size - y.Font.Size) < epsilon;
        }

        public int GetHashCode(TextAttribute obj)
        {
            // Hashes only the four string fields, and Equals also requires those to be equal, so
            // equal attributes always share a hash. Attributes that differ only in font collide
            // here and are told apart by Equals.
            return HashCode.Combine(obj.BackgroundColor, obj.HorizontalAlignment, obj.TextColor, obj.VertialAlignment);
        }
    }

    [Serializable]
    public class ScrollAttribute
    {
        public ScrollAttribute()
        {

        }

        [JsonProperty("effect")]
        public Effect Effect { get; set; }
    }

    [Serializable]
    public class Effect
    {
        public Effect()
        {

        }

        [JsonProperty("animation")]
        public string Animation { get; set; }

        [JsonProperty("speed")]
        public int Speed { get; set; }

        [JsonProperty("speedByPixelEnable")]
        public bool SpeedByPixelEnable { get; set; }

        [JsonProperty("isHeadTail")]
        public bool IsHeadTail { get; set; }

        [JsonProperty("headTailSpacing")]
        public int HeadTailSpacing { get; set; }
    }
}
