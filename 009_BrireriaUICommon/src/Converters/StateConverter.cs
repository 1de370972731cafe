/*
 * Converts integer status codes into tooltips, arrow or caution images, short texts and icons,
 * each looked up by resource key through ResourceDictionaryManager. The state image and text
 * converters share one code scheme: negative codes and 100 mean too low, positive codes and 101
 * mean too high, and 999 means error. Unknown integer codes give null in every converter except
 * the GPS tooltip, which has its own default key.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Brireria.UI.Common.Converters
{
    /// <summary>
    /// Maps a GPS code to a tooltip, with key numbers running opposite to the code: 0 or 1 select
    /// Monitor_GpsSingal2, 2 selects Monitor_GpsSingal1, and 3 selects Monitor_GpsSingal0.
    /// </summary>
    public class GpsStrengthToTooltipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string toolTip = string.Empty;

            // Only boxed int values are handled; a long, a string or null gives null and no
            // tooltip.
            if (value is int)
            {
                int statusCode = (int)value;
                switch (statusCode)
                {
                    case 0 or 1:
                        {
                            toolTip = ResourceDictionaryManager.GetResource("Monitor_GpsSingal2", null);
                            break;
                        }
                    case 2:
                        {
                            toolTip = ResourceDictionaryManager.GetResource("Monitor_GpsSingal1", null);
                            break;
                        }
                    case 3:
                        {
                            toolTip = ResourceDictionaryManager.GetResource("Monitor_GpsSingal0", null);
                            break;
                        }
                    // Every other integer, including negatives and values above 3, falls to the
                    // Monitor_GpsSingal3 key.
                    default:
                        {
                            toolTip = ResourceDictionaryManager.GetResource("Monitor_GpsSingal3", null);
                            break;
                        }
                }
                return toolTip;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only one-way bindings are supported here and in the other converters of this file;
        /// converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Chooses an arrow image whose direction follows the sign of the code and whose severity
    /// follows its size. Codes -1 and 1 give warning arrows, -2 and 2 give error arrows, 100 and
    /// 101 reuse the down and up error arrows, and 999 gives a red caution image.
    /// </summary>
    public class StateEnumToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Non-null values are unboxed straight to int, so the binding must supply an int here,
            // unlike the type-checked converters in this file.
            int statusCode = (int)value;

            switch (statusCode)
            {
                case -2:
                    {
                        return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_downArrowError", null);
                    }
                case -1:
                    {
                        return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_downArrowWarn", null);
                    }
                // Code 0, like any unlisted code, returns null and leaves the image empty.
                case 0:
                    {
                        return null;
                    }
                case 1:
                    {
                        return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_upArrowWarn", null);
                    }
                case 2:
                    {
                        return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_upArrowError", null);
                    }
                case 100:
                    {
                        return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_downArrowError", null);
                    }
                case 101:
                    {
                        return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_upArrowError", null);
                    }
                case 999:
                    {
                        return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Caution_Red", null);
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Gives the text that pairs with the arrow images. It uses the same codes grouped only by
    /// direction, so warning and error codes in one direction share one resource string.
    /// </summary>
    public class StateEnumToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            int statusCode = (int)value;

            switch (statusCode)
            {
                // These are the downward codes of the image converter, and all read as
                // Monitor_TooLow.
                case -2 or -1 or 100:
                    {
                        return ResourceDictionaryManager.GetResourceObj<string>("Monitor_TooLow", null);
                    }
                case 1 or 2 or 101:
                    {
                        return ResourceDictionaryManager.GetResourceObj<string>("Monitor_TooHigh", null);
                    }
                // 999 gets its own error text; 0 and other codes fall through to null.
                case 999:
                    {
                        return ResourceDictionaryManager.GetResourceObj<string>("Monitor_Error", null);
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps integer codes 0 to 17 to icons, with several codes sharing one icon. Codes 1, 2, 12 and
    /// 13 use the table icon; 3, 4, 5 and 14 use stream media; 6, 7, 8 and 15 use web; 9 and 10 use
    /// weather; and 16 and 17 use RSS. Codes 0 and 11 have icons of their own.
    /// </summary>
    public class AbnormalStateEnumToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                int abnormalmaterial = (int)value;

                switch (abnormalmaterial)
                {
                    case 0:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_HDMI", null);
                        }
                    case 1:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Table", null);
                        }
                    case 2:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Table", null);
                        }
                    case 3:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_StreamMedia", null);
                        }
                    case 4:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_StreamMedia", null);
                        }
                    case 5:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_StreamMedia", null);
                        }
                    case 6:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Web", null);
                        }
                    case 7:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Web", null);
                        }
                    case 8:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Web", null);
                        }
                    case 9:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Weather", null);
                        }
                    case 10:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Weather", null);
                        }
                    case 11:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Envir", null);
                        }
                    case 12:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Table", null);
                        }
                    case 13:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Table", null);
                        }
                    case 14:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_StreamMedia", null);
                        }
                    case 15:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_Web", null);
                        }
                    case 16:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_RSS", null);
                        }
                    case 17:
                        {
                            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Monitor_Widget_RSS", null);
                        }
                    // Codes outside 0 to 17 give null, as do non-int values in the outer branch.
                    default:
                        {
                            return null;
                        }
                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
