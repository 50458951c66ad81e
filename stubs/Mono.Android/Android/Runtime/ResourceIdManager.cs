// Stands in for Xamarin.Android's Android.Runtime.ResourceIdManager: the ids of the hand-kept
// Resource class are final here, so there is nothing to update.
namespace Android.Runtime
{
  public static class ResourceIdManager
  {
    public static void UpdateIdValues()
    {
    }
  }
}
