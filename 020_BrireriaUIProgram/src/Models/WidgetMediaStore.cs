/*
 * Library entry for a media file used as a drag item, normally built from a path by CreateByFile.
 * CreateByFile fills in the file facts first and then derives GuidStr from the path, the last
 * write time and the size. A change in path, size or the millisecond part of the write time
 * therefore yields a different id. Duration is stored in milliseconds and mirrored into a display
 * string. IconSource picks the thumbnail for pictures, videos and HTML, and a bundled icon for
 * Office documents. MediaAddToScreenCommand publishes the entry through MessageCenter as
 * AddMediaToScreenMessage.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Base.MessageCenter;
using Microsoft.Practices.Composite.Presentation.Commands;
using Newtonsoft.Json;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Program.DataAccess;

namespace Brireria.UI.Program.Models
{
    public class WidgetMediaStore : DragItemData
    {
        #region Field

        private string _guidStr;
        private long _durationTimeNum;
        private string _durationTimeStr;
        private bool _isProcessed;
        private bool _isVisDurationTime;
        private bool _isLoadcompleted;
        private bool _isChecked; // 新增选中状态字段

        #endregion

        #region constructor

        /// <summary>
        /// Builds an entry with no media type and an empty name.
        /// </summary>
        public WidgetMediaStore() : this(MediaTypeEnum.None, "")
        {
        }

        /// <summary>
        /// literally means "Media",but now it means media or media group....
        /// </summary>
        /// <param name="mediaType"></param>
        /// <param name="name"></param>
        public WidgetMediaStore(MediaTypeEnum mediaType, string name)
            : base(mediaType, name)
        {
            // Gives every entry a time; CreateByFile overwrites it with the file's last write
            // time.
            LastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// 根据视频文件路径创建ProgramResource
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static WidgetMediaStore CreateByFile(string filePath, bool needLoading = true)
        {
            // The file type is read once and used both for the media type mapping and for
            // FileExtendType, which IconSource and IsVisDurationTime depend on.
            MediaStoreType ext = FileHelper.GetFileType(filePath);
            MediaTypeEnum mediaType = ConvertMediaModel.ConvertMediaType(ext);
            var fileName = Path.GetFileName(filePath);

            // When needLoading is true, the entry is marked as still being processed and not yet
            // loaded; when false, it is marked as loaded at once. Only videos show a duration.
            WidgetMediaStore data = new WidgetMediaStore(mediaType, fileName)
            {
                FilePath = filePath,
                FileName = fileName,
                FileSize = FileManager.GetFileSizeByFilePath(filePath),
                LastUpdateTime = FileHelper.GetFileLastUpdateTime(filePath),
                ImportTime = DateTime.Now,
                FileExtendType = ext,
                IsProcessed = needLoading,
                IsLoadcompleted = !needLoading,
                IsExist = File.Exists(filePath),
                IsVisDurationTime = ext == MediaStoreType.VIDEO
            };
            // Must run after the initializer, because CreateGuid reads FilePath, LastUpdateTime
            // and FileSize; CreateGuid already stores the value, so this assignment writes the
            // same string again.
            data.GuidStr = data.CreateGuid();
            return data;
        }

        #endregion

        #region data property

        /// <summary>
        /// 生成Guid
        /// </summary>
        /// <returns></returns>
        public string CreateGuid()
        {
            // Only the millisecond part (0 to 999) of the time is used; for example, path
            // C:\a.mp4, 250 ms and 1024 bytes give "C:\a.mp4-250-1024" before it is passed to
            // GetMD5WithString.
            var guidStr = $"{FilePath}-{LastUpdateTime.Millisecond}-{FileSize}";
            GuidStr = FileManager.GetMD5WithString(guidStr);
            return GuidStr;
        }
        
        public string FilePath { get; set; } = "";

        public string FileName { get; set; } = "";

        public string GuidStr
        {
            get => _guidStr;
            set
            {
                // Raises a notice only on a real change, unlike IsProcessed and the other flag
                // setters below.
                if (_guidStr != value)
                {
                    _guidStr = value;
                    RaisePropertyChanged(nameof(GuidStr));
                }
            }
        }

        private string _resolution = "";

        private string _thumbnailPath = "";
        private bool _isExist = true;
        public string Md5 { get; set; } = "";

        public string ExtraJson { get; set; } = "";

        public DateTime LastUpdateTime { get; set; }

        public long DurationTimeNum
        {
            get => _durationTimeNum;
            set
            {
                if (_durationTimeNum != value)
                {
                    _durationTimeNum = value;
                    // DurationTime is read after the field is updated, so the string matches the
                    // new value; for example, 3723000 ms gives 01:02:03. The hh part holds hours
                    // within a day, so 25 hours shows as 01:00:00. Setting 0 on a new entry
                    // changes nothing, so DurationTimeStr stays null.
                    DurationTimeStr = DurationTime.ToString(@"hh\:mm\:ss");
                    RaisePropertyChanged(nameof(DurationTimeNum));
                }
            }
        }

        public DateTime ImportTime { get; set; }

        /// <summary>
        /// Derived from DurationTimeNum and left out of JSON, so only the millisecond count is
        /// saved.
        /// </summary>
        [JsonIgnore]
        public TimeSpan DurationTime
        {
            get { return TimeSpan.FromMilliseconds(DurationTimeNum); }
        }

        /// <summary>
        /// Not saved to JSON; it is rebuilt whenever DurationTimeNum changes.
        /// </summary>
        [JsonIgnore]
        public string DurationTimeStr
        {
            get => _durationTimeStr;
            set => SetProperty(ref _durationTimeStr, value);
        }

        public string Resolution
        {
            get => _resolution;
            set => SetProperty(ref _resolution, value);
        }

        public string ThumbnailPath
        {
            get => _thumbnailPath;
            set => SetProperty(ref _thumbnailPath, value);
        }

        public MediaStoreType FileExtendType { get; set; }

        public bool IsProcessed
        {
            get => _isProcessed;
            set
            {
                // Raises a notice on every assignment, even when the value is unchanged.
                _isProcessed = value;
                RaisePropertyChanged(nameof(IsProcessed));
            }
        }

        public bool IsVisDurationTime
        {
            get => _isVisDurationTime;
            set
            {
                _isVisDurationTime = value;
                RaisePropertyChanged(nameof(IsVisDurationTime));
            }
        }

        public bool IsExist
        {
            get => _isExist;
            set
            {
                _isExist = value;
                RaisePropertyChanged(nameof(IsExist));
            }
        }

        public bool IsLoadcompleted
        {
            get => _isLoadcompleted;
            set
            {
                _isLoadcompleted = value;
                RaisePropertyChanged(nameof(IsLoadcompleted));
            }
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
        }
        
        public ICommand MediaAddToScreenCommand
        {
            get
            {
                // A new command is built on every read.
                return new DelegateCommand<object>(this.OnMediaAddToScreen, (arg) => true);
            }
        }
        
        private void OnMediaAddToScreen(object obj)
        {
            // The entry is both sender and payload, so subscribers receive this exact instance.
            MessageCenter.Instance.Publish(this, new MessageEventArgs("AddMediaToScreenMessage", this));
        }

        public long FileSize
        {
            get;
            set;
        }

        public override string IconSource
        {
            get
            {
                // Pictures, videos and HTML use ThumbnailPath, which is empty until a thumbnail
                // path is set.
                if (FileExtendType == MediaStoreType.PICTURE || FileExtendType == MediaStoreType.VIDEO ||
                    FileExtendType == MediaStoreType.Html)
                {
                    return ThumbnailPath;
                }

                if (FileExtendType == MediaStoreType.WORD)
                {
                    // Office documents map to fixed pack URIs of icons in the UI.Resource
                    // assembly.
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_icon_word.png";
                }

                if (FileExtendType == MediaStoreType.EXCEL || FileExtendType == MediaStoreType.EXCEL)
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_icon_excel.png";
                }

                if (FileExtendType == MediaStoreType.PPT)
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_icon_ppt.png";
                }

                // Any other type falls back to the base class icon.
                return base.IconSource;
            }
        }

        #endregion
    }
}
