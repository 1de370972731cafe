/*
 * Prepares an imported playlist for local playback and collects the files it still needs.
 * GetMediaFiles walks every scene and widget container, rescales layouts to percentages, and sends
 * each widget by type to MediaWidgetRecover, ArchTextWidgetRecover, ProcessPictureGroup or
 * PictureGroupToPictureContainer. Those helpers rewrite source paths in place to local folders and
 * append a DesUnit to the shared mediaList for each file they queue. Empty containers and pages
 * are removed after iteration, scene and program durations are recomputed, and pattern borders are
 * resolved. The playlist is changed in place, so the caller gets the altered object plus the list
 * of files to fetch.
 */
using System.Collections.ObjectModel;
using System.IO;
using Brireria.Base.DB.DAL.DBModels;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.DbAccess.Media;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;
using Config;

namespace Brireria.Core.ProgramImport.Common;

public static class ImportProgram
{
    /// <summary>
    ///     获取节目单媒体文件， 媒体资源完全匹配的需要装文件MD5
    /// </summary>
    /// <param name="playList"></param>
    /// <param name="isLocalImport">是否为本地导入</param>
    /// <returns></returns>
    public static List<DesUnit>? GetMediaFiles(PlayListData? playList, bool isLocalImport = false)
    {
        // Returns null rather than an empty list both here and when every page ends up removed, so
        // callers must treat null as nothing to import.
        if (playList == null || playList.SceneItems == null || playList.SceneItems.Count == 0)
        {
            NLogHelper.LogInfo("playList is null");
            return null;
        }

        var playListWidth = playList.Width;
        var playListHeight = playList.Height;
        var mediaStoreDataAccess = new MediaStoreDataAccess();
        var mediaList = new List<DesUnit>();
        // Pages are gathered here and removed from SceneItems only after the loop, because
        // removing from a collection while enumerating it with foreach would throw.
        var blankPages = new List<SceneData>(); //空白页
        foreach (var sceneData in playList.SceneItems)
        {
            //缩略图处理
            if (!string.IsNullOrEmpty(sceneData.Thumbnail) &&
                (sceneData.Thumbnail.ToLower().EndsWith(".jpg") || sceneData.Thumbnail.ToLower().EndsWith(".png")))
            {
                var thumbnailPath =
                    CommonFolderHelper.GetThumbnailPath(Path.GetFileName(sceneData.Thumbnail), playList.Uuid);

                // A thumbnail download is queued only when no file exists at the per-playlist
                // thumbnail path; its Md5 is the text before the first dot, so "abc.jpg" gives
                // "abc".
                if (!FileHelper.IsExistFile(thumbnailPath))
                    mediaList.Add(new DesUnit
                    {
                        ProgramName = playList.Name,
                        Name = sceneData.Thumbnail,
                        FileName = sceneData.Thumbnail,
                        Url = thumbnailPath,
                        Type = "Thumbnail",
                        Size = 1024,
                        Md5 = sceneData.Thumbnail.Split('.').ElementAt(0)
                    });

                // Thumbpath is set even when no download was queued, with an empty string in place
                // of the playlist id.
                sceneData.Thumbpath =
                    CommonFolderHelper.GetThumbnailPath(Path.GetFileName(sceneData.Thumbnail), "");
            }

            var pageData = sceneData.Page;

            // Null containers are replaced with an empty collection so the blank-page check below
            // can count them.
            pageData.WidgetContainers ??= new ObservableCollection<WidgetContainerData>();

            //空白页
            if (sceneData.Page.WidgetContainers.Count == 0)
            {
                NLogHelper.LogInfo($"SceneData is blank page (WidgetContainers is empty)");

                // Online imports drop a blank page; local imports keep it, and unless it already
                // has a positive Duration, give it the DURATION rule with a Duration of 10000.
                if (!isLocalImport) //如果是本地导入，则不删除空白页,仅修改其属性
                {
                    blankPages.Add(sceneData);
                }
                else
                {
                    if (sceneData.Duration is > 0) continue;
                    sceneData.Rules = PlayRule.DURATION.ToString();
                    sceneData.Duration = 10000;
                }

                continue;
            }

            // Containers and widgets are marked here and removed after their loops, because
            // editing WidgetContainers or Widgets during foreach would throw; replacement
            // containers are likewise appended only after the loop.
            var itemsToRemove = new List<WidgetContainerData>(); //处理后为空的widgetContainerData，需要删除

            var newWidgetContainerDatas = new List<WidgetContainerData>();

            var z_Order = 0;

            foreach (var widgetContainerData in sceneData.Page.WidgetContainers)
            {
                //从PlayListData.Scene.WidgetContainers.Widget 提取媒体文件，并替换为本地文件
                if (widgetContainerData.Contents?.Widgets == null || widgetContainerData.Contents.Widgets.Count == 0)
                {
                    NLogHelper.LogInfo(
                        $"WidgetContainerData.Contents.Widgets is empty ");
                    itemsToRemove.Add(widgetContainerData);
                    continue;
                }

                // The layout is rescaled against the playlist width and height before the widget
                // loop, so a container built from a picture group takes the already rescaled
                // layout.
                Layout layer = new();
                layer.SetxyzwhPercent((int)playListWidth, (int)playListHeight, widgetContainerData.Layout.x,
                    widgetContainerData.Layout.y, widgetContainerData.Layout.width, widgetContainerData.Layout.height);
                widgetContainerData.Layout = layer;
                // Each kept container takes the next z-order, and a picture-group replacement
                // draws from the same counter: with a group inside container 1, container 0 gets
                // 0, container 1 gets 1, the replacement 2 and the next container 3.
                widgetContainerData.ZOrder = z_Order++;

                var itemsDtRemove = new List<WidgetData>();
                foreach (var widgetData in widgetContainerData.Contents.Widgets)
                {
                    // Durations under 1000 are multiplied by 1000, so 5 becomes 5000 while 1500
                    // stays as it is; zero stays zero.
                    if (widgetData.Duration < 1000)
                        widgetData.Duration *= 1000;

                    // Plain picture, audio and video widgets go through MediaWidgetRecover and
                    // skip the icon assignment at the end of this loop, keeping the preview set
                    // there.
                    if (widgetData.Type == MediaTypeEnum.PICTURE.ToString() ||
                        widgetData.Type == MediaTypeEnum.AUDIO.ToString()
                        || widgetData.Type == MediaTypeEnum.VIDEO.ToString())
                    {
                        MediaWidgetRecover(widgetData, mediaStoreDataAccess,
                            mediaList);
                        continue;
                    }

                    // A picture group whose OriginalType is ARCH_TEXT is returned to that type by
                    // ArchTextWidgetRecover instead of being split into pictures.
                    if (widgetData.Type == MediaTypeEnum.PICTURE_GROUP.ToString() &&
                        widgetData.OriginalType == MediaTypeEnum.ARCH_TEXT.ToString())
                    {
                        ArchTextWidgetRecover(widgetData, mediaList);
                        continue;
                    }

                    if (widgetData.Type == MediaTypeEnum.PICTURE_GROUP.ToString() ||
                        widgetData.Type == MediaTypeEnum.PICTURE_GROUP.ToString())
                    {
                        //本地导入需求(当前媒体资源是办公类型的话)：将办公在本地基础形式的PictureGroup类型转换式每张图片一个widget，
                        if (isLocalImport && widgetData.Type == MediaTypeEnum.PICTURE_GROUP.ToString())
                        {
                            MediaWidgetRecover(widgetData, mediaStoreDataAccess,
                                mediaList, true);
                            ProcessPictureGroup(widgetData, mediaList);
                            continue;
                        }

                        // Otherwise the group widget leaves its container and its pictures move
                        // into a new container from PictureGroupToPictureContainer; the widget is
                        // marked for removal even when that call returns null.
                        itemsDtRemove.Add(widgetData);
                        WidgetContainerData? newWidgetContainerData = PictureGroupToPictureContainer(playList,
                            widgetContainerData, z_Order++, widgetData, mediaList);
                        if (newWidgetContainerData == null)
                            continue;

                        newWidgetContainerDatas.Add(newWidgetContainerData);
                        continue;
                    }

                    // Counter widgets take their preview from TimerMedia metadata; other types
                    // that parse as MediaTypeEnum get that type's icon, and types that don't parse
                    // keep their ShowPic.
                    if (widgetData.Type == MediaTypeEnum.COUNT_TIMER.ToString())
                    {
                        TimerMedia? timerMedia = widgetData.GetMetadata<TimerMedia>();
                        if (timerMedia != null)
                        {
                            widgetData.ShowPic = timerMedia.GetShowPic();
                        }
                    }
                    else if (Enum.TryParse(typeof(MediaTypeEnum), widgetData.Type, out object? type))
                    {
                        widgetData.ShowPic = IconHelper.GetIconPath((MediaTypeEnum)type);
                    }
                }

                //这里为了减少资源消耗，移除掉不需要展示的媒体
                foreach (var itemDtRemove in itemsDtRemove)
                {
                    NLogHelper.LogInfo(
                        $"{widgetContainerData.Uuid.ToString()} remove widgetData.Type:{itemDtRemove.Type}, widgetData.Name:{itemDtRemove.Name}");
                    widgetContainerData.Contents.Widgets.Remove(itemDtRemove);
                }

                // 没有任何媒体，需要被移除
                if (widgetContainerData.Contents.Widgets.Count == 0)
                    itemsToRemove.Add(widgetContainerData);

                // Remaining widgets are renumbered from 1 in list order, closing gaps left by
                // removals.
                for (var i = 0; i < widgetContainerData.Contents.Widgets.Count; i++)
                {
                    widgetContainerData.Contents.Widgets[i].ZOrder = i + 1;
                }
            }

            foreach (var itemToRemove in itemsToRemove)
            {
                NLogHelper.LogInfo(
                    $"{sceneData.Uuid.ToString()} remove widgetContainerData.Uuid:{itemToRemove.Uuid}");
                sceneData.Page.WidgetContainers.Remove(itemToRemove);
            }

            if (newWidgetContainerDatas.Count > 0)
            {
                // Replacement containers go after the existing ones, so a page whose only
                // container held a picture group still has a container and is kept.
                sceneData.Page.WidgetContainers.TryAddAll(newWidgetContainerDatas);
            }

            // 容器里面没有任何媒体，需要被移除
            if (sceneData.Page.WidgetContainers == null || sceneData.Page.WidgetContainers.Count == 0)
            {
                NLogHelper.LogInfo(
                    $"SceneData.Page.WidgetContainers is empty ");
                blankPages.Add(sceneData);
                continue;
            }

            // 计算的媒体的播放时长
            sceneData.Duration = Program.Utils.GetTotalDurationBySceneItem(sceneData);
        }

        //移除空白页
        foreach (var blankPage in blankPages)
        {
            NLogHelper.LogInfo(
                $"{playList.Uuid.ToString()} remove sceneItem.Uuid:{blankPage.Uuid}");
            playList.SceneItems.Remove(blankPage);
        }

        if (playList.SceneItems == null || playList.SceneItems.Count == 0)
        {
            NLogHelper.LogInfo($"{playList?.Uuid?.ToString()} program {playList?.Name} not found pages");
            return null;
        }

        //计算节目的播放时长
        var duration = 0L;
        // Program duration is the sum of the remaining scene durations with null counted as zero,
        // so 10000 and 25000 are stored as "35000" in playList.Duration.
        foreach (var sceneData in playList.SceneItems)
        {
            duration += sceneData.Duration ?? 0;
        }

        //增加背景信息
        foreach (var sceneData in playList.SceneItems)
        {
            foreach (var container in sceneData.Page.WidgetContainers)
            {
                // A border whose BorderSource matches a pattern's Svalue takes that pattern's
                // style and image path as both current and original source; borders with no match
                // are left unchanged.
                var findBgs = MemberValue.PatternBorderStyles.FirstOrDefault(x => x.Svalue == container.Border.BorderSource);
                if (findBgs == null) continue;
                container.Border.Style = findBgs.Mvalue;
                container.Border.BorderSource = findBgs.ImagePath;
                container.Border.OriginalBorderSource = findBgs.ImagePath;
            }
        }

        playList.Duration = duration.ToString();
        return mediaList;
    }

