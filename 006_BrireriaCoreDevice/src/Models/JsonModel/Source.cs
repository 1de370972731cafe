/*
 * Plain data holder with two integer values, type and platform.
 */
namespace Brireria.Core.Device.Models.JsonModel;


public class Source
{
    public int type { get; set; }
    public int platform { get; set; }
}
