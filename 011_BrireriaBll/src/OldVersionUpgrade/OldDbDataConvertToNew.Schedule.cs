/*
 * Copies a dynamically typed record from the old database into a new ScheduleData, reporting
 * success as a bool. Any failure is logged and returns false.
 */
using System;
using Brireria.Core.Program.Model.Data;
using Brireria.Base.Log;

namespace Brireria.Bll.OldVersionUpgrade
{
    public static partial class OldDbDataConvertToNew
    {
        public static bool ConvertToSchedule(dynamic oldSchedule, out ScheduleData scheduleData)
        {
            // Assigned before the try so the out parameter is set even on failure; the caller then
            // gets a partly filled object alongside false.
            scheduleData = new ScheduleData();
            try
            {
                // Parsing and re-formatting normalizes the id to the standard hyphenated Guid
                // form; an unparsable id throws and ends here.
                scheduleData.Uuid = Guid.Parse(oldSchedule.uuid.ToString()).ToString();
                scheduleData.Name = oldSchedule.name.ToString();
                scheduleData.Width = Convert.ToInt32(oldSchedule.width);
                scheduleData.Height = Convert.ToInt32(oldSchedule.height);
                scheduleData.Series = oldSchedule.Series;
                scheduleData.Equipment = oldSchedule.equipment;
                scheduleData.Remark = oldSchedule.remark;
                scheduleData.OldScheduleData = oldSchedule;
                scheduleData.OldStartTime = oldSchedule.constraintStartTime;
                scheduleData.OldScheduleUuid = oldSchedule.reservedField1;
            }
            catch (Exception e)
            {
                // Name is still unset here if the failure came before it was copied.
                NLogHelper.LogError(LogModuleType.None,$"ConvertToSchedule {scheduleData.Name}",e);
                return false;
            }
           
            return true;
        }
    }
}