    /// <summary>
    /// 处理图片组类型.转换后只包含图片
    /// </summary>
    /// <param name="widgetData"></param>
    /// <param name="mediaList"></param>
    private static void ProcessPictureGroup(WidgetData widgetData, List<DesUnit> mediaList)
    {
        // Does nothing without OfficeData metadata. OfficeOrgPath takes whatever
        // OriginalDataSource MediaWidgetRecover left, and each image is queued and repointed to
        // OfficeImagesFolder/<office file name>/<image name>, so page1.png of report.pptx maps to
        // OfficeImagesFolder/report.pptx/page1.png.
        OfficeData? officeData = widgetData.GetMetadata<OfficeData>();
        if (officeData != null)
        {
            officeData.OfficeOrgPath = widgetData.OriginalDataSource;
            var fileName = Path.GetFileName(widgetData.OriginalDataSource!);
            var newImagePath = new List<string>();
            foreach (var imagePath in officeData.ImagePaths)
            {
                DesUnit mediaSource = new()
                {
                    Name = Path.GetFileName(imagePath),
                };
                mediaSource.FileName = mediaSource.Name;
                mediaSource.Url = Path.Combine(CommonFolderHelper.OfficeImagesFolder, fileName, mediaSource.Name);
                mediaSource.DesType = DesUnitType.Media;
                mediaSource.Type = MediaTypeEnum.PICTURE_GROUP.ToString();

                mediaList.Add(mediaSource);
                newImagePath.Add(mediaSource.Url);
            }

            officeData.ImagePaths = newImagePath;
            widgetData.ShowPic = officeData.GetShowPic();
        }
    }


