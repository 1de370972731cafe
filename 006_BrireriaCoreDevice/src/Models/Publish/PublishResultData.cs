/*
 * Defines the records a publish reports. PublishResultData extends the file info base with Sn, a
 * sync flag and an identifier, and ErrorInfo layers an error type, description and code on top of
 * it. SolutionItemInfo describes one solution file, and EndTransferSuccessInfo holds an
 * end-of-transfer error type and text.
 */
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Publish;

namespace Brireria.Core.Device.Models.Publish;
public class PublishResultData : brireria.Core.Device.Model.Publish.FileInfo
{
    public string? Sn { get; set; }

    public bool IsInSync { get; set; }

    public string? Identifier { get; set; }

    public PublishResultData()
    {
    }

    /// <summary>
    /// Path and MD5 are inherited from the file info base type and are filled here together with
    /// Sn.
    /// </summary>
    public PublishResultData(string sn, string path, string md5)
    {
        Path = path;
        MD5 = md5;
        Sn = sn;
    }
}

public class ErrorInfo : PublishResultData
{
    public ErrorType ErrorType { get; set; }
    public string? Description { get; set; }
    public int ErrorCode { get; set; }

    //此属性代表已经传输pc中的文件传输结束并且节目部分正常json文件传输 ==>  会上报错误信息，如果传输失败代表已经播放失败
    public bool IsTransferEnd { get; set; }

    public ErrorInfo(ErrorType errorType, string description, int errorCode, string sn)
    {
        Sn = sn;
        ErrorType = errorType;
        Description = description;
        ErrorCode = errorCode;
    }
 
    /// <summary>
    /// Unlike the first constructor, sn and description default to empty strings, so only the type
    /// and code must be given.
    /// </summary>
    public ErrorInfo(ErrorType errorType, int errorCode, string sn = "", string description = "")
    {
        Sn = sn;
        ErrorType = errorType;
        Description = description;
        ErrorCode = errorCode;
    }


    /// <summary>
    /// Builds a file-level error through the PublishResultData constructor, which leaves
    /// Description null and ErrorCode at 0.
    /// </summary>
    public ErrorInfo(ErrorType errorType, string sn, string path, string md5) : base(sn, path, md5)
    {
        ErrorType = errorType;
    }
}

public class SolutionItemInfo
{
    /// <summary>
    /// These readonly fields are fixed by the constructor and cannot change afterwards.
    /// </summary>
    public readonly JsonFileType Type;
    public readonly string Path;
    public readonly string MD5;
    public SolutionItemInfo(string path, string md5, JsonFileType type)
    {
        Path = path;
        MD5 = md5;
        Type = type;
    }
}

public class EndTransferSuccessInfo
{
    public int errorType { get; set; }

    public string errorStr { get; set; }
}
