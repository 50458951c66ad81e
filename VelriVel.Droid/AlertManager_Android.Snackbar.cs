using Android.App;
using Google.Android.Material.Snackbar;
using Xamarin.Forms;

namespace VelriVel.Droid
{
  public partial class AlertManager_Android
  {
    /// <summary>
    /// Snackbar lengths that are not a caller's duration.
    /// </summary>
    private enum Duration
    {
      Indefinite = Snackbar.LengthIndefinite
    }

    /// <summary>
    /// A snackbar on the current activity's content, with this object as its callback so that its
    /// dismissal moves the queue on.
    /// </summary>
    private Snackbar BuildSnackBar(string text, int duration)
    {
      var content = ((Activity) Forms.Context).FindViewById(Android.Resource.Id.Content);
      return Snackbar.Make(content, text, duration).AddCallback(this);
    }
  }
}