    /// <summary>
    /// Resolves a media widget's file in three steps. If OriginalDataSource exists on disk it is
    /// kept and looked up in the media store by path: with a record only the preview comes from the
    /// record's Md5, without one a File-type unit pointing at that path is queued. Otherwise a
    /// media-folder copy named after DataSource is reused when both the file and a store record
    /// exist. Failing both, a Media-type download into the media folder is queued. Every queued
    /// unit takes its Md5 from DataSource's file name without extension.
    /// </summary>
    private static void MediaWidgetRecover(WidgetData widgetData, MediaStoreDataAccess mediaStoreDataAccess,
        List<DesUnit> mediaList, bool isOfficeControlLocalImport = false)
    {
        if (widgetData.OriginalDataSource == null)
        {
            NLogHelper.LogInfo($"OriginalDataSource == null，跳过处理");
            return;
        }
        //本地存在缓存媒体
        if (FileHelper.IsExistFile(widgetData.OriginalDataSource))
        {
            NLogHelper.LogInfo($"图片/视频文件已存在，跳过下载 {widgetData.OriginalDataSource}");

            var fsProcessCode = mediaStoreDataAccess.Select(x => x.FilePath == widgetData.OriginalDataSource)
                .FirstOrDefault();
            if (fsProcessCode == null)
            {
                var filename = FileHelper.GetFileName(widgetData.OriginalDataSource);
                DesUnit mediaInfo = new()
                {
                    Name = filename,
                    FileName = filename,
                    Url = widgetData.OriginalDataSource,
                    Type = widgetData.Type,
                    Size = widgetData.FileSize,
                    Md5 = Path.GetFileNameWithoutExtension(widgetData.DataSource),
                    DesType = DesUnitType.File
                };

                mediaList.Add(mediaInfo);
                widgetData.OriginalDataSource = mediaInfo.Url;
                widgetData.ShowPic = CommonFolderHelper.GetMediasThumbnailPath(mediaInfo.Md5 + ".jpg");
                return;
            }

            widgetData.ShowPic = CommonFolderHelper.GetMediasThumbnailPath(fsProcessCode.Md5 + ".jpg");
            return;
        }

        //本地文件不存在，但数据库存在记录
        //本地不存在媒体文件，但数据库内有记录，判断主标识是否为缓存媒体，  从新下载后覆盖widgetData.OriginalDataSource
        var filePath = CommonFolderHelper.GetMediaPath(Path.GetFileName(widgetData.DataSource));
        var pk = mediaStoreDataAccess.Select(x => x.FilePath == filePath).FirstOrDefault();
        if (FileHelper.IsExistFile(filePath) && pk != null)
        {
            widgetData.OriginalDataSource = filePath;
            widgetData.ShowPic = pk.ThumbPath;
            return;
        }

        DesUnit mediaSource = new()
        {
            Name = isOfficeControlLocalImport ? Path.GetFileName(widgetData.OriginalDataSource) :
                widgetData.DataSource,
            FileName = isOfficeControlLocalImport ? Path.GetFileName(widgetData.OriginalDataSource) :
                widgetData.DataSource
        };
        mediaSource.Url = CommonFolderHelper.GetMediaPath(Path.GetFileName(mediaSource.FileName));
        mediaSource.Type = widgetData.Type;
        mediaSource.Size = widgetData.FileSize;
        mediaSource.Md5 = Path.GetFileNameWithoutExtension(widgetData.DataSource);
        mediaSource.DesType = DesUnitType.Media;

        mediaList.Add(mediaSource);
        widgetData.OriginalDataSource = mediaSource.Url;
        widgetData.ShowPic = CommonFolderHelper.GetMediasThumbnailPath(mediaSource.Md5 + ".jpg");
    }

