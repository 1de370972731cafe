/*
 * Manages stored playlists (programs) through PlayListManager and edits the scenes, or pages, that
 * each list holds. Page edits follow one path: fetch the list by uuid, change its SceneItems, then
 * save the whole list with UpdatePlayList and return that call's bool. Reads by uuid and saves
 * take _lock, and AddNewPage holds it across both steps. Separately, SetDeviceModel picks a device
 * and builds the play repository that GetSyncPlay forwards to.
 */
using Config;
using System;
using System.Collections.Generic;
using System.Linq;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.Play;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Program;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using File = System.IO.File;

namespace BLL.Program;

public class PlayListService : Brireria.Base.Utils.Models.NormalSingleton<PlayListService>
{
    /// <summary>
    /// Guards uuid lookups and saves. Monitor locks are re-entrant, so AddNewPage can hold this
    /// lock while it calls GetPlayListDataByUuid and UpdatePlayList, which take it again on the
    /// same thread without deadlocking.
    /// </summary>
    private readonly object _lock = new object();

    //1.小界面选中设备
    public DeviceModel DeviceModel { get; set; }

    /// <summary>
    /// Set by either SetDeviceModel overload and null until then; while it is null, GetSyncPlay
    /// does nothing and its callback is never invoked.
    /// </summary>
    private IPlayRepository _playRepository;

    public void SetDeviceModel(Brireria.Bll.Model.Device.TreeItemModel treeItemModel)
    {
        // Only device nodes switch the device; any other tree item leaves DeviceModel and the
        // repository unchanged.
        if (treeItemModel is Brireria.Bll.Model.Device.TreeDeviceItemModel treeDeviceItemModel)
        {
            NLogHelper.LogInfo("PlayListService设置设备：" + treeDeviceItemModel.Name);
            DeviceModel = treeDeviceItemModel.DeviceModel;
            // A new DeviceControlRepositories is built on each call, so the repository follows the
            // last device set.
            var deviceControlRepositories = new brireria.Core.Device.DeviceControlRepositories(DeviceModel);
            _playRepository = deviceControlRepositories.PlayRepository;
        }
    }

    public void SetDeviceModel(DeviceModel deviceModel)
    {
        NLogHelper.LogInfo("PlayListService设置设备：" + deviceModel.Sn);
        DeviceModel = deviceModel;
        var deviceControlRepositories = new brireria.Core.Device.DeviceControlRepositories(DeviceModel);
        _playRepository = deviceControlRepositories.PlayRepository;
    }

    public void GetSyncPlay(Action<ResultData<SyncPlay>> onResult)
    {
        _playRepository?.GetSyncPlay(onResult);
    }

    //用来设置导航的节目页面，跳转节目界面的方法
    public Action NavigateToProgram { get; set; }


    public List<PlayListData> GetPlayListDatas()
    {
        // Returns null when PlayListManager.Instance is null, and CheckProgramNameIsExists treats
        // that as no programs.
        return PlayListManager.Instance?.QueryPlayLists();
    }

    /// <summary>
    /// 获取指定类型的节目列表
    /// </summary>
    /// <param name="programType"></param>
    /// <returns></returns>
    public List<PlayListData> GetPlayListDatasByProgramType(ProgramType programType)
    {
        return PlayListManager.Instance?.QueryPlayListsByProgramType(programType);
    }

    /// <summary>
    /// 获取指定uuid节目
    /// </summary>
    /// <param name="uuid"></param>
    /// <returns></returns>
    public PlayListData GetPlayListDataByUuid(string uuid)
    {
        lock (_lock)
        {
            return PlayListManager.Instance?.QueryPlayList(uuid);
        }
    }

    public bool AddPlayList(PlayListData data)
    {
        return PlayListManager.Instance.AddPlayList(data);
    }


    public bool UpdatePlayList(PlayListData data)
    {
        // 使用锁，确保每个更新操作是原子的
        lock (_lock)
        {
            // 保存节目信息到数据库
            return PlayListManager.Instance.ModifyPlayList(data);
        }
    }

    public bool DeletePlayList(string uuid)
    {
        // A null or empty uuid returns false here without reaching PlayListManager.
        if (string.IsNullOrEmpty(uuid))
        {
            return false;
        }

        return PlayListManager.Instance.DeletePlayList(uuid);
    }

