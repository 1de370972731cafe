/*
 * Plain record of an input's index, name and selection flag, with no change notification.
 */
namespace Brireria.UI.MonitorControl.Models
{
    public class InputTimeTempData
    {
        public int index { get; set; }
        public string InputName { get; set; }

        public bool IsSelected { get; set; }
    }
}
