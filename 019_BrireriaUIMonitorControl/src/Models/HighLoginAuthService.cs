/*
 * Page-authorization hook that grants access at once when high-level login is already active, and
 * otherwise asks through a modal login dialog.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Config;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.FrameRouter.Service;
using Brireria.UI.Common.View;

namespace Brireria.UI.MonitorControl.Models
{
    public class HighLoginAuthService : IPageAuthService
    {
        public Task<bool> OnAuthAction(IPageAuthAction authAction)
        {
            if (!CommonAppConfig.IsHighLevelLogin)
            {
                var win = new HighLevelLoginView(authAction);
                var authResult = win.ShowDialog();
                // ShowDialog returns a nullable bool; a null result counts as denied.
                return Task.FromResult(authResult.GetValueOrDefault());
            }
            //高级登录状态
            return Task.FromResult(true);
        }
    }
}
