/*
 * Bindable entry for a file or folder listing. Each setter stores its value and raises a change
 * notification for its property, without comparing against the old value. IsSelected also calls
 * the SelectedChanged callback, so an owner can track which entry was picked.
 */
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.UI.MonitorControl.Models.ScanBoardModels
{
    public class CloundScanBoardFile : ViewModelBase
    {
        private string _fileName;
        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                RaisePropertyChanged(nameof(FileName));
            }
        }
        private string _fileSize;
        public string FileSize
        {
            get => _fileSize;
            set
            {
                _fileSize = value;
                RaisePropertyChanged(nameof(FileSize));
            }
        }
        private string _modifiyTime;
        public string ModifiyTime
        {
            get => _modifiyTime;
            set
            {
                _modifiyTime = value;
                RaisePropertyChanged(nameof(ModifiyTime));
            }
        }
        private string _filePath;
        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                RaisePropertyChanged(nameof(FilePath));
            }
        }
        private bool _isFile;
        public bool IsFile
        {
            get => _isFile;
            set
            {
                _isFile = value;
                RaisePropertyChanged(nameof(IsFile));
            }
        }

        private string _nameTip;
        public string NameTip
        {
            get => _nameTip;
            set
            {
                _nameTip = value;
                RaisePropertyChanged(nameof(NameTip));
            }
        }
        private int _level;
        public int Level
        {
            get => _level;
            set
            {
                _level = value;
                RaisePropertyChanged(nameof(Level));
            }
        }


        private bool _isSelected ;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
                // The callback runs only when the value is set to true, after the notification.
                // Clearing the selection does not call it, and setting true again calls it again.
                if (value)
                {
                    SelectedChanged?.Invoke(this);
                }
            }
        }
        /// <summary>
        /// Assigned by the owner; if it is left null, selection still updates but no callback runs.
        /// </summary>
        public Action<CloundScanBoardFile> SelectedChanged { get; set; }

        private string _location;
        public string Location
        {
            get => _location;
            set
            {
                _location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }
        private bool _isLeafNode;
        public bool IsLeafNode
        {
            get => _isLeafNode;
            set
            {
                _isLeafNode = value;
                RaisePropertyChanged(nameof(IsLeafNode));
            }
        }
    }
}
