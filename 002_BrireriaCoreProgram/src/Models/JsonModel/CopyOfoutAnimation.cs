/*
 * Holds an animation type and duration as a bindable model. Both start at zero, and each setter
 * goes through SetProperty. The lower-case property names have no JsonProperty attribute.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class CopyOfoutAnimation : ViewModelBase
    {
        private int _type;
        private long _duration;

        public CopyOfoutAnimation()
        {
            _type = 0;
            _duration = 0;
        }

        public int type
        {
            set
            {
                SetProperty(ref _type , value);
            }
            get { return _type; }
        }

        public long duration
        {
            set
            {
                SetProperty(ref _duration, value);
            }
            get { return _duration; }
        }
    }
}
