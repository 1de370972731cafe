/*
 * Numbers the server binding steps 0 to 7 from Init to Bind, and gives binding result codes
 * explicit values that skip 2, 3 and 5, with -1 for other errors.
 */
namespace Brireria.Bll.Model.Control.ServerBind
{
    /// <summary>
    /// 服务器绑定步骤
    /// </summary>
    public enum ServerBindingState
    {
        Init = 0,
        GetToken = 1,
        CheckPlayerName = 2,
        GetSN = 3,
        CheckSupportTcard = 4,
        GetWebSocketAddress = 5,
        CreateWebSocket = 6,
        Bind = 7,
    }

    /// <summary>
    /// 服务器绑定结果码
    /// </summary>
    public enum ServerBindingStatusCode
    {
        Success = 0,
        Error = 1,
        Timeout = 4,
        ServerError = 6,
        OtherError = -1,
    }
}
