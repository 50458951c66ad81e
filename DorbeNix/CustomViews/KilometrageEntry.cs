using Xamarin.Forms;

namespace DorbeNix.CustomViews
{
    /// <summary>
    /// Mileage entry of the vehicle information page.
    /// </summary>
    public class KilometrageEntry : Entry
    {
    }
}
