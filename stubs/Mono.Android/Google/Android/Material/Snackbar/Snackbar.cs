// Stands in for Material's com.google.android.material.snackbar.Snackbar: a text shown on the
// device for its duration (an indefinite one until the user's next action), then dismissed, which
// calls its callbacks on the main thread.
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;

namespace Google.Android.Material.Snackbar
{
  public class Snackbar
  {
    public const int LengthIndefinite = -2;
    public const int LengthShort = -1;
    public const int LengthLong = 0;

    private const int DismissEventTimeout = 2;
    private const int DismissEventManual = 3;

    private static readonly List<Snackbar> ShownUntilUserAction = new List<Snackbar>();
    private static readonly Handler MainHandler = new Handler(Looper.MainLooper);

    private readonly string _text;
    private readonly List<Callback> _callbacks = new List<Callback>();

    private Snackbar(string text, int duration)
    {
      _text = text;
      Duration = duration;
    }

    /// <summary>LengthShort, LengthLong, LengthIndefinite, or milliseconds.</summary>
    public int Duration { get; set; }

    public bool IsShown { get; private set; }

    public static Snackbar Make(View view, string text, int duration)
    {
      return new Snackbar(text, duration);
    }

    public Snackbar AddCallback(Callback callback)
    {
      _callbacks.Add(callback);
      return this;
    }

    /// <summary>Showing a snackbar already shown changes nothing.</summary>
    public void Show()
    {
      lock (ShownUntilUserAction)
      {
        if (IsShown) return;
        IsShown = true;
        if (Duration == LengthIndefinite) ShownUntilUserAction.Add(this);
      }
      MainHandler.Post(() => Screen.Display(_text));
      if (Duration != LengthIndefinite)
      {
        var milliseconds = Duration == LengthShort ? 1500 : Duration == LengthLong ? 2750 : Duration;
        MainHandler.PostDelayed(() => Dismiss(DismissEventTimeout), milliseconds);
      }
    }

    /// <summary>For the device: called on each user action, it dismisses the indefinite snackbars shown.</summary>
    public static void OnUserAction()
    {
      lock (ShownUntilUserAction)
      {
        foreach (var snackbar in ShownUntilUserAction)
        {
          MainHandler.Post(() => snackbar.Dismiss(DismissEventManual));
        }
        ShownUntilUserAction.Clear();
      }
    }

    private void Dismiss(int @event)
    {
      IsShown = false;
      foreach (var callback in _callbacks.ToArray())
      {
        callback.OnDismissed(this, @event);
      }
    }

    public class Callback
    {
      public virtual void OnDismissed(Snackbar transientBottomBar, int @event)
      {
      }
    }
  }
}
