/*
 * Bindable background-music settings: a text-sync flag that starts false and a duration that
 * starts at 0.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models.JsonModel
{
   public class BGMusic : ViewModelBase
    {
        private bool _isTextSync=false;

        public bool isTextSync
        {
            get { return this._isTextSync; }
            set { SetProperty(ref this._isTextSync, value); }
        }
        private long _duration = 0;

        public long duration
        {
            get { return this._duration; }
            set { SetProperty(ref this._duration, value); }
        }
    }
}
