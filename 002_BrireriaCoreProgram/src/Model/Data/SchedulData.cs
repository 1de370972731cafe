/*
 * Models a schedule calendar as nested observable data. SchedulData holds the days of a week as
 * ADaySchedule items, and each day holds a title, a date string and its PageItem list. Each
 * PageItem holds a page name and its list of time strings. Every constructor creates its empty
 * child collection, so a new object's collection is not null, though the setters still let a
 * caller replace it (or set it to null) with a change notification through SetProperty.
 */
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Model.Data
{
    /// <summary>
    /// 排播头部(xx年xx月)
    /// </summary>
    public class SchedulData : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SchedulData()
        {
            AWeekSchedule = new ObservableCollection<ADaySchedule>();
        }

        private ObservableCollection<ADaySchedule> _aWeekSchedule;

        public ObservableCollection<ADaySchedule> AWeekSchedule
        {
            get => _aWeekSchedule;
            set => SetProperty(ref _aWeekSchedule, value);
        }
    }

    /// <summary>
    /// 头部(xx月xx日 周X)
    /// </summary>
    public class ADaySchedule : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ADaySchedule()
        {
            PageInfoList = new ObservableCollection<PageItem>();
        }

        private string _title;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _date;

        public string Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        /// <summary>
        /// 页面列表
        /// </summary>
        private ObservableCollection<PageItem> _pageInfoList;
        public ObservableCollection<PageItem> PageInfoList
        {
            get => _pageInfoList;
            set => SetProperty(ref _pageInfoList, value);
        }
    }

    /// <summary>
    /// 页面数据
    /// </summary>
    public class PageItem : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PageItem()
        {
            // PageItemData runs this constructor too, so subclasses start with an empty TimeList
            // before their own constructor body runs.
            TimeList = new ObservableCollection<string>();
        }
        private string _pageName;
        /// <summary>
        /// 页面名称
        /// </summary>
        public string PageName
        {
            get => _pageName;
            set => SetProperty(ref _pageName, value);
        }

        private ObservableCollection<string> _timeList;

        /// <summary>
        /// 排播时间列表
        /// </summary>
        public ObservableCollection<String> TimeList
        {
            // Each entry is a plain string; nothing here checks its format or keeps the list
            // ordered.
            get => _timeList;
            set => SetProperty(ref _timeList, value);
        }
    }
}
