/*
 * Copies the fields of a dynamically typed legacy playlist record into a new PlayListData with an
 * empty scene list, reporting success as a bool and logging any failure.
 */
#nullable disable
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.ObjectModel;

namespace Brireria.Bll.OldVersionUpgrade
{
    public static partial class OldDbDataConvertToNew
    {

        public static bool ConvertToPlaylist(dynamic oldPlayList, out PlayListData playListData)
        {
            // Created before the try so the out parameter is always assigned and the catch can
            // read Name, even when conversion fails midway.
            playListData = new PlayListData();
            try
            {
                // Members resolve at runtime; a missing member or an incompatible assignment
                // throws into the catch, leaving earlier fields set.
                playListData.Uuid = oldPlayList.uuid.ToString();
                playListData.DesktopUpdatetime = oldPlayList.desktop_updateTime;
                playListData.DesktopCreatetime = oldPlayList.desktop_createdTime;
                playListData.Name = oldPlayList.name;
                playListData.PickPolicy = oldPlayList.pickPolicy;
                playListData.Thumbpath = oldPlayList.thumbpath;
                playListData.Width = Convert.ToDouble(oldPlayList.width);
                playListData.Height = Convert.ToDouble(oldPlayList.height);
                playListData.Desc = oldPlayList.desc;
                playListData.OwnFileSize = oldPlayList.ownfilesize.ToString();
                playListData.ProgramModel = Convert.ToInt32(oldPlayList.ProgramModel);
                playListData.RisplayScreen = oldPlayList.risplayScreen;
                playListData.Series = oldPlayList.Series;
                playListData.Equipment = oldPlayList.equipment;
                // Scene items are not converted here; the list starts empty.
                playListData.SceneItems = new ObservableCollection<SceneData>();

            }
            catch (Exception e)
            {
                // Name shows whatever was assigned before the failure.
                NLogHelper.LogError(LogModuleType.Other, "ConvertToPlaylist " + playListData.Name, e);

                return false;
            }
            return true;

        }
    }
}
