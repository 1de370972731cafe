/*
 * Serializable animation settings, Type and Duration, that report changes to one optional
 * callback. The object listens to its own PropertyChanged and calls PropertyChangedAction when the
 * reported property is Type or Duration, so one owner can react without subscribing to the event.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls;
using Brireria.Base.Uitls.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class Animation : ViewModelBase
    {
        [JsonIgnore]
        public System.Action? PropertyChangedAction;

        public Animation()
        {
            // Writing the field directly makes 1000 the starting duration instead of 0 and raises
            // no PropertyChanged.
            _duration=1000;
            this.PropertyChanged += Animation_PropertyChanged;
        }
        ~Animation()
        {
            this.PropertyChanged -= Animation_PropertyChanged;
            if (this.PropertyChangedAction != null)
                this.PropertyChangedAction=null;
        }

        private void Animation_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The cases compare against the literal property names, so renaming Type or Duration
            // without updating these strings stops the callback.
            switch (e.PropertyName)
            {
                case "Type":
                case "Duration":
                    if (this.PropertyChangedAction != null)
                        this.PropertyChangedAction.Invoke();
                    break;
            }
            
        }

        private int _type = 0;

        [JsonProperty("type")]
        public int Type
        {
            set
            {
                SetProperty(ref _type, value);
            }
            get
            {
                return _type;
            }
        }


        private long _duration = 0;

        [JsonProperty("duration")]
        public long Duration
        {
            set
            {
                SetProperty(ref _duration, value);
            }
            get
            {
                return _duration;
            }
        }
    }
}
