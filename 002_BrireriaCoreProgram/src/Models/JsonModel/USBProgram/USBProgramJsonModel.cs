/*
 * The root JSON document, listing program entries and user credential entries.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel.USBProgram
{
    public class USBProgramJsonModel
    {
        public USBProgramJsonModel()
        {
            // Both lists start empty, so a new model serializes as two empty arrays. JSON that
            // sets either key to null replaces that list with null.
            ProgramInfos = new List<ProgramInfo>();
            AuthenticUserInfos = new List<AuthenticUserInfo>();
        }

        /// <summary>
        /// 节目文件列表
        /// </summary>
        [JsonProperty("programInfos")]
        public List<ProgramInfo> ProgramInfos { get; set; }

        /// <summary>
        /// 身份文件列表
        /// </summary>
        [JsonProperty("authenticUserInfos")]
        public List<AuthenticUserInfo> AuthenticUserInfos { get; set; }
    }
}
