/*
 * Pairs a FileType tag with a publish FileInfo record, both given at construction.
 */
using brireria.Core.Device.Model.Publish.Enum;
namespace brireria.Core.Device.Model.Publish;

public class FileDetailInfo(FileType fileType,FileInfo fileInfo)
{
    public FileType FileType { get;  set; } = fileType;

    public FileInfo FileInfo { get;  set; } = fileInfo;
}
