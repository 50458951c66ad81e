/*
 * Sizes the page's top and bottom bars to the iOS safe-area insets each time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoDetailPage : ContentPage
    {
        public PhotoDetailPage()
        {
            // Builds TopBar and BottomBar from the XAML, which OnAppearing later resizes.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Read on every appearance rather than once, so heights follow the current insets.
            var safeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
            TopBar.HeightRequest = safeArea.Top;
            BottomBar.HeightRequest = safeArea.Bottom;
        }
    }
}
