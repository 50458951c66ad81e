// Stands in for Rg.Plugins.Popup.Pages.PopupPage: a page shown above the application's pages.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>
        /// Whether a tap on the background, around the popup, closes it.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>
        /// Not handled by default, so the hardware back closes the popup. A popup is not on the application's
        /// navigation, so the page's own default, a modal pop, does not apply.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
