/*
 * Page whose top and bottom bars are resized each time it appears to match the iOS safe-area
 * insets.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IdentificationCategoriePage : ContentPage
    {
        public IdentificationCategoriePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            var safeInsets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();

            // The bar heights copy the insets exactly, so where an inset is zero that bar gets
            // zero height.
            TopBar.HeightRequest = safeInsets.Top;
            BottomBar.HeightRequest = safeInsets.Bottom;

        }

    }
}
