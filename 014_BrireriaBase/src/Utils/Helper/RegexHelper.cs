/*
 * Pattern matching and replacement that cap each call at one second and turn any exception,
 * including an invalid pattern or a timeout, into a logged fallback result.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper;

public static class RegexHelper
{
    public static bool IsTryMatch(string str, [StringSyntax(StringSyntaxAttribute.Regex, "options")] string pattern,
        RegexOptions options = RegexOptions.None)
    {
        try
        {
            return Regex.IsMatch(str, pattern, options, TimeSpan.FromSeconds(1));
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("RegexHelper IsTryMatch", ex);
            return false;
        }
    }

    public static string TryReplace(string input, [StringSyntax(StringSyntaxAttribute.Regex, "options")] string pattern,
        string replacement, RegexOptions options = RegexOptions.None)
    {
        try
        {
            return Regex.Replace(input, pattern, replacement, options, TimeSpan.FromSeconds(1));
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("RegexHelper TryReplace", ex);
            // On failure the input comes back unchanged, so a failed replace looks the same as one
            // that matched nothing.
            return input;
        }
    }
}
