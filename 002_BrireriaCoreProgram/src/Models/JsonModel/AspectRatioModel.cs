/*
 * Serializable aspect-ratio setting with a lock flag that reports changes of Type to an optional
 * callback. A new model starts as AspectRatioEnum.AsInit and locked, and it listens to its own
 * PropertyChanged. Only a change reported for Type invokes PropertyChangedAction, so toggling
 * IsLocked does not.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class AspectRatioModel : ViewModelBase
    {
        [JsonIgnore]
        public System.Action? PropertyChangedAction;

        public AspectRatioModel()
        {
            // The fields are set directly and before the handler is attached, so these defaults
            // raise no PropertyChanged and do not reach the callback.
            _type = AspectRatioEnum.AsInit;
            _isLocked = true;
            this.PropertyChanged += AspectRatio_PropertyChanged;
        }

        private void AspectRatio_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Matching uses the literal name "Type"; renaming the property without changing this
            // string would silence the callback.
            switch (e.PropertyName)
            {
                case "Type":
                    if (this.PropertyChangedAction != null)
                        this.PropertyChangedAction.Invoke();
                    break;
            }
        }

        ~AspectRatioModel()
        {
            this.PropertyChanged -= AspectRatio_PropertyChanged;
            if (this.PropertyChangedAction != null)
                this.PropertyChangedAction = null;
        }

        private AspectRatioEnum _type;

        [JsonProperty("type")]
        public AspectRatioEnum Type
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

        private bool _isLocked;

        [JsonProperty("isLocked")]
        public bool IsLocked
        {
            set
            {
                SetProperty(ref _isLocked, value);
            }
            get
            {
                return _isLocked;
            }
        }
    }
}
