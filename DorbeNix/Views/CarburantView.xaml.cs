/*
 * Code-behind for a Xamarin.Forms content view; its constructor builds the layout from compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarburantView : ContentView
    {
        public CarburantView()
        {
            InitializeComponent();
        }
    }
}
