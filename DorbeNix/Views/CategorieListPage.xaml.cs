/*
 * Clears list selection after each tap and refreshes the bound view model on a background task
 * whenever the page appears.
 */
using DorbeNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategorieListPage : ContentPage
    {
        public CategorieListPage()
        {
            InitializeComponent();

            // Resetting the selection lets the same row be tapped again.
            CategorieList.ItemTapped += (sender, e) => ((ListView)sender).SelectedItem = null;
        }
        protected override void OnAppearing()
        {
            var viewModel = BindingContext as DossierDetailViewModel;
            // OnAppearing returns without waiting for the refresh to finish.
            System.Threading.Tasks.Task.Run(() => viewModel.Refresh());
        }
    }
}
