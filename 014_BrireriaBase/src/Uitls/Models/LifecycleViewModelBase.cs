/*
 * Tracks load state: OnLoaded sets IsLoaded and OnUnLoad clears it; overrides that skip base leave
 * the flag unchanged.
 */
namespace Brireria.Base.Uitls.Models
{
    public class LifecycleViewModelBase : ViewModelBase
    {
        public bool IsLoaded{get;set;}
        public virtual void OnLoaded()
        {
            IsLoaded = true;
        }

        public virtual void OnUnLoad()
        {
            IsLoaded = false;
        }
    }
}
