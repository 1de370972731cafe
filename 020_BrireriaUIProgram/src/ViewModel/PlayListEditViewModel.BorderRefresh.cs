/*
 * Keeps the view model's border editing state in step with the border of the selected container,
 * and opens a batch-publish dialog for the selected device and play list. RefreshBorder maps the
 * border style number to one of three border types, writes backing fields directly and raises the
 * change notifications itself, then lets RefreshMoveType set the direction flags. Small predicates
 * compare error entries and scenes with the current selection.
 */
using BLL.Program;
using Brireria.Base.Log;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Model.Device;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Program.View;
using brireria.Core.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Brireria.UI.Program.ViewModel
{
    public partial class PlayListEditViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Does nothing when no container is selected. Example: Style 3 selects the border type
        /// whose Mvalue is 1 and the BorderStyles item whose Mvalue is 3. A negative Style matches
        /// no branch, so only the BorderTypeSelected notification at the end is raised and the type
        /// is left unchanged.
        /// </summary>
        private void RefreshBorder()
        {
            if (ContainerSelected != null)
            {
                if (ContainerSelected.Border.Style == 0)
                {
                    // With no border, the speed, width and colors keep whatever values they held
                    // before.
                    _borderTypeSelected = BorderTypes.FirstOrDefault(x => x.Mvalue == 0);
                    IsHasBorder = false;
                    IsHasBorderColor = false;
                }
                else if (ContainerSelected.Border.Style > 0 && ContainerSelected.Border.Style <= 5)
                {
                    _borderTypeSelected = BorderTypes.FirstOrDefault(x => x.Mvalue == 1);
                    _borderStylesSelected = BorderStyles.FirstOrDefault(x => x.Mvalue == ContainerSelected.Border.Style);
                    RaisePropertyChanged(nameof(BorderStylesSelected));
                    IsHasBorder = true;
                    IsHasBorderColor = true;
                    _borderScrollSpeed = Convert.ToDouble(ContainerSelected.Border.Effects?.Speed);
                    RaisePropertyChanged(nameof(BorderScrollSpeed));

                    _borderWidth = Convert.ToDouble(ContainerSelected.Border.Width);
                    RaisePropertyChanged(nameof(BorderWidth));

                    // The background color goes into the first color slot and the foreground color
                    // into the second.
                    _firstBColor = ContainerSelected.Border.BackgroundColor;
                    _secondBColor = ContainerSelected.Border.ForegroundColor;

                    RaisePropertyChanged(nameof(FirstBColor));
                    RaisePropertyChanged(nameof(SecondBColor));

                    _borderWidth = Convert.ToDouble(ContainerSelected.Border.Width);
                    RaisePropertyChanged(nameof(BorderWidth));
                    RefreshMoveType();
                }
                else if (ContainerSelected.Border.Style > 5)
                {
                    _borderTypeSelected = BorderTypes.FirstOrDefault(x => x.Mvalue == 2);
                    // Pattern styles share the Style number space above 5; if no item has that
                    // Mvalue, the selection becomes null.
                    _patternStylesSelected = PatternStyles.FirstOrDefault(x => x.Mvalue == ContainerSelected.Border.Style);
                    RaisePropertyChanged(nameof(PatternStylesSelected));
                    IsHasBorder = true;
                    // Pattern borders offer no color choice, and their width is not reloaded here.
                    IsHasBorderColor = false;
                    _borderScrollSpeed = Convert.ToDouble(ContainerSelected.Border.Effects?.Speed);
                    RaisePropertyChanged(nameof(BorderScrollSpeed));
                    RefreshMoveType();
                }
                RaisePropertyChanged(nameof(BorderTypeSelected));
            }
        }

        /// <summary>
        /// Exactly one of the two direction flags ends up true; any move type other than
        /// CLOCK_WISE, including a missing Effects, counts as anticlockwise.
        /// </summary>
        private void RefreshMoveType()
        {
            if (ContainerSelected != null)
            {
                if (ContainerSelected.Border.Effects?.MoveType == MoveType.CLOCK_WISE)
                {
                    _isClockWise = true;
                    _isAntiClockWise = false;

                    RaisePropertyChanged(nameof(IsClockWise));
                    RaisePropertyChanged(nameof(IsAntiClockWise));
                }
                else
                {
                    _isClockWise = false;
                    _isAntiClockWise = true;

                    RaisePropertyChanged(nameof(IsClockWise));
                    RaisePropertyChanged(nameof(IsAntiClockWise));
                }
            }
        }

        // 用于存储本地不再提示的节目UUID集合
        private static readonly HashSet<string> NoMorePromptsPrograms = new HashSet<string>();

        //计算发布状态的控件相关的ID的错误
        private bool CalcErrorStateLinkedToCurrentControl(SingleErrorData y)
        {
            // With no selected container, only entries whose WidgetContainerUuid is null match.
            return y.WidgetContainerUuid == this.ContainerSelected?.Uuid;
        }

        public class CountdownResult
        {
            public int Number { get; set; }
            public string BeforeNumber { get; set; }
            public string AfterNumber { get; set; }
        }


        /// <summary>
        /// 检查widget，是否属于节目相关的
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private bool CheckPlayListRelatedWidget(SceneData s)
        {
            // Matching is by exact, case-sensitive page name, so different pages that share a name
            // count as related.
            return s.Page.Name.Equals(this._selectedSceneListItem.Page.Name);
        }

        /// <summary>
        /// The screenshot is awaited before the modal dialog opens, and the Closed handler is
        /// attached before ShowDialog so it runs when the dialog closes. Without a device selected
        /// in the tree or a loaded play list, nothing happens.
        /// </summary>
        private async void OnBatchPublishCommand()
        {
            if (SelectedTreeItemModel == null) return;
            if (SelectedTreeItemModel is TreeDeviceItemModel deviceItemModel
                && deviceItemModel.DeviceModel is brireria.Core.Device.Model.Device.DeviceModel deviceModel
                && PlayListModel != null)
            {
                // Related program info is cleared first, then the current play list's program is
                // brought to the top.
                ClearRelatedProgramsAction?.Invoke();  //清除节目信息
                TopSelectedRelatedProgramAction?.Invoke(PlayListModel.Uuid);
                await OnScreenShot();
                //打开批量发布Window
                BatchPublishWindow batchPublishWindow = new(deviceModel, PlayListModel)
                {
                    Owner = Application.Current.MainWindow
                };
                batchPublishWindow.Closed += batchPublishWindow_Close;
                var dialogResult = batchPublishWindow.ShowDialog();

                // Only a confirmed dialog clears the error flag and disables both publish buttons;
                // cancelling leaves them as they were.
                if (dialogResult is true)
                {
                    IsExsitPublishError = false;

                    //控件发布按钮不可用
                    IsPublishButtonEnabled = false;
                    //播放列表发布按钮不可用
                    IsBatchPublishButtonEnabled = false;
                }
            }
        }
    }
}
