using Xamarin.Forms;

namespace DorbeNix.CustomViews
{
    /// <summary>
    /// Plate entry of the dossier creation page.
    /// </summary>
    public class ImmatEntry : Entry
    {
    }
}
