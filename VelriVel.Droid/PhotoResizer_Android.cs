using System;
using System.IO;
using System.Threading.Tasks;
using DorbeNix.Common;
using DorbeNix.Interfaces;
using Android.Graphics;
using Android.Media;
using NLog;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVel.Droid.PhotoResizer_Android))]
namespace VelriVel.Droid
{
  /// <summary>
  /// Android implementation of IPhotoResizer that decodes JPEG or other bitmap bytes, scales them
  /// and writes JPEG files.
  /// </summary>
  public class PhotoResizer_Android : IPhotoResizer
  {
    private readonly NLog.ILogger Logger = LogManager.GetCurrentClassLogger();

    public PhotoResizer_Android()
    {
      Logger.Debug("Instantiating PhotoResizerAndroid...");
    }


    /// <summary>
    /// This method should create a thumbnail from an image and save this Thumbnail into a file given by the path
    /// </summary>
    /// <param name="imageData"></param>
    /// <param name="path"></param>
    /// <param name="thumbnailSize"></param>
    /// <returns></returns>
    public void CreateThumbnail(Byte[] imageData, String path, int thumbnailSize)
    {
      // Waited for, so the caller sees the thumbnail written or its exception (a file that is not an image).
      Task.Run(() =>
      {
        Bitmap bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
        Bitmap thumbnailBitmap = null;
        try
        {
          thumbnailBitmap = ThumbnailUtils.ExtractThumbnail(bitmap, thumbnailSize, thumbnailSize);

          using (var outputStream = new FileStream(path, FileMode.Create))
          {
            // Thumbnails are always written at JPEG quality 50.
            thumbnailBitmap.Compress(Bitmap.CompressFormat.Jpeg, 50, outputStream);
          }
        }
        finally
        {
          // Both bitmaps are recycled, the thumbnail written or not.
          bitmap?.Recycle();
          thumbnailBitmap?.Recycle();
        }
      }).Wait();
    }

      /// <summary>
      /// This method should resize an existing file given by the path. It should also reduce the file's size to a maximum of 200 ko.
      /// If the optional argument thumbnail is true, the resized image should be a thumbnail and thus a square with its size equal to the optional argument thumbnailSize.
      /// </summary>
      /// <param name="imageData"></param>
      /// <param name="path"></param>
      /// <param name="thumbnail"></param>
      /// <param name="thumbnailSize"></param>
    public void ResizeImage(Byte[] imageData, String path, Boolean thumbnail, int thumbnailSize)
    {
      Bitmap originalBitmap = null;
      Bitmap scaledBitmap = null;
      try
      {
        Byte[] tempCompressedData = null;
        Byte[] compressedDataUnderMax = null;
        float originalSize = imageData.Length;
        int qualityMax = 100;
        int qualityMin = 0;
        int quality = qualityMax;
        bool foundQuality = false;
        var maxSize = ConstantList.ImageFileMaxSize;

        originalBitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
        float originalWidth = originalBitmap.Width,
          originalHeight = originalBitmap.Height;
        int coef = 1;
        // Scaling applies only when the input exceeds 200 KB and thumbnail is true; otherwise coef
        // stays 1 and dimensions are kept.
        if (originalSize > maxSize)
        {
          if (originalWidth >= originalHeight)
          {
            // Integer division factor from the shorter side, e.g. height 3000 with thumbnailSize
            // 300 gives coef 10, so 4000x3000 becomes 400x300; at least 1, so a shorter side below
            // thumbnailSize keeps its dimensions.
            coef = Math.Max(1, (int) (thumbnail ? originalHeight / thumbnailSize : coef));
          }
          else
          {
            coef = Math.Max(1, (int) (thumbnail ? originalWidth / thumbnailSize : coef));
          }
        }

        // Integer division before the float assignment truncates, e.g. 1001/10 yields 100.
        float tempHeight = originalBitmap.Height/coef,
          tempWidth = originalBitmap.Width / coef;
        scaledBitmap = Bitmap.CreateScaledBitmap(originalBitmap, (int) tempWidth, (int) tempHeight, false);

        // Binary search on JPEG quality between 0 and 100; always runs at least once, so
        // tempCompressedData is set when the loop ends.
        while (tempCompressedData == null || (!foundQuality && qualityMin <= qualityMax))
        {
          // First pass tries quality 50, then halves the remaining range each time, so at most
          // about seven compressions.
          quality = (qualityMin + qualityMax)/2;
          using (MemoryStream ms = new MemoryStream())
          {
            scaledBitmap.Compress(Bitmap.CompressFormat.Jpeg, quality, ms);
            tempCompressedData = ms.ToArray();
          }
          if (tempCompressedData.Length <= maxSize) compressedDataUnderMax = tempCompressedData;

          // Stops early on a result within 2400 bytes under 204800; otherwise the search ends when
          // qualityMin passes qualityMax.
          if (tempCompressedData.Length <= maxSize && maxSize - tempCompressedData.Length < 2400)
          {
              foundQuality = true;
          }
          else if (tempCompressedData.Length < maxSize)
          {
              qualityMin = quality + 1;
          }
          else
          {
              qualityMax = quality - 1;
          }
        }

        // Writes the result of the best quality tried within 200 KB, or of the last one tried when
        // none is.
        tempCompressedData = compressedDataUnderMax ?? tempCompressedData;
        using (var outputStream = new FileStream(path, FileMode.Create))
        {
          outputStream.Write(tempCompressedData, 0, tempCompressedData.Length);
        }

        Logger.Debug("Old dimensions : Width : " + originalBitmap.Width + " Height: " + originalBitmap.Height);
        Logger.Debug("New dimensions : Width : " + tempWidth + " Height: " + tempHeight);
        Logger.Debug("qualityMin : " + qualityMin + " qualityMax: " + qualityMax);
        Logger.Debug("Quality : " + quality);
        Logger.Debug("Found Quality : " + foundQuality);
        Logger.Debug("Old size : " + imageData.Length);
        Logger.Debug("New size : " + tempCompressedData.Length);

        originalBitmap.Recycle();
        scaledBitmap.Recycle();
      }
      catch (Exception ex)
      {
        Logger.Debug(ex);
        originalBitmap?.Recycle();
        scaledBitmap?.Recycle();
      }
    }
  }
}
