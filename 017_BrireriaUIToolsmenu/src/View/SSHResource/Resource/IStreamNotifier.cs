/*
 * Pairs a readable stream with an event raised when data is available on it.
 */
using System;
using System.IO;

namespace Brireria.UI.Toolsmenu.View.SSHResource.Resource
{
    public interface IStreamNotifier
    {
        Stream Stream { get; }
        event EventHandler<DataAvailableEventArgs> DataAvailable;
    }
}
