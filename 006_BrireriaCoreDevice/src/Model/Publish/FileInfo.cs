using System.IO;
namespace brireria.Core.Device.Model.Publish;

public class FileInfo
{
    /// <summary>
    /// 文件名 这个的目的是为了区分服务器上文件的不同名称，因为服务器上不同名称的文件但是可能md5都是一样的
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// 文件路径(包含了文件名和后缀名)
    /// </summary>
    public string? Path { get; set; }

    /// <summary>
    /// 文件的Md5值
    /// </summary>
    public string? MD5 { get; set; }

    /// <summary>
    /// 文件的Md5+后缀
    /// </summary>
    public string Md5Suffixes => MD5 + System.IO.Path.GetExtension(Path);

    /// <summary>
    /// 文件大小
    /// </summary>
    public long FileSize { get; set; }

    public FileInfo(string? path, string? md5, long fileSize, string name="")
    {
        // When name is empty, md5 becomes the name, so two files with the same md5 and no name
        // share a name. Example: ("a/b.mp4", "x1", 10) gives Name "x1".
        Name = string.IsNullOrEmpty(name) ? md5 : name;
        Path = path;
        MD5 = md5;
        FileSize = fileSize;
    }

    public FileInfo()
    {

    }
}
