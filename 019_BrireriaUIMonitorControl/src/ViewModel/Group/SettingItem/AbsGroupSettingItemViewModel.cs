/*
 * Base view model for a settings card on the group monitor settings page. It holds the card's
 * title, status text, error and loading flags for binding. A card click and a "more" click both
 * reach ToNextPage, which builds a parameter dictionary, lets the subclass add its entries, and
 * navigates the settings router to the details route. Each subclass names the details view type to
 * show.
 */
using Base.MessageCenter;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.UI.Common.Component;
using Brireria.UI.MonitorControl.View.Group;
using Brireria.UI.MonitorControl.ViewModel.Home;
using System.Collections.Generic;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.Group.SettingItem
{
    public abstract class AbsGroupSettingItemViewModel: AbsSettingViewModel
    {
        #region Property
        #endregion

        #region Datum Member
        private bool _isSingleZoneButton;
        private bool _isError;
        private string _currentStatusDesc=string.Empty;
        private string _title= string.Empty;
        private object? _currentStatus;
        private bool _isLoading;

        #endregion

        #region Binding Property

        public bool IsSingleZoneButton
        {
            get => _isSingleZoneButton;
            set => SetProperty(ref _isSingleZoneButton, value);
        }

        public bool IsError
        {
            get => _isError;
            set => SetProperty(ref _isError, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string CurrentStatusDesc
        {
            get => _currentStatusDesc;
            set => SetProperty(ref _currentStatusDesc, value);
        }

        /// <summary>
        /// Protected, so only subclasses read or write the raw status. Setting it raises a change
        /// like the public properties.
        /// </summary>
        protected object? CurrentStatus
        {
            get => _currentStatus;
            set => SetProperty(ref _currentStatus, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }
        #endregion

        #region Binding Command
        private ICommand? _cardClickCommand;
        public ICommand CardClickCommand
        {
            get
            {
                if (_cardClickCommand == null)
                {
                    // Created lazily on first access and then reused. Its can-execute check always
                    // returns true.
                    _cardClickCommand = new DelegateCommand<object>(OnCardClickAction, obj => true);
                }

                return _cardClickCommand;
            }
        }

        private ICommand? _moreClickCommand;
        public ICommand MoreClickCommand
        {
            get
            {
                if (_moreClickCommand == null)
                {
                    _moreClickCommand = new DelegateCommand<object>(OnMoreClickAction, obj => true);
                }

                return _moreClickCommand;
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// 详情页面类型
        /// </summary>
        /// <returns></returns>
        protected abstract GroupMonitorHomeSettingDetailsViewType GetDetailsPageViewType();

        protected virtual void OnCardClickAction(object obj)
        {
            // A card click does what a "more" click does, so overriding OnMoreClickAction changes
            // both clicks unless OnCardClickAction is also overridden.
            OnMoreClickAction(obj);
        }

        protected virtual void OnMoreClickAction(object obj)
        {
            ToNextPage();
        }

        /// <summary>
        /// 去下一页面
        /// </summary>
        private void ToNextPage()
        {
            // A fresh dictionary is built for each navigation, and "ViewType" is added first. A
            // subclass that adds the same key in AddDetailsPageParam would hit the
            // ArgumentException that Dictionary.Add throws on a duplicate key.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("ViewType", GetDetailsPageViewType());
            AddDetailsPageParam(dictionary);
            // If GroupMonitorHomeSettingRouter is null, the click does nothing.
            RouterManager.Instance.GroupMonitorHomeSettingRouter?.NavigateTo(GroupMonitorHomeSettingNavigationRouterName.GroupMonitorHomeSettingDetails, dictionary);
        }

        /// <summary>
        /// 附加详情页面参数信息
        /// </summary>
        /// <param name="dictionary"></param>
        protected virtual void AddDetailsPageParam(Dictionary<string, object> dictionary)
        {

        }

        #endregion
    }
}
