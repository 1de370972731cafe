/*
 * Specializes the local program list for JT programs. It loads only JT play lists from the
 * database and lets a right-click edit a program's JT ID through a number prompt. It also keeps
 * ten partial-update slots whose image flag mirrors what the connected device reports. Slot marks
 * are re-read by UpdataPorgramList whenever either of two message-center events fires; OnLoaded
 * subscribes to them and OnUnLoad drops them, so the two calls come in pairs. Removing a slot goes
 * through the partial update service, and only that slot's mark is cleared on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Brireria.Base.Log;
using Base.MessageCenter;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using BLL.Program;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.UI.Common;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Program.Models;
using Application = System.Windows.Application;

namespace Brireria.UI.Program.ViewModel.LeftProgramList
{
    public class LocalJTProgramListUCViewModel : LocalProgramListUCViewModel
    {
        private ObservableCollection<PartialItem> _partialList;
        private ICommand _menuCommand;

        public LocalJTProgramListUCViewModel()
        {
            IsJT = true;
            // Routes the right-click menu of the play list to this class; only the edit-ID choice
            // is acted on here.
            RightButtonPlayListAction = RightButtonPlayList;
            // Ten fixed slots, Index 0 to 9 with matching text; only slot 0 starts checked, and no
            // slot shows its image until the device is read back.
            _partialList = new ObservableCollection<PartialItem>()
            {
                new PartialItem() { IsChecked = true,IShowImage =false, Index = 0,TextInfo = "0"},
                new PartialItem() { IsChecked = false, IShowImage =false,Index = 1,TextInfo = "1"},
                new PartialItem() { IsChecked = false, IShowImage =false,Index = 2,TextInfo = "2"},
                new PartialItem() { IsChecked = false, IShowImage =false,Index = 3,TextInfo = "3"},
                new PartialItem() { IsChecked = false, IShowImage =false,Index = 4,TextInfo = "4"},
                new PartialItem() { IsChecked = false, IShowImage =false,Index = 5,TextInfo = "5"},
                new PartialItem() { IsChecked = false, IShowImage =false,Index = 6,TextInfo = "6"},
                new PartialItem() { IsChecked = false, IShowImage =false,Index = 7,TextInfo = "7"},
                new PartialItem() { IsChecked = false, IShowImage =false,Index = 8,TextInfo = "8"},
                new PartialItem() { IsChecked = false, IShowImage =false,Index = 9,TextInfo = "9"},
            };
        }

        public override void OnLoaded(Brireria.Bll.Model.Device.TreeDeviceItemModel deviceItemModel)
        {
            NLogHelper.LogInfo($"LocalJTProgramListUCViewModel loaded isJT {IsJT}");
            base.OnLoaded(deviceItemModel);
            // Both events go to the same handler, which re-reads all slot marks from the device.
            MessageCenter.Instance.Subscribe("PartialUpdatePushSuccess", OnPushDeviceStatusSuccess);
            MessageCenter.Instance.Subscribe("DEVICE_PLAY_Count_CHANGED", OnPushDeviceStatusSuccess);
        }

        public override void OnUnLoad()
        {
            base.OnUnLoad();
            // Removes the same two subscriptions made in OnLoaded, with the same handler.
            MessageCenter.Instance.Unsubscribe("PartialUpdatePushSuccess", OnPushDeviceStatusSuccess);
            MessageCenter.Instance.Unsubscribe("DEVICE_PLAY_Count_CHANGED", OnPushDeviceStatusSuccess);
        }

        protected override List<PlayListData> GetPlayListFromDB(ProgramType programType)
        {
            // The programType argument is not used; the query always asks for JtProgram lists.
            return
                NormalSingleton<PlayListService>.Instance.GetPlayListDatasByProgramType(
                    ProgramType.JtProgram);
        }

        /// <summary>
        /// Raised with the new ID only when the edited program is the one currently selected.
        /// </summary>
        public Action<int> SelectJtProgramIdChangeAction { get; set; }

        /// 右键菜单点击方法
        /// <param name="type">1-播放；2-添加下载；3-修改JT ID；4-删除；</param>
        private void RightButtonPlayList(string uuid, int type, string name)
        {
            // Types other than 3 are ignored by this handler.
            if (type == 3)
            {
                ShowEditJtProgramIdWin(uuid);
            }
        }

        /// 点击编辑JT节目ID
        private void ShowEditJtProgramIdWin(string uuid)
        {
            // The program is found in the in-memory list; if the uuid is not there, a
            // rename-failed message is shown and no prompt opens.
            var program = PlayLists?.FirstOrDefault(x => x.Uuid == uuid);
            if (program != null)
            {
                var promptBox = new GeneralNumberPromptBox(Application.Current.MainWindow);
                if (promptBox.DataContext is GeneralNumberPromptBoxViewModel viewModel)
                {
                    viewModel.Title = ResourceDictionaryManager.GetResource("Program_EditText");
                    viewModel.SecondHeadVisibility = true;
                    viewModel.SecondTitle = "ID";
                    // The prompt is prefilled with the current ID; the callback reads
                    // NumberContext again after Confirm, so it passes the value the user entered.
                    viewModel.NumberContext = program.JTProgramId;
                    viewModel.CallBack = (res) =>
                    {
                        if (res == GeneralPromptBoxResultType.Confirm)
                        {
                            //确认
                            EditJtProgramId(uuid, viewModel.NumberContext, program);
                        }
                    };
                }
                promptBox.ShowDialog();
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                    ResultType.Error);
            }
        }

        private void EditJtProgramId(string uuid, int id, ProgramModel programModel)
        {
            // Reloads the record from the database by uuid instead of trusting the in-memory
            // model, and fails if it is missing or not a JT list.
            var data = NormalSingleton<PlayListService>.Instance.GetPlayListDataByUuid(uuid);
            if (data != null)
            {
                if (data is not JtPlayListData jtData)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                    ResultType.Error);
                    return;
                }
                else
                {
                    // Same ID as stored: nothing is written, but the model is synced and the
                    // device association is refreshed anyway. Example: stored 5, entered 5 gives
                    // success and a RelatedProgram call.
                    if (jtData.JTProgramId == id)
                    {
                        programModel.JTProgramId = id;
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess"), ResultType.Success);
                        NLogHelper.LogInfo("编辑JT节目ID更新关联关系1");
                        RelatedProgram(DeviceModel.Sn, programModel.Uuid);
                    }
                    else
                    {
                        // The new ID is set on the record before saving; the model and the
                        // selection callback are updated only if UpdatePlayList reports success.
                        jtData.JTProgramId = id;
                        if (NormalSingleton<PlayListService>.Instance.UpdatePlayList(jtData))
                        {
                            programModel.JTProgramId = id;
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess"), ResultType.Success);
                            if (SelectedProgram?.Uuid == uuid)
                            {
                                SelectJtProgramIdChangeAction?.Invoke(id);
                            }
                            NLogHelper.LogInfo("编辑JT节目ID更新关联关系2");
                            RelatedProgram(DeviceModel.Sn, programModel.Uuid);
                            return;
                        }
                    }
                    // Reached after the unchanged-ID branch, where both values equal id, so it
                    // returns silently. After a failed save the record holds id but the model does
                    // not, e.g. model 3, entered 7, so the failure message below is shown.
                    if (jtData.JTProgramId == id && programModel.JTProgramId == id)
                    {
                        return;
                    }
                }
            }
            // Shown when the record is missing or the save failed.
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                ResultType.Error);    
        }

        public ICommand MenuCommand
        {
            get
            {
                // Created once on first access; the command can always execute.
                return _menuCommand
                       ?? (_menuCommand = new DelegateCommand<object>(MenuCMD, arg =>
                       {
                           return true;
                       }));
            }
        }

        public void MenuCMD(object obj)
        {
            int index = 0;

            try
            {
                // Any exception, whether from converting the command parameter or from the removal
                // call, is logged and swallowed.
                index = Convert.ToInt32(obj);
                RemovePartialUpdate(index);
            }
            catch
            {
                NLogHelper.LogError("MenuCMD Exception");
            }
        }

        public ObservableCollection<PartialItem> PartialList
        {
            get { return _partialList; }
            set { SetProperty(ref _partialList, value); }
        }

       
        
        /// <summary>
        /// Runs on load-time events and pushes, so it must tolerate being called with no device or
        /// an offline one.
        /// </summary>
        public override void UpdataPorgramList()
        {
            // Slots are only read back while the device is logged in. In any other
            // state, or with no device, all slot marks are cleared instead of being left stale.
            if (this.DeviceModel == null || this.DeviceModel.Status != DeviceStatus.OnlineLogged)
            {
                ClearShowImage();
                return;
            }
           
            // The result arrives in a callback; the slots are marked only when both the outer
            // result and its inner data report success, otherwise an error box is shown.
            Brireria.Bll.JTTraffic.PartialUpdateService.Instance.GetPartialUpdate(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null && data.IsSuccess)
                    {
                        // The returned file names are treated as slot indexes.
                        ShowPartialUpdateWin(data.FileNames);
                        return;
                    }
                }
                
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ReadErrorState"),
                    ResultType.Error);
                NLogHelper.LogDebug($"回读失败：读取局部更新失败");
            });

            
        }

        private void ShowPartialUpdateWin(string[] items)
        {
            if (PartialList == null || PartialList.Count == 0)
            {
                return;
            }

            // Clears first so slots the device no longer reports lose their mark.
            ClearShowImage();
            try
            {
                // A name that is not a number throws and ends the loop, so later names are
                // skipped. Example: ["1","x","3"] marks only slot 1.
                for (int i = 0; i < items.Length; i++)
                {
                    SetShowImage(Convert.ToInt32(items[i]));
                }
            }
            catch
            {
                NLogHelper.LogError("ShowPartialUpdateWin Exception");
            }
        }

        private void ClearShowImage()
        {
            // Iterates a copied list rather than the observable collection itself.
            foreach (PartialItem item in PartialList.ToList())
            {
                item.IShowImage = false;
            }
        }

        private void SetShowImage(int intImage)
        {
            // A number with no matching slot, such as 12, is ignored.
            PartialItem item = PartialList.ToList().Find(c => c.Index == intImage);

            if (item != null)
            {
                item.IShowImage = true;
            }
        }


        private void RemovePartialUpdate(int index)
        {
            // Only these two statuses ask the user to log in; any other status goes on to send the
            // removal request.
            if (this.DeviceModel.Status == DeviceStatus.OnlineNotLogged || this.DeviceModel.Status == DeviceStatus.Offline)
            {
                LoginAction?.Invoke();
                return;
            }

            Brireria.Bll.JTTraffic.PartialUpdateService.Instance.RemovePartialUpdate(index, result =>
            {
                // Success needs the call to succeed and the returned flag to be true; otherwise
                // the slot mark is left as it was.
                if (result != null && result.IsSuccess && result.Data)
                {
                    ChangeUI(index);
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_RemoveSuccess"), ResultType.Success);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_RemoveFail"),
                        ResultType.Error);
                }
            });
        }

        /// <summary>
        /// isRemove defaults to true, which clears the mark; false sets it.
        /// </summary>
        private void ChangeUI(int index, bool isRemove = true)
        {
            if (PartialList == null || PartialList.Count == 0)
            {
                return;
            }

            PartialItem item = PartialList.ToList().Find(c => c.Index == index);
            if (item == null)
            {
                return;
            }

            if (isRemove == true)
            {
                item.IShowImage = false;
            }
            else
            {
                item.IShowImage = true;
            }
        }

        /// <summary>
        /// The sender and event arguments are ignored; every event causes a full re-read of the
        /// slots.
        /// </summary>
        private void OnPushDeviceStatusSuccess(object sender, MessageEventArgs e)
        {
            UpdataPorgramList();
        }
    }
}
