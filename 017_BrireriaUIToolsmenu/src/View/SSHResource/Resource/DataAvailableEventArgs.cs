using System;

namespace Brireria.UI.Toolsmenu.View.SSHResource.Resource
{
    /// <summary>
    /// Tells that the stream has data to read.
    /// </summary>
    public class DataAvailableEventArgs : EventArgs
    {
        public int Length { get; }

        public DataAvailableEventArgs(int length)
        {
            Length = length;
        }
    }
}
