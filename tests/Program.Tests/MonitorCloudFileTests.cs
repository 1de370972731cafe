using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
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
    }
}
