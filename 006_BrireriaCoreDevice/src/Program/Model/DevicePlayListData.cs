/*
 * One page of playing programs together with a total count.
 */
namespace Brireria.Core.Device.Program.Model;

[Serializable]
public class DevicePlayListData
{
    public int total { get; set; }
    public List<ProgramInfo>? programInfos { get; set; }
}
