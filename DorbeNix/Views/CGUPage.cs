/*
 * Defines a Xamarin.Forms page whose content comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CGUPage : ContentPage
    {
        public CGUPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The body is empty and does not call the base implementation.
        /// </summary>
        protected override void OnAppearing()
        {
        }
    }
}
