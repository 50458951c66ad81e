/*
 * Opens a popup page that tapping the background closes, while the back button starts one of three
 * dossier-creation navigations on the HomeViewModel bound to it.
 */
using DorbeNix.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupMenuExistingDossiers : PopupPage
    {
        public PopupMenuExistingDossiers()
        {
            InitializeComponent();
            // Tapping outside the popup dismisses it.
            CloseWhenBackgroundIsClicked = true;
        }

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            var viewModel = this.BindingContext as HomeViewModel;

            // Navigation is queued on the main thread and not awaited, so this method returns
            // before it runs.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // IsEtatVehicule is checked before IsSelnetec, so when both are set the
                // EtatVehicule flow is used.
                if (viewModel.IsEtatVehicule)
                {
                    await viewModel.NavigateCreateDossierEtatVehicule();
                }
                else if (viewModel.IsSelnetec)
                {
                    await viewModel.NavigateCreateDossierEADSelnetec();
                }
                else
                {
                    await viewModel.NavigateCreateDossierEAD();
                }
            });

            // Returning true marks the back press as handled, so the platform skips its default
            // back navigation.
            return true;
        }
    }
}
