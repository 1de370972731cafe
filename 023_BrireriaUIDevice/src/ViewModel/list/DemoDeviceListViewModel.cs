/*
 * A view model for a tree list of demo devices, built on a shared device-list base class. On load
 * it clears the selection and initializes the device list service with true. It passes the result
 * to the search handler and picks the first online device only if nothing is selected by then. New
 * groups and sub groups are always virtual and get the next free name from the service. Each
 * device's context menu has edit and delete, and both edit and add open the same modal
 * virtual-device window.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Component.Menus;
using Brireria.UI.Device.View.Demo;
using Brireria.UI.Device.ViewModel.List;
using System.Windows;
using System.Windows.Controls;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.Device.ViewModel.list
{
    /// <summary>
    /// 演示设备列表VM
    /// </summary>
    public class DemoDeviceListViewModel : AbsDeviceListViewModel
    {

        #region 菜单命令

        /// <summary>
        /// 编辑设备
        /// </summary>
        public DelegateCommand<TreeDeviceItemModel> DeviceEditCommand
        {
            get;
        }


        #endregion

        public DemoDeviceListViewModel()
        {
            // The property is get-only, so the command can only be set here, before the context
            // menu built later binds to it.
            DeviceEditCommand = new DelegateCommand<TreeDeviceItemModel>(OnEditDeviceAction);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Clearing the selection before Init means the callback auto-selects the first online
            // device unless something is chosen before the callback runs.
            OnItemSelected(null);
            _deviceListService.Init(true, (res) =>
            {
                SearchDevicesHandle(res);
                if (SelectedTreeItemModel == null)
                {
                    FirstSelectOnlineDevice();
                }
            });
        }

        protected override void OnAddGroup()
        {
            // Top-level groups pass "Root" as the parent key, while sub groups pass the parent
            // group's Id, so names are made unique per parent.
            string name = DeviceListService.GetMaxName(GroupType.VirtualGroup, "Root");
            NLogHelper.LogInfo($"添加分组，名称：{name}");
            AddGroup(TreeViewItems, name, GroupType.VirtualGroup);
        }

        protected override void OnAddSubGroup(TreeGroupItemModel group)
        {
            string name = DeviceListService.GetMaxName(GroupType.VirtualGroup, group.Id);
            NLogHelper.LogInfo($"添加子分组，名称：{name}");
            AddGroup(group, name, GroupType.VirtualGroup);
        }

        protected override bool OnCheckGroupNameExists(TreeItemModel deviceGroup)
        {
            return DeviceListService.CheckGroupNameExists(deviceGroup);
        }



        protected override void CreateDeviceContextMenu(TreeDeviceItemModel itemModel)
        {
            var cm = new ContextMenu
            {
                Style = ResourceDictionaryManager.GetResourceObj<Style>("DefaultContextMenu")
            };



            // 编辑
            var topMenuItemEdit = CreateTopMenuItem(ResourceDictionaryManager.GetResource("Control_EditOne"), DeviceEditCommand, itemModel, "RightItemEditDrawingImage", "TextColor1");
            cm.Items.Add(topMenuItemEdit);


            // 删除
            var topMenuItemDelete = CreateTopMenuItem(ResourceDictionaryManager.GetResource("Device_RightItemDelete"), DeviceDeleteCommand, itemModel, "RightItemDeleteDrawingImage", "ErrorTextColor");
            cm.Items.Add(topMenuItemDelete);

            // Each call builds a fresh menu and replaces the previous one.
            DeviceContextItems = cm;
        }

        private void OnEditDeviceAction(TreeDeviceItemModel obj)
        {

            // obj may be null, and then the window gets null, the same argument the add path
            // passes.
            AddVirtualDeviceWindow window = new AddVirtualDeviceWindow(obj?.DeviceModel)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // ShowDialog blocks until the window is closed.
            window.ShowDialog();
        }

        protected override void OnAddDeviceAction()
        {
            AddVirtualDeviceWindow window = new AddVirtualDeviceWindow(null)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.ShowDialog();
        }
    }
}
