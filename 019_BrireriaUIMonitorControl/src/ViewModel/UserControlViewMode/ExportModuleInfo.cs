/*
 * Pairs a module's IMEI with its alias for export. Each Description attribute holds the name of a
 * localized text constant rather than the display text itself.
 */
using System.ComponentModel;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class ExportModuleInfo
    {

        [Description(nameof(LocalLanguageResource.LocalLanguageResourceContants.ExportImei))]
        public string IMEI { get; set; }

        [Description(nameof(LocalLanguageResource.LocalLanguageResourceContants.ExportAlias))]
        public string Name { get; set; }
        public ExportModuleInfo(string imei, string name)
        {
            IMEI = imei;
            Name = name;
        }
    }
}
