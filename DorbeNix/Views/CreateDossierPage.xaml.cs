/*
 * Xamarin.Forms page that only builds its compiled XAML layout and does nothing extra when shown.
 */
using DorbeNix.CustomViews;
using DorbeNix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateDossierPage : ContentPage
    {
        public CreateDossierPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }
    }
}
