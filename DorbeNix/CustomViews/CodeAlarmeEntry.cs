using Xamarin.Forms;

namespace DorbeNix.CustomViews
{
    /// <summary>
    /// Alarm code entry of the other parts page.
    /// </summary>
    public class CodeAlarmeEntry : Entry
    {
    }
}
