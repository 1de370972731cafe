/*
 * Holds the last system backup time as an optional string.
 */
namespace Brireria.Core.Device.Control.PlayControl.Model
{
    public class BackupTime
    {
        public string? lastLauncherSystemBackUpTime { get; set; }
    }
}
