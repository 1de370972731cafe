/*
 * Holds a parsed response: a list of tree nodes, plus file and size lookups keyed by integer.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PingBoss.Mode
{
    public class RcfgxResponseV2
    {
        public List<Tree_nodeV2> tree_node { get; set; }
        public Dictionary<int, Tree_fileV2> tree_file { get; set; }
        public Dictionary<int, string> tree_node_size { get; set; }
    }
}
