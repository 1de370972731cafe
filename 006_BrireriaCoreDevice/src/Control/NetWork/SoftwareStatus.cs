/*
 * Running state with explicit values, so reordering members keeps 0 and 1.
 */
namespace brireria.Core.Device.Control.NetWork
{
	public enum SoftwareStatus
	{
		NotRunning = 0,
		Running = 1
	}
}
