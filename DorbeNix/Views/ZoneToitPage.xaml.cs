/*
 * Xamarin.Forms page that hands hardware back-button presses to its bound view model, which
 * decides whether the press is consumed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using DorbeNix.ViewModels;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoneToitPage : ContentPage
    {
        public ZoneToitPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // The binding context must already be an EtatVehiculeViewModel when back is pressed.
            var viewModel = (BindingContext as EtatVehiculeViewModel);
            // Returning true marks the press as handled, so the platform's default back navigation
            // does not run.
            return viewModel.NavigateBackFromZone();
        }
    }
}
