/*
 * Forwards each tap on a ListView row to a bindable command, with the tapped item as the
 * parameter. Attaching copies the list's binding context and subscribes to context changes and
 * taps. Detaching removes both handlers and clears the context, so the behavior stops holding the
 * view model.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DorbeNix.Behaviors
{
    /// <summary>
    /// Runs Command with the tapped item. The behavior takes the list's binding context, so its
    /// Command binding resolves against the list's view model.
    /// </summary>
    public class ListViewOnItemTappedBehavior : Behavior<ListView>
    {
        /// <summary>
        /// Bindable so XAML can bind Command; the binding resolves against the BindingContext set
        /// in OnAttachedTo.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ListViewOnItemTappedBehavior));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            // Copied by hand so the Command binding finds the view model when the behavior
            // attaches; the context-changed handler keeps it current afterwards.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListViewBindingContextChanged;
            bindable.ItemTapped += OnListViewItemTapped;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnListViewBindingContextChanged;
            bindable.ItemTapped -= OnListViewItemTapped;
            // Cleared after unsubscribing, so a detached behavior keeps no reference to the view
            // model.
            BindingContext = null;
        }

        private void OnListViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((ListView)sender).BindingContext;
        }

        private void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            // With a null command, or one whose CanExecute returns false for the item, a tap does
            // nothing.
            if (Command != null && Command.CanExecute(e.Item))
            {
                Command.Execute(e.Item);
            }
        }
    }
}
