// Stands in for Android's android.os.Bundle: the saved state handed to OnCreate (none on this device).
namespace Android.OS
{
  public sealed class Bundle
  {
  }
}
