/*
 * Turns a program group value into its localized resolution-group label for WPF bindings: Current
 * gets the current-resolution text and every other group gets the other-resolution text.
 * ConvertBack is unsupported, so the binding must be one-way.
 */
using System.Globalization;
using System.Windows.Data;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Models.Enums;

namespace Brireria.UI.Program.Converters
{
    public class Group2GroupNameConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ProgramGroupEnum)
            {
                ProgramGroupEnum group = (ProgramGroupEnum)value;
                if ( group == ProgramGroupEnum.Current )
                {
                    return ResourceDictionaryManager.GetResource("Program_Current_Ratio", "当前分辨率");
                }
                else
                {
                    return ResourceDictionaryManager.GetResource("Program_Other_Ratio", "其它分辨率");
                }
            }
            else
            {
                // Null or any non-enum value falls back to the current-resolution label rather
                // than to empty text.
                return ResourceDictionaryManager.GetResource("Program_Current_Ratio", "当前分辨率");
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
