/*
 * Keeps a Xamarin.Forms Entry to ASCII letters, digits and spaces, with at most
 * ConstantList.ImmatMaxLength characters once spaces are left out, by restoring the previous text
 * after any change that breaks this.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using DorbeNix.Common;

namespace DorbeNix.Behaviors
{
    public class ImmatEntryBehavior : Behavior<Entry>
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

            if (string.IsNullOrWhiteSpace(element.Text)) return;

            // Spaces are stripped only for the checks and stay in the entry; for example "AB 123
            // CD" counts as 7 characters against the limit.
            var text = element.Text.Replace(" ", string.Empty);

            if (text.Length > ConstantList.ImmatMaxLength)
            {
                element.Text = args.OldTextValue;
            }
            else
            {
                // The whole space-stripped text is tested, so a trailing space is accepted and a
                // bad character typed in the middle or pasted is reverted.
                if (!Regex.IsMatch(text, "^[a-z0-9]*$", RegexOptions.IgnoreCase))
                {
                    element.Text = args.OldTextValue;
                }
            }
        }
    }
}
