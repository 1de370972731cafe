// Stand-in for Shell32 (ShellClass, Folder, FolderItem): a folder view on the file system whose
// info tip (detail column -1) is made from the file's own facts (size, date modified).
using System.Globalization;

namespace Shell32
{
    public class ShellClass
    {
        /// <summary>
        /// The folder at the given path, or null when it does not exist.
        /// </summary>
        public Folder NameSpace(object vDir)
        {
            var path = vDir?.ToString();
            return Directory.Exists(path) ? new Folder(path) : null;
        }
    }

    public class Folder
    {
        private readonly string _path;

        internal Folder(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The item with that name in this folder, or null when there is none.
        /// </summary>
        public FolderItem ParseName(string bName)
        {
            var path = Path.Combine(_path, bName ?? "");
            return File.Exists(path) || Directory.Exists(path) ? new FolderItem(path) : null;
        }

        /// <summary>
        /// Column -1 is the info tip, which lists size and date modified; other columns are empty.
        /// </summary>
        public string GetDetailsOf(object vItem, int iColumn)
        {
            if (vItem is not FolderItem item || iColumn != -1)
            {
                return "";
            }
            var info = new FileInfo(item.Path);
            var size = info.Exists ? info.Length.ToString(CultureInfo.CurrentCulture) + " bytes" : "";
            return $"Size: {size}\r\nDate modified: {info.LastWriteTime.ToString("g", CultureInfo.CurrentCulture)}";
        }
    }

    public class FolderItem
    {
        internal FolderItem(string path)
        {
            Path = path;
        }

        internal string Path { get; }
    }
}
