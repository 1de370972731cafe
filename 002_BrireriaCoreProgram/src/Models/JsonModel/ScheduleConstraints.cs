/*
 * Maps the JSON that links play solutions, tasks, schedule constraints and playlists. A
 * PlaySolutionRelation holds Relation entries. Each entry points to a task id and an array of
 * ConstraintsRelation. Each of those names a constraint and the PlaylistRelation items, with their
 * id and source path, that it governs. ScheduleConstraints and CopyOfScheduleConstraints share one
 * shape: an id, name, uuid and a list of Constraints. All members are auto-properties with no
 * initial values, so an absent key leaves its list or array null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brireria.Core.Program.Models.JsonModel
{
    /// <summary>
    /// The JSON key "playlists" fills PlaylistRelations here, not a property named Playlists.
    /// </summary>
    public class ConstraintsRelation
    {
        /// <summary>
        /// 主控发布中播放单的Id
        /// </summary>
        [JsonProperty("constraintId")]
        public int ConstraintId { get; set; }

        /// <summary>
        /// 播放单源文件路径
        /// </summary>
        [JsonProperty("constraintSource")]
        public string ConstraintSource { get; set; }

        /// <summary>
        /// 播放清单
        /// </summary>
        [JsonProperty("playlists")]
        public List<PlaylistRelation> PlaylistRelations { get; set; }
    }

    public class PlaylistRelation
    {
        /// <summary>
        /// 主控发布中播放单的Id
        /// </summary>
        [JsonProperty("playlistId")]
        public int PlaylistId { get; set; }

        /// <summary>
        /// 播放单源文件路径
        /// </summary>
        [JsonProperty("playlistSource")]
        public string PlaylistSource { get; set; }
    }

    /// <summary>
    /// Relations is an array rather than a list, so its length is fixed once it is read.
    /// </summary>
    public class PlaySolutionRelation
    {
        /// <summary>
        /// 播放任务Id
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// 播放任务名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 播放方案源文件路径
        /// </summary>
        [JsonProperty("playSolutionSource")]
        public string PlaySolutionSource { get; set; }

        /// <summary>
        /// 关系
        /// </summary>
        [JsonProperty("relations")]
        public Relation[] Relations { get; set; }
    }

    /// <summary>
    /// PlaySolutionSource appears both here and on PlaySolutionRelation. Each value is read from
    /// its own JSON object, and nothing here keeps the two in step.
    /// </summary>
    public class Relation
    {
        /// <summary>
        /// 主控播放任务的Id
        /// </summary>
        [JsonProperty("taskId")]
        public int TaskId { get; set; }

        /// <summary>
        /// 约束列表
        /// </summary>
        [JsonProperty("scheduleConstraints")]
        public ConstraintsRelation[] ScheduleConstraints { get; set; }

        /// <summary>
        /// 播放方案源文件路径
        /// </summary>
        [JsonProperty("playSolutionSource")]
        public string PlaySolutionSource { get; set; }
    }

    /// <summary>
    /// Id, Name, Uuid and Constraints use the same keys and types as CopyOfScheduleConstraints, so
    /// the same JSON text can be read into either type.
    /// </summary>
    public class ScheduleConstraints
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 约束唯一编号
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// 时间约束表
        /// </summary>
        [JsonProperty("constraints")]
        public List<Constraints> Constraints { get; set; }
    }



    public class CopyOfScheduleConstraints
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 约束唯一编号
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// 时间约束表
        /// </summary>
        [JsonProperty("constraints")]
        public List<Constraints> Constraints { get; set; }
    }
}
