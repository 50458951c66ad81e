// Stands in for Android's android.media.ThumbnailUtils: a centred crop of the source, scaled to the
// asked size.
using Android.Graphics;
using SkiaSharp;

namespace Android.Media
{
  /// <summary>
  /// Scales by the larger ratio and crops centrally: 400×200 to 100×100 crops 200×200 at left 100.
  /// </summary>
  public static class ThumbnailUtils
  {
    public static Bitmap ExtractThumbnail(Bitmap source, int width, int height)
    {
      var scale = System.Math.Max((float) width / source.Width, (float) height / source.Height);
      var cropWidth = width / scale;
      var cropHeight = height / scale;
      var left = (source.Width - cropWidth) / 2;
      var top = (source.Height - cropHeight) / 2;
      var thumbnail = new SKBitmap(width, height);
      using (var canvas = new SKCanvas(thumbnail))
      using (var image = SKImage.FromBitmap(source.Pixels))
      {
        canvas.DrawImage(image, SKRect.Create(left, top, cropWidth, cropHeight), SKRect.Create(width, height),
          new SKSamplingOptions(SKFilterMode.Linear));
      }
      return new Bitmap(thumbnail);
    }
  }
}
