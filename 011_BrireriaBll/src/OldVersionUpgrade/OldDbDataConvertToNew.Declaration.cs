using Newtonsoft.Json;
using Brireria.Base.DB;
using Brireria.Base.TrackingPoint;
using Brireria.Bll.Model.Program;
using Brireria.Core.Program;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.Bll.OldVersionUpgrade;

/// <summary>
/// 旧版数据转换为新版的类
/// </summary>
public static partial class OldDbDataConvertToNew
{
}
