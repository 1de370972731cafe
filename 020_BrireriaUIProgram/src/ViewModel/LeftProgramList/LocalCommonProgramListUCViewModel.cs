/*
 * Local program list that shows common programs: it clears IsJT, subscribes to playlist refreshes,
 * and GetPlayListFromDB always asks PlayListService for ProgramType.Common, ignoring the type the
 * base passes in.
 */
using BLL.Program;
using Brireria.Core.Program.Model.Data;
using System.Collections.Generic;

namespace Brireria.UI.Program.ViewModel.LeftProgramList
{
    public class LocalCommonProgramListUCViewModel : LocalProgramListUCViewModel
    {
        #region 构造

        public LocalCommonProgramListUCViewModel() : base()
        {
            IsJT = false;
            SubscribePlayListRefresh();
        }

        #endregion

        #region 函数

        protected override List<PlayListData> GetPlayListFromDB(ProgramType programType)
        {
            return PlayListService.Instance.GetPlayListDatasByProgramType(ProgramType.Common);
        }

        #endregion
    }
}
