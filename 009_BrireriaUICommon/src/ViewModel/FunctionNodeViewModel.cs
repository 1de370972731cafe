using System.Collections.ObjectModel;
using System.Windows.Media;
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.Common.ViewModel
{
    /// <summary>
    /// Tree node for navigation; each node owns its children and raises change notification on
    /// every set, even when the value is unchanged.
    /// </summary>
    public class FunctionNodeViewModel : ViewModelBase
    {
        private ObservableCollection<FunctionNodeViewModel> _children = new ObservableCollection<FunctionNodeViewModel>();

        private bool _isExpanded;

        private int _curType;

        private bool _isSelected;

        public string Name { get; set; } = null!;

        public ImageSource Icon { get; set; } = null!;

        public ImageSource SelectedIcon { get; set; } = null!;

        public ObservableCollection<FunctionNodeViewModel> Children
        {
            get { return _children; }
            // Replacing the collection notifies bindings; adding or removing items is reported by
            // the collection itself.
            set
            {
                _children = value;
                RaisePropertyChanged("Children");
            }
        }

        public int CurType
        {
            get { return _curType; }
            set
            {
                _curType = value;
                RaisePropertyChanged("CurType");
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
