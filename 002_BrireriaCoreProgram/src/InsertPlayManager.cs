/*
 * Singleton facade over a single InsertPlayAccess instance that converts InsertPlay models to
 * InsertPlayEntity rows and back. Add and modify call ToInsertPlayEntity and forward the entity to
 * the access object. The query methods map entities back with ToInsertPlay. Every lookup, delete
 * and existence check matches on the Uuid column.
 */
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.DbAccess.DataAccess;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.Core.Program
{
    public class InsertPlayManager : NormalSingleton<InsertPlayManager>
    {
        readonly InsertPlayAccess _insertPlayAccess = new InsertPlayAccess();

        /// <summary>
        /// 新增插播节目
        /// </summary>
        /// <param name="data">要新增的插播节目，uuid为主键不得为空</param>
        /// <returns>是否新增成功</returns>
        public bool AddInsertPlay(InsertPlay data)
        {
            var entry = data.ToInsertPlayEntity();
            // A non-null return from Insert is the only success signal.
            return _insertPlayAccess.Insert(entry) != null;
        }

        /// <summary>
        /// 删除插播节目
        /// </summary>
        /// <param name="uuid">插播节目的主键，不得为空</param>
        /// <returns>是否删除成功</returns>
        public bool DeleteInsertPlay(string uuid)
        {
            // Forwards a Uuid predicate to Delete and returns its result unchanged.
            return _insertPlayAccess.Delete(r => r.Uuid == uuid);
        }

        /// <summary>
        /// 修改指定插播节目
        /// </summary>
        /// <param name="data">要修改的插播节目，uuid为主键不得为空</param>
        /// <returns>是否修改成功</returns>
        public bool ModifyInsertPlay(InsertPlay data)
        {
            InsertPlayEntity? entry = data.ToInsertPlayEntity();

            return _insertPlayAccess.Update(entry);
        }

        /// <summary>
        /// 查询所有插播节目
        /// </summary>
        /// <returns>插播节目集合</returns>
        public List<InsertPlay> QueryInsertPlays()
        {
            // Returns an empty list instead of null when Entities is null.
            if (_insertPlayAccess.Entities == null)
                return new List<InsertPlay>();
            // Entities are materialised with ToList before each one is converted.
            return _insertPlayAccess.Entities.ToList().Select(r => r.ToInsertPlay()).ToList();
        }

        /// <summary>
        /// 查询指定插播节目
        /// </summary>
        /// <param name="uuid">指定uuid</param>
        /// <returns>插播节目</returns>
        public InsertPlay? QueryInsertPlay(string uuid)
        {
            // Converts the first entity with a matching Uuid; null when there is none.
            var entry = _insertPlayAccess.Select(r => r.Uuid == uuid).FirstOrDefault();

            if (entry == null)
            {
                return null;
            }
            else
            {
                return entry.ToInsertPlay();
            }
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="uuid">uuid</param>
        /// <returns>存在返回true，不存在返回false</returns>
        public bool IsExist(string uuid)
        {
            // Existence is a count above zero for the given Uuid, without loading the row.
            return _insertPlayAccess.Count(r => r.Uuid == uuid) > 0;
        }
    }
}
