/*
 * View model for the auto brightness editor: collection cycle and count, the ambient-to-screen
 * brightness mapping rows, and the optical-failure brightness and its switch. LoadData starts two
 * service reads that fill the shared EnvironBright object, and each reply stores a copy of that
 * object in _oldEnvironBrightInfo. Every edit command and property change compares the current
 * object against that copy to set IsConfirmEnable. SendData validates the rows, then picks which
 * service writes to issue by comparing against the copy. It calls CloseAction only after the last
 * write succeeds.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Bll.Device.Control;
using brireria.Core.Device.Control.Brightness.Model;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    /// <summary>
    /// 亮度映射表 控件
    /// </summary>
    public class BrightnessMappingTableVM : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// Called with true when the mapping list still has rows after a successful send, and with
        /// false when the list was sent empty.
        /// </summary>
        public Action<bool> CloseAction { get; set; }

        /// <summary>
        /// 亮度映射表 信息
        /// </summary>

        private EnvironBright _environBrightInfo;
        private int _selectedIndex = 0;
        /// <summary>
        /// Holds the state last loaded from the service. UpdateOldInfo replaces it with the result
        /// of iJsonConvert.CopyObject, and it is compared with Equals in UpdateConfirmEnable and
        /// SendData.
        /// </summary>
        private EnvironBright _oldEnvironBrightInfo = new EnvironBright();
        public EnvironBright EnvironBrightInfo
        {
            get => _environBrightInfo;
            set
            {
                SetProperty(ref _environBrightInfo, value);
                if (value != null)
                {
                    // Removing the handler before adding it keeps assigning the same object twice
                    // from attaching the handler twice.
                    value.PropertyChanged -= EnvironBrightOnPropertyChanged;
                    value.PropertyChanged += EnvironBrightOnPropertyChanged;
                }
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { SetProperty(ref _selectedIndex, value); }
        }

        /// <summary>
        /// Any property change raised by EnvironBright re-evaluates whether Confirm can be pressed.
        /// </summary>
        private void EnvironBrightOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateConfirmEnable();
        }

        private bool _isConfirmEnable;

        /// <summary>
        /// True when the current settings differ from the loaded copy. It is bound to Confirm,
        /// while SendDataCommand itself is always executable.
        /// </summary>
        public bool IsConfirmEnable
        {
            get => _isConfirmEnable;
            set => SetProperty(ref _isConfirmEnable, value);
        }

        private ICommand _quickSectionCommand;
        /// <summary>
        /// 快档编排命令
        /// </summary>
        public ICommand QuickSectionCommand
        {
            get
            {
                // All commands here are created lazily on the first read, and their can-execute
                // delegates always return true.
                return _quickSectionCommand ??= new DelegateCommand<object>((arg) => { QuickCommand(arg); }, (arg) =>
                {
                    return true;
                });
            }
        }
        private ICommand _editCommand;
        /// <summary>
        /// 编辑命令
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                return _editCommand ??= new DelegateCommand<object>((arg) => { EditOpration(arg); }, (arg) =>
                {
                    return true;
                });
            }
        }
        private ICommand _deleteCommand;
        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ??= new DelegateCommand<object>((arg) => { DeleteOpration(arg); }, (arg) =>
                {
                    return true;
                });
            }
        }

        private ICommand _sendDataCommand;
        /// <summary>
        /// 下发命令
        /// </summary>
        public ICommand SendDataCommand
        {
            get
            {
                return _sendDataCommand ??= new DelegateCommand<object>((arg) => { SendData(arg); }, (arg) =>
                {
                    return true;
                });
            }
        }

        private ICommand _addCommand;
        /// <summary>
        /// 添加命令
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return _addCommand ??= new DelegateCommand<object>((arg) => { AddItem(arg); }, (arg) =>
                {
                    return true;
                });
            }
        }

        private ICommand _clearCommand;
        /// <summary>
        /// 清除命令
        /// </summary>
        public ICommand ClearCommand
        {
            get
            {
                return _clearCommand ??= new DelegateCommand<object>((arg) => { ClearItems(arg); }, (arg) =>
                {
                    return true;
                });
            }
        }
        public ICommand SelectChanged => new DelegateCommand<object>((obj) => { OnSelectChanged(obj); }, (obj) => { return true; });

        /// <summary>
        /// A selection change only re-evaluates the confirm state; no data is changed.
        /// </summary>
        private void OnSelectChanged(object obj)
        {
            UpdateConfirmEnable();
        }

        #endregion

        /// <summary>
        /// 构建
        /// </summary>
        public BrightnessMappingTableVM()
        {
            EnvironBrightInfo = new EnvironBright();
        }

        #region 业务操作

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            // The two requests are independent. Each callback retakes the snapshot after writing
            // its part, so the reply that arrives last decides the final baseline.
            BrightnessService.Instance.GetBrightnessAcquicent(result =>
            {
                if (result!=null && result.IsSuccess && result.Data != null)
                {
                    // The service gives the period in a smaller unit than the UI shows. It is
                    // divided by 1000 here and multiplied back in UpdateAutoBrightAcquicent, so a
                    // Period of 5000 shows as 5.
                    EnvironBrightInfo.CollectCycle = result.Data.Period / 1000;
                    EnvironBrightInfo.CollectCount = result.Data.Count;
                }
                else
                {
                    // On failure the UI falls back to 3 and 5. Because the snapshot is taken
                    // afterwards, these defaults count as unchanged and do not enable Confirm.
                    EnvironBrightInfo.CollectCycle = 3;
                    EnvironBrightInfo.CollectCount = 5;
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), ResultType.Error, 3);
                }

                UpdateOldInfo();
            });
            BrightnessService.Instance.GetAutoAdjustSolution(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    // Each segment's numbers become strings because the rows hold editable text.
                    // The first row is then selected when any rows exist.
                    EnvironBrightInfo.BrightnessMappingInfoList = new System.Collections.ObjectModel.ObservableCollection<BrightnessMappingInfo>(result.Data.SegmentList.Select(x => new BrightnessMappingInfo() { AmbientBrightness = x.EnvironmentBrightness.ToString(), ScreenBrightness = x.ScreenBrightness.ToString() }).ToList());
                    if (EnvironBrightInfo.BrightnessMappingInfoList.Count > 0)
                    {
                        EnvironBrightInfo.BrightnessMappingInfo = EnvironBrightInfo.BrightnessMappingInfoList.First();
                    }
                    // Without OpticalFailureInfo, the failure brightness falls back to 10 with its
                    // switch off.
                    EnvironBrightInfo.LoseBrightValue = result.Data.OpticalFailureInfo?.ScreenBrightness ?? 10;
                    EnvironBrightInfo.IsLoseChecked = result.Data.OpticalFailureInfo?.Enable ?? false;
                }
                else if (result != null && result.IsSuccess)
                {
                    // A successful reply with no Data shows a different message than a failed or
                    // null reply.
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_AutoBrightFail"), ResultType.Error, 3);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), ResultType.Error, 3);
                }
                // The snapshot is retaken even after a failure, so fields left as they were still
                // compare as unchanged.
                UpdateOldInfo();
            });
        }

        private void UpdateOldInfo()
        {
            // The copy is taken before the comparison, so right after a load Confirm is off unless
            // Equals treats the copy as different.
            _oldEnvironBrightInfo = iJsonConvert.CopyObject(EnvironBrightInfo);
            UpdateConfirmEnable();
        }

        private void UpdateConfirmEnable()
        {
            IsConfirmEnable = !Equals(_oldEnvironBrightInfo, EnvironBrightInfo);
        }

        /// <summary>
        /// 下发 映射关系列表数据
        /// </summary>
        private void SendData(object obj)
        {
            // Vaildation returns true when a row is blank or not numeric; the send is then aborted
            // with a message.
            if (Vaildation())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ParameterEmptyTip"), ResultType.Error, 3);
                return;
            }
            // When cycle and count are unchanged, only the mapping solution is written, whether or
            // not the rows changed. For example, editing a single row sends only
            // SetAutoAdjustSolution.
            if (EnvironBrightInfo?.CollectCycle == _oldEnvironBrightInfo?.CollectCycle && EnvironBrightInfo?.CollectCount == _oldEnvironBrightInfo?.CollectCount)
            {
                UpdateAutoBrightSolution((success) =>
                {
                    if (success)
                    {
                        CloseAction?.Invoke(EnvironBrightInfo?.BrightnessMappingInfoList.Count != 0);
                    }
                });
                return;
            }
            else if ((EnvironBrightInfo.BrightnessMappingInfoList.Count == 0 && _oldEnvironBrightInfo.BrightnessMappingInfoList.Count == 0) || EnvironBrightInfo.BrightnessMappingInfoList.SequenceEqual(_oldEnvironBrightInfo.BrightnessMappingInfoList))
            {
                UpdateAutoBrightAcquicent((acquicentSuccess) =>
                {
                    if (acquicentSuccess)
                    {
                        CloseAction?.Invoke(EnvironBrightInfo?.BrightnessMappingInfoList.Count != 0);
                    }
                });
            }
            else
            {
                // Both parts changed. The acquisition write starts only after the solution write
                // succeeds, and the view closes only after both succeed.
                UpdateAutoBrightSolution((success) =>
                {
                    if (success)
                    {
                        UpdateAutoBrightAcquicent((acquicentSuccess) =>
                        {
                            if (acquicentSuccess)
                            {
                                CloseAction?.Invoke(EnvironBrightInfo?.BrightnessMappingInfoList.Count != 0);
                            }
                        });
                    }
                });
            }
           
        }

        private void UpdateAutoBrightSolution(Action<bool> onResultAction)
        {
            // float.Parse cannot hit non-numeric text here because Vaildation already ran TryParse
            // on every row. Both calls use the current culture.
            AutoBrightSolution solution = new AutoBrightSolution()
            {
                SegmentList=EnvironBrightInfo.BrightnessMappingInfoList.Select(x=>new Segment(float.Parse(x.AmbientBrightness),float.Parse(x.ScreenBrightness))).ToList(),
                OpticalFailureInfo = new OpticalFailureInfo()
                {
                    Enable = EnvironBrightInfo.IsLoseChecked,
                    ScreenBrightness = (float)EnvironBrightInfo.LoseBrightValue
                }
            };
            // The outcome is logged, shown as a toast, and then passed to the caller as a bool
            // that gates the next step in SendData.
            BrightnessService.Instance.SetAutoAdjustSolution(solution, result =>
            {
                if (result!=null && result.IsSuccess)
                {
                    NLogHelper.LogInfo($"SetAutoAdjustSolution success");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success, 3);
                    onResultAction?.Invoke(true);
                }
                else
                {
                    NLogHelper.LogInfo($"SetAutoAdjustSolution fail  code:{result?.Code} msg:{result?.OriginalMessage}");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetFail"), ResultType.Error, 3);
                    onResultAction?.Invoke(false);
                }
            });
        }
        private void UpdateAutoBrightAcquicent(Action<bool> onResultAction)
        {
            // The cycle is scaled back to the service unit, so a cycle of 3 becomes 3000.
            var acquicent = new BrightnessAcquicent(EnvironBrightInfo.CollectCycle*1000, EnvironBrightInfo.CollectCount);
            BrightnessService.Instance.SetBrightnessAcquicent(acquicent, result =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogInfo($"UpdateAutoBrightAcquicent success");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success, 3);
                    onResultAction?.Invoke(true);
                }
                else
                {
                    NLogHelper.LogInfo($"UpdateAutoBrightAcquicent fail  code:{result?.Code} msg:{result?.OriginalMessage}");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_FailTip"), ResultType.Error, 3);
                    onResultAction?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// 快速映射
        /// </summary>
        /// <param name="obj"></param>
        private void QuickCommand(object obj)
        {
            // The dialog is modal, and the rows are replaced only when it returns true; cancelling
            // leaves the list untouched.
            QuickSectionView quickSectionView = new QuickSectionView();

            if (quickSectionView.ShowDialog() == true)
            {
                var bmis = quickSectionView.GetBrightnessMappingInfo();

                //取出参数重新生成环境亮度和屏幕亮度
                EnvironBrightInfo.BrightnessMappingInfoList = bmis;
                // The whole list is replaced, so the confirm state is recomputed explicitly.
                UpdateConfirmEnable();
            }
        }

        /// <summary>
        /// 编辑操作
        /// </summary>
        /// <param name="obj"></param>
        private void EditOpration(object obj)
        {
            // Clicking a row toggles both edit flags on it and forces every other row out of edit
            // mode, so at most one row is being edited. The confirm state is not recomputed here.
            var model = obj as BrightnessMappingInfo;
            if (model != null)
            {
                EnvironBrightInfo.BrightnessMappingInfo = model;
                EnvironBrightInfo.BrightnessMappingInfo.IsEditScreenBrightness = !EnvironBrightInfo.BrightnessMappingInfo.IsEditScreenBrightness;
                EnvironBrightInfo.BrightnessMappingInfo.IsEditAmbientBrightness = !EnvironBrightInfo.BrightnessMappingInfo.IsEditAmbientBrightness;

                //其他已处于编辑状态的切换回正常模式
                foreach (BrightnessMappingInfo v in EnvironBrightInfo.BrightnessMappingInfoList.Where(x => x != EnvironBrightInfo.BrightnessMappingInfo).ToList())
                {
                    v.IsEditScreenBrightness = false;
                    v.IsEditAmbientBrightness = false;
                }
            }
        }

        /// <summary>
        /// 删除映射项
        /// </summary>
        /// <param name="obj"></param>
        private void DeleteOpration(object obj)
        {
            var model = obj as BrightnessMappingInfo;
            if (model != null)
            {
                // The clicked row becomes the selection, is removed, and then the first remaining
                // row is selected. If no rows remain, the previous selection is left as it was.
                EnvironBrightInfo.BrightnessMappingInfo = model;
                EnvironBrightInfo.BrightnessMappingInfoList.Remove(EnvironBrightInfo.BrightnessMappingInfo);
                if (EnvironBrightInfo.BrightnessMappingInfoList?.Count > 0)
                {
                    EnvironBrightInfo.BrightnessMappingInfo = EnvironBrightInfo.BrightnessMappingInfoList[0];
                }
                UpdateConfirmEnable();
            }
        }

        /// <summary>
        /// 新增操作
        /// </summary>
        /// <param name="obj"></param>
        private void AddItem(object obj)
        {
            // The new row starts blank and in edit mode. Empty strings fail TryParse, so SendData
            // refuses to send until both fields are filled.
            BrightnessMappingInfo model = new BrightnessMappingInfo();
            model.AmbientBrightness = "";
            model.ScreenBrightness = "";
            model.IsEditAmbientBrightness = true;
            model.IsEditScreenBrightness = true;
            EnvironBrightInfo.BrightnessMappingInfoList.Add(model);
            UpdateConfirmEnable();
        }

        /// <summary>
        /// 清空所有映射
        /// </summary>
        /// <param name="obj"></param>
        private void ClearItems(object obj)
        {
            // An empty list can be sent; in that case CloseAction receives false.
            EnvironBrightInfo.BrightnessMappingInfoList.Clear();
            UpdateConfirmEnable();
        }

        /// <summary>
        /// 数据校验
        /// 屏幕亮度不为空  环境亮度不为空
        /// </summary>
        /// <returns>存在空值或非数值时返回 true</returns>
        private bool Vaildation()
        {
            // A null list makes the loop condition false, so the method returns false. Otherwise
            // the loop stops at the first bad row.
            bool b = false; ;
            float parsedValue;

            for (int i = 0; i < EnvironBrightInfo.BrightnessMappingInfoList?.Count; i++)
            {
                // Both the ambient and the screen values of a row must parse as float, or the row
                // fails.
                if (!float.TryParse(EnvironBrightInfo.BrightnessMappingInfoList[i].AmbientBrightness, out parsedValue) || !float.TryParse(EnvironBrightInfo.BrightnessMappingInfoList[i].ScreenBrightness, out parsedValue))
                {
                    b = true;
                    break;
                }
            }
            return b;
        }

        #endregion
    }
}
