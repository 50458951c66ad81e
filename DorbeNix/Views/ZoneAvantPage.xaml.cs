/*
 * Xamarin.Forms page that hands the hardware back button to its bound view model, which decides
 * whether the press is consumed.
 */
using DorbeNix.Models;
using DorbeNix.ViewModels;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoneAvantPage : ContentPage
    {
        public ZoneAvantPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }


        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            var viewModel = BindingContext as EtatVehiculeViewModel;

            // The base result is discarded; returning true tells Xamarin.Forms the press was
            // handled, so the default pop does not happen.
            return viewModel.NavigateBackFromZone();
        }
    }
}
