// Stand-in for Microsoft.Xaml.Behaviors: only the members this program calls.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Behaviour attached to one element; subclasses hook the element's events in OnAttached and
    /// unhook them in OnDetaching.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>The element this behaviour is attached to, or null while detached.</summary>
        protected T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            if (AssociatedObject == associatedObject)
            {
                return;
            }
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
