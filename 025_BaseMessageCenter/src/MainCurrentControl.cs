using System.ComponentModel;

namespace Base.MessageCenter
{
    /// <summary>
    /// 主界面当前控制
    /// </summary>
    public enum MainCurrentControl
    {
        /// <summary>
        /// 升级
        /// </summary>
        [Description("检查升级")] Upgrade,
    }
}
