using DorbeNix.Helpers;
using DorbeNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroductionPage : ContentPage
    {
        public IntroductionPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // BindingContext comes from the XAML Locator binding; `as` yields null for any other
            // type.
            var vm = this.BindingContext as IntroductionViewModel;
        }
    }
}
