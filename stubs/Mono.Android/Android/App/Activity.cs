// Stands in for Android's android.app.Activity: a screen of the app, created by the device, which
// calls its OnCreate.
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
  public class Activity : Context
  {
    private readonly FrameLayout _content;

    public Activity()
    {
      _content = new FrameLayout(this);
    }

    protected virtual void OnCreate(Bundle savedInstanceState)
    {
    }

    /// <summary>For the device: starts the activity, as Android does after creating it.</summary>
    public void PerformCreate(Bundle savedInstanceState)
    {
      OnCreate(savedInstanceState);
    }

    public View FindViewById(int id)
    {
      return id == Resource.Id.Content ? _content : null;
    }
  }

  [System.AttributeUsage(System.AttributeTargets.Class)]
  public sealed class ActivityAttribute : System.Attribute
  {
    public string Label { get; set; }

    public bool MainLauncher { get; set; }
  }
}
