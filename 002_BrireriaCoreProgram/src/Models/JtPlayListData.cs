/*
 * Extends PlayListData with JTProgramId, a partial-update flag and a PartialUpdateID, adding no
 * behavior.
 */
using Brireria.Core.Program.Model.Data;

namespace Brireria.Core.Program.Models
{
    public class JtPlayListData : PlayListData
    {
        public JtPlayListData() : base()
        {

        }
        public int JTProgramId { get; set; }
        public bool IsPartialUpdate { get; set; }
        public int PartialUpdateID { get; set; }
    }
}
