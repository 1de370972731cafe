using Brireria.UI.MonitorControl.Models.ScreenConfig;
using PingBoss.Mode;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Brireria.UI.MonitorControl.Converters
{
    /// <summary>
    /// Builds the cloud parameter-file tree from the cloud reply: every tree_node is a folder
    /// (UpdateFile, as the file browser opens it), every tree_file a .rcfgx leaf under the folder
    /// its tree_id names. Returns the top-level folders, or null for no reply.
    /// </summary>
    public class CloundRcfgxTreeConvert
    {
        public List<RcfgxTreeNodeV2> ConverToTreeNode(RcfgxResponseV2 response)
        {
            if (response?.tree_node == null)
            {
                return null;
            }
            var folders = new Dictionary<int, RcfgxTreeNodeV2>();
            foreach (var node in response.tree_node)
            {
                string size = null;
                response.tree_node_size?.TryGetValue(node.id, out size);
                folders[node.id] = new RcfgxTreeNodeV2
                {
                    TreeID = node.id, UID = node.uid, PID = node.pid, Name = node.name, Level = node.level,
                    CreateTime = node.create_time, UpDateTime = node.update_time, NodeType = TreeNodeType.UpdateFile,
                    LocationType = node.LocationType, IsNeedModify = node.IsNeedModify, IsDownload = node.IsDownload,
                    FileSize = size == null ? "0B" : size + "B", Childs = new List<RcfgxTreeNodeV2>()
                };
            }
            foreach (var file in response.tree_file?.Values ?? Enumerable.Empty<Tree_fileV2>())
            {
                if (!folders.TryGetValue(file.tree_id, out var parent) || string.IsNullOrEmpty(file.file_path))
                {
                    continue;
                }
                parent.Childs.Add(new RcfgxTreeNodeV2
                {
                    Parent = parent, TreeID = file.tree_id, UID = file.id, PID = file.tree_id, Level = parent.Level + 1,
                    Name = Path.GetFileName(Uri.UnescapeDataString(file.file_path.Split('?')[0])),
                    CreateTime = file.create_time, UpDateTime = file.update_time, NodeType = TreeNodeType.RcfgxFile,
                    FileSize = file.file_size + "B",
                    FileContent = new TreeFileContent
                    {
                        ID = file.id, TreeID = file.tree_id, FileSize = file.file_size, Type = file.type, SN = file.sn,
                        Model = file.model, Describe = file.describe, FilePath = file.file_path, LCTVersion = file.lct_version,
                        LampID = file.lamp_id, CreateTime = file.create_time, UpDateTime = file.update_time,
                        Parsed_Decode_Ic = file.parsed_decode_ic, Parsed_Driver_Ic = file.parsed_driver_ic,
                        Lamp_Number_List = file.lamp_number_list
                    }
                });
            }
            var roots = new List<RcfgxTreeNodeV2>();
            foreach (var folder in folders.Values)
            {
                if (folder.PID != folder.TreeID && folders.TryGetValue(folder.PID, out var parent))
                {
                    folder.Parent = parent;
                    parent.Childs.Add(folder);
                }
                else
                {
                    roots.Add(folder);
                }
            }
            return roots;
        }
    }
}
