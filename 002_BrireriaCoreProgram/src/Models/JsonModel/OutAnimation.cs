/*
 * Holds an exit animation's type and duration, both starting at 0, as a bindable model whose
 * setters go through SetProperty. The lower-case property names carry no JsonProperty attribute.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class OutAnimation: ViewModelBase
    {
        private int _type;
        private long _duration;

        public OutAnimation()
        {
            _type = 0;
            _duration = 0;
        }

        public int type
        {
            set
            {
                SetProperty(ref _type, value);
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
