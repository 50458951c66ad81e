/*
 * A page whose hardware back button is handled by the EtatVehiculeViewModel set as its
 * BindingContext.
 */
using DorbeNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoneArriereGauchePage : ContentPage
    {
        public ZoneArriereGauchePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            EtatVehiculeViewModel vm = BindingContext as EtatVehiculeViewModel;
            // In Xamarin.Forms, returning true cancels the default back navigation and false lets
            // it proceed, so the view model's result decides which happens.
            return vm.NavigateBackFromZone();
        }
    }
}
