/*
 * Wraps IsMatch on an existing Regex so any exception, such as a null input or a timeout, is
 * logged and read as no match.
 */
using System.Text.RegularExpressions;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper;

public static class RegexExtension
{
    public static bool IsTryMatch(this Regex regex, string str)
    {
        try
        {
            return regex.IsMatch(str);
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("RegexExtension IsTryMatch", ex);
            return false;
        }
    }
}
