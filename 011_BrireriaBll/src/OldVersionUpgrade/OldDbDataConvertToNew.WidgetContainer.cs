/*
 * Maps one dynamic record from the old database layout onto a new WidgetContainerData, reporting
 * success through the return value and logging any conversion error instead of throwing it.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using System;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
namespace Brireria.Bll.OldVersionUpgrade
{
    public static partial class OldDbDataConvertToNew
    {
        public static bool ConvertToWidgetContainer(dynamic oldDbData,out WidgetContainerData widgetContainerData)
        {
            // Created before the try so the catch can still read Name for the log; if the failure
            // happens before Name is set, the log shows whatever Name the new object starts with.
            widgetContainerData = new WidgetContainerData();
            try
            {
                widgetContainerData.Id = Convert.ToInt32(oldDbData.id);
                // Going through ToString lets Guid.Parse take the uuid field whatever its dynamic
                // type is; a malformed value throws and the method returns false.
                widgetContainerData.Uuid=Guid.Parse(oldDbData.uuid.ToString());
                widgetContainerData.Name= oldDbData.name;
                widgetContainerData.Enable= Convert.ToBoolean(oldDbData.enable);
                widgetContainerData.BackgroundColor = oldDbData.backgroundColor;
                widgetContainerData.BackgroundDrawable = oldDbData.backgroundDrawable;
                widgetContainerData.PickPolicy = oldDbData.pickPolicy;
                // Any exception from iJsonConvert.DeserializeObject on layout or border also makes
                // the whole conversion return false.
                widgetContainerData.Layout = iJsonConvert.DeserializeObject<Layout>(oldDbData.layout);
                widgetContainerData.Border = iJsonConvert.DeserializeObject<Border>(oldDbData.border);
                widgetContainerData.ZOrder = Convert.ToInt32(oldDbData.zOrder);
                widgetContainerData.WCtype = oldDbData.WCtype;
                widgetContainerData.DuritionType = Convert.ToInt32(oldDbData.DuritionType);
                // Contents starts empty; nothing from the old record is copied into it here.
                widgetContainerData.Contents = new();
            }
            catch (Exception e)
            {
                NLogHelper.LogError(LogModuleType.Database, $"ConvertToWidgetContainer {widgetContainerData.Name}", e);
                // The out value stays partly filled on failure, so callers should check the result
                // before using it.
                return false;
            }
            return true;
        }
    }
}
