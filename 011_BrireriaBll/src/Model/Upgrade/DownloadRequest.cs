namespace Brireria.Bll.Model.Upgrade;

/// <summary>
/// 下载请求
/// </summary>
public class DownloadRequest
{
    /// <summary>
    /// MD5
    /// </summary>
    public string MD5 { get; set; } = string.Empty;

    /// <summary>
    /// Url
    /// </summary>
    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// 本地路径
    /// </summary>
    public string LocalPath { get; set; } = string.Empty;
}
