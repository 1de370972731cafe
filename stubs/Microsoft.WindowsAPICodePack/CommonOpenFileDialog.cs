// Stand-in for Microsoft.WindowsAPICodePack.Dialogs: only the members this program calls,
// shown through WPF's Microsoft.Win32.OpenFileDialog and OpenFolderDialog.
using System.Collections.ObjectModel;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    /// <summary>
    /// One filter line: a display name and a list of extensions separated by ';' or ','
    /// (written as "jpg", ".jpg" or "*.jpg").
    /// </summary>
    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string rawDisplayName, string extensionList)
        {
            DisplayName = rawDisplayName ?? string.Empty;
            Extensions = new Collection<string>();
            foreach (var item in (extensionList ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var extension = item.Trim().TrimStart('*', '.');
                if (extension.Length > 0)
                {
                    Extensions.Add(extension);
                }
            }
        }

        public string DisplayName { get; set; }

        public Collection<string> Extensions { get; }

        internal string ToFilterString()
        {
            var patterns = Extensions.Count == 0 ? "*.*" : string.Join(";", Extensions.Select(x => "*." + x));
            return $"{DisplayName}|{patterns}";
        }
    }

    /// <summary>
    /// Open dialog that picks files, or folders when <see cref="IsFolderPicker"/> is set.
    /// </summary>
    public class CommonOpenFileDialog
    {
        private string[] _fileNames = Array.Empty<string>();

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        /// <summary>Kept for callers; the WPF dialogs only return file system paths.</summary>
        public bool AllowNonFileSystemItems { get; set; }

        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();

        /// <summary>The first chosen path, or null when none was chosen.</summary>
        public string FileName => _fileNames.FirstOrDefault();

        public IEnumerable<string> FileNames => _fileNames;

        public CommonFileDialogResult ShowDialog()
        {
            bool? chosen;
            if (IsFolderPicker)
            {
                var dialog = new OpenFolderDialog
                {
                    Title = Title ?? string.Empty,
                    InitialDirectory = InitialDirectory ?? string.Empty,
                    Multiselect = Multiselect,
                };
                chosen = dialog.ShowDialog();
                _fileNames = chosen == true ? dialog.FolderNames : Array.Empty<string>();
            }
            else
            {
                var dialog = new OpenFileDialog
                {
                    Title = Title ?? string.Empty,
                    InitialDirectory = InitialDirectory ?? string.Empty,
                    Multiselect = Multiselect,
                    Filter = string.Join("|", Filters.Select(x => x.ToFilterString())),
                };
                chosen = dialog.ShowDialog();
                _fileNames = chosen == true ? dialog.FileNames : Array.Empty<string>();
            }
            return chosen == true ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }
    }
}
