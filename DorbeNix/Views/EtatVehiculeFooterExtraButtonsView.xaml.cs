/*
 * Code-behind for a Xamarin.Forms view whose content comes from compiled XAML, loaded when
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EtatVehiculeFooterExtraButtonsView : ContentView
    {
        public EtatVehiculeFooterExtraButtonsView()
        {
            // Builds the XAML-declared children, so they exist only after this call.
            InitializeComponent();
        }
    }
}
