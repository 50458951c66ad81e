/*
 * Popup page from Rg.Plugins.Popup that loads its layout from compiled XAML and closes when the
 * area outside it is tapped.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorbeNix.ViewModels;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupMenuDossier : PopupPage
    {
        public PopupMenuDossier()
        {
            InitializeComponent();
            // Tapping the background outside the popup content dismisses the page.
            CloseWhenBackgroundIsClicked = true;
        }

        protected override void OnAppearing()
        {
        }
    }
}
