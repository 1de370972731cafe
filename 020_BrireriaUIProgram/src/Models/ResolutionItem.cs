/*
 * Holds one selectable resolution option whose checked state and label raise change notifications
 * when they change. Equality and hashing use Content alone, so two items with the same label count
 * as equal even when IsChecked differs.
 */
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.UI.Program.Models
{
    public class ResolutionItem : ViewModelBase
    {
        private bool _isChecked;
        public bool IsChecked 
        { 
            get => _isChecked;
            set
            {
                if (_isChecked !=value)
                {
                    _isChecked = value;
                    // Notification fires only on an actual change, so setting the same value
                    // raises no event.
                    this.RaisePropertyChanged("IsChecked");
                }

            }
        }
        private string _content;
        public string Content
        {
            get => _content;
            set
            {
                if (_content != value)
                {
                    _content = value;
                    this.RaisePropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// Hashes Content alone, matching Equals so that equal items land in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Content);
        }

        public override bool Equals(object? obj)
        {
            
               ResolutionItem? other=obj as ResolutionItem;
                if (other is null) return false;
                return Content == other.Content;
            
        }

    }
}
