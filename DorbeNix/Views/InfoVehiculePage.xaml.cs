/*
 * Code-behind for a compiled XAML page that passes hardware back-button presses to its
 * EtatVehiculeViewModel binding context, which resets extra buttons and decides how back
 * navigation is handled.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoVehiculePage : ContentPage
    {
        public InfoVehiculePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            // The base result is discarded; only the view model's answer is returned.
            base.OnBackButtonPressed();
            ViewModels.EtatVehiculeViewModel evm = this.BindingContext as ViewModels.EtatVehiculeViewModel;
            evm.ResetExtraButtons();
            // Returning true tells Xamarin.Forms the press was handled, which keeps the page open;
            // false lets the default back navigation run.
            return evm.NavigateBackFromZone();
        }
    }
}
