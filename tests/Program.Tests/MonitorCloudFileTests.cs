using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Brireria.Base.DB;
using Brireria.Bll.Device;
using brireria.Core.Device.DAL.DBModel;
using Brireria.Core.Device.Model.Device;
using Brireria.UI.MonitorControl.Converters;
using Brireria.UI.MonitorControl.Models.ScanBoardModels;
using Brireria.UI.MonitorControl.ViewModel.LEDScreen;
using PingBoss.Mode;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The cloud file browser (019 CloudFlieViewMode) lists a folder's children and marks the rows
    /// it can open. Its constructor reads a WPF resource, so the list step is run on an
    /// uninitialised instance.
    /// </summary>
    public class MonitorCloudFileTests
    {
        /// <summary>A folder that holds only a folder opens, and so does that folder with its file.</summary>
        [Fact]
        public void TwoLevelFolderTreeCanBeOpened()
        {
            var reply = new RcfgxResponseV2
            {
                tree_node = new List<Tree_nodeV2> { new() { id = 1, pid = 0, name = "A" }, new() { id = 2, pid = 1, name = "B", level = 1 } },
                tree_file = new Dictionary<int, Tree_fileV2> { [1] = new() { id = 1, tree_id = 2, file_path = "http://127.0.0.1/x.rcfgx", file_size = "3" } },
            };
            var a = Assert.Single(new CloundRcfgxTreeConvert().ConverToTreeNode(reply));
            var vm = (CloudFlieViewMode)RuntimeHelpers.GetUninitializedObject(typeof(CloudFlieViewMode));
            typeof(CloudFlieViewMode).GetField("_scanBoardFileList", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(vm, new ObservableCollection<CloundScanBoardFile>());
            var list = typeof(CloudFlieViewMode).GetMethod("SetUIFile", BindingFlags.NonPublic | BindingFlags.Instance)!;

            list.Invoke(vm, new object[] { new List<Brireria.UI.MonitorControl.Models.ScreenConfig.RcfgxTreeNodeV2> { a }, false });
            var rowA = Assert.Single(vm.ScanBoardFileList);
            list.Invoke(vm, new object[] { a.Childs, false });
            var rowB = Assert.Single(vm.ScanBoardFileList);
            list.Invoke(vm, new object[] { a.Childs[0].Childs, false });
            var rowX = Assert.Single(vm.ScanBoardFileList);

            Assert.Equal(("A", false, false), (rowA.FileName, rowA.IsFile, rowA.IsLeafNode));
            Assert.Equal(("B", false, false), (rowB.FileName, rowB.IsFile, rowB.IsLeafNode));
            Assert.Equal(("x.rcfgx", true, true), (rowX.FileName, rowX.IsFile, rowX.IsLeafNode));
        }

        /// <summary>A search that meets a folder without a child list passes over it and still finds the file beside it.</summary>
        [Fact]
        public void SearchPassesOverAFolderWithoutChildren()
        {
            var root = new Brireria.UI.MonitorControl.Models.ScreenConfig.RcfgxTreeNodeV2 { Name = "A", NodeType = Brireria.UI.MonitorControl.Models.ScreenConfig.TreeNodeType.UpdateFile, Childs = new() };
            root.Childs.Add(new() { Name = "Empty", NodeType = Brireria.UI.MonitorControl.Models.ScreenConfig.TreeNodeType.UpdateFile });
            root.Childs.Add(new() { Name = "x.rcfgx", NodeType = Brireria.UI.MonitorControl.Models.ScreenConfig.TreeNodeType.RcfgxFile });
            var vm = (CloudFlieViewMode)RuntimeHelpers.GetUninitializedObject(typeof(CloudFlieViewMode));
            var found = new List<Brireria.UI.MonitorControl.Models.ScreenConfig.RcfgxTreeNodeV2>();

            typeof(CloudFlieViewMode).GetMethod("SearchTreeNode", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, new object[] { found, root, "x", "" });

            Assert.Equal("/A/x.rcfgx", Assert.Single(found).FilePathNmae);
        }
    }

    /// <summary>
    /// The custom NTP/cloud servers that the cloud-server and time pages add and delete
    /// (AddCustomServer) live in the local database under XDG_DATA_HOME, so this runs in the
    /// database collection.
    /// </summary>
    [Collection(nameof(BllTests))]
    public class MonitorCustomServerTests
    {
        /// <summary>An added server is listed as user-defined, and deleting it removes it.</summary>
        [Fact]
        public void CustomServerIsAddedListedAndDeleted()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            NvDbManager.Instance.Upgrade();
            var service = new TimeManagerService(null);
            var url = "ntp.custom.test";

            Assert.True(service.AddCustomServer(new CustomServerEntity(url, DateTime.Now, null, NTPServiceType.Service)));
            var listed = Assert.Single(service.GetServerListFromDB(), x => x.Url == url);
            bool? deleted = null;
            service.DeletedServers(listed, x => deleted = x);

            Assert.Equal((url, true), (listed.Name, listed.IsUserDefined));
            Assert.True(deleted);
            Assert.DoesNotContain(service.GetServerListFromDB(), x => x.Url == url);
        }
    }
}
