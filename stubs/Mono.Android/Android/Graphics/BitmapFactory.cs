// Stands in for Android's android.graphics.BitmapFactory: decodes encoded image bytes with SkiaSharp.
using SkiaSharp;

namespace Android.Graphics
{
  public static class BitmapFactory
  {
    /// <summary>Null when the bytes are not an image, as on Android.</summary>
    public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
    {
      var pixels = SKBitmap.Decode(new System.IO.MemoryStream(data, offset, length));
      return pixels == null ? null : new Bitmap(pixels);
    }
  }
}
