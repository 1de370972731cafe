/*
 * Plain holder for one time zone as shown in the UI: an id, a display name and a GMT offset text,
 * each a string stored with no checks.
 */
namespace Brireria.UI.MonitorControl.ViewModel.Time
{
    public class TimeZoneForUI
    {
        private string _id;
        private string _name;
        private string _gmt;
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Gmt
        {
            get { return _gmt; }
            set { _gmt = value; }
        }
    }
}
