/*
 * Groups a device's serial, name, snapshot time and its list of monitored values; CurrentDateTime
 * defaults to the local time at construction.
 */
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.Generic;

namespace Brireria.UI.MonitorControl.Models
{
    public class MonitorDeviceInfo : ViewModelBase
    {
        public string Sn { get; set; }
        public string DeviceName { get; set; }
        public DateTime CurrentDateTime { get; set; } = DateTime.Now;
        public List<MonitorInfo> MonitorInfos { get; set; } = new List<MonitorInfo>();
    }
}
