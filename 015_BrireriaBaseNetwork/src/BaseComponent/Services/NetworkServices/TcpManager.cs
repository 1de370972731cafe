/*
 * Holds one shared TcpManager and, through it, two independent SessionManager instances (main
 * business and sysset), each created on the first read of its property and reused after that.
 * Every lazy creation, including the singleton itself, runs under the single static lock plock, so
 * callers that arrive at the same time on a first read all get the same object.
 */
using Brireria.Base.Network.Tcp;

namespace BaseComponent.Services.NetworkServices;

public sealed class TcpManager
{
    private static volatile TcpManager? _sessionGroupManager;
    public static TcpManager Instance
    {
        get
        {
            lock (plock)
            {
                return _sessionGroupManager ??= new TcpManager();
            }
        }
    }

    private SessionManager? _mainBusinessSessionManager;

    public SessionManager MainBusinessSessionManager
    {
        get
        {
            SessionManager result;
            lock (plock)
            {
                // The field is read inside the lock, so a second caller sees the instance the
                // first caller stored instead of creating another.
                var it = _mainBusinessSessionManager;
                if (null == it)
                {
                    _mainBusinessSessionManager = result = new SessionManager();
                    it = result;
                }

                result = it;
            }

            return result;
        }
    }


    private SessionManager? _syssetSessionManager;

    public SessionManager SyssetSessionManager
    {
        get
        {
            SessionManager result;
            lock (plock)
            {
                var it = _syssetSessionManager;
                if (null == it)
                {
                    _syssetSessionManager = result = new SessionManager();
                    it = result;
                }

                result = it;
            }

            return result;
        }
    }

    private static readonly object plock = new object();
}
