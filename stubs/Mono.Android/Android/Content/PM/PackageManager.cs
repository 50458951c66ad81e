// Stands in for Android's android.content.pm.PackageManager: the installed app's package
// information, read from its AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
  /// <summary>
  /// Versions come from the manifest beside the app; packageName is ignored, where Android rejects
  /// unknown packages.
  /// </summary>
  public class PackageManager
  {
    private static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";

    private XElement _manifest;

    internal XElement Manifest => _manifest ??= XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

    public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
    {
      return new PackageInfo
      {
        VersionName = Manifest.Attribute(AndroidNamespace + "versionName").Value,
        VersionCode = int.Parse(Manifest.Attribute(AndroidNamespace + "versionCode").Value)
      };
    }
  }

  public class PackageInfo
  {
    public string VersionName { get; set; }

    public int VersionCode { get; set; }
  }

  [Flags]
  public enum PackageInfoFlags
  {
  }
}
