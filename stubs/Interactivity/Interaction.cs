// Stand-in for the Blend SDK's System.Windows.Interactivity, which the package registry does not
// serve: only the behaviour collection that UCRegistFaceImageEvaluation uses.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A piece of behaviour attached to one element.
    /// </summary>
    public abstract class Behavior
    {
        /// <summary>The element the behaviour is attached to</summary>
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject associatedObject)
        {
            this.AssociatedObject = associatedObject;
            this.OnAttached();
        }

        /// <summary>
        /// Hooks the behaviour to AssociatedObject.
        /// </summary>
        protected abstract void OnAttached();
    }

    /// <summary>
    /// The behaviours of one element; Add attaches the behaviour to it.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(this.owner);
        }
    }

    /// <summary>
    /// Holds each element's behaviours.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(BehaviorCollection), typeof(Interaction));

        /// <summary>
        /// The element's behaviours, made on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
