/*
 * Popup page whose layout comes from its compiled XAML and which stays open when the area around
 * it is tapped.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorbeNix.ViewModels;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Animations;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAlertImmat : PopupPage
    {
        public PopupAlertImmat()
        {
            InitializeComponent();
            // Set after InitializeComponent, so taps outside the popup no longer close it.
            CloseWhenBackgroundIsClicked = false;
        }

        protected override void OnAppearing()
        {
        }
    }
}
