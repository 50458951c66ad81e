using DorbeNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorbeNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EclateVehiculePage : ContentPage
    {
    }
}
