using System;
using System.Globalization;
using System.Windows.Data;
using Brireria.Base.Utils.Helper;
using Brireria.Core.ProgramImport.Model;

namespace Brireria.UI.Program.Converters
{
    public class ImportTaskFailCodeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Matches by enum name, so either the enum value or its name string works. Succeeded shows
        /// empty text (the import sets None on success). Null and any unlisted code show the generic error text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string? code = value?.ToString();

            if (code == ProgramImportFromDeviceFailCode.None.ToString())
            {
                return "";
            }
            else if(code == ProgramImportFromDeviceFailCode.ProtocolError.ToString())
            {
                return ResourceDictionaryManager.GetResource("Program_Import_Fail_Protocol_Error");
            }
            else if(code == ProgramImportFromDeviceFailCode.SaveMediaFail.ToString())
            {
                return ResourceDictionaryManager.GetResource("Program_Import_Fail_Write_File_Error");
            }
            else
            {
                return ResourceDictionaryManager.GetResource("Program_Import_Fail_Other_Error");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the value unchanged.
            return value;
        }
    }
}
