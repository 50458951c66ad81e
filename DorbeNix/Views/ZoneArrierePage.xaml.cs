/*
 * Xamarin.Forms page whose back-button handling is handed to the EtatVehiculeViewModel set as its
 * binding context.
 */
using DorbeNix.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoneArrierePage : ContentPage
    {
        public ZoneArrierePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            // The binding context must already be an EtatVehiculeViewModel when back is pressed.
            EtatVehiculeViewModel context = this.BindingContext as EtatVehiculeViewModel;
            // Returning true marks the press as handled so the page stays; false lets the default
            // back navigation run.
            return context.NavigateBackFromZone();
        }
    }
}
