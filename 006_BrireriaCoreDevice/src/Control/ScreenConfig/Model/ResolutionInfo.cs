/*
 * Has the same fields as ResolutionCheckStatus; the shared Side type holds lists of widths and
 * heights.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.ScreenConfig.Model
{

    public class ResolutionInfo
    {
        public int status { get; set; }
        public Side side { get; set; }
        public string message { get; set; }
    }

    public class Side
    {
        public List<int> width { get; set; }
        public List<int> height { get; set; }
    }
}
