using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using DorbeNix.Common;

namespace DorbeNix.Behaviors
{
    /// <summary>
    /// Mileage entry: digits only, formatted with one space before the last three digits, e.g.
    /// "12345" becomes "12 345".
    /// </summary>
    public class KilometrageEntryBehavior: Behavior<Entry>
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

            var text = element.Text;
            var textWithoutSpace = text.Replace(" ", "");

            // At most 6 digits fit ("999 999", 7 characters with the inserted space); the space is
            // not counted, so 7 digits pasted at once are reverted instead of being formatted to 8
            // characters again and again.
            if (textWithoutSpace.Length > ConstantList.KilometrageMaxLength - 1)
            {
                element.Text = args.OldTextValue;
            }
            else
            {
                // Digits and the inserted space only, ending on a digit: a trailing space typed by
                // the user fails this test and is reverted, and so does a non-digit typed or pasted
                // anywhere in the text.
                if (!Regex.IsMatch(text, "^[0-9 ]*[0-9]$"))
                {
                    element.Text = args.OldTextValue;
                }
                else
                {
                    if(textWithoutSpace.Length > ConstantList.KilometrageThousandSplit)
                    {
                        var thousands = textWithoutSpace.Substring(0, textWithoutSpace.Length - ConstantList.KilometrageThousandSplit);
                        var lastThreeDigits = textWithoutSpace.Substring(textWithoutSpace.Length - ConstantList.KilometrageThousandSplit);
                        // Setting Text raises TextChanged again; the second pass yields the same
                        // text, so it settles.
                        element.Text = thousands + " " + lastThreeDigits;
                    }
                    else
                    {
                        element.Text = textWithoutSpace;
                    }
                    
                }
            }
        }
    }
}
