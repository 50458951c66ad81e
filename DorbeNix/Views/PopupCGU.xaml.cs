/*
 * Code-behind for a compiled-XAML popup page that tapping outside does not close.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml; // ==> use XAML

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCGU : Rg.Plugins.Popup.Pages.PopupPage
    {
        
        public PopupCGU()
        {            
            this.InitializeComponent();
            // Set after InitializeComponent, so it overrides any XAML value.
            this.CloseWhenBackgroundIsClicked = false;
        }

        /// <summary>
        /// Does nothing; base OnAppearing is not called.
        /// </summary>
        protected override void OnAppearing()
        {
        }
    }
}
