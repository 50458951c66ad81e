using Xamarin.Forms;

namespace DorbeNix.CustomViews
{
    /// <summary>
    /// Client name entry of the dossier creation page.
    /// </summary>
    public class ClientNameEntry : Entry
    {
    }
}
