namespace Brireria.UI.Program.ViewModel.LeftProgramList
{
    /// <summary>
    /// 节目列表当前浏览的资源类型
    /// </summary>
    public enum ExplorerTypeEnum
    {
        /// <summary>
        /// 本地资源
        /// </summary>
        LOCAL_RESOURCE
    }
}