    private static void ArchTextWidgetRecover(WidgetData widgetData, List<DesUnit> mediaList)
    {
        RichTextInfo? richTextInfo = widgetData.GetMetadata<RichTextInfo>();
        // Without RichTextInfo metadata the widget is left unchanged and keeps its PICTURE_GROUP
        // type.
        if (richTextInfo == null)
        {
            NLogHelper.LogInfo(LogModuleType.DownAndLoadFile,
                $" RichTextInfo Convert container GetMetadata == null");
            return;
        }

        // Type goes back to OriginalType before the pictures are checked, so the widget leaves
        // here as an ARCH_TEXT widget.
        widgetData.Type = widgetData.OriginalType;
        if (richTextInfo.PictureListSource != null)
            foreach (var source in richTextInfo.PictureListSource)
            {
                //本地文件不存在
                if (!File.Exists(source.OriginalDataSource) &&
                    !File.Exists(CommonFolderHelper.GetMediaPath(Path.GetFileName(source.DataSource))))
                {
                    DesUnit mediaInfo = new()
                    {
                        Name = source.DataSource,
                        FileName = source.DataSource
                    };
                    mediaInfo.Url = CommonFolderHelper.GetMediaPath(Path.GetFileName(mediaInfo.FileName));
                    mediaInfo.Type = MediaTypeEnum.PICTURE.ToString();
                    mediaInfo.Size = widgetData.FileSize;
                    mediaList.Add(mediaInfo);

                    source.OriginalDataSource = mediaInfo.Url;
                }
                else if (!File.Exists(source.OriginalDataSource))
                    source.OriginalDataSource = CommonFolderHelper.GetMediaPath(Path.GetFileName(source.DataSource));
                else
                    NLogHelper.LogInfo(
                        $"文字点对点图片文件已存在，跳过下载 {source.OriginalDataSource}");
            }
    }

