/*
 * Xamarin.Forms zone page that hands the hardware back button to its bound EtatVehiculeViewModel,
 * which decides whether the press is handled.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoneAvantDroitPage : ContentPage
    {
        public ZoneAvantDroitPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            // BaseClass Method Call
            base.OnBackButtonPressed();

            var currentContext = (BindingContext as ViewModels.EtatVehiculeViewModel);
            // Returning true stops Xamarin.Forms from running its default back navigation;
            // returning false lets the page be popped as usual.
            return currentContext.NavigateBackFromZone();
        }
    }
}
