/*
 * Backs a dialog that browses a file tree fetched from a cloud service, lets the user step into
 * folders through a breadcrumb path, search by name, and download one file. LoadFileByCloud
 * fetches and converts the tree on a worker thread, and SetUIFile then builds the top-level list
 * on the UI thread. The navigation commands edit PathSegments, and SetPathSegments walks the
 * cached tree from PathSegments[1] down to find _currentNode and show its children. A search fills
 * _searchTreeNodes instead, and the download command reads either _currentNode or _searchTreeNodes
 * depending on whether SearchText is empty. LoadFileByCloud has to run before navigation or
 * search, because both read the tree it caches.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.UI.MonitorControl.Converters;
using Brireria.UI.MonitorControl.Models.ScanBoardModels;
using PingBoss.Mode;
using System.Collections.ObjectModel;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.International.Converters.PinYinConverter;
using Brireria.UI.MonitorControl.Models.ScreenConfig;
using Brireria.Bll.PingBoss;
using Brireria.Base.Utils.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Brireria.UI.Common.Enum;

namespace Brireria.UI.MonitorControl.ViewModel.LEDScreen
{
    public class CloudFlieViewMode : ViewModelBase
    {
        private Models.ScanBoardModels.CloundScanBoardFile _selectedScanBoardFile;
        /// <summary>
        /// Backing list reused across refreshes: SetUIFile clears and refills this same instance,
        /// so bound views see item changes rather than a new collection.
        /// </summary>
        private ObservableCollection<MonitorControl.Models.ScanBoardModels.CloundScanBoardFile> _scanBoardFileList = new ObservableCollection<MonitorControl.Models.ScanBoardModels.CloundScanBoardFile>();
        public ObservableCollection<MonitorControl.Models.ScanBoardModels.CloundScanBoardFile> ScanBoardFileList 
        { 
            
            get
            {
                return _scanBoardFileList;
            }
            set 
            {
                _scanBoardFileList = value;
                RaisePropertyChanged("ScanBoardFileList");
            }
        }

        public Models.ScanBoardModels.CloundScanBoardFile SelectedScanBoardFile
        {

            get
            {
                return _selectedScanBoardFile;
            }
            set
            {
                _selectedScanBoardFile = value;
                // Only a file can be loaded, so a folder or a null selection disables the load
                // action.
                if (_selectedScanBoardFile?.IsFile??false)
                {
                    IsLoadEnable=true;
                }
                else
                {
                    IsLoadEnable = false;
                }
                RaisePropertyChanged("SelectedScanBoardFile");
            }
        }
        private bool _isLoadEnable = false;
        public bool IsLoadEnable
        {

            get
            {
                return _isLoadEnable;
            }
            set
            {
                _isLoadEnable = value;
                RaisePropertyChanged("IsLoadEnable");
            }
        }
        /// <summary>
        /// Set to a temp path for the selected file's name just before each download, and passed to
        /// the server as the download target.
        /// </summary>
        public string CouldDownLoadFilePath { get; set; } = string.Empty;
        private ObservableCollection<string> _pathSegments;
        /// <summary>
        /// Breadcrumb path: the entries from splitting the root label on backslashes come first,
        /// and SetPathSegments treats index 1 as a top-level node name, so it expects the root
        /// label to be a single entry.
        /// </summary>
        public ObservableCollection<string> PathSegments
        {
            get { return _pathSegments; }
            set
            {
                if (_pathSegments != value)
                {
                    _pathSegments = value;
                    RaisePropertyChanged("PathSegments");
                }
            }

        }
        private bool isAllPath = false;
        /// <summary>
        /// True while the shown list holds no file entries; SetUIFile sets it to true before
        /// building and back to false once a file model is made.
        /// </summary>
        public bool IsAllPath
        {
            get { return isAllPath; }
            set
            {
                isAllPath = value;
                RaisePropertyChanged("IsAllPath");
            }
        }

        private string _searchText;
        // 搜索文本属性
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Setting the text filters the list at once on the setting thread, and an empty
                // text restores the folder view.
                _searchText = value;
                RaisePropertyChanged("SearchText");
                // 搜索文本变化时，自动筛选文件列表
                OnSearchTextChanged(_searchText);
               
            }
        }
        private bool _isShowOverlay;
        public bool IsShowOverlay
        {
            get => _isShowOverlay;
            set => SetProperty(ref _isShowOverlay, value);
        }

        /// <summary>
        /// Server helper used both for the tree request and for file downloads.
        /// </summary>
        private Brireria.Bll.PingBoss.PingBossServer _pingBossServer = new Brireria.Bll.PingBoss.PingBossServer();
        /// <summary>
        /// Flat list of matching file nodes from the last search; it is cleared at the start of
        /// each search and read by the search-mode download.
        /// </summary>
        private List<RcfgxTreeNodeV2> _searchTreeNodes = new List<RcfgxTreeNodeV2>();
        /// <summary>
        /// Cached top-level nodes of the cloud tree, sorted by their pinyin key; replaced on each
        /// load and set to null by Dispose.
        /// </summary>
        private List<RcfgxTreeNodeV2> _rcfgxTreeNodes = new List<RcfgxTreeNodeV2>();
        /// <summary>
        /// Root breadcrumb label; it is an empty string when the resource is missing, which still
        /// splits into one segment.
        /// </summary>
        private string _fileTip = ResourceDictionaryManager.GetResource("ColudFile")??"";
        /// <summary>
        /// Set by Dispose so a running load returns after its first request instead of updating the
        /// view.
        /// </summary>
        private bool _isClose = false;

        /// <summary>
        /// Folder whose children are shown, set by SetPathSegments; search below the root and
        /// node-mode download both read it, and returning to the root does not reset it.
        /// </summary>
        private RcfgxTreeNodeV2 _currentNode;
        public ICommand DataGridLoaded
        {
            get
            {
                // A new command is built on each get, and it can always execute.
                return new DelegateCommand<object>(OnDataGridLoaded, (arg) =>
                {
                    return true;
                });
            }
        }

        public ICommand DowmLoadCommand
        {
            get
            {
                return new DelegateCommand<object>(DowmLoadCMD, (arg) =>
                {
                    return true;
                });
            }
        }
        /// <summary>
        /// Invoked on the UI thread after a successful download.
        /// </summary>
        public Action LoadCloseAction { get; set; }

        public ICommand SelectPathSegmentCommand { get; set; }
        /// <summary>
        /// Cuts the breadcrumb after the first entry equal to the clicked segment, so with a
        /// repeated folder name the earliest one wins; an unknown segment leaves the path as it is,
        /// and the current folder is shown again either way.
        /// </summary>
        private void SelectPathSegment(string segment)
        {
            // 查找当前路径段的索引
            var index = PathSegments.IndexOf(segment);

            if (index >= 0)
            {
                // 使用 while 循环移除多余的路径段，直到只剩下当前路径段
                while (PathSegments.Count > index + 1)
                {
                    PathSegments.RemoveAt(PathSegments.Count - 1);
                }
            }
            SetPathSegments();
        }
        public ICommand PathBackSegmentCommand { get; set; }
        /// <summary>
        /// Rebuilds the path from the root label, trims it to its first entry, then shows the
        /// top-level list.
        /// </summary>
        private void PathBackSegment(string segment)
        {
            PathSegments = new ObservableCollection<string>(_fileTip.Split('\\').ToList());
            if (PathSegments.Count >= 2)
            {
                for (int i = PathSegments.Count - 1; i >= 1; i--)
                {
                    PathSegments.RemoveAt(PathSegments.Count - 1);
                }

            }
            SetPathSegments();
        }
        public ICommand RowCommand { get; set; }

        /// <summary>
        /// A click on a file marks it selected; a click on a leaf stops there and clears the
        /// selection if it is a folder with nothing to show; any other row is a folder with visible
        /// content, so its name is pushed and its children are shown.
        /// </summary>
        private void RowClickCMD(object obj)
        {
            Models.ScanBoardModels.CloundScanBoardFile data = obj as Models.ScanBoardModels.CloundScanBoardFile;
            if (data == null) return;

            if (data.IsFile)
            {
                data.IsSelected = true;
            }
            if (data.IsLeafNode)
            {
                if (!data.IsFile)
                {
                    SelectedScanBoardFile = null;
                }
                return;
            }
            PathSegments.Add(data.FileName);
            SetPathSegments();
        }
        public CloudFlieViewMode()
        {
            // Start at the root breadcrumb; the tree stays empty until LoadFileByCloud runs.
            PathSegments = new ObservableCollection<string>(_fileTip.Split('\\').ToList());
            SelectPathSegmentCommand = new DelegateCommand<string>(SelectPathSegment, ((arg) => { return true; }));
            PathBackSegmentCommand = new DelegateCommand<string>(PathBackSegment, ((arg) => { return true; }));
            RowCommand = new DelegateCommand<object>(RowClickCMD, ((arg) => { return true; }));
        }

        public void LoadFileByCloud()
        {
            _isClose = false;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            IsShowOverlay = true;
            // The request and tree conversion run on a worker thread, and UI list changes go
            // through the dispatcher.
            Task.Factory.StartNew(() =>
            {
                //请求异常时增加请求机制
                bool isGetRcfgx = true;
                // The language setting picks one of two endpoints, and a null response leads to
                // exactly one repeat of the same request.
                var rcfgxTreeNodeRes = Config.CommonAppConfig.AppCurrentLanguage == Config.LanguageType.ZH ? _pingBossServer.GetRcfgxResponseNew("https://www.cloud-files.example/backend/lct-api/wholesales/base-info") : _pingBossServer.GetRcfgxResponseNew("https://us.cloud-gateway.example/gateway/apis?calrano=djEvY2FyZTIwd2ViLWJhY2tlbmQvYXBpL2xjdC1hcGkvd2hvbGVzYWxlcy9iYXNlLWluZm8vb3ZlcnNlYT9pc0Zpcm13YXJlUGFja2FnZT0x");
                // Stops without touching the view if Dispose ran during the request, so the retry
                // and conversion are skipped.
                if (_isClose) return;
                if (rcfgxTreeNodeRes is null)
                {
                    rcfgxTreeNodeRes = Config.CommonAppConfig.AppCurrentLanguage == Config.LanguageType.ZH ? _pingBossServer.GetRcfgxResponseNew("https://www.cloud-files.example/backend/lct-api/wholesales/base-info") : _pingBossServer.GetRcfgxResponseNew("https://us.cloud-gateway.example/gateway/apis?calrano=djEvY2FyZTIwd2ViLWJhY2tlbmQvYXBpL2xjdC1hcGkvd2hvbGVzYWxlcy9iYXNlLWluZm8vb3ZlcnNlYT9pc0Zpcm13YXJlUGFja2FnZT0x");
                }
                // Nodes are ordered by GetTotalPingYin so Chinese names sort by pinyin spelling,
                // and the null key of an empty name sorts first; a null or empty result shows the
                // failure warning instead of a list.
                _rcfgxTreeNodes = new CloundRcfgxTreeConvert().ConverToTreeNode(rcfgxTreeNodeRes)?.OrderBy(r => GetTotalPingYin(r.Name)).ToList();
                if (_rcfgxTreeNodes == null || _rcfgxTreeNodes.Count == 0)
                {
                    isGetRcfgx = false;
                }
                if (isGetRcfgx)
                {
                    GetFileList();
                }
                else
                {
                   Application.Current.Dispatcher.Invoke(() =>
                    {
                        UI.Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_LoadCouldFailedTip"),UI.Common.Enum.ResultType.Warning);
                    });
                }
                IsShowOverlay = false;
            });
        }
        private void GetFileList()
        {
           // Shows the cached top-level nodes; Dispatcher.Invoke blocks the calling thread until
           // the UI thread has built the list.
           Application.Current.Dispatcher.Invoke(() =>
            {
                SetUIFile(_rcfgxTreeNodes);
            });
        }

        /// <summary>
        /// Turns the breadcrumb into a tree node: one entry means the top level; otherwise
        /// PathSegments[1] is matched among top-level nodes and each later entry among the previous
        /// node's children. Example: path [root, A, B] finds A at the top level, then B among A's
        /// children, and lists B's children. A name that is not found makes the node null, and
        /// UpdateFileList then drops the last entry.
        /// </summary>
        private void SetPathSegments()
        {
            if (PathSegments == null || PathSegments.Count == 0) return;
            if (PathSegments.Count == 1)
            {
                GetFileList();
                return;
            }

            _currentNode = _rcfgxTreeNodes?.Find(c => c.Name == PathSegments[1]);//第二个时根节点
            if (_currentNode == null) return;
            for (int i = 2; i < PathSegments.Count; i++)//从第三个开始循环
            {
                if (_currentNode != null && _currentNode.Childs != null && _currentNode.Childs.Count > 0)
                {
                    _currentNode = FindClickTreeNode(PathSegments[i], _currentNode.Childs);
                }
            }
            UpdateFileList(_currentNode);
        }
        /// <summary>
        /// Shows a node's children. A null node, or one without children, leaves the list as it was
        /// and removes the entry equal to the last breadcrumb, which undoes the push made by a row
        /// click.
        /// </summary>
        private void UpdateFileList(RcfgxTreeNodeV2 node)
        {
            Application.Current.Dispatcher.Invoke(() =>
             {
                 if (node == null || node.Childs == null || node.Childs.Count == 0)
                 {
                     PathSegments.Remove(PathSegments.LastOrDefault());
                     return;
                 }
                 _scanBoardFileList.Clear();
                 SetUIFile(node.Childs);
             });
        }
        /// <summary>
        /// Rebuilds the bound list from the given nodes: RcfgxFile nodes become loadable files,
        /// UpdateFile nodes become folders, and any other type is skipped. With isRcfgx true, which
        /// is used for search results, only files are added.
        /// </summary>
        private void SetUIFile(List<RcfgxTreeNodeV2> items, bool isRcfgx = false)
        {
            // Clearing the selection also disables loading until a file is picked from the new
            // list.
            SelectedScanBoardFile = null;
            _scanBoardFileList.Clear();
            IsAllPath = true;
            for (int i = 0; i < items?.Count; i++)
            {
                MonitorControl.Models.ScanBoardModels.CloundScanBoardFile model = new MonitorControl.Models.ScanBoardModels.CloundScanBoardFile();
                model.FileName = items[i].Name;
                model.FileSize = items[i].FileSize;
                // A zero timestamp shows as a dash; any other value is Unix milliseconds,
                // formatted as yyyy.MM.dd HH:mm:ss at offset zero because FromUnixTimeMilliseconds
                // returns a zero-offset value.
                if (items[i].UpDateTime == 0)//--代理升级文件
                {
                    model.ModifiyTime = $"-";
                }
                else
                {
                    DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(items[i].UpDateTime);
                    model.ModifiyTime = dateTimeOffset.ToString("yyyy.MM.dd HH:mm:ss");
                }
               
                if (items[i].NodeType == TreeNodeType.RcfgxFile)
                {
                    model.IsFile = true;
                    // Location comes from FilePathNmae, which SearchTreeNode overwrites with the
                    // slash-joined folder path of a match.
                    model.Location = items[i].FilePathNmae;
                }
                   
                else if (items[i].NodeType == TreeNodeType.UpdateFile)
                {
                    model.IsFile = false;
                }
                else
                {
                    continue;
                }

                if (model.IsFile)
                {
                    IsAllPath = false;
                }
                // A node with no children is a leaf and cannot be entered.
                if (items[i].Childs == null || items[i].Childs.Count == 0)
                {
                    model.IsLeafNode = true;
                }
                else
                {
                    // A folder counts as a leaf when every child is a Directory node, which the
                    // list skips, so it can be entered when it holds a file or a folder to show.
                    if (items[i].Childs.Find(c => c.NodeType != TreeNodeType.Directory) != null)
                    {
                        model.IsLeafNode = false;
                    }
                    else
                    {
                        model.IsLeafNode = true;
                    }
                }
                // Each row reports its own selection back, so the selected file and the load flag
                // follow the row's state.
                model.SelectedChanged += (CloundScanBoardFile data) =>
                {
                    SelectedScanBoardFile = data;
                };

                if (isRcfgx)
                {
                    if (model.IsFile)
                    {
                        _scanBoardFileList.Add(model);
                    }
                }
                else
                {
                    _scanBoardFileList.Add(model);
                }
            }
           
            // Assigning the same instance again raises the ScanBoardFileList change notice for the
            // view.
            ScanBoardFileList = _scanBoardFileList;
        }

        /// <summary>
        /// Linear scan that returns the first node with exactly this name, or null.
        /// </summary>
        private RcfgxTreeNodeV2 FindClickTreeNode(string NodeName, List<RcfgxTreeNodeV2> treeNodes)
        {
            RcfgxTreeNodeV2 clickNode = null;
            foreach (var node in treeNodes)
            {
                if (node.Name == NodeName)
                {
                    clickNode = node;
                    break;
                }
            }
            return clickNode;
        }
        /// <summary>
        /// Builds a sort key: each character the pinyin library accepts becomes its first reading,
        /// lowercased and with its last character (the tone digit) removed; every other character
        /// is kept as it is. For example, a character whose first reading is ZHONG1 followed by "a"
        /// gives "zhonga". Null or empty input returns null.
        /// </summary>
        public string GetTotalPingYin(string str)
        {
            if (string.IsNullOrEmpty(str)) return null;

            List<string> pinyins = new List<string>();
            int start = 0;
            for (int end = 0; end < str.Length; end++)
            {
                if (ChineseChar.IsValidChar(str[end]))
                {
                    if (end > start)
                    {
                        pinyins.Add(str.Substring(start, end - start));
                    }
                    ChineseChar chineseChar = new ChineseChar(str[end]);
                    pinyins.Add(chineseChar.Pinyins.First().Substring(0, chineseChar.Pinyins.First().Length - 1).ToLower());
                    start = end + 1;
                }
                else
                {
                    pinyins.Add(str[end].ToString());
                    start = end + 1;
                }
            }
            if (start < str.Length)
            {
                pinyins.Add(str.Substring(start));
            }

            return string.Join("", pinyins);
        }

        /// <summary>
        /// Empty text restores the folder view. At the root every top-level node is searched,
        /// otherwise only the current folder's subtree, and the results replace the list on the UI
        /// thread, showing files only.
        /// </summary>
        private void OnSearchTextChanged(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                SetPathSegments();
                return;
            }
            if (PathSegments == null || PathSegments.Count == 0) return;
            _searchTreeNodes.Clear();
            if (PathSegments.Count == 1)
            {
                for (int i = 0; i < _rcfgxTreeNodes?.Count; i++)
                {
                    SearchTreeNode(_searchTreeNodes, _rcfgxTreeNodes[i], searchText);
                }
            }
            else
            {
                SearchTreeNode(_searchTreeNodes, _currentNode, searchText);
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                _scanBoardFileList.Clear();
                SetUIFile(_searchTreeNodes, true);
            });
        }
        /// <summary>
        /// Adds matching files under source to searchTreeNodes and returns true only for a matching
        /// RcfgxFile, so folders never appear among the results. Matching is a case-sensitive
        /// substring test on the name, and Directory nodes are neither matched nor entered.
        /// Example: folder A holds folder B, which holds x.cfg; with key "x", B's loop matches
        /// x.cfg, sets its path to "/A/B/x.cfg" and adds it. Matches nested deeper are added before
        /// a folder's direct matches.
        /// </summary>
        private bool SearchTreeNode(List<RcfgxTreeNodeV2> searchTreeNodes, RcfgxTreeNodeV2 source, string key,string parentName="")
        {
            // An empty key counts as a match without recording a path; OnSearchTextChanged never
            // passes one.
            if(string.IsNullOrEmpty(key))
            {
                return true;
            }
            if(source.NodeType== MonitorControl.Models.ScreenConfig.TreeNodeType.RcfgxFile)
            {
                if(source.Name.Contains(key))
                {
                    source.FilePathNmae = parentName + "/" + source.Name;
                    return true;
                }
            }
            if(source.NodeType== MonitorControl.Models.ScreenConfig.TreeNodeType.UpdateFile)
            {
                var childs = source.Childs;
                List<RcfgxTreeNodeV2> Filters = new List<RcfgxTreeNodeV2>();
                parentName = parentName + "/" + source.Name;
                for (int i = 0; i < childs?.Count; i++)
                {
                    RcfgxTreeNodeV2 item = childs[i];
                    if (SearchTreeNode(searchTreeNodes, item, key, parentName))
                    {
                        Filters.Add(item);
                    }
                }
                if (Filters.Count>0)
                {
                    searchTreeNodes.AddRange(Filters);
                }
            }
            return false;
        }
        private void OnDataGridLoaded(object obj)
        {

        }



        /// <summary>
        /// The download source follows the search state: with search text the node comes from the
        /// last search results, otherwise from the current folder's children.
        /// </summary>
        private void DowmLoadCMD(object obj)
        {

            if (string.IsNullOrEmpty(_searchText))
            {
                NodeDowmLoadCMD();
            }
            else
            {
                SearchDowmLoadCMD();
            }
        }
        private void SearchDowmLoadCMD()
        {
            if (_searchTreeNodes == null || _searchTreeNodes.Count == 0) return;
            // Matches by file name only, so when equal names sit in different folders the first
            // search hit is downloaded.
            var sourceNode = _searchTreeNodes.Find(c => c.Name == _selectedScanBoardFile.FileName);
            if (sourceNode == null) return;
            CouldDownLoadFilePath = _pingBossServer.GetTempFilePath(_selectedScanBoardFile.FileName);
            DownLoadRcfgx(sourceNode.FileContent.FilePath);
        }
        private void NodeDowmLoadCMD()
        {

            // Nothing happens without a current folder with children and a selected file.
            if (_currentNode == null || _currentNode.Childs == null || _currentNode.Childs.Count == 0 || _selectedScanBoardFile == null)
            {
                return;
            }

            var sourceNode = _currentNode.Childs.Find(c => c.Name == _selectedScanBoardFile.FileName);
            if (sourceNode == null)
            {
                return;
            }
            CouldDownLoadFilePath = _pingBossServer.GetTempFilePath(_selectedScanBoardFile.FileName);
            DownLoadRcfgx(sourceNode.FileContent.FilePath);
        }
        /// <param name="retryCount">重试次数</param>
        private void DownLoadRcfgx(string url,int retryCount=2)
        {
            IsShowOverlay = true;
            Task.Factory.StartNew(() =>
            {
                bool sucess = false;
                while (retryCount > 0)
                {
                   sucess= _pingBossServer.DownLoadResponse(CouldDownLoadFilePath, url);
                    if (sucess)
                    {
                        break;
                    }
                    retryCount--;
                }
               IsShowOverlay = false;
                if (sucess)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        LoadCloseAction?.Invoke();
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        UI.Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_LoadFailedTip"), UI.Common.Enum.ResultType.Warning);
                    });
                }
               
            });
        }
         /// <summary>
         /// Sets _isClose so an in-flight load stops after its request returns, then empties the
         /// cached lists and drops them.
         /// </summary>
         public void Dispose()
        {
            _isClose = true;
            ScanBoardFileList.Clear();
            _scanBoardFileList = null;
            PathSegments.Clear();
            _currentNode = null;
            _searchTreeNodes.Clear();
            _rcfgxTreeNodes.Clear();
            _rcfgxTreeNodes = null;
        }
    }
}
