/*
 * Typed data access for InsertPlay2ScheduleEntity, taking every member from DataAccessBase and
 * adding none.
 */
using Brireria.Base.DB.DAL.DapperData;
using Brireria.Core.Program.Models.Entity;

namespace Brireria.Core.Program.DbAccess.DataAccess
{
    public class InsertPlay2ScheduleAccess : DataAccessBase<InsertPlay2ScheduleEntity>
    {
        public InsertPlay2ScheduleAccess()
        {
        }
    }
}
