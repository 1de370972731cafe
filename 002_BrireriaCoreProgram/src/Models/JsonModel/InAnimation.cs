/*
 * Holds an entry animation's type and duration, defaulting to type 0 and a duration of 1000.
 * Changes are forwarded to one PropertyChangedAction callback. The constructor subscribes to the
 * base PropertyChanged event. When Type or Duration changes through SetProperty, the handler
 * invokes the callback if one is set.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;
using System.ComponentModel;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class InAnimation : ViewModelBase
    {
        private int _type;
        private long _duration;

        public InAnimation()
        {
            _type = 0;
            _duration = 1000;
            base.PropertyChanged += InAnimation_PropertyChanged;
        }

        [JsonProperty("type")]
        public int Type
        {
            set
            {
                SetProperty(ref _type, value);
            }
            get { return _type; }
        }

        [JsonProperty("duration")]
        public long Duration
        {
            set
            {
                SetProperty(ref _duration, value);
            }
            get { return _duration; }
        }

        [JsonIgnore]
        public Action PropertyChangedAction;

        private void InAnimation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only Type and Duration trigger the callback. Notifications for any other
                // property name are ignored.
                case nameof(Type):
                case nameof(Duration):
                    PropertyChangedAction?.Invoke();
                    break;
            }
        }

        /// <summary>
        /// The finalizer detaches the handler and drops the callback reference.
        /// </summary>
        ~InAnimation()
        {
            base.PropertyChanged -= InAnimation_PropertyChanged;
            if (PropertyChangedAction != null)
            {
                PropertyChangedAction = null;
            }
        }
    }
}
