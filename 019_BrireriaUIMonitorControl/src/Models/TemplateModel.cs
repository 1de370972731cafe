/*
 * A named template that owns a bindable list of power-timing policies and a UI selection flag.
 * IsSelected is excluded from Newtonsoft serialization, so a saved template keeps its name and
 * policies but not its on-screen selection.
 */
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;

namespace Brireria.UI.MonitorControl.Models
{
    public class TemplateModel : ViewModelBase
    {
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value, true);
            }
        }

        private bool _isSelected;
        [Newtonsoft.Json.JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        /// <summary>
        /// The list starts empty rather than null, so callers can add policies at once. Replacing
        /// the whole collection goes through SetProperty, while adding or removing items relies on
        /// the collection's own change events.
        /// </summary>
        private ObservableCollection<PowerTimingPolicyModel> _powerTimingPolicyList = new ObservableCollection<PowerTimingPolicyModel>();
        public ObservableCollection<PowerTimingPolicyModel> PowerTimingPolicyList
        {
            get
            {
                return _powerTimingPolicyList;
            }
            set
            {
                SetProperty(ref _powerTimingPolicyList, value);
            }
        }
    }
}
