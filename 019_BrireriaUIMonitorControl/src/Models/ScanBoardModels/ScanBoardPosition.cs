/*
 * Bindable port and scan board index strings plus an editing flag. Both indexes start as "*", and
 * each setter raises a change notification for its property.
 */
using Brireria.Base.Uitls.Models;


namespace Brireria.UI.MonitorControl.Models.ScanBoardModels
{
    public class ScanBoardPosition : ViewModelBase
    {
        private string _portIndexStr = "*";
        public string PortIndexStr
        {
            get { return _portIndexStr; }
            set
            {
                _portIndexStr = value;
                RaisePropertyChanged(nameof(PortIndexStr));
            }
        }


        private string _scanBoardIndexStr = "*";
        public string ScanBoardIndexStr
        {
            get { return _scanBoardIndexStr; }
            set
            {
                _scanBoardIndexStr = value;
                RaisePropertyChanged(nameof(ScanBoardIndexStr));
            }
        }

        private bool _isEditing;
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                RaisePropertyChanged(nameof(IsEditing));
            }
        }
    }
}
