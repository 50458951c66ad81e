/*
 * Xamarin.Forms page that builds its compiled XAML layout on construction and does nothing extra
 * when shown.
 */
using DorbeNix.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroductionPage : ContentPage
    {
        public IntroductionPage()
        {
            // Creates the controls declared in the XAML, so named elements are usable only after
            // this call.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }
    }
}
