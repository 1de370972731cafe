/*
 * Outcome codes of a single file download; Success is zero and the failures after
 * Fail_ProtocolError take 2 to 4.
 */
namespace Brireria.Core.ProgramImport.TaskImpl
{
    enum DownloadFileResultEnum
    {
        Success = 0,
        //协议通信异常，通信错误，超时，例如设备没有连接服务器，节目信息中上传的服务器状态是不可用
        Fail_ProtocolError = 1,
        //写入本地失败
        Fail_WriteError,                  
        //服务器返回失败，例如设备没有权限访问相应的文件
        Fail_Network,
        //上传的数据异常，没有上传远程文件路径
        Fail_RemoteFilePathEmpty
    }
}
