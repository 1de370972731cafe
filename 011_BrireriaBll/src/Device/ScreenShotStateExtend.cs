/*
 * Maps each screen display state to the image and text resources shown for it, and answers whether
 * that state is displayed. Each method is a plain switch on the enum with no shared state.
 * Offline, LogOut and VersionLow share one image but have separate texts. None and OutsideSource
 * have an image but no text. Any state not matched gets null from both converters and false from
 * both predicates.
 */
namespace Brireria.Bll.Device
{
    /// <summary>
    /// 屏显状态扩展方法
    /// </summary>
    public static class ScreenShotStateExtend
    {
        /// <summary>
        /// 扩展方法：将枚举值转换为对应的Image
        /// </summary>
        /// <param name="screenShotState"></param>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource ConvertToImage(this ScreenShotState screenShotState)
        {
            // The resource keys must exist in the loaded resource dictionaries; None yields an
            // image here even though ConvertToText gives it no text.
            return screenShotState switch
            {
                ScreenShotState.None => Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("ScreenShot_NoneDrawingImage"),
                ScreenShotState.Offline => Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("ScreenShot_LogOutDrawingImage"),
                ScreenShotState.LogOut => Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("ScreenShot_LogOutDrawingImage"),
                ScreenShotState.VersionLow => Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("ScreenShot_LogOutDrawingImage"),
                ScreenShotState.OutsideSource => Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("ScreenShot_OutsideSourceDrawingImage"),
                ScreenShotState.NoProgramPlay => Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("ScreenShot_NoProgramPlayDrawingImage"),
                _ => null,
            };
        }


        /// <summary>
        /// The fixed text of a state (Offline, LogOut, VersionLow, NoProgramPlay); null for any
        /// other state, whose text does not come from resources.
        /// </summary>
        public static string ConvertToText(this ScreenShotState screenShotState)
        {
            // Lookups happen on every call, so the text follows whatever dictionary is loaded at
            // that moment, such as a switched language.
            return screenShotState switch
            {
                ScreenShotState.Offline => Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenShotText_Offline"),
                ScreenShotState.LogOut => Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenShotText_LogOut"),
                ScreenShotState.VersionLow => Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenShotText_VersionLow"),
                ScreenShotState.NoProgramPlay => Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenShotText_NoProgramPlay"),
                _ => null,
            };
        }

        /// <summary>
        /// 是否显示屏显
        /// </summary>
        /// <param name="screenShotState"></param>
        /// <returns></returns>
        public static bool IsDisplayScreenShot(this ScreenShotState screenShotState)
        {
            // Only OutsideSource and NoProgramPlay return true; Offline, LogOut, VersionLow and
            // None all fall to false.
            switch (screenShotState)
            {
                case ScreenShotState.OutsideSource:
                case ScreenShotState.NoProgramPlay:
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// 是否屏显
        /// </summary>
        /// <param name="screenShotState"></param>
        /// <returns></returns>
        public static bool IsScreenShot(this ScreenShotState screenShotState)
        {
            // Accepts the same two states as IsDisplayScreenShot, so the two predicates currently
            // agree for every value.
            switch (screenShotState)
            {
                case ScreenShotState.OutsideSource:
                case ScreenShotState.NoProgramPlay:
                    return true;
                default:
                    return false;
            }
        }

    }
}
