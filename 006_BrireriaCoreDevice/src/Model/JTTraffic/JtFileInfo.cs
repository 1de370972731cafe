/*
 * Carries a list of file names and a success flag; FileNames starts as an empty array, not null.
 */
using System;

namespace Brireria.Core.Device.Model.JTTraffic
{
    public class JtFileInfo
    {

        public JtFileInfo()
        {
            FileNames = Array.Empty<string>();
        }

        public string[] FileNames { get; set; }

        public bool IsSuccess { get; set; }
    }
}
