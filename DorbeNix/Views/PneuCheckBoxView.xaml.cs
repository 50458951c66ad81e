/*
 * Code-behind for a Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PneuCheckBoxView : ContentView
    {
        public PneuCheckBoxView()
        {
            // Builds the content declared in the XAML.
            InitializeComponent();
        }
    }
}
