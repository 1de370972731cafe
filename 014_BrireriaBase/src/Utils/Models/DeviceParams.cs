/*
 * Declares DeviceParams, a class with no members.
 */
namespace Brireria.Base.Utils.Models
{
    public class DeviceParams
    {
    }
}
