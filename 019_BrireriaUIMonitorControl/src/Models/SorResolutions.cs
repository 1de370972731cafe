/*
 * One supported resolution: a label, width, height and refresh rates, with empty defaults instead
 * of null.
 */
using System;
using System.Collections.Generic;

namespace Brireria.UI.MonitorControl.Models
{
    public class SorResolutions
    {
        public string ResolutionStr { get; set; } = String.Empty;

        public List<int> RefreshRates { get; set; } = new List<int>();

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
