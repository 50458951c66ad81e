using Android.Content.PM;
using DorbeNix.Interfaces;
using VelriVel.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppVersion_Android))]
namespace VelriVel.Droid
{
  /// <summary>
  /// The app's version name and code, as the package manager reads them from the manifest.
  /// </summary>
  public class AppVersion_Android : IAppVersion
  {
    private static PackageInfo PackageInfo =>
      Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);

    public string GetVersion()
    {
      return PackageInfo.VersionName;
    }

    public int GetBuild()
    {
      return PackageInfo.VersionCode;
    }
  }
}
