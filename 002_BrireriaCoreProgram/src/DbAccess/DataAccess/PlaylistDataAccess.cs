/*
 * Typed data access for PlaylistEntity; all of its behaviour comes from DataAccessBase.
 */
using Brireria.Base.DB.DAL.DapperData;
using Brireria.Core.Program.Models.Entity;

namespace Brireria.Core.Program.DbAccess.DataAccess
{
    public class PlaylistDataAccess : DataAccessBase<PlaylistEntity>
    {
        public PlaylistDataAccess()
        {
        }
    }
}
