using DorbeNix.Interfaces;
using Xamarin.Essentials;

namespace VelriVel.Droid
{
  /// <summary>
  /// The ACCESS_MEDIA_LOCATION permission, for which Essentials has no class of its own.
  /// </summary>
  public class AccessMediaLocationPermission_Android : Permissions.BasePlatformPermission, IAccessMediaLocationPermission
  {
    public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
      new[] { (Android.Manifest.Permission.AccessMediaLocation, true) };
  }
}
