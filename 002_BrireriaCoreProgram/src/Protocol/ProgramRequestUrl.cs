/*
 * Holds one constant request path, relative and beginning with a slash.
 */
namespace brireria.Core.Program.Protocol;
public static class ProgramRequestUrl
{
    /// <summary>
    /// 获取允许连接的屏幕的芯片的信息地址
    /// </summary>
    public const string CBBSPECURL = "/Admin/ChipInfo/exportChipInfo";
}
