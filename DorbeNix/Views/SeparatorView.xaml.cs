/*
 * Code-behind for a content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeparatorView : ContentView
    {
        public SeparatorView()
        {
            // Builds the elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
