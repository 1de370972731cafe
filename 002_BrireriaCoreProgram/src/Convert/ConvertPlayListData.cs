/*
 * Maps playlists both ways between the stored entity and the editing model. The entity keeps
 * metadata columns plus a PlaylistJson text that holds the full model. Loading deserializes that
 * text, choosing the JT type by ProgramType, and then lets the columns win. Saving copies the
 * columns back and serializes the model as indented JSON.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Entity;

namespace Brireria.Core.Program.Convert;

/// <summary>
/// 编辑态播放列表转换类
/// </summary>
public class ConvertPlayListData
{
 

    /// <summary>
    /// 将播放列表模型转换为播放列表数据模型
    /// </summary>
    /// <param name="model">播放列表模型</param>
    public static PlayListData ToPlayListData(PlaylistEntity? model)
    {
        if (model != null)
        {
            var data = new PlayListData();

            // ProgramType picks the target type, so a JT playlist comes back as JtPlayListData and
            // keeps its derived members. Any other value uses the plain PlayListData.
            var viewModel = model.ProgramType == ProgramType.JtProgram
                ? iJsonConvert.DeserializeObject<JtPlayListData>(model.PlaylistJson)
                : iJsonConvert.DeserializeObject<PlayListData>(model.PlaylistJson);

            // If deserialization yields null, the fresh empty PlayListData is kept. The column
            // values below are then applied to it, so the result still carries the entity's
            // metadata.
            if (viewModel != null)
                data = viewModel;

            // These assignments overwrite whatever the JSON held for the same properties, so the
            // entity columns are the source of truth after loading.
            data.Uuid = model.Uuid;
            data.Name = model.Name;
            data.PickPolicy = model.PickPolicy;
            data.Width = model.Width;
            data.Height = model.Height;
            data.Thumbpath = model.Thumbpath;
            data.Desc = model.Desc;
            data.RisplayScreen = model.RisplayScreen;
            data.Series = model.Series;
            data.Equipment = model.Equipment;
            data.DesktopUpdatetime = model.UpdateTime;
            data.DesktopCreatetime = model.CreatedTime;
            data.ProgramType = model.ProgramType;
            return data;
        }

        // A null entity gives an empty PlayListData rather than null, so callers can always
        // dereference the result.
        return new PlayListData();
    }

    /// <summary>
    /// 将播放列表数据模型转换为PlayListModel
    /// </summary>
    /// <param name="model"></param>
    public static PlaylistEntity? ToPlayList(PlayListData? model)
    {
        if (model != null)
        {
            var entity = new PlaylistEntity();
            entity.Uuid = model.Uuid;
            entity.Name = model.Name;
            entity.PickPolicy = model.PickPolicy;
            entity.Width = model.Width;
            entity.Height = model.Height;
            entity.Thumbpath = model.Thumbpath;
            entity.Desc = model.Desc;
            entity.RisplayScreen = model.RisplayScreen;
            entity.Series = model.Series;
            entity.Equipment = model.Equipment;
            entity.CreatedTime = model.DesktopCreatetime;
            entity.ProgramType = model.ProgramType;
            // JT models take their own branch, which passes the derived JtPlayListData type to the
            // serializer. All other models go through the base type.
            if (model is JtPlayListData jtModel)
            {
                entity.PlaylistJson =
                    iJsonConvert.SerializeObject(jtModel, Newtonsoft.Json.Formatting.Indented);
            }
            else
            {
                entity.PlaylistJson =
                    iJsonConvert.SerializeObject(model, Newtonsoft.Json.Formatting.Indented);
            }
            return entity;
        }

        // Unlike loading, saving a null model returns null.
        return null;
    }

   
}
