/*
 * Carries two nullable flags for showing the read-back and apply buttons.
 */
namespace Brireria.UI.MonitorControl.Models
{
    public class MonitorHomeSettingUpdateInfo
    {
        public bool? IsShowReadBackBtn;

        public bool? IsShowApplyBtn;

    }

   
}
