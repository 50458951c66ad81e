using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorbeNix.ClassBdd.Dossier;
using DorbeNix.Tools;

namespace DorbeNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PareBriseView : ContentView
	{
		public PareBriseView ()
		{
			// Builds the XAML; no BindingContext is set, so SelectedDossier bindings use the
			// inherited one.
			InitializeComponent ();
		}
	}
}
