namespace Brireria.Base.Utils.Helper.Office.Word
{
    public class WordConversionParameters : IOfficeConversionParameters
    {
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="isAutomaticTypesetting">是否自动排版</param>
        /// <param name="isHasMargin">是否有边距</param>
        public WordConversionParameters(int width, int height, bool isAutomaticTypesetting = false, bool isHasMargin = false)
        {
            // Values are stored as given, without range checks. Both flags default to false, so a
            // two-argument call leaves automatic typesetting and margins off.
            Width = width;
            Height = height;
            IsAutomaticTypesetting = isAutomaticTypesetting;
            IsHasMargin = isHasMargin;
        }
		public int Width { get; set; }
		public int Height { get; set; }
        /// <summary>
        /// 是否自动排版
        /// 默认为 false， word最佳分辨率
        /// true 会是 html 端名片展示不佳！！
        /// </summary>
		public bool IsAutomaticTypesetting { get; set; }
		public bool IsHasMargin { get; set; }

	}
}
