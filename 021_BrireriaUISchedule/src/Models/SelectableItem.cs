/*
 * A named, selectable item with an integer value, used for the weekday and month-day choices. It
 * notifies bindings on changes and raises IsSelectedChanged when the selection flips.
 */
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.UI.Schedule.Models
{
    public class SelectableItem : ViewModelBase
    {
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The event fires only when SetProperty reports a real change.
                if (SetProperty(ref _isSelected, value))
                {
                    OnIsSelectedChanged();
                }
            }
        }

        public event Action<SelectableItem>? IsSelectedChanged;

        protected virtual void OnIsSelectedChanged()
        {
            IsSelectedChanged?.Invoke(this);
        }

        private string? _name;

        public string? Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        public int Value { get; set; }
    }
}
