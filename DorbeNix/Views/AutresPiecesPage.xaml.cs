/*
 * Page whose back button is handed to its bound view model, which resets the extra buttons and
 * then decides where to navigate.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorbeNix.ViewModels;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutresPiecesPage : ContentPage
    {
        public AutresPiecesPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            var vm = this.BindingContext as EtatVehiculeViewModel;
            vm.ResetExtraButtons();
            // A true result tells Xamarin.Forms the press was handled, so its default page pop is
            // skipped.
            return vm.NavigateBackFromZone();
        }
    }
}
