/*
 * Base for settings panels that adds to the shared tree-selection handling a title, async
 * read-back and apply steps, an attach hook, and a callback for telling the owning view about
 * setting updates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brireria.Bll.Model.Device;
using Brireria.UI.MonitorControl.Models;

namespace Brireria.UI.MonitorControl.ViewModel.Home
{
    public abstract class AbsSettingControlViewModel : AbsSettingViewModel, ISettingControlViewModel
    {
        protected Action<MonitorHomeSettingUpdateInfo> OnUpdateParentHandle;

        public abstract string GetTitle();
        public abstract Task<bool> OnReadBack();
        public abstract Task<bool> OnApply();

        /// <summary>
        /// The default attach accepts any tree item and parameters by returning true.
        /// </summary>
        public virtual bool OnAttached(TreeItemModel treeItemModel, Dictionary<string, object> parameter)
        {
            return true;
        }

        public virtual void SetOnUpdateParentHandle(Action<MonitorHomeSettingUpdateInfo> onUpdateParentHandle)
        {
            OnUpdateParentHandle = onUpdateParentHandle;
        }
    }
}
