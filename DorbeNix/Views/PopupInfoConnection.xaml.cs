/*
 * Shows a popup page loaded from compiled XAML that stays open when its background is tapped.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInfoConnection : PopupPage
    {
        public PopupInfoConnection()
        {
            InitializeComponent();

            CloseWhenBackgroundIsClicked = false;

        }

        /// <summary>
        /// The empty override does not call the base implementation.
        /// </summary>
        protected override void OnAppearing()
        {
        }

    }

}
