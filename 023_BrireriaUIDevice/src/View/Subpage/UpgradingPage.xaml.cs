using Base.MessageCenter;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Network;
using Brireria.Base.Utils.Helper;
using Brireria.Bll;
using Brireria.Bll.Device.Maintenance;
using Brireria.Bll.Model.Device;
using Brireria.Core.TaskCenter.Models;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Device.View.Configuration;
using Brireria.UI.Device.ViewModel.Configuration;
using Brireria.UI.TaskCenter;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Device.View.Subpage
{
    /// <summary>
    /// UpgradingPage.xaml 的互動邏輯
    /// </summary>
    public partial class UpgradingPage : LifecyclePage
    {
        /// <summary>
        /// The page shows the upgrade row of the device selected in the tree; the last selection
        /// is taken at once (sticky), later ones as they come.
        /// </summary>
        public UpgradingPage()
        {
            this.InitializeComponent();
            MessageCenter.Instance.Subscribe("SelectDeviceTreeItem", (_, message) =>
                DataContext = UpgradeService.Instance.UpgradeDeviceList.FirstOrDefault(x => x.DeviceModel.Sn == (message.Data as TreeItemModel)?.SN), true);
        }
    }
}