    /// <summary>
    /// Builds a replacement container holding one full-size PICTURE widget per picture in the
    /// group, so group "Ads" with three pictures yields Ads0, Ads1 and Ads2, each with a new Guid.
    /// Returns null when there is no PictureList metadata or no picture source list.
    /// </summary>
    private static WidgetContainerData? PictureGroupToPictureContainer(PlayListData playList,
        WidgetContainerData? widgetContainerData, int zOrder, WidgetData? widgetData,
        List<DesUnit> mediaList)
    {
        PictureList? pictureList = widgetData.GetMetadata<PictureList>();
        if (pictureList == null)
        {
            NLogHelper.LogInfo(LogModuleType.DownAndLoadFile,
                "officeData Convert container GetMetadata == null");
            return null;
        }

        var widgetContainerDataCopy = new WidgetContainerData();
        widgetContainerDataCopy.Layout = widgetContainerData.Layout;
        widgetContainerDataCopy.Name = widgetData.Name;
        widgetContainerDataCopy.ZOrder = zOrder;
        widgetContainerDataCopy.Border = widgetContainerData.Border;


        if (pictureList.PictureListSource != null)
        {
            var pictureIndex = 0;
            foreach (var pItem in pictureList.PictureListSource)
            {
                // Pictures are cached in a PICTURE_GROUP/<playlist Uuid> subfolder; a download is
                // queued only when neither the original path nor that cached file exists,
                // otherwise the existing path is used.
                var cacheMediaPath = CommonFolderHelper.GetCachePath(Path.GetFileName(pItem.DataSource),
                    Path.Combine(MediaTypeEnum.PICTURE_GROUP.ToString(), $"{playList.Uuid}"));
                //本地文件不存在
                if (!File.Exists(pItem.OriginalDataSource) && !File.Exists(cacheMediaPath))
                {
                    DesUnit mediaInfo = new()
                    {
                        Name = pItem.DataSource,
                        FileName = pItem.DataSource
                    };
                    mediaInfo.Url = cacheMediaPath;
                    mediaInfo.Type = MediaTypeEnum.PICTURE_GROUP.ToString();
                    mediaInfo.Size = widgetData.FileSize;
                    mediaList.Add(mediaInfo);

                    pItem.OriginalDataSource = mediaInfo.Url;
                }
                else if (!File.Exists(pItem.OriginalDataSource) && File.Exists(cacheMediaPath))
                {
                    pItem.OriginalDataSource = cacheMediaPath;
                }
                else
                    NLogHelper.LogInfo(
                        $"图片组文件已存在，跳过下载 {pItem.OriginalDataSource}");

                var widgetDataCopy = new WidgetData();
                widgetDataCopy.Uuid = Guid.NewGuid();
                widgetDataCopy.Name = $"{widgetData.Name}{pictureIndex++}";
                widgetDataCopy.Type = MediaTypeEnum.PICTURE.ToString();
                widgetDataCopy.DataSource = pItem.DataSource;
                widgetDataCopy.OriginalDataSource = pItem.OriginalDataSource;
                widgetDataCopy.Duration = pItem.Duration;
                // ShowPic points at the picture file itself, which may not exist yet if its
                // download was just queued.
                widgetDataCopy.ShowPic = pItem.OriginalDataSource;

                if (pItem.InAnimation != null)
                {
                    widgetDataCopy.InAnimation = new InAnimation
                    {
                        Type = pItem.InAnimation.Type,
                        Duration = pItem.InAnimation.Duration
                    };
                }

                // Each picture fills its whole container, taking only the screen size from the
                // container's layout.
                widgetDataCopy.Layout = new Layout
                {
                    screenWidth = widgetContainerData.Layout.screenWidth,
                    screenHeight = widgetContainerData.Layout.screenHeight,
                    x = "0%",
                    y = "0%",
                    width = "100%",
                    height = "100%",
                };
                widgetContainerDataCopy.Contents.Widgets.Add(widgetDataCopy);
            }

            return widgetContainerDataCopy;
        }

        NLogHelper.LogInfo(
            "officeData Convert container pictureListSource == null");
        return null;
    }
}
