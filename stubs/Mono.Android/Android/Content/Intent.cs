// Stands in for Android's android.content.Intent: an action on an address, for another app.
namespace Android.Content
{
  public class Intent
  {
    public const string ActionView = "android.intent.action.VIEW";

    public Intent(string action, Android.Net.Uri uri)
    {
      Action = action;
      Data = uri;
    }

    public string Action { get; }

    public Android.Net.Uri Data { get; }

    public ActivityFlags Flags { get; private set; }

    public Intent AddFlags(ActivityFlags flags)
    {
      Flags |= flags;
      return this;
    }
  }

  [System.Flags]
  public enum ActivityFlags
  {
    NewTask = 0x10000000
  }
}
