/*
 * Holds the filters and paging for a program count request, and ToDictionary flattens them into
 * string query parameters whose keys are the property names run through FirstCharToLower.
 */
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.Device.Program.Model;

[Serializable]
public class DeviceProgramCountRequest
{
    public string? Source { get; set; }
    public string? SourceList { get; set; }
    public string? CompleteKeyword { get; set; }
    public string? KeyWord { get; set; }
    /// <summary>
    /// The defaults ask for page 1 with a page size of int.MaxValue (2147483647), so a default
    /// request fits everything on one page.
    /// </summary>
    public int? Page { get; set; } = 1;
    public int? PageSize { get; set; } = int.MaxValue;
    
    public static Dictionary<string, string> ToDictionary(DeviceProgramCountRequest request)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        // Null fields are skipped rather than sent empty, so with all defaults the dictionary
        // holds only the PageSize and Page entries.
        if (request.Source != null)
        {
            dic.Add("Source".FirstCharToLower(), request.Source);
        }
        if (request.SourceList != null)
        {
            dic.Add("SourceList".FirstCharToLower(), request.SourceList);
        }
        if (request.CompleteKeyword != null)
        {
            dic.Add("CompleteKeyword".FirstCharToLower(), request.CompleteKeyword);
        }
        if (request.KeyWord != null)
        {
            dic.Add("KeyWord".FirstCharToLower(), request.KeyWord);
        }
        if (request.PageSize != null)
        {
            // The null check above already guarantees a value, so the ! only silences the nullable
            // warning on ToString.
            dic.Add("PageSize".FirstCharToLower(), request.PageSize.ToString()!);
        }
        if (request.Page != null)
        {
            dic.Add("Page".FirstCharToLower(), request.Page.ToString()!);
        }

        return dic;
    }
}
