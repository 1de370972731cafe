/*
 * Holds scroll-animation settings as a JSON-serializable, change-notifying model: speed, move
 * type, head-tail mode and spacing, and a per-pixel speed flag. Each setter goes through
 * SetProperty. The constructor subscribes to the model's own PropertyChanged, and the handler
 * forwards changes of the five serialized properties to the PropertyChangedAction callback, so an
 * owner assigns that callback to react to any edit. Speed here is a float defaulting to 60, with
 * no custom converter.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;
using System;
using ViewModelBase = Brireria.Base.Uitls.Models.ViewModelBase;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class CopyOfScrollEffect: ViewModelBase
    {
        /// <summary>
        /// Optional callback set by the owner; it is excluded from JSON and invoked with no
        /// arguments after a watched property reports a change.
        /// </summary>
        [JsonIgnore]
        public Action PropertyChangedAction;
        public CopyOfScrollEffect()
        {
            PropertyChanged += ScrollEffect_PropertyChanged;
        }
        /// <summary>
        /// Finalizer run by the garbage collector; it detaches the constructor's handler and drops
        /// the callback reference.
        /// </summary>
        ~CopyOfScrollEffect()
        {
            PropertyChanged -= ScrollEffect_PropertyChanged;
            if (PropertyChangedAction != null)
                PropertyChangedAction = null;
        }
        private void ScrollEffect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names outside these five cases are ignored, so a newly added serialized
            // property needs its own case here to reach the callback.
            switch (e.PropertyName)
            {
                case nameof(Speed):
                case nameof(MoveType):
                case nameof(SpeedByPixelEnable):
                case nameof(IsHeadTail): 
                case nameof(HeadTailSpacing): 
                    if (PropertyChangedAction != null)
                        PropertyChangedAction();
                    break;
            }
        }

        private float speed = 60;
        [JsonProperty("speed")]
        public float Speed
        {
            set
            {
                SetProperty(ref speed, value);
            }
            get
            {
                return speed;
            }
        }
        private MoveType moveType;
        [JsonProperty("animation")]
        public MoveType MoveType
        {
            set
            {
                SetProperty(ref moveType, value);
            }
            get
            {
                return moveType;
            }
        }
        private bool _isHeadTail = false;
        [JsonProperty("isHeadTail")]
        public bool IsHeadTail
        {
            set
            {
                SetProperty(ref _isHeadTail, value);
            }
            get
            {
                return _isHeadTail;
            }
        }

        /// <summary>
        /// Spacing is kept as text, default "10", not as a number.
        /// </summary>
        private string _headTailSpacing = "10";
        [JsonProperty("headTailSpacing")]
        public string HeadTailSpacing
        {
            set
            {
                SetProperty(ref _headTailSpacing, value);
            }
            get
            {
                return _headTailSpacing;
            }
        }
        private bool _speedByPixelEnable = false;
        [JsonProperty("speedByPixelEnable")]
        public bool SpeedByPixelEnable
        {
            set
            {
                SetProperty(ref _speedByPixelEnable, value);
            }
            get
            {
                return _speedByPixelEnable;
            }
        }
    }
}
