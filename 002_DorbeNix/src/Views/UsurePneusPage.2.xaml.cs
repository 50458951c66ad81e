using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsurePneusPage : ContentPage
    {
        
    }
}
