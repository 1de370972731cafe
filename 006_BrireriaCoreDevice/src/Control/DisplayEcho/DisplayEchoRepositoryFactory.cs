/*
 * Creates a DisplayEchoRepository only for a DeviceModel whose TerminalEntrancePortHttps equals
 * 16674. Any other input returns null, so callers must check for null.
 */
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Control.DisplayEcho;

internal class DisplayEchoRepositoryFactory
{
    public static IDisplayEchoRepository? Create(BaseDeviceModel baseDeviceModel)
    {
        if (baseDeviceModel is DeviceModel deviceModel)
        {
            if (deviceModel.TerminalEntrancePortHttps == 16674)
            {
                return new DisplayEchoRepository(deviceModel);
            }
        }
        return null;
    }

    /// <summary>
    /// The protected constructor prevents instantiation from outside; the class is used through the
    /// static Create.
    /// </summary>
    protected DisplayEchoRepositoryFactory()
    {
    }
}
