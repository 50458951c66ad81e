/*
 * Restricts a Xamarin.Forms Entry to ConstantList.ClientMaxLength characters of ASCII letters,
 * digits and whitespace, by putting back the previous text whenever a change breaks either rule.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;
using DorbeNix.Common;

namespace DorbeNix.Behaviors
{
    public class ClientEntryBehavior : Behavior<Entry>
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

            // Empty or whitespace-only text is never checked, so clearing the field is always
            // allowed.
            if (string.IsNullOrWhiteSpace(element.Text)) return;

            var text = element.Text;

            if (text.Length > ConstantList.ClientMaxLength)
            {
                // Setting Text raises TextChanged again, so this handler then runs once more on
                // the restored text.
                element.Text = args.OldTextValue;
            }
            else
            {
                // The whole text is tested, so a bad character typed in the middle or pasted is
                // reverted too.
                if (!Regex.IsMatch(text, "^[a-z0-9\\s]*$", RegexOptions.IgnoreCase))
                {
                    // IgnoreCase widens the class only to A to Z, so an accented letter such as
                    // "é" is still reverted.
                    element.Text = args.OldTextValue;
                }
            }
        }
    }
}