    /// <summary>
    /// 创建默认节目，一个页面+一个场景（只写了一个页面哦,用于导入图片时候用到）
    /// </summary>
    /// <param name="Width"></param>
    /// <param name="Height"></param>
    /// <param name="isJTProgram"></param>
    /// <returns></returns>
    public bool CreateDefaultPlayList(int Width, int Height, out PlayListData playListData, out Guid pageUuid,
        bool isJTProgram = false)
    {
        NLogHelper.LogInfo("创建节目列表CreateDefaultPlayList");
        pageUuid = Guid.NewGuid();

        // 获取默认节目名称前缀
        string defaultPrefix = ResourceDictionaryManager.GetResource("Program_New");

        // Tracks the highest numeric suffix among existing names that start with the default
        // prefix, counting only lists of the same program type.
        int maxNumber = 0;
        var programs = PlayListManager.Instance?.QueryPlayListsByProgramType(isJTProgram
            ? ProgramType.JtProgram
            : ProgramType.Common);
        if (programs != null)
        {
            foreach (var program in programs)
            {
                // Example: with names prefix+2, prefix+7 and prefix+draft, only 2 and 7 parse, so
                // maxNumber ends at 7 and the new name gets suffix 8; with no matching names the
                // suffix is 1.
                if (program.Name.StartsWith(defaultPrefix) &&
                    int.TryParse(program.Name.Substring(defaultPrefix.Length), out int num) &&
                    num > maxNumber)
                {
                    maxNumber = num;
                }
            }
        }

        string newIndex = (maxNumber + 1).ToString();
        string newName = defaultPrefix + newIndex;
        // JT lists use the JtPlayListData subtype with JTProgramId 1; the name, size, uuid and
        // scene setup below are shared by both kinds.
        if (isJTProgram)
        {
            playListData = new Brireria.Core.Program.Models.JtPlayListData
            {
                JTProgramId = 1,
                ProgramType = ProgramType.JtProgram,
            };
        }
        else
        {
            playListData = new PlayListData
            {
                ProgramType = ProgramType.Common,
            };
        }

        playListData.Name = newName;
        playListData.Width = Width;
        playListData.Height = Height;
        playListData.Uuid = Guid.NewGuid().ToString();
        // The single default scene takes pageUuid as its uuid, which is how the caller finds the
        // page it must fill.
        var sceneData = new SceneData
        {
            Name = ResourceDictionaryManager.GetResource("Program_SceneDefaultName"),
            RepeatCount = 1,
            Page = new PageData
            {
                Name = ResourceDictionaryManager.GetResource("Program_Page") + "1",
            },
            Duration = 10 * 1000,
            Uuid = pageUuid
        };
        playListData.SceneItems.Add(sceneData);
        // The result is the bool from PlayListManager.AddPlayList; both out values are set even
        // when it returns false.
        return AddPlayList(playListData);
    }

    /// <summary>
    /// 添加节目页面
    /// </summary>
    /// <param name="pageName">页面名称</param>
    /// <param name="uuid">节目的uuid</param>
    /// <param name="pageUuid">创建的页面的uuid</param>
    /// <returns></returns>
    public bool AddNewPage(string pageName, string uuid, out Guid pageUuid, out int index)
    {
        lock (_lock)
        {
            // pageUuid and index are assigned before the lookup because out parameters must be set
            // on every path, including the false return.
            pageUuid = Guid.NewGuid();
            index = 0;
            var playlist = GetPlayListDataByUuid(uuid);
            if (playlist == null)
            {
                return false;
            }

            // The new page's index and OrderNumber equal the scene count before it is added, so a
            // list with three scenes gets index 3 at the end.
            index = playlist.SceneItems.Count;
            // The thumbnail file name comes from the new page uuid, and its path is built by
            // CommonFolderHelper from that name and the playlist uuid.
            var newPage = new SceneData()
            {
                Name = ResourceDictionaryManager.GetResource("Program_SceneDefaultName"),
                RepeatCount = 1,
                Page = new PageData()
                {
                    Name = pageName,
                },
                Duration = 10 * 1000,
                Uuid = pageUuid,
                OrderNumber = index,
                Thumbnail = $"{pageUuid}.jpg",
                Thumbpath = CommonFolderHelper.GetThumbnailPath($"{pageUuid}.jpg", uuid)
            };
            playlist.SceneItems.Add(newPage);
            // The save runs inside the outer lock, so no other locked lookup or update can run
            // between the read above and this write.
            return UpdatePlayList(playlist);
        }
    }

