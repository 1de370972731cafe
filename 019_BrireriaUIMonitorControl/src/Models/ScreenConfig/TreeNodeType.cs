/*
 * Tells apart the three kinds of node in the config file tree: directories, .rcfgx files and
 * update files.
 */
namespace Brireria.UI.MonitorControl.Models.ScreenConfig;

/// <summary>
/// 树节点类型
/// </summary>
public enum TreeNodeType
{
    [EnumOperationTag("目录", "ConfigFile_TreeNodeType_Directory")]
    Directory,

    [EnumOperationTag(".rcfgx 文件", "ConfigFile_TreeNodeType_RcfgxFile")]
    RcfgxFile,

    [EnumOperationTag("更新文件", "ConfigFile_TreeNodeType_UpdateFile")]
    UpdateFile
}
