/*
 * Shows a popup page whose menu keeps clear of the iOS safe-area insets on all sides but the top.
 */
using NLog;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupMainMenu : PopupPage
    {
        public PopupMainMenu()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            var safeArea = On<iOS>().SafeAreaInsets();
            // With the top inset zeroed, the menu can reach the top edge, while the other insets
            // still become its margin.
            safeArea.Top = 0;
            this.MainMenu.Margin = safeArea;

            // Turning off the page's own safe-area padding keeps the insets from applying twice,
            // as page padding and as menu margin.
            this.On<iOS>().SetUseSafeArea(false);
        }
    }
}