    /// <summary>
    /// 复制页面（把页面uuid改了，页面里面的内容的uuid改了，不然之前的内容可能会显示不出来）
    /// </summary>
    /// <param name="oldPageGuid"></param>
    /// <param name="newPageName"></param>
    /// <param name="uuid"></param>
    /// <param name="pageGuid"></param>
    /// <returns></returns>
    public bool CopyPage(Guid oldPageGuid, string newPageName, string uuid, out Guid pageGuid)
    {
        // The new guid is set even on failure and only refers to a saved page when true is
        // returned.
        pageGuid = Guid.NewGuid();
        var playlist = GetPlayListDataByUuid(uuid);
        if (playlist == null || playlist.SceneItems == null)
        {
            return false;
        }

        var page = playlist.SceneItems.FirstOrDefault(x => x.Uuid == oldPageGuid);
        if (page == null)
        {
            return false;
        }

        // Every widget inside each container of the object returned by CopyObject gets a new uuid,
        // so the copied widgets do not share uuids with the source page; Page.Widgets and the
        // container uuids are not changed here.
        var newPage = iJsonConvert.CopyObject(page);
        foreach (var widgetContainer in newPage.Page.WidgetContainers)
        {
            foreach (var widgetData in widgetContainer.Contents.Widgets)
            {
                widgetData.Uuid = Guid.NewGuid();
            }
        }

        newPage.Page.Name = newPageName;
        newPage.Uuid = pageGuid;
        // The copy is appended at the end of SceneItems, wherever the source page sits.
        playlist.SceneItems.Add(newPage);
        return UpdatePlayList(playlist);
    }

    /// <summary>
    /// 删除页面
    /// </summary>
    /// <param name="pageUuid"></param>
    /// <param name="uuid"></param>
    /// <returns></returns>
    public bool DeletePage(Guid pageUuid, string uuid)
    {
        var playlist = GetPlayListDataByUuid(uuid);
        if (playlist == null || playlist.SceneItems == null)
        {
            return false;
        }

        var page = playlist.SceneItems.FirstOrDefault(x => x.Uuid == pageUuid);
        if (page == null)
        {
            return false;
        }

        // Only the first scene with that uuid is removed; the remaining scenes keep their
        // OrderNumber values.
        playlist.SceneItems.Remove(page);
        return UpdatePlayList(playlist);
    }


