/*
 * Typed data access for Schedule2PlaylistEntity, taking every member from DataAccessBase and
 * adding none.
 */
using Brireria.Base.DB.DAL.DapperData;
using Brireria.Core.Program.Models.Entity;

namespace Brireria.Core.Program.DbAccess.DataAccess
{
    public class Schedule2PlaylistDataAccess : DataAccessBase<Schedule2PlaylistEntity>
    {
        public Schedule2PlaylistDataAccess()
        {
        }
    }
}
