/*
 * Each time the page appears, it refreshes its bound DossierDetailViewModel on a background
 * thread.
 */
using System.Threading.Tasks;
using DorbeNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoListPage : ContentPage
    {
        public PhotoListPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            var viewModel = (BindingContext as DossierDetailViewModel);
            // The task is not awaited, so OnAppearing returns while Refresh runs on a thread-pool
            // thread.
            Task.Run(() => viewModel.Refresh());
        }
    }
}
