using System.Collections.ObjectModel;
using System.Reflection;
using BLL.Program;
using Brireria.Base.DB.DAL.DBModels;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Core.Program.DbAccess.Media;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.ViewModel.BottomTab;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs beneath the editor view: a GIF imported into the media list and a page list reordered
    /// by dragging. The view and the editor's view model hold WPF types, so the page list's own
    /// view model is driven and the save is the store call the editor makes.
    /// </summary>
    [Collection(nameof(ProgramCoreTests))]
    public class ProgramEditViewTests
    {
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

        public ProgramEditViewTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);

        [Fact]
        public void GifImportedToMediaListBecomesGifWidget()
        {
            var path = Path.Combine(_dir, "anim.gif");
            File.WriteAllBytes(path, new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 });

            var media = WidgetMediaStore.CreateByFile(path);

            Assert.Equal(MediaTypeEnum.GIF, media.MediaType);
        }

        [Fact]
        public void MediaUpdateIsReportedFailedOnceItsRecordIsRemoved()
        {
            var path = Path.Combine(_dir, "anim.gif");
            File.WriteAllBytes(path, new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 });
            var media = WidgetMediaStore.CreateByFile(path);
            var store = MediaStoreManager.GetInstance();
            Assert.True(store.AddMediaStore(media));
            Assert.True(store.UpdateMediaStore(media));
            Assert.True(store.RemoveMediaStore(media));

            Assert.False(store.UpdateMediaStore(media));
        }

        /// <summary>A stored duration too long for a TimeSpan fails to convert; the other records still load.</summary>
        [Fact]
        public void MediaListLoadsPastARecordThatFailsToConvert()
        {
            var records = new MediaStoreDataAccess();
            var good = new MediaStoreEntity { Uuid = Guid.NewGuid().ToString(), Name = "a.mp3", MediaType = "Audio", FilePath = "", ThumbPath = "", Duraion = 1000 };
            records.Insert(good);
            records.Insert(new MediaStoreEntity { Uuid = Guid.NewGuid().ToString(), Name = "b.mp3", MediaType = "Audio", FilePath = "", ThumbPath = "", Duraion = long.MaxValue });

            var list = MediaStoreManager.GetInstance().GetAllWidgetMediaStores(new List<MediaStoreType> { MediaStoreType.Audio });

            Assert.Contains(list, m => m.GuidStr == good.Uuid);
        }

        [Fact]
        public void ReorderedPagesAreSavedInTheNewOrder()
        {
            var scenes = new[] { "P1", "P2", "P3" }.Select(n => new SceneData { Uuid = Guid.NewGuid(), Duration = 10000, Page = new PageData { Name = n } }).ToList();
            var program = new PlayListData { Name = "reorder", Uuid = Guid.NewGuid().ToString(), Width = 400, Height = 200 };
            scenes.ForEach(program.SceneItems.Add);
            Assert.True(PlayListService.Instance.AddPlayList(program));

            var pages = new WidContainerSettingControlViewModel
            {
                GetPlayListModelAction = () => program,
                OnPageOrderChangedAction = () => PlayListService.Instance.UpdatePlayList(program),
                // The dragged list: P3 moved to the front.
                CurrentPages = new ObservableCollection<PageInfo>(new[] { 2, 0, 1 }.Select(i => new PageInfo(scenes[i].Page.Name, i + 1, scenes[i].Uuid, "")))
            };
            typeof(WidContainerSettingControlViewModel).GetMethod("PageDropHandler_DataChanged", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(pages, new object[] { pages.PageDropHandler, EventArgs.Empty });

            var saved = PlayListService.Instance.GetPlayListDataByUuid(program.Uuid);
            Assert.Equal(new[] { "P3", "P1", "P2" }, saved.SceneItems.Select(s => s.Page.Name));
            Assert.Equal(new[] { 1, 2, 3 }, pages.CurrentPages.Select(p => p.SerialNumber));
        }
    }
}
