/*
 * Flags for one time-setting result; success defaults to true, while manual correction and each
 * step's completion default to false.
 */
namespace Brireria.UI.MonitorControl.ViewModel.Time
{
    public class SetResult
    {
        public bool IsSuccess { get; set; } = true;
        public bool IsManualCorrectTime { get; set; }
        public bool SetZoneComplete { get; set; }
        public bool SetTimeComplete { get; set; }
        public bool SetParaComplete { get; set; }
    }
}
