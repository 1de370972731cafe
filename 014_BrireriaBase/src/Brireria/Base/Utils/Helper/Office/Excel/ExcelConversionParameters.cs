namespace Brireria.Base.Utils.Helper.Office.Excel
{
    public class ExcelConversionParameters : IOfficeConversionParameters
    {
        /// <param name="width">输出图片宽度</param>
        /// <param name="height">输出图片高度</param>
        /// <param name="isScroll">是否按页滚动输出</param>
        /// <param name="fixedRows">固定（表头）行数，0 表示不固定</param>
        public ExcelConversionParameters(int width, int height, bool isScroll, int fixedRows)
        {
            Width = width;
            Height = height;
            IsScroll = isScroll;
            FixedRows = fixedRows;
        }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsScroll { get; set; }
        public int FixedRows { get; set; }
        /// <summary>
        /// 是否有固定行
        /// </summary>
        public bool IsFixedRows => FixedRows > 0;
    }
}
