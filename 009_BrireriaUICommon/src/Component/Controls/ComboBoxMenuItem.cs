/*
 * Item model for the custom combo box: a display name, a value and an arbitrary data object, plus
 * flags that decide which of its item icons respond to clicks. The setters of Name, Value, Data,
 * IsCustom, CanEdit and CanProbe go through the base class's SetProperty.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls
{
    public class ComboBoxMenuItem : ViewModelBase
    {
        private string _name = string.Empty;
        private string _value = string.Empty;
        private object _data = null;
        private bool _isCustom = false;
        private bool _canEdit = false;
        private bool _canProbe = false;        
        public string Name
        {
            set 
            {
                SetProperty(ref _name, value);
            }
            get => _name;
        }
        public string Value
        {
            set
            {
                SetProperty(ref _value, value);
            }
            get => _value;
        }
        public object Data
        {
            set
            {
                SetProperty(ref _data, value);
            }
            get => _data;
        }
        public bool IsCustom
        {
            get => _isCustom;
            set
            {
                SetProperty(ref _isCustom, value);
            }
        }

        public bool CanEdit
        {
            get => _canEdit;
            set
            {
                SetProperty(ref _canEdit, value);
            }
        }

        public bool CanProbe
        {
            get => _canProbe;
            set
            {
                SetProperty(ref _canProbe, value);
            }
        }

        /// <summary>
        /// Being an auto-property, its setter raises no change notification itself and does not
        /// pass through SetProperty.
        /// </summary>
        public bool CanDelete { get; set; }

        /// <summary>
        /// Both commands are skipped by Newtonsoft.Json, so serialized items carry only data and
        /// flags.
        /// </summary>
        [JsonIgnore]
        public ICommand EditCommand { get; set; }
        [JsonIgnore]
        public ICommand DeleteCommand { get; set; }
    }
}
