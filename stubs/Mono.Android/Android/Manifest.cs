// Stands in for Android's android.Manifest: the names of the permissions an app declares.
namespace Android
{
  public sealed class Manifest
  {
    public sealed class Permission
    {
      public const string AccessMediaLocation = "android.permission.ACCESS_MEDIA_LOCATION";
    }
  }
}
