/*
 * Groups two enums as nested types: the picture-control modes and a set of colour, gradient and
 * grid test patterns. No member has an explicit value, so each takes its zero-based position and
 * reordering them changes the integer each one maps to.
 */
namespace Brireria.UI.MonitorControl.Models.ScreenConfig
{
    public class DisplayType
    {
        /// <summary>
        /// 画面控制
        /// </summary>
        public enum DisplayControlType { Normal, Freeze, Black, PictureTest };

        /// <summary>
        /// 彩色背景类型
        /// </summary>
        public enum DisplayTetsType
        {
            /// <summary>
            /// Red is 0 and each later member is one higher, so VerGrid is 15 and
            /// LeftBottomToRightTopGrid is 18.
            /// </summary>
            Red,
            Green,
            Blue,
            WathetBlue,
            Yellow,
            Purple,
            White,
            RedLRGradient,
            GreenLRGradient,
            BlueLRGradient,
            WhiteLRGradient,
            RedTBGradient,
            GreenTBGradient,
            BlueTBGradient,
            WhiteTBGradient,
            VerGrid,
            HorGrid,
            LeftTopToRightBottomGrid,
            LeftBottomToRightTopGrid
        };
    }
}
