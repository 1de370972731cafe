/*
 * Copies a schedule-to-playlist link between its stored entity and its data model, field for
 * field. The creation and update times change names between the two sides. The all-day flag is
 * stored as an integer but exposed as a bool. Either direction turns a null input into a new empty
 * object instead of returning null.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Entity;

namespace Brireria.Core.Program.Convert;

/// <summary>
/// ConvertSchedule2PlaylistData
/// </summary>
public static class ConvertSchedule2PlaylistData
{
    /// <summary>
    /// ToData
    /// </summary>
    public static Schedule2Playlist ToData(Schedule2PlaylistEntity? model)
    {
        // A null entity yields a default Schedule2Playlist, so callers never receive null.
        if (model == null)
        {
            return new Schedule2Playlist();
        }

        // ConstraintIsCheckAllDay treats any non-zero integer as true. For example, a stored 2
        // becomes true and 0 becomes false.
        return new Schedule2Playlist
        {
            Uuid = model.Uuid,
            DesktopCreateTime = model.CreatedTime,
            DesktopUpdateTime = model.UpdateTime,
            ConstraintCron = model.ConstraintCron,
            ConstraintDuration = model.ConstraintDuration,
            ConstraintEndTime = model.ConstraintEndTime,
            ConstraintName = model.ConstraintName,
            ConstraintPriority = model.ConstraintPriority,
            ConstraintRepeatCount = model.ConstraintRepeatCount,
            ConstraintRules = model.ConstraintRules,
            ConstraintStartTime = model.ConstraintStartTime,
            ConstraintIsCheckAllDay = model.ConstraintIsCheckAllDay != 0,
            ConstraintEditTag = model.ConstraintEditTag,
            PlaylistUuid = model.PlaylistUuid,
            ScheduleUuid = model.ScheduleUuid
        };
    }

    /// <summary>
    /// ToEntity
    /// </summary>
    public static Schedule2PlaylistEntity ToEntity(Schedule2Playlist? model)
    {
        // A null model yields a default entity, mirroring ToData.
        if (model == null)
        {
            return new Schedule2PlaylistEntity();
        }

        // The bool goes back as exactly 1 or 0. A row that held 2 therefore reads as true and is
        // written back as 1.
        return new Schedule2PlaylistEntity
        {
            Uuid = model.Uuid,
            CreatedTime = model.DesktopCreateTime,
            UpdateTime = model.DesktopUpdateTime,
            ConstraintCron = model.ConstraintCron,
            ConstraintDuration = model.ConstraintDuration,
            ConstraintEndTime = model.ConstraintEndTime,
            ConstraintName = model.ConstraintName,
            ConstraintPriority = model.ConstraintPriority,
            ConstraintRepeatCount = model.ConstraintRepeatCount,
            ConstraintRules = model.ConstraintRules,
            ConstraintStartTime = model.ConstraintStartTime,
            ConstraintIsCheckAllDay = model.ConstraintIsCheckAllDay ? 1 : 0,
            ConstraintEditTag = model.ConstraintEditTag,
            PlaylistUuid = model.PlaylistUuid,
            ScheduleUuid = model.ScheduleUuid
        };
    }
}
