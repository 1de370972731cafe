/*
 * Maps one row read from the old database, accessed dynamically, into a new WidgetData. Scalar
 * columns are converted with Convert or Guid.Parse, and JSON text columns are deserialized into
 * typed objects. Any exception is logged and turns into a false return.
 */
using System;
using System.Collections.Generic;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.Bll.OldVersionUpgrade
{
    public static partial class OldDbDataConvertToNew
    {
        /// <summary>
        /// Returns true only when every field converts. On false, widgetData is the partly filled
        /// instance rather than null.
        /// </summary>
        public static bool ConvertToWidget(dynamic oldDbData, out WidgetData widgetData)
        {
            // Assigned before the try so the out parameter is set on every path and the catch can
            // read Name.
            widgetData = new WidgetData();
            try
            {
                widgetData.Id = Convert.ToInt32(oldDbData.id);
                widgetData.Uuid = Guid.Parse(oldDbData.uuid.ToString());
                widgetData.Name = oldDbData.name;
                widgetData.Enable = Convert.ToBoolean(oldDbData.enable);
                widgetData.Type = oldDbData.type;
                // The stored value is multiplied by 1000, so a stored 5 becomes 5000.
                widgetData.Duration = Convert.ToInt64(oldDbData.duration) * 1000;
                widgetData.RepeatCount = Convert.ToInt32(oldDbData.repeatCount);
                // These columns hold JSON text. A malformed string throws and jumps to the catch.
                widgetData.Layout = iJsonConvert.DeserializeObject<Layout>(oldDbData.layout);
                widgetData.InAnimation = iJsonConvert.DeserializeObject<InAnimation>(oldDbData.inAnimation);
                widgetData.OutAnimation = iJsonConvert.DeserializeObject<OutAnimation>(oldDbData.outAnimation);
                widgetData.Border = iJsonConvert.DeserializeObject<Border>(oldDbData.border);
                widgetData.Constraints = iJsonConvert.DeserializeObject<List<Constraints>>(oldDbData.constraints);
                // Assigned as read, without conversion.
                widgetData.Metadata = oldDbData.metadata;
                widgetData.DataSource = oldDbData.dataSource;
                widgetData.BackgroundMusic = oldDbData.backgroundMusic;
                widgetData.BackgroundColor = oldDbData.backgroundColor;
                widgetData.BackgroundDrawable = oldDbData.backgroundDrawable;
                widgetData.ZOrder = Convert.ToInt32(oldDbData.zOrder);
                widgetData.OriginalDataSource = oldDbData.originalDataSource;
                widgetData.FileSize = Convert.ToInt64(oldDbData.filesize);
                widgetData.DisplayRatio = oldDbData.displayRatio;
            }
            catch (Exception ex)
            {
                // Name is still null if the failure happened before it was assigned.
                NLogHelper.LogError(LogModuleType.Unset, $"ConvertToWidget {widgetData.Name}", ex);
                return false;
            }
            return true;
        }
    }
}
