/*
 * Converts one old-format scene record, read through dynamic member access, into a new SceneData
 * by copying fields, scaling the duration and attaching a default constraint. Any exception during
 * conversion is logged and reported as a false return.
 */
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.Bll.OldVersionUpgrade
{
    /// <summary>
    /// 版本升级后，数据结构属性名字发生变化，包括本地数据库数据、本地文件等
    /// 需要把旧结构的数据转换成新结构
    /// 注意所有类型的属性都要在list中
    /// </summary>
    public static partial class OldDbDataConvertToNew
    {
        public static bool ConvertToScene(dynamic oldDbData, out SceneData sceneData)
        {
            // Created before the try block so the out parameter is set on every path and the catch
            // block can read Name; on failure the caller gets a partially filled object.
            sceneData = new SceneData();
            try
            {
                // The uuid is turned into a string first, so an invalid value throws here and is
                // caught below.
                sceneData.Uuid = Guid.Parse(oldDbData.uuid.ToString());
                sceneData.Thumbpath = oldDbData.thumbpath;
                sceneData.Id = Convert.ToInt32(oldDbData.id);
                sceneData.Name = oldDbData.name;
                sceneData.Enable = Convert.ToBoolean(oldDbData.enable);
                sceneData.Type = oldDbData.type;
                sceneData.Rules = oldDbData.rules;
                // Scaled by 1000, e.g. an old duration of 5 becomes 5000.
                sceneData.Duration = Convert.ToInt64(oldDbData.duration) * 1000;
                sceneData.RepeatCount = Convert.ToInt64(oldDbData.repeatCount);
                sceneData.BackgroundColor = oldDbData.backgroundColor;
                sceneData.BackgroundDrawable = oldDbData.backgroundDrawable;
                sceneData.BackgroundMusic = oldDbData.backgroundMusic;
                sceneData.ItemSourceId = oldDbData.itemSourceId;
                sceneData.OrderNumber = Convert.ToInt32(oldDbData.orderNumber);
                sceneData.Thumbnail = oldDbData.thumbnail;
                // 约束
                sceneData.Constraints = new List<Constraints>()
                {
                    new Constraints()
                    {
                        // Default constraint with a cron covering every day of the week (1 through
                        // 7).
                        StartTime = "1970-01-01T00:00:00Z+08:00",
                        EndTime = "4012-01-01T23:59:59Z+08:00",
                        Cron = new List<string>()
                        {
                            "0 0 0 ? * 1,2,3,4,5,6,7",
                        },
                    },
                };
            }
            catch (Exception e)
            {
                // Name holds whatever was assigned before the failure, possibly nothing.
                NLogHelper.LogError(LogModuleType.File, $"ConvertToScene {sceneData.Name}", e);
                return false;
            }
            return true;
        }
    }
}
