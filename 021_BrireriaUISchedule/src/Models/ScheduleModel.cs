using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.UI.Schedule.Models
{
    /// <summary>
    /// 排期摘要信息（排期列表中的一行）
    /// </summary>
    public class ScheduleModel : ViewModelBase
    {
        private string _name;
        private double _width;
        private double _height;
        private long _size;
        private long _totalDuration;
        private DateTime _desktopCreateTime;
        private DateTime _desktopUpdateTime;
        private bool _isOther;
        private bool _isSelected;
        private bool _isEdit;
        private Visibility _visibility = Visibility.Visible;

        public ScheduleModel(string uuid, string name, double width, double height,
            DateTime desktopCreateTime, DateTime desktopUpdateTime)
        {
            Uuid = uuid;
            _name = name;
            _width = width;
            _height = height;
            _desktopCreateTime = desktopCreateTime;
            _desktopUpdateTime = desktopUpdateTime;
        }

        /// <summary>
        /// UUID
        /// </summary>
        public string Uuid { get; }

        /// <summary>
        /// 排期名称
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// 排期宽度
        /// </summary>
        public double Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }

        /// <summary>
        /// 排期高度
        /// </summary>
        public double Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }

        /// <summary>
        /// 排期文件大小
        /// </summary>
        public long Size
        {
            get => _size;
            set => SetProperty(ref _size, value);
        }

        /// <summary>
        /// 播放时长
        /// </summary>
        public long TotalDuration
        {
            get => _totalDuration;
            set => SetProperty(ref _totalDuration, value);
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime DesktopCreateTime
        {
            get => _desktopCreateTime;
            set => SetProperty(ref _desktopCreateTime, value);
        }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime DesktopUpdateTime
        {
            get => _desktopUpdateTime;
            set => SetProperty(ref _desktopUpdateTime, value);
        }

        /// <summary>
        /// 分辨率与当前终端不同（"其他"）
        /// </summary>
        public bool IsOther
        {
            get => _isOther;
            set => SetProperty(ref _isOther, value);
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// 是否处于名称编辑状态
        /// </summary>
        public bool IsEdit
        {
            get => _isEdit;
            set => SetProperty(ref _isEdit, value);
        }

        /// <summary>
        /// 搜索过滤后的显示状态
        /// </summary>
        public Visibility Visibility
        {
            get => _visibility;
            set => SetProperty(ref _visibility, value);
        }

        /// <summary>
        /// 右键菜单操作（uuid，操作码，名称）
        /// </summary>
        public Action<string, int, string> RightButtonAction { get; set; }

        /// <summary>
        /// 重命名保存（uuid，新名称）
        /// </summary>
        public Action<string, string> RenameSaveAction { get; set; }
    }
}
