/*
 * Maps one dynamically typed record from the old database into a new PageData by copying scalar
 * fields and deserializing the JSON text of the animation and border fields; any exception is
 * logged and reported as a false result.
 */
using System;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;

namespace Brireria.Bll.OldVersionUpgrade
{
    public static partial class OldDbDataConvertToNew
    {
        public static bool ConvertToPage(dynamic oldDbData, out Core.Program.Model.Data.PageData pageData)
        {
            // Assigned before the try so the out value is set on every path; after a failure the
            // caller still receives a partly filled object.
            pageData = new Core.Program.Model.Data.PageData();
            try
            {
                pageData.Id = Convert.ToInt32(oldDbData.id);
                // The value is turned into text first, so Guid.Parse accepts any stored type; a
                // malformed value throws and the method returns false.
                pageData.Uuid = Guid.Parse(oldDbData.uuid.ToString());
                pageData.ViewOrder = Convert.ToInt32(oldDbData.viewOrder);
                pageData.Name = oldDbData.name;
                pageData.InAnimation = iJsonConvert.DeserializeObject<Core.Program.Models.JsonModel.InAnimation>(oldDbData.inAnimation);
                pageData.OutAnimation = iJsonConvert.DeserializeObject<Core.Program.Models.JsonModel.OutAnimation>(oldDbData.outAnimation);
                pageData.Border = iJsonConvert.DeserializeObject<Core.Program.Models.JsonModel.Border>(oldDbData.border);
                pageData.Thumbpath = oldDbData.thumbpath;
                // Containers and widgets start empty; this conversion never fills them.
                pageData.WidgetContainers = new System.Collections.ObjectModel.ObservableCollection<Core.Program.Model.Data.WidgetContainerData>();
                pageData.Widgets = new System.Collections.ObjectModel.ObservableCollection<Core.Program.Model.Data.WidgetData>();
            }
            catch (Exception e)
            {
                NLogHelper.LogError(LogModuleType.UpdateTask, "ConvertToPage " + pageData.Name, e);
                return false;
            }

            return true;
        }
    }
}
