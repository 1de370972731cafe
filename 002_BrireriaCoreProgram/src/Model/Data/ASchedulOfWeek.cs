/*
 * Holds the view-model data for a week of pages. ASchedulOfWeek owns an observable list of
 * PageItemData, and each PageItemData is a PageItem with an added Visible flag. ADayHeader carries
 * the title and date strings for one day's header, and its setters notify bound views through
 * ViewModelBase's SetProperty.
 */
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Model.Data
{
    /// <summary>
    /// 页面列表数据（取一周的全部页面）
    /// </summary>
    public class ASchedulOfWeek : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ASchedulOfWeek()
        {
            AWeekSchedul = new ObservableCollection<PageItemData>();
        }

        /// <summary>
        /// 一周的数据
        /// </summary>
        private ObservableCollection<PageItemData> _aWeekSchedul;
        public ObservableCollection<PageItemData> AWeekSchedul
        {
            get => _aWeekSchedul;
            set => SetProperty(ref _aWeekSchedul, value);
        }
    }

    /// <summary>
    /// 某天的数据
    /// </summary>
    public class PageItemData : PageItem
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PageItemData()
        {
            // The base PageItem constructor has already created a TimeList, so this puts a second
            // empty collection in its place.
            TimeList = new ObservableCollection<string>();
        }

        private bool _visible;
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }
    }

    /// <summary>
    /// 某天的GridView的Header
    /// </summary>
    public class  ADayHeader : ViewModelBase
    {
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

    }

}
