using DorbeNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            var viewModel = BindingContext as HomeViewModel;
            // Refresh picks up what other pages leave for home: a new connection reloads the
            // dossiers, an "UploadSelectedDossier" parameter starts that upload.
            await viewModel.Refresh();
        }
    }
}