    /// <summary>
    /// Shared lookup for the page checks: returns false when the playlist, its SceneItems or the
    /// matching scene is missing, with sceneData left null.
    /// </summary>
    private bool GetPage(Guid pageUuid, string uuid, out SceneData sceneData)
    {
        sceneData = null;
        var playlist = GetPlayListDataByUuid(uuid);
        if (playlist == null || playlist.SceneItems == null)
        {
            return false;
        }

        sceneData = playlist.SceneItems.FirstOrDefault(x => x.Uuid == pageUuid);
        if (sceneData == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 检查节目页面是否为空
    /// </summary>
    /// <param name="pageUuid"></param>
    /// <param name="uuid"></param>
    /// <returns></returns>
    public bool CheckProgramPageIsNull(Guid pageUuid, string uuid)
    {
        // A missing playlist or page, or a scene whose Page is null, falls through and counts as
        // empty.
        if (GetPage(pageUuid, uuid, out SceneData sceneData) && sceneData != null && sceneData.Page != null)
        {
            // A page is non-empty when Widgets or WidgetContainers has at least one entry, so a
            // container holding no widgets still counts.
            if ((sceneData.Page.Widgets != null && sceneData.Page.Widgets.Count > 0) ||
                (sceneData.Page.WidgetContainers != null && sceneData.Page.WidgetContainers.Count > 0))
            {
                //表示不为空
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// 检查节目是否为空
    /// </summary>
    /// <param name="uuid"></param>
    /// <returns></returns>
    public bool CheckProgramIsNull(string uuid)
    {
        if (string.IsNullOrEmpty(uuid))
        {
            return true;
        }

        var playlist = GetPlayListDataByUuid(uuid);
        if (playlist == null || playlist.SceneItems == null)
        {
            return true;
        }

        // A playlist is empty unless some scene's page has a widget or a container, so a list with
        // zero scenes yields true.
        var pageDatas = playlist.SceneItems.Select(x => x.Page).ToList();
        foreach (var pageData in pageDatas)
        {
            if (pageData != null)
            {
                if (pageData.Widgets != null && pageData.Widgets.Count > 0 ||
                    (pageData.WidgetContainers != null && pageData.WidgetContainers.Count > 0))
                {
                    //表示不为空
                    return false;
                }
            }
        }

        return true;
    }

    public bool CopyPlayList(ref PlayListData playListData)
    {
        // The passed object itself is rewritten: the playlist, each scene, container and widget
        // get new uuids and the creation time becomes now, and the object is then added as a new
        // list.
        playListData.Uuid = Guid.NewGuid().ToString();
        playListData.DesktopCreatetime = DateTime.Now;
        foreach (var sceneData in playListData.SceneItems)
        {
            sceneData.Uuid = Guid.NewGuid(); //更新节目场景uuid
            foreach (var widgetContainerData in sceneData.Page.WidgetContainers)
            {
                widgetContainerData.Uuid = Guid.NewGuid(); //更新控件容器uuid
                foreach (var widgetData in widgetContainerData.Contents.Widgets)
                {
                    widgetData.Uuid = Guid.NewGuid(); //更新控件uuid
                    if (widgetData.Type == MediaTypeEnum.HTML.ToString())
                    {
                        // HTML widgets whose source file exists get their own copy of that file,
                        // so the two lists no longer point at one file.
                        if (System.IO.File.Exists(widgetData.OriginalDataSource))
                        {
                            var folderPath = System.IO.Path.GetDirectoryName(widgetData.OriginalDataSource);
                            string fileType = System.IO.Path.GetExtension(widgetData.OriginalDataSource);
                            // Example: a source of /data/a/page.html becomes /data/a/<new widget
                            // uuid>.html in the same folder, and the original file is kept.
                            string fileName = widgetData.Uuid.ToString() + fileType;
                            if (folderPath != null)
                            {
                                string destinationFilePath = System.IO.Path.Combine(folderPath, fileName);
                                // File.Copy without the overwrite flag throws if the destination
                                // already exists, and any IO exception here leaves the method
                                // before AddPlayList runs.
                                File.Copy(widgetData.OriginalDataSource, destinationFilePath);
                                widgetData.OriginalDataSource = destinationFilePath;
                            }
                        }
                    }
                }
            }
        }

        return AddPlayList(playListData);
    }

    /// <summary>
    /// 检查节目名称是否存在
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool CheckProgramNameIsExists(string name)
    {
        var programs = GetPlayListDatas();
        if (programs == null)
        {
            return false;
        }

        // The comparison is exact and case-sensitive across all program types; the overload below
        // limits it to one type.
        return programs.Any(x => x.Name == name);
    }

    public bool CheckProgramNameIsExists(ProgramType programType, string name)
    {
        var programs = GetPlayListDatasByProgramType(programType);
        if (programs == null)
        {
            return false;
        }

        return programs.Any(x => x.Name == name);
    }


    /// <summary>
    /// 检查页面名称是否存在
    /// </summary>
    /// <returns></returns>
    public bool CheckPageNameIsExists(string playListUuid, string name)
    {
        if (string.IsNullOrWhiteSpace(playListUuid))
        {
            return false;
        }

        var playListData = GetPlayListDataByUuid(playListUuid);
        if (playListData != null)
        {
            // Matches page names exactly across all scenes of the list.
            return playListData.SceneItems.Select(x => x.Page.Name).Contains(name);
        }

        return false;
    }


    /// <summary>
    /// 更新页面的名称
    /// </summary>
    /// <param name="playListUuid"></param>
    /// <param name="pageUuid"></param>
    public bool UpdatePageName(string playListUuid, Guid? pageUuid, string oldName, string newName)
    {
        // A blank playlist uuid returns false; the page is then found by its uuid alone.
        if (string.IsNullOrWhiteSpace(playListUuid))
        {
            return false;
        }

        var playListData = GetPlayListDataByUuid(playListUuid);
        if (playListData != null)
        {
            var sceneData = playListData.SceneItems.FirstOrDefault(x => x.Uuid == pageUuid);
            if (sceneData != null)
            {
                sceneData.Page.Name = newName;
                // Returns the save result; false when the list or the page is not found.
                return UpdatePlayList(playListData);
            }
        }

        return false;
    }


    /// <summary>
    /// 刷新节目页面
    /// </summary>
    /// <param name="playListUuid"></param>
    /// <param name="pageUuids"></param>
    /// <returns></returns>
    public bool RefreshProgramPage(string playListUuid, List<Guid> pageUuids)
    {
        var playListData = GetPlayListDataByUuid(playListUuid);
        if (playListData != null)
        {
            // SceneItems is copied before Clear because the lookups below still need the old
            // scenes.
            var oldscenes = playListData.SceneItems.ToList();
            playListData.SceneItems.Clear();
            // The new order follows pageUuids: old [A, B, C] with [C, A] gives [C, A] and drops B,
            // while a uuid listed twice adds that scene twice.
            foreach (var pageUuid in pageUuids)
            {
                var sceneData = oldscenes.FirstOrDefault(x => x.Uuid == pageUuid);
                if (sceneData != null)
                {
                    playListData.SceneItems.Add(sceneData);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Device, $"{playListData.Name} 中未找到页面：{pageUuid}");
                    // A missing uuid returns before anything is saved, leaving the fetched object
                    // with only the scenes added so far.
                    return false;
                }
            }

            //更新节目的数据
            return UpdatePlayList(playListData);
        }
        else
        {
            NLogHelper.LogInfo(LogModuleType.Device, "未找到节目：" + playListUuid);
        }

        return false;
    }
}
