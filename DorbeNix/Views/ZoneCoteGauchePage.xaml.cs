/*
 * A compiled-XAML page that passes hardware back-button presses to its bound
 * EtatVehiculeViewModel, which decides the navigation.
 */
using DorbeNix.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ZoneCoteGauchePage : ContentPage
	{
		public ZoneCoteGauchePage ()
		{
			InitializeComponent ();
		}

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            var currentViewModel = BindingContext as EtatVehiculeViewModel;

            // True from NavigateBackFromZone marks the press as handled, while false lets default
            // back navigation proceed; the base call's own result is discarded.
            return currentViewModel.NavigateBackFromZone();
        }
    }
}
