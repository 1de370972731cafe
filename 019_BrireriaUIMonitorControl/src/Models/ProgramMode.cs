/*
 * Holds the display state of one program entry for data binding. Most properties raise a change
 * notification on every assignment, even when the value is unchanged. The abnormal-record
 * collection is mirrored into three single-item slots, and assigning ProgramAbnormals is what
 * fills FirstAbnormal, SecondAbnormal and ThirdAbnormal from its first three items.
 */
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;

namespace Brireria.UI.MonitorControl.Models
{
    public class ProgramMode : ViewModelBase
    {
        /// <summary>
        /// StatusCode, identifier and Id are plain auto-properties with no RaisePropertyChanged
        /// call, so a binding is not told when they change.
        /// </summary>
        public int StatusCode { get; set; }

        private string _thumbnail;
        public string Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                _thumbnail = value;
                this.RaisePropertyChanged(nameof(Thumbnail));
            }
        }

        public string identifier { get; set; } = string.Empty;

        public string Id { get; set; } = string.Empty;

        private string _programName = string.Empty;
        public string ProgramName
        {
            get { return _programName; }
            set
            {
                _programName = value;
                this.RaisePropertyChanged(nameof(ProgramName));
            }
        }


        private bool _isSchedule;
        public bool IsSchedule
        {
            get { return _isSchedule; }
            set
            {
                _isSchedule = value;
                this.RaisePropertyChanged(nameof(IsSchedule));
            }
        }

        private long _duration;
        public long Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                this.RaisePropertyChanged(nameof(Duration));
            }
        }

        private bool _isPlaying;
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                this.RaisePropertyChanged(nameof(IsPlaying));
            }
        }


        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                this.RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Starts as an empty collection, and since the setter refuses null, the getter never
        /// returns null.
        /// </summary>
        private ObservableCollection<ProgramAbnormalMode> _programAbnormal = new ObservableCollection<ProgramAbnormalMode>();

        public ObservableCollection<ProgramAbnormalMode> ProgramAbnormals
        {
            get { return _programAbnormal; }
            set
            {
                // A null assignment is ignored entirely: the previous collection and the three
                // slots stay as they were, and no notification is raised.
                if (value == null) return;

                _programAbnormal = value;

                // The slots are cleared before being refilled so a shorter list leaves no stale
                // entries. For example, replacing a three-item list with a two-item one fills
                // FirstAbnormal and SecondAbnormal and leaves ThirdAbnormal null.
                this.FirstAbnormal = null;
                this.SecondAbnormal = null;
                this.ThirdAbnormal = null;
                // Only items 0 to 2 are mirrored, so a fourth or later item is reachable only
                // through ProgramAbnormals. Adding to or removing from the collection in place
                // does not refresh the slots; only assigning a whole collection does.
                if (value.Count > 0)
                {
                    this.FirstAbnormal = value[0];
                }
                if (value.Count > 1)
                {
                    this.SecondAbnormal = value[1];
                }
                if (value.Count > 2)
                {
                    this.ThirdAbnormal = value[2];
                }

                this.RaisePropertyChanged(nameof(ProgramAbnormals));
            }
        }

        private ProgramAbnormalMode? _firstAbnormal;
        public ProgramAbnormalMode? FirstAbnormal
        {
            get { return _firstAbnormal; }
            set
            {
                _firstAbnormal = value;
                this.RaisePropertyChanged(nameof(FirstAbnormal));
            }
        }

        private ProgramAbnormalMode? _secondAbnormal;
        public ProgramAbnormalMode? SecondAbnormal
        {
            get { return _secondAbnormal; }
            set
            {
                _secondAbnormal = value;
                this.RaisePropertyChanged(nameof(SecondAbnormal));
            }
        }

        private ProgramAbnormalMode? _thirdAbnormal;
        public ProgramAbnormalMode? ThirdAbnormal
        {
            get { return _thirdAbnormal; }
            set
            {
                _thirdAbnormal = value;
                this.RaisePropertyChanged(nameof(ThirdAbnormal));
            }
        }
    }
}
