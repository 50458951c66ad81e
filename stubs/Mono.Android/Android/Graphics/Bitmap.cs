// Stands in for Android's android.graphics.Bitmap: an image in memory, held by a SkiaSharp bitmap.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
  /// <summary>
  /// Holds pixels in a SkiaSharp bitmap; Compress ignores its format argument and always encodes
  /// JPEG.
  /// </summary>
  public sealed class Bitmap
  {
    public enum CompressFormat
    {
      Jpeg
    }

    internal SKBitmap Pixels { get; private set; }

    internal Bitmap(SKBitmap pixels)
    {
      Pixels = pixels;
    }

    public int Width => Pixels.Width;

    public int Height => Pixels.Height;

    public static Bitmap CreateScaledBitmap(Bitmap source, int dstWidth, int dstHeight, bool filter)
    {
      var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
      return new Bitmap(source.Pixels.Resize(new SKImageInfo(dstWidth, dstHeight), sampling));
    }

    public bool Compress(CompressFormat format, int quality, Stream stream)
    {
      return Pixels.Encode(stream, SKEncodedImageFormat.Jpeg, quality);
    }

    public void Recycle()
    {
      Pixels?.Dispose();
      Pixels = null;
    }
  }
}
