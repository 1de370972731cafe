using Newtonsoft.Json;
using Brireria.Base.DB;
using Brireria.Base.TrackingPoint;
using Brireria.Bll.Model.Advert;
using Brireria.Bll.Model.AppState;
using Brireria.Bll.Model.CmsCenter;
using Brireria.Bll.Model.Monitoring;
using Brireria.Bll.Model.Program;
using Brireria.Bll.Model.Real;
using Brireria.Bll.Model.Schedule;
using Brireria.Core.Program;
using Brireria.Core.Program.Const;
using Brireria.Core.Program.Inft;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.Bll.OldVersionUpgrade;

/// <summary>
/// 旧版数据转换为新版的类
/// </summary>
public static partial class OldDbDataConvertToNew
{
}
