/*
 * Extends the stream notifier contract with parameterless Start and Stop methods, internal to this
 * assembly.
 */
using Brireria.UI.Toolsmenu.View.SSHResource.Resource;

namespace Brireria.UI.Toolsmenu.ViewModel
{
    internal interface IWindowStreamNotifier : IStreamNotifier
    {
        void Start();
        void Stop();
    }
}
