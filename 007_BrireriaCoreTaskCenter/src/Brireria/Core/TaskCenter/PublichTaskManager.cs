namespace Brireria.Core.TaskCenter
{
    /// <summary>
    /// 发布任务管理类：管理除下载外的全部任务（节目、排期发布等）
    /// </summary>
    public sealed class PublichTaskManager : AbstractTaskManager
    {
        // 任务管理类单例
        private static PublichTaskManager _instance;

        //获取单例
        public static PublichTaskManager GetInstance()
        {
            if (_instance is null)
            {
                _instance = new PublichTaskManager();
            }

            return _instance;
        }

        private PublichTaskManager()
        {
        }
    }
}
