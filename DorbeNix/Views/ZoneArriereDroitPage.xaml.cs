/*
 * Xamarin.Forms page with compiled XAML whose back-button press is handed to the bound view model,
 * which decides whether it counts as handled.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoneArriereDroitPage : ContentPage
    {
        public ZoneArriereDroitPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            var viewModel = BindingContext as ViewModels.EtatVehiculeViewModel;
            // BindingContext must be an EtatVehiculeViewModel, or the cast yields null.
            return viewModel.NavigateBackFromZone();
        }
    }
}
