/*
 * Singleton facade over a single PlaylistDataAccess instance. All conversion between PlayListData
 * and stored rows goes through the static ConvertPlayListData helpers: ToPlayList for writes and
 * ToPlayListData for reads. Lookups match on Uuid. QueryPlayListsByProgramType filters on the
 * stored ProgramType. IsSupportSuperWideScreen reads a flag from a DeviceModel's configuration and
 * does not touch the database.
 */
using Brireria.Base.Utils.Models;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.DbAccess.DataAccess;
using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.Core.Program
{
    public class PlayListManager : NormalSingleton<PlayListManager>
    {
        readonly PlaylistDataAccess dataAccess = new PlaylistDataAccess();

        /// <summary>
        /// 新增播放列表
        /// </summary>
        /// <param name="data">要新增的播放列表，uuid为主键不得为空，name和content都不得为空</param>
        /// <returns>是否新增成功</returns>
        public bool AddPlayList(PlayListData data)
        {
            var entry = ConvertPlayListData.ToPlayList(data);
            // Success means Insert returned a non-null value.
            return dataAccess.Insert(entry) != null;
        }

        /// <summary>
        /// 删除播放列表
        /// </summary>
        /// <param name="uuid">播放列表的主键，不得为空</param>
        /// <returns>是否删除成功</returns>
        public bool DeletePlayList(string uuid)
        {
            return dataAccess.Delete(r => r.Uuid == uuid);
        }

        /// <summary>
        /// 修改指定播放列表
        /// </summary>
        /// <param name="data">要修改的播放列表，uuid为主键不得为空</param>
        /// <returns>是否修改成功</returns>
        public bool ModifyPlayList(PlayListData data)
        {
            var entry = ConvertPlayListData.ToPlayList(data);

            // Update receives the freshly converted entity; its bool result is returned directly.
            return dataAccess.Update(entry); ;
        }

        /// <summary>
        /// 查询所有播放列表
        /// </summary>
        /// <returns>播放列表集合</returns>
        public List<PlayListData> QueryPlayLists()
        {
            // A null Entities source gives an empty list, so callers never receive null here.
            if (dataAccess.Entities == null)
                return new List<PlayListData>();
            // Materialises all rows, then converts each one with
            // ConvertPlayListData.ToPlayListData.
            return dataAccess.Entities.ToList().Select(r => ConvertPlayListData.ToPlayListData(r)).ToList();
        }

        /// <summary>
        /// 查询指定播放列表
        /// </summary>
        /// <param name="uuid">指定uuid</param>
        /// <returns>播放列表</returns>
        public PlayListData? QueryPlayList(string guid)
        {
            // The parameter is the playlist Uuid. The first match is converted and null is
            // returned when none exists.
            var entry = dataAccess.Select(r => r.Uuid == guid).FirstOrDefault();

            if (entry == null)
            {
                return null;
            }
            else
            {
                return ConvertPlayListData.ToPlayListData(entry);
            }
        }


        /// <summary>
        /// 查询插播节目
        /// </summary>
        /// <returns>插播节目</returns>
        public List<PlayListData> QueryPlayListsByProgramType(ProgramType programType)
        {
            if (dataAccess == null)
            {
                return new List<PlayListData>();
            }
            // Filters through the access layer's Select on ProgramType, then converts each entity
            // with ConvertPlayListData.ToPlayListData.
            return dataAccess.Select(r => r.ProgramType == programType).Select(ConvertPlayListData.ToPlayListData).ToList();
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="uuid">uuid</param>
        /// <returns>存在返回true，不存在返回false</returns>
        public bool IsExist(PlayListData data)
        {
            // Only data.Uuid is read, so data itself must not be null.
            return dataAccess.Count(r => r.Uuid == data.Uuid) > 0;
        }

        /// <summary>
        /// 是否支持超宽屏播放器
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public bool IsSupportSuperWideScreen(DeviceModel deviceModel)
        {
            // Returns false when deviceModel or its SFConfig is null. Otherwise it returns the
            // SuperWideScreen flag read through ConfigInfo.PlayManager, which must then be
            // non-null.
            return deviceModel != null && deviceModel.SFConfig != null ? deviceModel.SFConfig.ConfigInfo.PlayManager.SuperWideScreen : false;
        }
    }
}
