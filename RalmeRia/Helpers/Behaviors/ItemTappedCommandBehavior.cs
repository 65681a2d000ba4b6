/*
 * Forwards a ListView's ItemTapped event to a bindable command, passing the tapped item as the
 * command parameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace RalmeRia.Helpers.Behaviors
{
    internal class ItemTappedCommandBehavior : BehaviorBase<ListView>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create("CommandParameter", typeof(object), typeof(EventToCommandBehavior), null);

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            // Subscribes on attach and unsubscribes on detach, so the list view stops invoking the
            // behavior once it is removed.
            AssociatedObject.ItemTapped += OnItemTapped;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            base.OnDetachingFrom(bindable);
            AssociatedObject.ItemTapped -= OnItemTapped;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps without a bound command or with a null item are ignored; otherwise the command
            // runs only if CanExecute accepts the item.
            if (Command == null || e.Item == null)
                return;

            if (Command.CanExecute(e.Item))
                Command.Execute(e.Item);
        }
    }
}
