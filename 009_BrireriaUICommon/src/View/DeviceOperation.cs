/*
 * A device name paired with its failure reason; both must be set at creation.
 */
namespace Brireria.UI.Common.View
{
    public class DeviceOperation
    {
        public required string DeviceName { get; set; }

        public required string FailureReason { get; set; }
    }
}
