/*
 * Copies schedule fields between the stored ScheduleEntity and the ScheduleData model one property
 * at a time. CreatedTime and UpdateTime map to DesktopCreateTime and DesktopUpdateTime. Both
 * directions return a new default object when given null.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Entity;
using System;

namespace Brireria.Core.Program.Convert;

/// <summary>
/// ConvertScheduleData
/// </summary>
public class ConvertScheduleData
{
    /// <summary>
    /// ToScheduleData
    /// </summary>
    public static ScheduleData ToScheduleData(ScheduleEntity? model)
    {
        // The same eleven properties are copied in each direction, so a property added to one type
        // needs an entry in both methods.
        if (model != null)
        {
            return new ScheduleData
            {
                Uuid = model.Uuid,
                DesktopCreateTime = model.CreatedTime,
                DesktopUpdateTime = model.UpdateTime,
                Name = model.Name,
                Width = model.Width,
                Height = model.Height,
                DeviceSn = model.DeviceSn,
                Series = model.Series,
                Equipment = model.Equipment,
                Remark = model.Remark,
                FileSize = model.FileSize
            };
        }

        // A null entity yields an empty ScheduleData, never null.
        return new ScheduleData();
    }

    /// <summary>
    /// ToScheduleEntity
    /// </summary>
    public static ScheduleEntity ToScheduleEntity(ScheduleData? model)
    {
        if (model != null)
        {
            return new ScheduleEntity
            {
                Uuid = model.Uuid,
                CreatedTime = model.DesktopCreateTime,
                UpdateTime = model.DesktopUpdateTime,
                Name = model.Name,
                Width = model.Width,
                Height = model.Height,
                DeviceSn = model.DeviceSn,
                Series = model.Series,
                Equipment = model.Equipment,
                Remark = model.Remark,
                FileSize = model.FileSize
            };
        }

        // A null model yields an empty ScheduleEntity, never null.
        return new ScheduleEntity();
    }
}
