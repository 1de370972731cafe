/*
 * Holds the paging, sorting and filter options for a program list query, and ToDictionary turns
 * them into string query parameters. The defaults are page 1, page size 20, sort type 0 and DESC
 * order.
 */
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.Device.Program.Model;

public class GetDeviceProgramRequest
{
    public int? Page { get; set; } = 1;
    public int? PageSize { get; set; } = 20;
    /// <summary>
    /// Defaults to sources 0 through 7, sent as "0,1,2,3,4,5,6,7". The list is init-only, so it can
    /// be replaced only in an object initializer.
    /// </summary>
    public List<int> SourceList { get; init; } = [0,1,2,3,4,5,6,7];
    public int? SortType { get; set; } = 0;
    public string SortOrder { get; set; } = "DESC";
    public DeviceProgramType ProgramType { get; set; }
    public string? CompleteKeyword { get; set; }


    public static Dictionary<string, string> ToDictionary(GetDeviceProgramRequest request)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        if (request.Page != null)
        {
            dic.Add("Page".FirstCharToLower(), request.Page.ToString()!);
        }
        if (request.PageSize != null)
        {
            dic.Add("PageSize".FirstCharToLower(), request.PageSize.ToString()!);
        }
        if (request.SortType != null)
        {
            dic.Add("SortType".FirstCharToLower(), request.SortType.ToString()!);
        }
        if (request.SortOrder != null)
        {
            dic.Add("SortOrder".FirstCharToLower(), request.SortOrder);
        }
        if (request.SourceList != null)
        {
            // The list becomes a single comma-joined value, and an empty list yields an empty
            // string rather than a skipped key.
            dic.Add("SourceList".FirstCharToLower(), String.Join(",",request.SourceList));
        }

        // Always added because an enum value cannot be null, and ToString sends the member name
        // rather than its number.
        dic.Add("ProgramType".FirstCharToLower(), request.ProgramType.ToString());
        if (request.CompleteKeyword != null)
        {
            dic.Add("CompleteKeyword".FirstCharToLower(), request.CompleteKeyword);
        }
        return dic;
    }
}
