/*
 * Content page whose hardware back press is handed to its bound view model, which decides whether
 * the default back navigation happens.
 */
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorbeNix.ViewModels;


namespace DorbeNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ZoneCoteDroitPage : ContentPage
	{
		public ZoneCoteDroitPage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
		}

		protected override bool OnBackButtonPressed()
		{
			base.OnBackButtonPressed ();
			EtatVehiculeViewModel viewModel = BindingContext as EtatVehiculeViewModel;

			// Returning true cancels the platform's own back navigation, and the base call's
			// result is discarded.
			return viewModel.NavigateBackFromZone ();
		}
	}
}
