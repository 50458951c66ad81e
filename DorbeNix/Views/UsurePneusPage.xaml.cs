/*
 * Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsurePneusPage : ContentPage {
        public UsurePneusPage() {
            // Builds the XAML-defined controls, so it must run before any named element is used.
            InitializeComponent();
        }


        protected override void OnAppearing() {
        }
    }
}
