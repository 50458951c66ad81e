/*
 * Page that hands the hardware back button to the EtatVehiculeViewModel set as its binding
 * context.
 */
using DorbeNix.Models;
using DorbeNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoneAvantGauchePage : ContentPage
    {
        public ZoneAvantGauchePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            // The base result is ignored, so only the view model decides the outcome.
            base.OnBackButtonPressed();

            EtatVehiculeViewModel myModel = this.BindingContext as EtatVehiculeViewModel;
            // Returning true marks the back press as handled.
            return myModel.NavigateBackFromZone();
        }
    }
}
