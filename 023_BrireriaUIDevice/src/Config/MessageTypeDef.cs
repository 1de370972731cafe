namespace Config
{
    /// <summary>
    /// Message names of the task center that the screen page subscribes to and publishes.
    /// </summary>
    public static class MessageTypeDef
    {
        public const string TaskCenterShowMessage = "TaskCenterShowMessage";
        public const string TaskCenterTipMessage = "TaskCenterTipMessage";
        public const string TaskCenterSwitchTabMessage = "TaskCenterSwitchTabMessage";
    }
}
