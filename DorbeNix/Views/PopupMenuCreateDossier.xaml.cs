/*
 * Shows a popup page, built on the Rg.Plugins.Popup library, that loads its compiled XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using DorbeNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupMenuCreateDossier : PopupPage
    {
        public PopupMenuCreateDossier()
        {
            InitializeComponent();
            // Tapping the area outside the popup content dismisses the page.
            this.CloseWhenBackgroundIsClicked = true;
        }

        protected override void OnAppearing()
        {
        }
    }
}
