/*
 * Base class for the settings cards on the monitor home page: it holds bindable card state (title,
 * icon, status text, error and loading flags) set through SetProperty, and two lazily built
 * commands. A card click is routed to the more-click action, which by default navigates the
 * settings router to the details page. The "ViewType" argument comes from the subclass's
 * GetDetailsPageViewType, and any extra arguments from AddDetailsPageParam.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.FrameRouter.Service;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

public abstract class AbsSettingItemViewModel : AbsSettingViewModel
{
    /// <summary>
    /// 是否单行显示
    /// </summary>
    private bool _isSingleZoneButton = true;

    public bool IsSingleZoneButton
    {
        get => _isSingleZoneButton;
        set => SetProperty(ref _isSingleZoneButton, value);
    }

    private bool _isError;

    public bool IsError
    {
        get => _isError;
        set => SetProperty(ref _isError, value);
    }


    private string _title = string.Empty;

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    private ImageSource _leftUpImagePath;

    public ImageSource LeftUpImagePath
    {
        get => _leftUpImagePath;
        set => SetProperty(ref _leftUpImagePath, value);
    }

    private string _timeSynchronizationModeToolTipText;

    public string TimeSynchronizationModeToolTipText
    {
        get => _timeSynchronizationModeToolTipText;
        set => SetProperty(ref _timeSynchronizationModeToolTipText, value);
    }

    private bool isDisplayTimeSynchronizationModeImage;

    public bool IsDisplayTimeSynchronizationModeImage
    {
        get => isDisplayTimeSynchronizationModeImage;
        set => SetProperty(ref isDisplayTimeSynchronizationModeImage, value);
    }

    private string _currentStatusDesc = string.Empty;

    public string CurrentStatusDesc
    {
        get => _currentStatusDesc;
        set => SetProperty(ref _currentStatusDesc, value);
    }

    private object _currentStatus;

    /// <summary>
    /// Protected, so only subclasses read or set it; views bind to CurrentStatusDesc instead.
    /// </summary>
    protected object CurrentStatus
    {
        get => _currentStatus;
        set => SetProperty(ref _currentStatus, value);
    }

    private bool _isLoading;

    public bool IsLoading
    {
        get => _isLoading;
        set => SetProperty(ref _isLoading, value);
    }

    private ICommand _cardClickCommand;

    /// <summary>
    /// Built on first read and cached, so bindings always get the same command instance.
    /// </summary>
    public ICommand CardClickCommand
    {
        get
        {
            if (_cardClickCommand == null)
            {
                _cardClickCommand = new DelegateCommand<object>(OnCardClickAction);
            }

            return _cardClickCommand;
        }
    }


    private ICommand _moreClickCommand;

    public ICommand MoreClickCommand
    {
        get
        {
            if (_moreClickCommand == null)
            {
                _moreClickCommand = new DelegateCommand<object>(OnMoreClickAction);
            }

            return _moreClickCommand;
        }
    }

    /// <summary>
    /// Delegates to OnMoreClickAction, so overriding that method changes both the card click and
    /// the more click.
    /// </summary>
    protected virtual void OnCardClickAction(object obj)
    {
        OnMoreClickAction(obj);
    }

    protected virtual void OnMoreClickAction(object obj)
    {
        ToNextPage();
    }

    /// <summary>
    /// "ViewType" is added before the subclass hook runs; a subclass that adds "ViewType" again
    /// through Dictionary.Add would throw ArgumentException. If the settings router is null,
    /// nothing happens.
    /// </summary>
    private void ToNextPage()
    {
        var keyValues = new Dictionary<string, object>();
        keyValues.Add("ViewType", GetDetailsPageViewType());
        AddDetailsPageParam(keyValues);
        RouterManager.Instance.MonitorHomeSettingRouter?.NavigateTo(MonitorHomeSettingNavigationRouterName.MonitorHomeSettingDetails,
            keyValues);
    }

    /// <summary>
    /// Default adds nothing; subclasses override it to pass extra details-page arguments.
    /// </summary>
    protected virtual void AddDetailsPageParam(Dictionary<string, object> dictionary)
    {
    }

    /// <summary>
    /// Tells ToNextPage which details view to open.
    /// </summary>
    protected abstract MonitorHomeSettingDetailsViewType GetDetailsPageViewType();
}
