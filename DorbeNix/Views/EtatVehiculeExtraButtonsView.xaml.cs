/*
 * Code-behind for a content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EtatVehiculeExtraButtonsView : ContentView
    {
        public EtatVehiculeExtraButtonsView()
        {
            // Named XAML elements are null until this runs.
            InitializeComponent();
        }
    }
}
