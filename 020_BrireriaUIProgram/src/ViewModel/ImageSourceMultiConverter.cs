/*
 * Picks the icon for a publish-check error from the error type and an optional resource key,
 * looking images up by name through ResourceDictionaryManager. The binding must supply at least
 * two values: the first is the error type and the second is the key. MediaNotExist is the only
 * type that reads the key. Every other case, and any unknown or non-enum first value, maps to a
 * fixed image. ConvertBack throws, so only one-way bindings can use it.
 */
using System;

namespace Brireria.UI.Program.ViewModel;

using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.Base.Utils.Helper;

public class ImageSourceMultiConverter : IMultiValueConverter
{
    public object? Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // If fewer than two values arrive, the result is null and no image is shown, rather than
        // the fallback icon.
        if (values == null || values.Length < 2)
            return null;

        // The as-cast yields null for anything that is not a boxed PublishErrorType, for example
        // an unset binding value, and such values reach the final fallback.
        var value = values[0] as PublishErrorType?;
        // A non-string second value becomes null here, which behaves like an empty key.
        var nameOfImageSource = values[1] as string;

        if (value.HasValue)
        {
            switch (value.Value)
            {
                case PublishErrorType.MediaNotExist:
                    // Only MediaNotExist errors may pick their own icon through the supplied key; an empty
                    // key falls back to the missing-media image.
                    if (!string.IsNullOrEmpty(nameOfImageSource))
                    {
                        return ResourceDictionaryManager.GetResourceObj<ImageSource>(nameOfImageSource);
                    }

                    return ResourceDictionaryManager.GetResourceObj<ImageSource>(
                        "PublishCheck_MediaNotExistDrawingImage");
                case PublishErrorType.UnSupportHDMI:
                    return
                        ResourceDictionaryManager.GetResourceObj<ImageSource>("PublishCheck_UnSupportHDMIINDrawingImage");
                case PublishErrorType.WidgetExistEmpty:
                    return
                        ResourceDictionaryManager.GetResourceObj<ImageSource>(
                            "PublishCheck_MediaNotExistDrawingImage");
                // PageExist and PageExistEmpty share one icon.
                case PublishErrorType.PageExist:
                case PublishErrorType.PageExistEmpty:
                    return ResourceDictionaryManager.GetResourceObj<ImageSource>("PublishCheck_PageExistEmptyDrawingImage");
                case PublishErrorType.PageLoopExist:
                    return ResourceDictionaryManager.GetResourceObj<ImageSource>("PublishCheck_MediaNotExistDrawingImage");
            }
        }

        // This covers enum members not listed above as well as non-enum first values.
        return ResourceDictionaryManager.GetResourceObj<ImageSource>("PublishCheck_MediaNotExistDrawingImage");
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
