/*
 * Lets the user pick one of ten slots, 0 to 9, and publish the current JT playlist to that slot on
 * the selected device as a partial update. It also reads back which slots the device already holds
 * and flags those items for image display. Init asks PartialUpdateService for the stored file
 * names, parses each as a slot number and sets IShowImage on the matching item. Publish serializes
 * PlayListModel to UTF-8 JSON and sends it with the index of the first checked item. Device
 * selection in the tree only retargets PartialUpdateService.
 */
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;
using Brireria.Bll.JTTraffic;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Device.Model.JTTraffic;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.UI.Program.Models;
using Brireria.UI.Common.View;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Brireria.UI.Common.ViewModel;

namespace Brireria.UI.Program.ViewModel.PartialUpdate
{
    public class PartialUpdateViewModel : UiDeviceSelectedViewModel
    {
        private ObservableCollection<PartialItem> _partialList;

        /// <summary>
        /// Set by the caller before publishing; publishing only does anything when this holds a
        /// JtPlayListData.
        /// </summary>
        public PlayListData PlayListModel { get; set; } = null;
        public ObservableCollection<PartialItem> PartialList
        {
            get { return _partialList; }
            set => SetProperty(ref _partialList, value);
        }

        public PartialUpdateViewModel() : base(true)
        {
            // Ten items whose Index matches their TextInfo; only slot 0 starts checked, so a
            // publish before any choice targets slot 0.
            _partialList = new ObservableCollection<PartialItem>();
            PartialList.Add(new PartialItem() { IsChecked = true, IShowImage = false, Index = 0, TextInfo = "0" });
            PartialList.Add(new PartialItem() { IsChecked = false, IShowImage = false, Index = 1, TextInfo = "1" });
            PartialList.Add(new PartialItem() { IsChecked = false, IShowImage = false, Index = 2, TextInfo = "2" });
            PartialList.Add(new PartialItem() { IsChecked = false, IShowImage = false, Index = 3, TextInfo = "3" });
            PartialList.Add(new PartialItem() { IsChecked = false, IShowImage = false, Index = 4, TextInfo = "4" });
            PartialList.Add(new PartialItem() { IsChecked = false, IShowImage = false, Index = 5, TextInfo = "5" });
            PartialList.Add(new PartialItem() { IsChecked = false, IShowImage = false, Index = 6, TextInfo = "6" });
            PartialList.Add(new PartialItem() { IsChecked = false, IShowImage = false, Index = 7, TextInfo = "7" });
            PartialList.Add(new PartialItem() { IsChecked = false, IShowImage = false, Index = 8, TextInfo = "8" });
            PartialList.Add(new PartialItem() { IsChecked = false, IShowImage = false, Index = 9, TextInfo = "9" });
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model is TreeDeviceItemModel treeDeviceItemModel)
            {
                // The view model keeps no device of its own; only device nodes change where the
                // service sends requests.
                PartialUpdateService.Instance.SetDeviceModel(treeDeviceItemModel.DeviceModel);
            }
        }

        private ICommand _publishCommand;

        public ICommand PublishCommand => _publishCommand ??= new DelegateCommand<object>(OnPublishCommand, arg => true);

        private void OnPublishCommand(object obj)
        {
            if (PlayListModel is JtPlayListData playListModel)
            {
                // The whole playlist is sent as UTF-8 bytes of its JSON form.
                byte[] partialUpdate = Encoding.UTF8.GetBytes(iJsonConvert.SerializeObject(playListModel));
                PartialUpdateService.Instance.SetPartialUpdate(GetCheckedCount(), partialUpdate, result =>
                {
                    // Success needs a non-null result, IsSuccess and Data equal to true; anything
                    // else shows the failure message.
                    if (result != null && result.IsSuccess && result.Data == true)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_PublishSuccess"), Brireria.UI.Common.Enum.ResultType.Success);
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_PublishFail"), Brireria.UI.Common.Enum.ResultType.Error);
                    }
                });
            }
        }

        public void Init()
        {
            PartialUpdateService.Instance.GetPartialUpdate(result =>
            {
                // Both the call and the returned file info must report success; every other path
                // falls through to the error box and debug log below.
                if (result != null && result.IsSuccess)
                {
                    JtFileInfo jtFileInfo = result.Data;
                    if (jtFileInfo != null && jtFileInfo.IsSuccess)
                    {
                        ShowPartialUpdateWin(jtFileInfo.FileNames);
                        return;
                    }
                }

                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ReadErrorState"), Brireria.UI.Common.Enum.ResultType.Error);
                NLogHelper.LogDebug("回读失败：初始化读取局部更新失败");
            });
        }

        /// <summary>
        /// 获取点选的数量索引
        /// </summary>
        /// <returns></returns>
        public int GetCheckedCount()
        {
            // Returns the Index of the first checked item rather than a count. Example: with items
            // 3 and 5 checked it returns 3. With none checked, or a null list (the comparison with
            // null is false), it returns 0, the same as slot 0.
            for (int i = 0; i < PartialList?.Count; i++)
            {
                if (PartialList[i].IsChecked == true)
                {
                    return PartialList[i].Index;
                }
            }
            return 0;
        }

        /// <summary>
        /// 设置显示的图片
        /// </summary>
        /// <param name="items"></param>
        private void ShowPartialUpdateWin(string[] items)
        {
            if (PartialList == null || PartialList.Count == 0)
            {
                return;
            }

            try
            {
                // Each file name must be an integer string. A non-numeric name throws and is
                // caught, so names before it stay flagged and names after it are skipped; a null
                // array is caught the same way. Flags are only set here, never cleared.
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

        private void SetShowImage(int intImage)
        {
            // Numbers outside 0 to 9 match no item and are ignored.
            PartialItem partial = PartialList.ToList<PartialItem>().Find(c => c.Index == intImage);
            if (partial != null) partial.IShowImage = true;
        }

    }
}
