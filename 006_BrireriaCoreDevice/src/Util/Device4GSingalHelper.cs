/*
 * Maps a 4G signal level to a drawing resource and to a tip text, both looked up by key through
 * ResourceDictionaryManager. Levels run from -1 (error) to 5. The image has one key per level,
 * while the tips group levels into four texts apart from the error text: 1 and 2 share one, and 3
 * and 4 share another. Out-of-range levels give a null image and an empty tip.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.Device.Util
{
    public class Device4GSingalHelper
    {
        /// <summary>
        /// 设置4G信号强度图
        /// </summary>
        /// <param name="signal">信号强度：-1为信号异常图片；0至5分别对应各级信号图片；其他值返回null</param>
        public static ImageSource GetSignal4GResource(int signal)
        {
            ImageSource imageSource = null;
            switch (signal)
            {
                case -1:
                    // Casting null to ImageSource fixes the generic type argument of
                    // GetResourceObj, so the lookup is typed without naming the type explicitly.
                    imageSource = ResourceDictionaryManager.GetResourceObj("FourG_Signal_ErrorDrawingImage", (ImageSource)null);
                    break;
                case 0:
                    imageSource = ResourceDictionaryManager.GetResourceObj("FourG_Signal_0DrawingImage", (ImageSource)null);
                    break;
                case 1:
                    imageSource = ResourceDictionaryManager.GetResourceObj("FourG_Signal_1DrawingImage", (ImageSource)null);
                    break;
                case 2:
                    imageSource = ResourceDictionaryManager.GetResourceObj("FourG_Signal_2DrawingImage", (ImageSource)null);
                    break;
                case 3:
                    imageSource = ResourceDictionaryManager.GetResourceObj("FourG_Signal_3DrawingImage", (ImageSource)null);
                    break;
                case 4:
                    imageSource = ResourceDictionaryManager.GetResourceObj("FourG_Signal_4DrawingImage", (ImageSource)null);
                    break;
                case 5:
                    imageSource = ResourceDictionaryManager.GetResourceObj("FourG_Signal_5DrawingImage", (ImageSource)null);
                    break;
            }
            // Null for any level outside -1 to 5, for example 6 or -2; callers must handle it.
            return imageSource;
        }

        /// <summary>
        /// 设置4G网络提示文字
        /// </summary>
        public static string GetSignal4GTips(int signal)
        {
            // An empty string rather than null is returned when the level matches no case.
            string tips = string.Empty;
            switch (signal)
            {
                case -1:
                    tips = ResourceDictionaryManager.GetResource("Monitor_4GSignlError");
                    break;
                case 0:
                    tips = ResourceDictionaryManager.GetResource("Monitor_4GSignl0");
                    break;
                case 1:
                case 2:
                    // Example: levels 1 and 2 both yield Monitor_4GSignl1, so the tip text changes
                    // less often than the icon.
                    tips = ResourceDictionaryManager.GetResource("Monitor_4GSignl1");
                    break;
                case 3:
                case 4:
                    tips = ResourceDictionaryManager.GetResource("Monitor_4GSignl2");
                    break;
                case 5:
                    tips = ResourceDictionaryManager.GetResource("Monitor_4GSignl3");
                    break;
            }
            return tips;
        }
    }
}
