/*
 * Popup page that, each time it appears, lets a background tap close it only when the bound view
 * model's selected photo already has a category.
 */
using DorbeNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupCategorie : Rg.Plugins.Popup.Pages.PopupPage
	{
		public PopupCategorie ()
		{
			InitializeComponent ();
		}

        protected override void OnAppearing()
        {
           
            CategoriePhotoViewModel viewModel = BindingContext as CategoriePhotoViewModel;
            // This check runs on every appearance, so the flag follows the photo's category at
            // that moment.
            if (viewModel.SelectedPhoto.Categorie != null)
            {
                CloseWhenBackgroundIsClicked = true;
            }
            else
            {
                CloseWhenBackgroundIsClicked = false;
            }
        }

    }
}
