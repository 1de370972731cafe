/*
 * Groups key-value items into one container; Items stays null until assigned.
 */
using System.Collections.Generic;

namespace Brireria.Bll.OldVersionUpgrade
{
    public class OldConfigFile
    {
        public List<OldConfigFileItem> Items { get; set; }
    }
}
