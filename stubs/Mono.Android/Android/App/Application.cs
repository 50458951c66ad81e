// Stands in for Android's android.app.Application: the app's context, reachable from anywhere.
using Android.Content;

namespace Android.App
{
  public class Application : Context
  {
    public static Context Context { get; } = new Application();
  }
}
