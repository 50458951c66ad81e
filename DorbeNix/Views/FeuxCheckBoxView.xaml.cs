/*
 * Code-behind for a content view whose layout comes from compiled XAML.
 */
namespace DorbeNix.Views
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FeuxCheckBoxView : ContentView
	{
		public FeuxCheckBoxView()
		{
			// Builds the XAML-defined content when the view is constructed.
			InitializeComponent();
		}
	}
}
