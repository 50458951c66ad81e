/*
 * Xamarin.Forms page that hands hardware back presses to its EtatVehiculeViewModel binding
 * context.
 */
using Rg.Plugins.Popup.Extensions;
using DorbeNix.CustomViews;
using DorbeNix.Models;
using DorbeNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentairesPage : ContentPage
    {
        public CommentairesPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            var vm = BindingContext as EtatVehiculeViewModel;
            // Extra buttons are reset before navigating back from the zone.
            vm.ResetExtraButtons();
            // A true result marks the back press as handled, which stops the default page pop.
            return vm.NavigateBackFromZone();
        }
    }
}
