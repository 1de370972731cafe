using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.ViewModel;
using Brireria.UI.Program.ViewModel.BottomTab;

namespace Brireria.UI.Program.View;

/// <summary>
/// 节目编辑控件（单例），DataContext 为 PlayListEditViewModel
/// </summary>
public partial class PlayListEdit : UserControl
{
    public static PlayListEdit Instance { get; } = new PlayListEdit();

    private readonly PlayListEditViewModel _viewModel;

    /// <summary>
    /// The native preview window, created once the hosting window has a handle.
    /// </summary>
    private IntPtr _previewWindowId;

    // Kept in fields: the native side holds these delegates for as long as the preview runs.
    private readonly RtPreviewDll.CallBackFunction _onWidgetSelected;
    private readonly RtPreviewDll.CallBackFunction _onRectChanged;
    private readonly RtPreviewDll.CallBackFunction _onDrop;

    private PlayListEdit()
    {
        InitializeComponent();
        _viewModel = new PlayListEditViewModel(OnLayoutBorderChanged, InitQt);
        _viewModel.ScenePageScreenShotAction = path => RtPreviewDll.GrabWindowImage(_previewWindowId, path);
        _viewModel.OnInitPreviewAction = isLoading => RtPreviewDll.PausePreviewForce(_previewWindowId, isLoading);
        _viewModel.AfterLayoutBorderAction = () => bottomTabs.SelectedItem = layoutTab;
        DataContext = _viewModel;

        mediaList.DataContext = new MediaListControlViewModel();
        documentList.DataContext = new DocumentWidgetListControlViewModel();
        tableList.DataContext = new TableWidgetListControlViewModel();
        officeList.DataContext = new OfficeWidgetListControlViewModel();

        _onWidgetSelected = ptr => Dispatcher.Invoke(() =>
        {
            var data = iJsonConvert.DeserializeObject<SelectWidgetContainerData>(Marshal.PtrToStringUTF8(ptr));
            _viewModel.OnSelectWidget(data?.widgetContainerId, data?.widgetId);
        });
        _onRectChanged = ptr => Dispatcher.Invoke(() =>
            _viewModel.OnWidgetRectChanged(iJsonConvert.DeserializeObject<PreviewWidgetRect>(Marshal.PtrToStringUTF8(ptr))));
        _onDrop = ptr => Dispatcher.Invoke(() =>
            _viewModel.OnAddWidgetToArea(iJsonConvert.DeserializeObject<AddWidgetResult>(Marshal.PtrToStringUTF8(ptr))));
    }

    /// <summary>
    /// Starts the native preview inside the hosting window the first time the editor is shown.
    /// </summary>
    private void PlayListEdit_Loaded(object sender, RoutedEventArgs e)
    {
        if (_previewWindowId != IntPtr.Zero || Window.GetWindow(this) is not Window window)
        {
            return;
        }

        var handle = new WindowInteropHelper(window).Handle;
        if (!RtPreviewDll.InitPreview(handle, handle, Config.CommonFolderHelper.LogFilesFolder))
        {
            return;
        }

        RtPreviewDll.SetOnWidgetSelected(_onWidgetSelected);
        RtPreviewDll.SetOnRectChanged(_onRectChanged);
        RtPreviewDll.SetDropCallback(_onDrop);
        _previewWindowId = RtPreviewDll.CreateWindow();
        RtPreviewDll.AttachWindow(_previewWindowId);
        PlacePreviewWindow();
        InitQt();
    }

    private void PreviewHost_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        PlacePreviewWindow();
    }

    /// <summary>
    /// Lays the native window over the preview area, in device pixels of the hosting window.
    /// </summary>
    private void PlacePreviewWindow()
    {
        if (_previewWindowId == IntPtr.Zero || Window.GetWindow(this) is not Window window)
        {
            return;
        }

        var dpi = VisualTreeHelper.GetDpi(this);
        var origin = previewHost.TranslatePoint(new Point(0, 0), window);
        RtPreviewDll.SetWindowX(_previewWindowId, (float)(origin.X * dpi.DpiScaleX));
        RtPreviewDll.SetWindowY(_previewWindowId, (float)(origin.Y * dpi.DpiScaleY));
        RtPreviewDll.SetWindowWidth(_previewWindowId, (float)(previewHost.ActualWidth * dpi.DpiScaleX));
        RtPreviewDll.SetWindowHeight(_previewWindowId, (float)(previewHost.ActualHeight * dpi.DpiScaleY));
    }

    /// <summary>
    /// Sizes the preview canvas to the program being edited; called whenever a page is loaded.
    /// </summary>
    private void InitQt()
    {
        if (_previewWindowId == IntPtr.Zero || _viewModel?.PlayListModel == null)
        {
            return;
        }

        RtPreviewDll.SetCanvasWidth(_previewWindowId, (float)_viewModel.PlayListModel.Width);
        RtPreviewDll.SetCanvasHeight(_previewWindowId, (float)_viewModel.PlayListModel.Height);
    }

    /// <summary>
    /// A saved custom layout gets a button that applies it by name; a deleted one loses it.
    /// </summary>
    private void OnLayoutBorderChanged(LayoutBorderModel layoutBorder, bool isAdd)
    {
        if (isAdd)
        {
            customLayoutPanel.Children.Add(new Button
            {
                Content = layoutBorder.Name,
                Tag = layoutBorder,
                Command = _viewModel?.AddMediaToEditArea,
                CommandParameter = $"false,0,{layoutBorder.Name}"
            });
            return;
        }

        var button = customLayoutPanel.Children.OfType<Button>().FirstOrDefault(x => x.Tag == layoutBorder);
        if (button != null)
        {
            customLayoutPanel.Children.Remove(button);
        }
    }
}
