// Stands in for Android's android.net.Uri: an address as text.
namespace Android.Net
{
  public sealed class Uri
  {
    private readonly string _text;

    private Uri(string text)
    {
      _text = text;
    }

    public static Uri Parse(string uriString) => new Uri(uriString);

    public override string ToString() => _text;
  }
}
