using Brireria.Base.Log;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Model.Data;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Publish;

namespace Brireria.Core.Program.Convert;

/// <summary>
/// 协议转化类
/// </summary>
public class ConvertNormalProtocol : BaseConvertProtocol
{

}
