/*
 * A single shared schedule-editing view that wires up its view model, a resolution submenu and a
 * schedule-check popup. The view model receives OnSkipProgramPage and PopupPublishAction, so it
 * can ask the view to jump to the program page or to close the submenu. Hovering either publish
 * control opens the check popup under ButtonPublish, but only when schedule errors exist. Moving
 * the pointer outside the popup's widened area closes it again.
 */
using System.Windows.Controls.Primitives;
using Brireria.Base.Log;
using Brireria.Core.Program.ProgramCheck;
using Brireria.UI.Program.View;
using Point = System.Windows.Point;
using Brireria.UI.Schedule.ViewModel;

namespace Brireria.UI.Schedule.View;

/// <summary>
/// ScheduleEdit.xaml 的交互逻辑
/// </summary>
public partial class ScheduleEdit : UserControl
{
    public static ScheduleEdit Instance
    {
        get
        {
            // Created on first access through the private constructor, so every caller shares one
            // view and one view model.
            instance ??= new ScheduleEdit();
            return instance;
        }
    }

    public Action SkipProgramPage // 程序发生错误时，跳转到节目修改界面
    {
        get;
        set;
    }

    public void OnSkipProgramPage()
    {
        // Reads the property at call time, so a handler assigned after construction is still
        // reached from the view model's callback.
        SkipProgramPage?.Invoke();
    }

    private ScheduleEdit()
    {
        InitializeComponent();

        menuresolution.IsSubmenuOpen = false;
        _scheduleEditVM = new ScheduleEditViewModel(OnSkipProgramPage);
        DataContext = _scheduleEditVM;
        _scheduleEditVM.PopupPublishAction = PopupPublish;

        // StaysOpen false lets a click outside close the popup. The same ScheduleCheckWindow
        // instance is reused on every opening.
        _popupWindow = new Popup
        {
            StaysOpen = false,
            AllowsTransparency = true,
            Child = new ScheduleCheckWindow()
        };

        // 绑定 MouseEnter 事件
        ButtonPublish.MouseEnter += PublishButton_MouseEnter;
        // Both controls share one handler, and it places the popup under ButtonPublish whichever
        // control was entered.
        BatchPublishMenu.MouseEnter += PublishButton_MouseEnter;
    }

    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
        menuresolution.IsSubmenuOpen = !menuresolution.IsSubmenuOpen;
    }

    /// <summary>
    /// 执行发布动作
    /// </summary>
    private void PopupPublish()
    {
        menuresolution.IsSubmenuOpen = false;
    }

    /// <summary>
    /// 发布按钮处理事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PublishButton_MouseEnter(object sender, MouseEventArgs e)
    {
        //节目错误集合
        var count = ProgramCheckManager.GetInstance().GetScheduleErrorData().Count;
        if (count == 0)
        {
            NLogHelper.LogInfo("PublishButton_MouseEnter GetScheduleErrorData().Count == 0. Do not show PublishCheckWindow");
            return;
        }

        if (ButtonPublish is { } button)
        {
            _popupWindow.PlacementTarget = button;
            _popupWindow.Placement = PlacementMode.Bottom;

            if (_popupWindow.Child is UserControl userControl)
            {
                // Puts the popup's right edge 37 units past the button's right edge. For example,
                // with a 400-wide child and a 100-wide button the offset is -263, so the right
                // edge lands at the button's left plus 137. This needs an explicit Width on the
                // child.
                _popupWindow.HorizontalOffset = -userControl.Width + button.ActualWidth + 37;
                _popupWindow.VerticalOffset = 8;
            }
        }

        // Closing before opening makes an already open popup reopen with the placement just set.
        _popupWindow.IsOpen = false;
        _popupWindow.IsOpen = true;

        // 绑定 MouseMove 事件
        _popupWindow.MouseMove -= PopupWindow_MouseMove;
        _popupWindow.MouseMove += PopupWindow_MouseMove;
    }

    private void PopupWindow_MouseMove(object? sender, MouseEventArgs e)
    {
        if (_popupWindow.Child is not FrameworkElement popupContent)
        {
            return;
        }

        // The hit area starts 40 units above the content and is 40 units taller, so the pointer in
        // that band keeps the popup open; anywhere else closes it.
        Rect popupRect = new Rect(0, -40, popupContent.ActualWidth, popupContent.ActualHeight + 40);

        // 获取相对于弹出窗口的鼠标位置
        Point mousePosition = e.GetPosition(popupContent);

        // 检查鼠标是否在弹出窗口区域内
        if (popupRect.Contains(mousePosition))
        {
            Console.WriteLine("鼠标在 Popup 内");
        }
        else
        {
            Console.WriteLine("鼠标不在 Popup 内");
            // 关闭 Popup
            _popupWindow.IsOpen = false;
        }
    }

    private void ScheduleEditWindow_Loaded(object sender, RoutedEventArgs e)
    {

    }

    private void ScheduleEditWindow_UnLoaded(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// 发布任务-关闭
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PublishTipClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Clearing all three flags hides the task banner whichever state it was showing.
        _scheduleEditVM.IsShowTaskSuccess = false;
        _scheduleEditVM.IsShowTaskError = false;
        _scheduleEditVM.IsShowTaskRunning = false;
    }

    /// <summary>
    /// 发布任务-进度
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PublishingTask_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // The clicked element is passed as the command parameter.
        _scheduleEditVM.PublishingTaskCenterClickCommand.Execute(sender);
    }
    private void PublishErrorTask_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        _scheduleEditVM.PublishErrorTaskCenterClickCommand.Execute(sender);
    }

    private readonly Popup _popupWindow;
    private readonly ScheduleEditViewModel _scheduleEditVM;
    private static ScheduleEdit? instance;
}
