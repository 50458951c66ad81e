// Stands in for Android's android.content.Context: the app's package (read from the
// AndroidManifest.xml shipped beside the app) and the activities it starts, shown on the device.
using Android.App;
using Android.Content.PM;

namespace Android.Content
{
  public class Context
  {
    public PackageManager PackageManager { get; } = new PackageManager();

    public string PackageName => PackageManager.Manifest.Attribute("package").Value;

    public void StartActivity(Intent intent)
    {
      Screen.Display(intent.Action + " " + intent.Data);
    }
  }
}
