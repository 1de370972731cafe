/*
 * Holds one entry of a file list for binding: name, path, modification time as given, a file flag
 * and a byte size. Name and IsChecked notify on change through SetProperty from the base class.
 * The path can be set freely, while the flag, size and time are fixed by the constructor. Size is
 * rebuilt as display text from the stored byte count on each read.
 */
namespace Brireria.UI.Toolsmenu.Models.DebugToolsSubItem
{
    public class FileInfoItem : Brireria.Base.Uitls.Models.ViewModelBase
    {
        private bool _isChecked;
        private readonly bool _isFile;
        private string _name;
        public FileInfoItem(string name, string filePath, string modifyTime, bool isFile = false, long size = 0)
        {
            FilePath = filePath;
            _isFile = isFile;
            _name = name;
            _size = size;
            _modifyTime = modifyTime;
        }

        public string FilePath { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty<bool>(ref _isChecked, value); }
        }

       

        public bool IsFile => _isFile;

        public string Name
        {
            get { return _name; }
            set { SetProperty<string>(ref _name, value); }
        }

        private readonly long _size;
        public string Size => GetSizeStr();

        public long SizeValue =>_size;

        /// <summary>
        /// Uses decimal units of 1000 with two decimals: 1,536,000 bytes gives 1.54MB and 999 gives
        /// 999B. Zero or a negative size, which is the constructor default, gives --.
        /// </summary>
        private string GetSizeStr()
        {
            if (_size <= 0)
            {
                return "--";
            }

            if (_size >= 1000000000)
            {
                return $"{_size / 1000000000.0:F2}GB";
            }

            if (_size >= 1000000)
            {
                return $"{_size / 1000000.0:F2}MB";
            }

            if (_size >= 1000)
            {
                return $"{_size / 1000.0:F2}KB";
            }

            return $"{_size}B";
        }

        private readonly string _modifyTime;
        public string ModifyTime => _modifyTime;
    }
}
