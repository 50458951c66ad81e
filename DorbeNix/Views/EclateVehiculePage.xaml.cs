/*
 * Page code-behind that refreshes its bound EtatVehiculeViewModel on appearing, only while
 * Settings.IsConnected is true, and lets that view model handle the back button.
 */
namespace DorbeNix.Views
{
using DorbeNix.Common;
using DorbeNix.ViewModels;
using Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EclateVehiculePage : ContentPage
{
public EclateVehiculePage()
{
InitializeComponent();
}

protected override void OnAppearing()
{
EtatVehiculeViewModel viewModel = (this.BindingContext as EtatVehiculeViewModel);
if (Settings.IsConnected)
{
viewModel.Refresh();
}
}

protected override bool OnBackButtonPressed()
{
base.OnBackButtonPressed();
EtatVehiculeViewModel viewModel = (this.BindingContext as EtatVehiculeViewModel);
// The view model's result, not the base call's, tells the platform whether the back press was
// handled.
return viewModel.NavigateBackFromEclateVehicule();
}
}
}
