using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Network;
using Brireria.Base.Utils.Helper;
using Brireria.Bll;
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
        /// Code-behind only builds the page; behaviour comes from the XAML and the lifecycle base
        /// class.
        /// </summary>
        public UpgradingPage()
        {
            this.InitializeComponent();
        }
    }
}
