// Stands in for Android's android.R: the ids of the platform's own resources.
namespace Android
{
  public sealed class Resource
  {
    public sealed class Id
    {
      /// <summary>The view holding an activity's content.</summary>
      public const int Content = 16908290;
    }
  }
}
