using Xamarin.Forms;

namespace DorbeNix.CustomViews
{
    /// <summary>
    /// Sign-in entry (login, password, back-office address).
    /// </summary>
    public class LoginEntry : Entry
    {
    }
}
