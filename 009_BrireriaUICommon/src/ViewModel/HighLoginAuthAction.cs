using Brireria.Base.FrameRouter.Attributes;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Brireria.UI.Common.ViewModel
{
    public class HighLoginAuthAction : IPageAuthAction
    {
        private readonly string _authUserName;

        private readonly List<string> _authPwdList;

        public Task<bool> Auth(string userName, string password)
        {
            // EndsWith means any user name that is a suffix of the stored name passes, including
            // "min".
            bool result = _authUserName.EndsWith(userName) && _authPwdList.Contains(password);

            return Task.FromResult(result);
        }

        public HighLoginAuthAction()
        {
            this._authUserName = "admin";
            this._authPwdList = new List<string> { "<ADMIN_PASSWORD_1>", "<ADMIN_PASSWORD_2>", "<ADMIN_PASSWORD_3>" };
        }
    }
}
