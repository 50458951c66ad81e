/*
 * Checks the Android photo resizer on generated JPEGs. A noisy 1000×750 image, over 204800 bytes
 * at quality 100, must be written back as a JPEG of the same size in pixels that fits within that
 * byte limit. A 400×300 image must give a 120×120 thumbnail. The thumbnail test polls for its
 * file, allowing for output that appears after CreateThumbnail returns.
 */
using System;
using System.IO;
using System.Threading;
using DorbeNix.Interfaces;
using SkiaSharp;
using VelriVel.Droid;
using Xunit;

namespace DorbeNix.Tests
{
  public class PhotoResizer_AndroidTests
  {
    private readonly IPhotoResizer _photoResizer = new PhotoResizer_Android();

    /// <summary>
    /// Random red plus gradients in green and blue keep the JPEG large, and the fixed seed 7 gives
    /// the same bytes on every run.
    /// </summary>
    private static byte[] NoisyJpeg(int width, int height)
    {
      var random = new Random(7);
      using (var bitmap = new SKBitmap(width, height))
      {
        for (var y = 0; y < height; y++)
          for (var x = 0; x < width; x++)
            bitmap.SetPixel(x, y, new SKColor((byte) random.Next(256), (byte) (x * 255 / width), (byte) (y * 255 / height)));
        return bitmap.Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
      }
    }

    [Fact]
    public void ResizeImage_WritesAJpegUnderTheMaximumSize()
    {
      var imageData = NoisyJpeg(1000, 750);
      var path = Path.GetTempFileName();

      _photoResizer.ResizeImage(imageData, path);

      var written = File.ReadAllBytes(path);
      // The input must already be over the limit, or the size check below would pass without any
      // reduction.
      Assert.True(imageData.Length > 204800);
      Assert.InRange(written.Length, 1, 204800);
      using (var codec = SKCodec.Create(new MemoryStream(written)))
      {
        Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
        Assert.Equal(new SKSizeI(1000, 750), codec.Info.Size);
      }
    }

    [Fact]
    public void CreateThumbnail_WritesASquareOfTheAskedSize()
    {
      var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");

      _photoResizer.CreateThumbnail(NoisyJpeg(400, 300), path, 120);

      SKBitmap thumbnail = null;
      // Polls up to 100 times every 50 ms, about 5 seconds in all; a file that exists but does not
      // decode yet gives null, and polling goes on.
      for (var attempt = 0; attempt < 100 && thumbnail == null; attempt++)
      {
        Thread.Sleep(50);
        thumbnail = File.Exists(path) ? SKBitmap.Decode(path) : null;
      }
      Assert.NotNull(thumbnail);
      Assert.Equal(120, thumbnail.Width);
      Assert.Equal(120, thumbnail.Height);
    }
  }
}
