namespace Brireria.Base.Network.Tcp
{
    /// <summary>
    /// What codes the session itself handles.
    /// </summary>
    public enum WhatType : short
    {
        /// <summary>
        /// 心跳，同 Contract.WHAT_HEART_BEAT
        /// </summary>
        HeartBeat = 3
    }
}
