/*
 * Code-behind for a Xamarin.Forms view whose layout comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PareBriseView : ContentView
	{
		public PareBriseView ()
		{
			InitializeComponent ();
		}
	}
}
