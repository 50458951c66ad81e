/*
 * Xamarin.Forms content view whose layout is defined entirely in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InputKit.Shared.Controls;
namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarrosserieCheckBoxView : ContentView
    {
		public CarrosserieCheckBoxView ()
		{
			// Builds the XAML-declared child controls, which don't exist before this call.
			InitializeComponent ();
		}


    }
}
