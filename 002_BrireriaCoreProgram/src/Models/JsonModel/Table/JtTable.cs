/*
 * Describes a table widget for JSON storage. JtTable carries the table's position and size and
 * owns one JtTableInfo. JtTableInfo holds sequence headers, padding, animation, colours, per-axis
 * sizes and alignment, the cell text grid and an optional JtDataBaseInfo data source. JsonProperty
 * binds every property to a fixed JSON key, so C# names can be changed, but each key string must
 * stay exactly as written, odd spelling and capitals included, or saved files stop loading.
 * Newtonsoft assigns only the keys present in the input, so the initializer defaults apply
 * whenever a key is missing.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models.JsonModel.Table
{
    /// <summary>
    /// 即通表格
    /// </summary>
    [Serializable]
    public class JtTable : ViewModelBase
    {
        /// <summary>
        /// The public parameterless constructor lets Newtonsoft create the object before it fills
        /// in the properties.
        /// </summary>
        public JtTable()
        {
        }

        [JsonProperty("x")]
        public int X { get; set; }

        [JsonProperty("y")]
        public int Y { get; set; }

        [JsonProperty("width")]
        public int Width { get; set; }

        [JsonProperty("height")]
        public int Height { get; set; }

        [JsonProperty("formInfo")]
        public JtTableInfo JtTableInfo { get; set; } = new JtTableInfo();

    }


    [Serializable]
    public class JtTableInfo : ViewModelBase
    {
        #region 序号

        [JsonProperty("isShowYSequence")]
        public bool IsShowYSequence { get; set; }


        /// <summary>
        /// The sequence and colour arrays have no initializer and stay null unless the JSON
        /// supplies them, so readers must check for null before indexing.
        /// </summary>
        [JsonProperty("ySequenceDateArray")]
        public string[] YSequenceDateArray { get; set; }


        [JsonProperty("ySequenceFontStyle")]
        public int YSequenceFontStyle { get; set; }


        [JsonProperty("isShowXSequence")]
        public bool IsShowXSequence { get; set; }


        [JsonProperty("xSequenceDateArray")]
        public string[] XSequenceDateArray { get; set; }


        [JsonProperty("xSequenceFontStyle")]
        public int XSequenceFontStyle { get; set; }

        #endregion

        #region 边距

        [JsonProperty("horizontalPadding")]
        public int HorizontalPadding { get; set; }


        [JsonProperty("verticalPadding")]
        public int VerticalPadding { get; set; }

        #endregion

        #region 动画

        [JsonProperty("animationType")]
        public int AnimationType { get; set; }


        [JsonProperty("animationValue")]
        public float AnimationValue { get; set; }

        [JsonProperty("animationWaitValue")]
        public int AnimationWaitValue { get; set; }

        #endregion

        #region 背景颜色

        /// <summary>
        /// The background and text colour arrays are separate lists for each axis. Nothing in this
        /// class keeps their lengths equal to each other or to the number of rows or columns.
        /// </summary>
        [JsonProperty("backgroudColorX")]
        public string[] BackgroudColorX { get; set; }


        [JsonProperty("colorY")]
        public string[] ColorY { get; set; }


        [JsonProperty("backgroudColorY")]
        public string[] BackgroudColorY { get; set; }


        [JsonProperty("colorX")]
        public string[] ColorX { get; set; }

        #endregion

        #region 背景宽高

        /// <summary>
        /// 单列高度
        /// </summary>
        [JsonProperty("yTableHightArray")]
        public int[] YTableHightArray { get; set; }


        /// <summary>
        /// 单列宽度
        /// </summary>
        [JsonProperty("xTableWidthArray")]
        public int[] XTableWidthArray { get; set; }

        #endregion

        #region 内容字体

        /// <summary>
        /// 内容字体样式
        /// </summary>
        [JsonProperty("contentFontStyle")]
        public int ContentFontStyle { get; set; }

        /// <summary>
        /// 内容纵向对齐
        /// </summary>
        [JsonProperty("yTableAlignArray")]
        public int[] YTableAlignArray { get; set; }

        /// <summary>
        /// 内容横向对齐
        /// </summary>
        [JsonProperty("xTableAlignArray")]
        public int[] XTableAlignArray { get; set; }


        /// <summary>
        /// A rectangular two-dimensional array, which Newtonsoft writes as nested JSON arrays with
        /// one inner array per first index. Unlike the keys around it, this key starts with
        /// capitals.
        /// </summary>
        [JsonProperty("YXDate2DArray")]
        public string[,] YXDate2DArray { get; set; }


        /// <summary>
        /// Also rectangular. When reading it back, Newtonsoft needs every inner JSON array to have
        /// the same length to rebuild it.
        /// </summary>
        [JsonProperty("userCellRange")]
        public int[,] UserCellRange { get; set; }


        /// <summary>
        /// An int that defaults to 0 when the key is absent.
        /// </summary>
        [JsonProperty("excelSheetIndex")]
        public int ExcelSheetIndex { get; set; }

        #endregion

        #region 表格数据源

        /// <summary>
        /// 数据源类型
        /// </summary>
        [JsonProperty("DBInfo")]
        public JtDataBaseInfo DBInfo { get; set; }

        #endregion


        #region 背景颜色

        /// <summary>
        /// 内容区域背景颜色
        /// </summary>
        [JsonProperty("backgroudColor")]
        public string BackgroudColor { get; set; } = "000000";

        #endregion



        #region 表格序号

        /// <summary>
        /// 纵向序号字体名称
        /// </summary>
        [JsonProperty("ySequenceFontName")]
        public string YSequenceFontName { get; set; } = string.Empty;

        /// <summary>
        /// 纵向序号字体大小
        /// </summary>
        [JsonProperty("ySequenceFontSize")]
        public int YSequenceFontSize { get; set; } = 16;

        /// <summary>
        /// 纵向序号字体颜色
        /// </summary>
        [JsonProperty("ySequenceFontColor")]
        public string YSequenceFontColor { get; set; } = "1";


        /// <summary>
        /// 横向序号字体名称
        /// </summary>
        [JsonProperty("xSequenceFontName")]
        public string XSequenceFontName { get; set; } = string.Empty;

        /// <summary>
        /// 横向序号字体大小
        /// </summary>
        [JsonProperty("xSequenceFontSize")]
        public int XSequenceFontSize { get; set; } = 16;

        /// <summary>
        /// 横向序号字体颜色
        /// </summary>
        [JsonProperty("xSequenceFontColor")]
        public string XSequenceFontColor { get; set; } = "1";


        /// <summary>
        /// These grid defaults, like the sequence font defaults above them, apply only when the
        /// JSON leaves out the key. An explicit value, including null for the strings, overrides
        /// them.
        /// </summary>
        [JsonProperty("sequenceGridWidth")]
        public int SequenceGridWidth { get; set; } = 1;


        [JsonProperty("sequenceGridColor")]
        public string SequenceGridColor { get; set; } = "2";

        #endregion

        #region 内容

        /// <summary>
        /// 内容字体
        /// </summary>
        [JsonProperty("contentFontName")]
        public string ContentFontName { get; set; } = "Microsoft YaHei UI";

        /// <summary>
        /// 内容字体大小
        /// </summary>
        [JsonProperty("contentFontSize")]
        public int ContentFontSize { get; set; } = 16;

        /// <summary>
        /// 内容字体颜色
        /// </summary>
        [JsonProperty("contentFontColor")]
        public string ContentFontColor { get; set; } = "FF0000";


        /// <summary>
        /// 内容边框宽度
        /// </summary>
        [JsonProperty("contentGridWidth")]
        public int ContentGridWidth { get; set; } = 1;

        /// <summary>
        /// 内容边框颜色
        /// </summary>
        [JsonProperty("contentGridColor")]
        public string ContentGridColor { get; set; } = "FF0000";

        #endregion

        #region excel名称

        /// <summary>
        /// Starts as an empty string rather than null, so code can test its length without a null
        /// check unless the JSON sets it to null.
        /// </summary>
        [JsonProperty("excelName")]
        public string ExcelName { get; set; } = string.Empty;

        #endregion
    }


    /// <summary>
    /// 表格数据源
    /// </summary>
    [Serializable]
    public class JtDataBaseInfo : ViewModelBase
    {

        /// <summary>
        /// Connection settings for a table that takes its data from a database. Every string starts
        /// empty except Port, which stays null when its key is absent, and CycleTime defaults to 0.
        /// </summary>
        [JsonProperty("IP")]
        public string IP { get; set; } = string.Empty;

        [JsonProperty("Port")]
        public string Port { get; set; }

        [JsonProperty("DBType")]
        public string DBType { get; set; } = string.Empty;

        [JsonProperty("DBTable")]
        public string DBTable { get; set; } = string.Empty;

        [JsonProperty("User")]
        public string User { get; set; } = string.Empty;

        [JsonProperty("Password")]
        public string Password { get; set; } = string.Empty;

        [JsonProperty("DBSql")]
        public string DBSql { get; set; } = string.Empty;

        [JsonProperty("CycleTime")]
        public int CycleTime { get; set; }
    }
}
