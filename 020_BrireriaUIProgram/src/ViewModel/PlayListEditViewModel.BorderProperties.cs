/*
 * Handles the playlist editor's program preview, publishing a partial update, the
 * resolution-mismatch banner with its one-click rescale, and the border settings of the selected
 * widget container. Border properties bound to the view call a private Set method when they
 * change. Each Set method looks up the live preview for the selected container and writes the new
 * value to both the container's Border model and that preview, then calls SaveData(true). If no
 * preview is found for the selected container, the model is left unchanged and nothing is saved.
 * The resolution tip depends on NoMorePromptsPrograms, a set of program Uuids that
 * CloseResolutionTip fills and CheckResolutionIsAdaptive reads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using MediaToolkit;
using MediaToolkit.Model;
using NPOI.Util;
using Brireria.Base.Log;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Program.qt;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Program.View;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.Composite.Presentation.Commands;
using unvell.ReoGrid.DataFormat;
using System.Windows.Threading;
using brireria.Core.Program;
using Brireria.UI.Common;

using CommonView = Brireria.UI.Program.View;
using Brireria.Core.Program.Publish;
using CommonViewModel = Brireria.UI.Common.ViewModel;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.UI.Program.View.PartialUpdate;
using Brireria.UI.Program.ViewModel.PartialUpdate;
using Cursors = System.Windows.Input.Cursors;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using IDataObject = System.Windows.IDataObject;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using RadioButton = System.Windows.Controls.RadioButton;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using Size = System.Windows.Size;
using TextBox = System.Windows.Controls.TextBox;

namespace Brireria.UI.Program.ViewModel
{
    public partial class PlayListEditViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// 节目预览
        /// </summary>
        /// <param name="obj"></param>
        private void OnProgramProgramPreviewCommand(object? obj)
        {
            // Preview needs both a loaded program and a selected scene, because the scene index
            // decides which scene the preview opens on.
            if (playListModel is null || SelectedSceneListItem is null)
            {
                return;
            }
            // `month` holds the terminal-type string for the host computer, and the tracking
            // properties are built from it.
            var month = OperationTypeConverter.ToTerminalTypeString(TerminalType.HostComputer);
            // The properties are passed as a lambda, so they are built only when the tracking
            // manager asks for them. A missing device serial is sent as an empty string.
            TrackingPointManager.Instance.TryTrackProgramManagement(ProgramManagementOperationType.PreviewProgram,
                () => TrackingPointBuilder.BuildPreviewProgramProperties(
                    month,
                    DeviceModel?.Sn ?? "",
                    playListModel.Name,
                    true));
            // Tracking is recorded before the preview starts, and the currently selected scene
            // index is passed to the preview.
            Brireria.Core.Program.Publish.Preview.TryStartOrActivatePreview(playListModel,
                DeviceModel, _selectSceneIndex);
        }

        /// <summary>
        /// 禁用编辑播放界面的预览按钮
        /// </summary>
        public bool PreviewingIsEnabled { get => true; set { } }


        /// <summary>
        /// 是否交通设备
        /// </summary>
        public bool IsJT
        {
            get => _isJT;
            set => SetProperty(ref _isJT, value);
        }
        #region 节目局部更新

        /// <summary>
        /// The command is created on first access and cached with ??=, so the same instance is
        /// returned from then on. The border and resolution commands below instead build a new
        /// instance on every get.
        /// </summary>
        public ICommand PartialUpdateCommand => _partialUpdateCommand ??= new DelegateCommand<object>(OnPartialUpdateCommand);


        /// <summary>
        /// 打开选择节目局部弹窗
        /// </summary>
        /// <param name="obj"></param>
        private void OnPartialUpdateCommand(object? obj)
        {
            // Partial updates need a logged-in device. A device that is online but not logged in
            // triggers the login action instead of opening the dialog.
            if (_deviceModel.Status == DeviceStatus.OnlineNotLogged)
            {
                LoginAction?.Invoke();
                return;
            }

            // The dialog is shown only when the view's DataContext is a PartialUpdateViewModel,
            // because the checked selection is read from that view model after the dialog closes.
            var partialUpdateView = new PartialUpdateView();

            if (partialUpdateView.DataContext is PartialUpdateViewModel partialUpdateViewModel)
            {
                var isChecked = partialUpdateView.ShowDialog();
                // ShowDialog returns a nullable bool, so only an explicit true counts as
                // confirmation. Cancel or a closed window returns false or null, and nothing is
                // published.
                if (isChecked == true && PlayListModel is not null)
                {
                    // Only JtPlayListData programs can be partially updated. Any other program
                    // type passes through without publishing.
                    var playListDataTemp = PlayListModel as JtPlayListData ;
                    if (playListDataTemp!=null)
                    {
                        // The copy is flagged and published instead of the edited model, so
                        // IsPartialUpdate and PartialUpdateID never end up on the program being
                        // edited.
                        var jtPlayListData = playListDataTemp.CopyObject();
                        jtPlayListData.IsPartialUpdate = true;
                        // PartialUpdateID is set to the count of checked items returned by the
                        // dialog's view model.
                        jtPlayListData.PartialUpdateID = partialUpdateViewModel.GetCheckedCount();
                        OnPublishCommand(jtPlayListData);
                    }
                }
            }
        }
        #endregion

        #region 分辨率提示

        public bool IsShowResolutionTip
        {
            get => _isShowResolutionTip;
            set
            {
                // The transition is logged only when the value actually changes. SetProperty still
                // runs every time and raises change notification only on a real change.
                if (_isShowResolutionTip != value)
                {
                    NLogHelper.LogDebug(LogModuleType.IUi, $"分辨率闪烁: IsShowResolutionTip 状态变化，从 {_isShowResolutionTip} 变为 {value}");
                }
                SetProperty(ref _isShowResolutionTip, value);
            }
        }
        public void CheckResolutionIsAdaptive(DeviceModel deviceModel, PlayListData? playListData = null)
        {
            // An explicit playListData wins over PlayListModel, so the check can run against a
            // program that is not yet the edited model.
            var playList = playListData ?? PlayListModel;
            NLogHelper.LogDebug(LogModuleType.IUi, $"分辨率闪烁: 开始检查分辨率，DeviceModel={(deviceModel != null ? $"{deviceModel.Sn}({deviceModel.Width}x{deviceModel.Height})" : "null")}，使用的节目数据={(playList != null ? $"{playList.Uuid}({playList.Width}x{playList.Height})" : "null")}，传入的playListData={(playListData != null ? $"{playListData.Uuid}({playListData.Width}x{playListData.Height})" : "null")}，当前PlayListModel={(PlayListModel != null ? $"{PlayListModel.Uuid}({PlayListModel.Width}x{PlayListModel.Height})" : "null")}");
            
            if (deviceModel == null || playList == null)
            {
                NLogHelper.LogDebug(LogModuleType.IUi, $"分辨率闪烁: CheckResolutionIsAdaptive DeviceModel or playList is null，DeviceModel={deviceModel != null}，playList={playList != null}");
                return;
            }

            // Programs the user dismissed through CloseResolutionTip are stored by Uuid and never
            // show the tip again.
            var isInNoMorePrompts = NoMorePromptsPrograms.Contains(playList.Uuid);
            // 判断分辨率是否匹配
            bool resolutionMismatch = (deviceModel.Width != playList.Width) || (deviceModel.Height != playList.Height);
            // The tip shows only when three things hold: the program was not dismissed, its size
            // differs from the device in either dimension, and ImportTaskStatus is 0. For example,
            // a 1920x1080 device with a 1280x720 program that was not dismissed and has status 0
            // gives canShow = true. A 1920x1080 program gives false.
            bool canShow = !isInNoMorePrompts && resolutionMismatch && playList.ImportTaskStatus == 0;
            NLogHelper.LogDebug(LogModuleType.IUi, $"分辨率闪烁: CheckResolutionIsAdaptive 结果 - isInNoMorePrompts={isInNoMorePrompts}，resolutionMismatch={resolutionMismatch}(设备:{deviceModel.Width}x{deviceModel.Height}，节目:{playList.Width}x{playList.Height})，ImportTaskStatus={playList.ImportTaskStatus}，canShow={canShow}");
            
            // The result is always assigned, so a program that now matches the device also clears
            // a tip left over from an earlier check.
            IsShowResolutionTip = canShow;
            NLogHelper.LogDebug(LogModuleType.IUi, $"分辨率闪烁: 分辨率检查完成，IsShowResolutionTip={IsShowResolutionTip}");
        }
        /// <summary>
        /// 不再提示
        /// </summary>
        public ICommand CloseResolutionTip
        {
            get
            {
                // "Don't prompt again": hides the tip and remembers the program's Uuid, so
                // CheckResolutionIsAdaptive skips it afterwards.
                return new DelegateCommand<object>((res) =>
                {
                    NLogHelper.LogDebug(LogModuleType.IUi, $"分辨率闪烁: 用户关闭分辨率提示，PlayListModel={(PlayListModel == null ? "null" : PlayListModel.Uuid ?? "")}");
                    IsShowResolutionTip = false;
                    if (PlayListModel != null)
                    {
                        NoMorePromptsPrograms.Add(PlayListModel.Uuid);
                        NLogHelper.LogDebug(LogModuleType.IUi, "分辨率闪烁: 已添加到不再提示列表，PlayListModel.Uuid=" + PlayListModel.Uuid);
                    }
                    else
                    {
                        NLogHelper.LogDebug(LogModuleType.IUi, "分辨率闪烁: NoMorePromptsPrograms PlayListModel is null");
                    }
                }, (arg) => true);
            }
        }
        /// <summary>
        /// Raised by ChangeResolution only after the rescaled program was saved through
        /// UpdatePlayList.
        /// </summary>
        public event Action<PlayListData> ProgramChanged;
        /// <summary>
        /// 分辨率自适应
        /// </summary>
        public ICommand ChangeResolution
        {
            get
            {
                return new DelegateCommand<object>((res) =>
                {
                    //首先隐藏分辨率提示
                    IsShowResolutionTip = false;

                    // The tip is hidden before this check, so it disappears even when there is
                    // nothing to rescale.
                    if (DeviceModel == null || PlayListModel == null)
                    {
                        NLogHelper.LogInfo(
                            LogModuleType.IUi,
                            "ChangeResolution DeviceModel or PlayListModel is null");
                        return;
                    }
                    
                    // Both ratios must be computed before the program size is overwritten on the
                    // next lines, or they would compare the device with itself. Example: device
                    // 1920x1080, program 960x540 gives 2 for each axis, so a widget at x=100 moves
                    // to x=200.
                    double percentage = DeviceModel.Height / PlayListModel.Height;
                    double percentagew = DeviceModel.Width / PlayListModel.Width;
                    PlayListModel.Height = DeviceModel.Height;
                    PlayListModel.Width = DeviceModel.Width;
                    // Rescales every widget layout using the new program size. LoadParams then
                    // reloads the editor state from the changed model for the selected scene.
                    UpdateXYWH(PlayListModel, percentagew, percentage);
                    LoadParams(PlayListModel, _selectSceneIndex);
                    // ProgramChanged is raised only if the save succeeds. The device relation
                    // below is updated whether or not the save succeeded.
                    if (!UpdatePlayList())
                    {
                        NLogHelper.LogInfo(
                            LogModuleType.ILocalDb,
                            "实时更新节目数据失败");
                    }
                    else
                    {
                        ProgramChanged?.Invoke(PlayListModel);
                    }

                    if (PlayListModel != null)
                    {
                        
                        //更新设备关联关系
                        NLogHelper.LogInfo("修改节目分辨率，更新关联关系Sn=" + DeviceModel.Sn +",Uuid=" + PlayListModel.Uuid);
                        // Clears the related-program list, moves this program to the top, and
                        // records it as related to the device's serial in DeviceManager.
                        ClearRelatedProgramsAction?.Invoke();
                        TopSelectedRelatedProgramAction?.Invoke(PlayListModel.Uuid);
                        DeviceManager.Instance.UpdateDeviceRelatedPrograms(DeviceModel.Sn,
                            PlayListModel.Uuid);

                    }
                }, (arg) => true);
            }
        }



        /// <summary>
        /// Walks every scene, container and widget. ToList takes a snapshot of each collection
        /// before iterating it. playListData must already carry the new Width and Height, because
        /// these become each layout's screen size.
        /// </summary>
        private static void UpdateXYWH(PlayListData playListData, double offsetw, double offseth)
        {
            foreach (var sceneData in playListData.SceneItems.ToList())
            {
                foreach (var q in sceneData.Page.WidgetContainers.ToList())
                {
                    SetXYWH(q.Layout, offsetw, offseth, playListData.Height, playListData.Width);
                    foreach (var item in q.Contents.Widgets.ToList())
                    {
                        // Real-time media widgets keep their own height copy. It is refreshed from
                        // the container's already-scaled layout height and their visibility is
                        // recalculated.
                        var realtimeMediaInfo = item.Metadata as RealTimeMediaInfo;
                        if (realtimeMediaInfo is not null)
                        {
                            realtimeMediaInfo._height = Convert.ToInt32(q.Layout.height);
                            realtimeMediaInfo.CalcRTVisible();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the layout's screen size to the new program size. The Max limits are computed from
        /// the new screen and the layout's pre-scale position and size, and only then is the layout
        /// itself scaled.
        /// </summary>
        private static void SetXYWH(Layout layout, double offsetw, double offseth, double height, double width)
        {
            layout.screenHeight = height;
            layout.screenWidth = width;

            // XMax is the largest x that keeps the widget inside the screen. Example: screenWidth
            // 1920 and width 400 give XMax 1520. The other three limits are computed the same way.
            layout.XMax = Convert.ToInt32(Math.Ceiling(layout.screenWidth - Convert.ToDouble(layout.width)));
            layout.YMax = Convert.ToInt32(Math.Ceiling(layout.screenHeight - Convert.ToDouble(layout.height)));
            layout.WMax = Convert.ToInt32(Math.Ceiling(layout.screenWidth - Convert.ToDouble(layout.x)));
            layout.HMax = Convert.ToInt32(Math.Ceiling(layout.screenHeight - Convert.ToDouble(layout.y)));

            // Each value is multiplied by its axis ratio and rounded by Convert.ToInt32, which
            // rounds halves to even (499.5 gives 500, 2.5 gives 2). The string is then converted
            // with any culture decimal separator replaced by ".".
            layout.Setxyzwh(
                Convert.ToInt32((Convert.ToDouble(layout.x) * offsetw)).ToString().Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "."),
                Convert.ToInt32((Convert.ToDouble(layout.y) * offseth)).ToString().Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "."),
                Convert.ToInt32((Convert.ToDouble(layout.width) * offsetw)).ToString().Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "."),
                Convert.ToInt32((Convert.ToDouble(layout.height) * offseth)).ToString().Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".")
            );
        }
        #endregion


        #region 边框组件属性

        public double BorderScrollSpeed
        {
            get { return _borderScrollSpeed; }

            set
            {
                // SetProperty returns true only on a real change, so assigning the current speed
                // does not touch the preview or save again. The same guard applies to BorderWidth
                // and both colors.
                if (SetProperty(ref _borderScrollSpeed, value))
                { SetBorderScrollSpeed(value); }
            }
        }
        public double BorderWidth
        {
            get { return _borderWidth; }

            set
            {
                if (SetProperty(ref _borderWidth, value))
                { SetBorderWidth(value); }

            }
        }
        public string FirstBColor
        {
            get { return _firstBColor; }
            set
            {
                if (SetProperty(ref _firstBColor, value))
                { SetFirstColor(value); }
            }
        }

        /// <summary>
        /// 第二颜色
        /// </summary>
        public string SecondBColor
        {
            get { return _secondBColor; }
            set
            {
                if (SetProperty(ref _secondBColor, value))
                { SetSecondColor(value); }
            }


        }
        public ObservableCollection<MemberValue> BorderTypes
        {
            get { return _borderTypes; }
            set
            {
                SetProperty(ref _borderTypes, value);
            }
        }
        public MemberValue BorderTypeSelected
        {
            get { return _borderTypeSelected; }
            set
            {
                // Unlike the numeric setters, SetPropertyBorderType runs on every non-null
                // assignment, even when the same type is selected again. That resets the border to
                // that type's defaults.
                SetProperty(ref _borderTypeSelected, value);
                if (value != null)
                { SetPropertyBorderType(value); }

            }
        }


        public ObservableCollection<MemberValue> BorderStyles
        {
            get { return _borderStyles; }
            set
            {
                SetProperty(ref _borderStyles, value);
            }
        }
        public MemberValue BorderStylesSelected
        {
            get { return _borderStylesSelected; }
            set
            {
                SetProperty(ref _borderStylesSelected, value);
                // SetBorderStyle runs on every assignment, including null. It ignores null.
                SetBorderStyle(value);
            }
        }
        public ObservableCollection<MemberValue> PatternStyles
        {
            get
            {
                return _patternStyles;
            }
            set
            {
                SetProperty(ref _patternStyles, value);
            }
        }
        public MemberValue PatternStylesSelected
        {
            get { return _patternStylesSelected; }
            set
            {
                SetProperty(ref _patternStylesSelected, value);
                // SetPatternBorder runs on every assignment and ignores null.
                SetPatternBorder(value);
            }
        }
        /// <summary>
        /// 顺时针
        /// </summary>
        public bool IsClockWise
        {
            get
            {
                return _isClockWise;
            }
            set
            {

                // Only stores the flag and notifies the view. The border direction itself is
                // changed through BorderMoveTypeChangeCommand.
                SetProperty(ref _isClockWise, value);
            }
        }
        /// <summary>
        /// 逆时针
        /// </summary>
        public bool IsAntiClockWise
        {
            get
            {
                return _isAntiClockWise;
            }
            set
            {

                SetProperty(ref _isAntiClockWise, value);
            }
        }

        /// <summary>
        /// 有边框
        /// </summary>
        public bool IsHasBorder
        {
            get
            {
                return _isHasBorder;
            }
            set
            {

                // Both of these visibility flags are set by SetPropertyBorderType. "No border"
                // clears both, a style border sets both, and a pattern border sets only
                // IsHasBorder.
                SetProperty(ref _isHasBorder, value);


            }
        }
        /// <summary>
        /// 有边框颜色模块
        /// </summary>
        public bool IsHasBorderColor
        {
            get
            {
                return _isHasBorderColor;
            }
            set
            {

                SetProperty(ref _isHasBorderColor, value);


            }
        }




        public ICommand BorderMoveTypeChangeCommand
        {
            get
            {
                return new DelegateCommand<object>(OnBorderMoveTypeChange, (arg) => true);
            }
        }

        /// <summary>
        /// 边框滚动方向的切换
        /// </summary>
        /// <param name="obj"></param>
        private void OnBorderMoveTypeChange(object? obj)
        {
            // The command parameter must be a string. Any other type is ignored.
            var direction = obj as string;
            if (direction is not null)
            {
                var containerPreview = PreviewManager.Instance.GetContainerPreview(ContainerSelected?.Uuid.ToString());
                if (containerPreview != null)
                {
                    // "0" maps to clockwise (preview direction 0). Any other string maps to
                    // anticlockwise (preview direction 1).
                    ContainerSelected.Border.Effects.MoveType = direction == "0" ? MoveType.CLOCK_WISE : MoveType.ANTI_CLOCK_WISE;
                    containerPreview?.SetWidgetBorderDirection(direction == "0" ? 0 : 1);

                    SaveData(true);
                }
            }

        }
        /// <summary>
        /// 设置选中组件边框第一个颜色
        /// </summary>
        /// <param name="color">第一个颜色</param>
        private void SetFirstColor(string color)
        {
            ContainerPreview containerPreview = PreviewManager.Instance.GetContainerPreview(ContainerSelected?.Uuid.ToString());

            if (containerPreview != null)
            {
                // An empty or null color is stored as "#00000000" instead, so the model and the
                // preview always get a color string.
                var value = string.IsNullOrEmpty(color) ? "#00000000" : color;
                ContainerSelected.Border.BackgroundColor = value;

                // The first color is the border's background color in the model and goes to the
                // preview's back-color setter.
                containerPreview?.SetWidgetBorderBackColor(value);

                SaveData(true);
            }
        }

        /// <summary>
        /// 设置选中组件边框第二个颜色
        /// </summary>
        /// <param name="color">第二个颜色</param>
        private void SetSecondColor(string color)
        {
            ContainerPreview containerPreview = PreviewManager.Instance.GetContainerPreview(ContainerSelected?.Uuid.ToString());

            if (containerPreview != null)
            {
                var value = string.IsNullOrEmpty(color) ? "#00000000" : color;
                // The second color is stored as the border's ForegroundColor and sent to the
                // preview's gradient-color setter.
                ContainerSelected.Border.ForegroundColor = value;

                containerPreview?.SetWidgetBorderGraColor(value);

                SaveData(true);
            }
        }

        /// <summary>
        /// 设置选中组件边框宽度
        /// </summary>
        /// <param name="width">宽度</param>
        private void SetBorderWidth(double width)
        {
            ContainerPreview? containerPreview = PreviewManager.Instance.GetContainerPreview(ContainerSelected?.Uuid.ToString());

            if (containerPreview != null)
            {
                // The width is rounded to an int, halves to even. The model keeps the rounded
                // value even when it is 0 or negative, but the preview is never given less than 1.
                var value = Convert.ToInt32(width);
                ContainerSelected.Border.Width = value;
                containerPreview?.SetWidgetBorderWidth(value < 1 ? 1 : value);

                SaveData(true);
            }
        }
        /// <summary>
        /// 设置选中组件边框滚动速度
        /// </summary>
        /// <param name="scrollSpeed">滚动速度</param>
        private void SetBorderScrollSpeed(double scrollSpeed)
        {
            ContainerPreview containerPreview = PreviewManager.Instance.GetContainerPreview(ContainerSelected?.Uuid.ToString());

            if (containerPreview != null)
            {
                // The speed is rounded to an int the same way and written unchanged to both the
                // model and the preview.
                var value = Convert.ToInt32(scrollSpeed);
                ContainerSelected.Border.Effects.Speed = value;
                containerPreview.SetWidgetBorderScrollSpeed(value);
                SaveData(true);
            }
        }
        /// <summary>
        /// 设置图案边框
        /// </summary>
        /// <param name="patternStylesSelected">选中图案边框类型</param>
        private void SetPatternBorder(MemberValue? patternStylesSelected)
        {
            ContainerPreview? containerPreview = PreviewManager.Instance.GetContainerPreview(ContainerSelected?.Uuid.ToString());

            if (containerPreview != null && patternStylesSelected != null)
            {
                // A pattern border's width is not taken from BorderWidth. It is the pixel height
                // of the pattern image, so the border is as thick as one row of the image.
                var borderWidth = FileManager.GetImage(patternStylesSelected.ImagePath).PixelHeight;
                ContainerSelected.Border.OriginalBorderSource = patternStylesSelected.ImagePath;
                ContainerSelected.Border.Width = borderWidth;
                // Mvalue of the selected pattern becomes the border Style, and the image path is
                // stored as both the current and the original border source.
                ContainerSelected.Border.Style = patternStylesSelected.Mvalue;
                ContainerSelected.Border.BorderSource = patternStylesSelected.ImagePath;


                containerPreview.SetWidgetBorderType(patternStylesSelected.Mvalue, patternStylesSelected.ImagePath);
                containerPreview?.SetWidgetBorderWidth(borderWidth);
                SaveData(true);
            }
        }
        /// <summary>
        /// 设置宽度和颜色边框
        /// </summary>
        /// <param name="borderStylesSelected"></param>
        private void SetBorderStyle(MemberValue? borderStylesSelected)
        {
            ContainerPreview? containerPreview = PreviewManager.Instance.GetContainerPreview(ContainerSelected?.Uuid.ToString());

            if (containerPreview != null && borderStylesSelected != null)
            {
                // Switching the style keeps the editor's current colors and width. Both colors and
                // BorderWidth are read from the bound properties and reapplied to the model and
                // the preview.
                ContainerSelected.Border.BorderSource = borderStylesSelected.ImagePath;
                ContainerSelected.Border.OriginalBorderSource = borderStylesSelected.ImagePath;
                ContainerSelected.Border.Style = borderStylesSelected.Mvalue;
                ContainerSelected.Border.BackgroundColor = FirstBColor;
                ContainerSelected.Border.ForegroundColor = SecondBColor;
                // The rounded width is saved as is, while the preview is given at least 1.
                var width = Convert.ToInt32(BorderWidth);
                ContainerSelected.Border.Width = width;

                containerPreview?.SetWidgetBorderType(borderStylesSelected.Mvalue,
                    borderStylesSelected.ImagePath);
                containerPreview?.SetWidgetBorderWidth(
                    width < 1 ? 1 : width);
                containerPreview?.SetWidgetBorderBackColor(FirstBColor);
                containerPreview?.SetWidgetBorderGraColor(SecondBColor);
                SaveData(true);
            }
        }
        /// <summary>
        /// 设置边框类型选中变化
        /// </summary>
        /// <param name="borderTypeSelected">边框类型选中</param>
        private void SetPropertyBorderType(MemberValue? borderTypeSelected)
        {
            ContainerPreview? containerPreview = PreviewManager.Instance.GetContainerPreview(ContainerSelected?.Uuid.ToString());


            // Mvalue selects the border kind: 0 means none, 1 means a style border with colors,
            // and 2 means an image pattern border. Any other value changes nothing.
            switch (borderTypeSelected.Mvalue)
            {
                case 0:

                    IsHasBorder = false;
                    IsHasBorderColor = false;
                    // "No border" clears the preview's type and image and zeroes the model's width
                    // and style. It also resets the background color, and saves.
                    containerPreview?.SetWidgetBorderType(0, string.Empty);
                    ContainerSelected.Border.Width = 0;
                    ContainerSelected.Border.Style = 0;
                    ContainerSelected.Border.BackgroundColor = "#00000000";
                    SaveData(true);

                    break;
                case 1:
                    IsHasBorder = true;
                    IsHasBorderColor = true;
                    // Setting BorderStylesSelected runs SetBorderStyle with the current colors
                    // first. InitBorderStyles then overwrites them with fixed defaults, so each
                    // switch to this type starts from the same values.
                    BorderStylesSelected = BorderStyles.FirstOrDefault();
                    InitBorderStyles(containerPreview);
                    SaveData(true);

                    break;
                case 2:
                    IsHasBorder = true;
                    IsHasBorderColor = false;
                    // Setting PatternStylesSelected through the property applies the first pattern
                    // through SetPatternBorder before the speed and direction defaults are set.
                    PatternStylesSelected = PatternStyles.FirstOrDefault();
                    if (BorderStylesSelected != null)
                    {
                        ContainerSelected.Border.BorderSource = PatternStylesSelected.ImagePath;
                        ContainerSelected.Border.OriginalBorderSource = PatternStylesSelected.ImagePath;
                    }
                    InitPatternBorder(containerPreview);
                    SaveData(true);

                    break;
            }
        }
        private void InitBorderStyles(ContainerPreview? containerPreview)
        {

            if (containerPreview != null)
            {
                // The defaults are written to the model and then to the preview: width 1, the two
                // fixed colors, speed 2 and clockwise direction (0).
                ContainerSelected.Border.Width = 1;
                ContainerSelected.Border.BackgroundColor = "#FF0000";
                ContainerSelected.Border.ForegroundColor = "#00FF00";
                ContainerSelected.Border.Effects.Speed = 2;
                ContainerSelected.Border.Effects.MoveType = MoveType.CLOCK_WISE;
                containerPreview?.SetWidgetBorderWidth(1);
                containerPreview?.SetWidgetBorderBackColor("#FF0000");
                containerPreview?.SetWidgetBorderGraColor("#00FF00");
                containerPreview?.SetWidgetBorderScrollSpeed(2);
                containerPreview?.SetWidgetBorderDirection(0);
                // The backing fields are assigned directly instead of through the properties. The
                // property setters would call the Set methods again and save once per value.
                // RaisePropertyChanged then updates the bound view.
                _borderWidth = 1;
                _firstBColor = "#FF0000";
                _secondBColor = "#00FF00";
                _borderScrollSpeed = 2;
                RaisePropertyChanged("BorderWidth");
                RaisePropertyChanged("FirstBColor");
                RaisePropertyChanged("SecondBColor");
                RaisePropertyChanged("BorderScrollSpeed");
                RefreshMoveType();
            }
        }
        private void InitPatternBorder(ContainerPreview? containerPreview)
        {
            if (containerPreview != null)
            {
                // Patterns reset only speed and direction. Width and source were already taken
                // from the image by SetPatternBorder.
                ContainerSelected.Border.Effects.Speed = 2;
                ContainerSelected.Border.Effects.MoveType = MoveType.CLOCK_WISE;
                containerPreview?.SetWidgetBorderScrollSpeed(2);
                containerPreview?.SetWidgetBorderDirection(0);
                // This assignment goes through the property, so SetBorderScrollSpeed runs and
                // saves again only when the speed was not already 2.
                BorderScrollSpeed = 2;
                RaisePropertyChanged("SecondBColor");
                RefreshMoveType();
            }

        }
        #endregion
    }
}
