/*
 * Caps a Xamarin.Forms Entry at ConstantList.CodeAlarmeMaxLength characters by restoring the
 * previous text after any change that makes it longer; which characters are typed is not checked.
 */
using Xamarin.Forms;
using DorbeNix.Common;

namespace DorbeNix.Behaviors
{
    public class CodeAlarmeEntryBehavior: Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var element = sender as Entry;

            // Whitespace-only text returns before the length test, so any number of spaces on
            // their own is kept.
            if (string.IsNullOrWhiteSpace(element.Text)) return;

            var text = element.Text;

            if (text.Length > ConstantList.CodeAlarmeMaxLength)
            {
                element.Text = args.OldTextValue;
            }
        }
    }
}
