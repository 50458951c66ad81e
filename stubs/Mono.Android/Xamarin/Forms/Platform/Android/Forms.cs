// Stands in for Xamarin.Forms.Platform.Android's Forms: sets up Xamarin.Forms for the Android
// device (its main thread, screen, system resources and the app's registered renderers).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using global::Android.OS;
using Xamarin.Forms.Internals;
using Context = global::Android.Content.Context;

namespace Xamarin.Forms
{
  public static class Forms
  {
    /// <summary>The activity Init was called with.</summary>
    public static Context Context { get; private set; }

    public static void Init(Context activity, Bundle bundle)
    {
      Context = activity;
      Device.PlatformServices = new AndroidPlatformServices();
      Device.Info = new AndroidDeviceInfo();
      DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
      Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
    }

    private sealed class AndroidPlatformServices : IPlatformServices
    {
      private static readonly Handler MainHandler = new Handler(Looper.MainLooper);
      private static readonly HttpClient HttpClient = new HttpClient();

      public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

      public string RuntimePlatform => Device.Android;

      /// <summary>
      /// Always Light in this stub; Xamarin.Forms reads the device's night mode.
      /// </summary>
      public OSAppTheme RequestedTheme => OSAppTheme.Light;

      public void BeginInvokeOnMainThread(Action action) => MainHandler.Post(action);

      public void StartTimer(TimeSpan interval, Func<bool> callback)
      {
        MainHandler.PostDelayed(() =>
        {
          if (callback()) StartTimer(interval, callback);
        }, (long) interval.TotalMilliseconds);
      }

      public Ticker CreateTicker() => new MainThreadTicker();

      public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

      public string GetHash(string input) => GetMD5Hash(input);

      public string GetMD5Hash(string input)
      {
        var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
        return string.Concat(hash.Select(b => b.ToString("x2")));
      }

      public Color GetNamedColor(string name) => Color.Default;

      /// <summary>Android's text sizes, in scaled pixels.</summary>
      public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
      {
        switch (size)
        {
          case NamedSize.Micro: return 10;
          case NamedSize.Caption: return 12;
          case NamedSize.Medium: return 17;
          case NamedSize.Body:
          case NamedSize.Subtitle: return 16;
          case NamedSize.Large: return 22;
          case NamedSize.Title: return 24;
          case NamedSize.Header: return 96;
          default: return 14;
        }
      }

      /// <summary>The device draws no pixels: native views take no room.</summary>
      public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

      public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => HttpClient.GetStreamAsync(uri, cancellationToken);

      /// <summary>
      /// This stub throws; Xamarin.Forms returns the application's isolated store.
      /// </summary>
      public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

      public void OpenUriAction(Uri uri)
      {
        global::Android.App.Application.Context.StartActivity(
          new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));
      }

      public void QuitApplication() => throw new NotSupportedException();
    }

    /// <summary>Animation frames, about 60 a second, on the main thread.</summary>
    private sealed class MainThreadTicker : Ticker
    {
      private static readonly Handler MainHandler = new Handler(Looper.MainLooper);
      private bool _enabled;

      protected override void EnableTimer()
      {
        _enabled = true;
        Tick();
      }

      protected override void DisableTimer() => _enabled = false;

      private void Tick()
      {
        MainHandler.PostDelayed(() =>
        {
          if (!_enabled) return;
          SendSignals();
          Tick();
        }, 16);
      }
    }

    /// <summary>A phone screen of 1080 × 1920 pixels at 3 pixels to the unit.</summary>
    private sealed class AndroidDeviceInfo : DeviceInfo
    {
      /// <summary>
      /// The sizes are fixed in this stub; Xamarin.Forms reads them from the display's metrics.
      /// </summary>
      public override Size PixelScreenSize => new Size(1080, 1920);

      public override Size ScaledScreenSize => new Size(360, 640);

      public override double ScalingFactor => 3;
    }

    private sealed class ResourcesProvider : ISystemResourcesProvider
    {
      /// <summary>
      /// This stub returns an empty dictionary; Xamarin.Forms fills it with the platform's styles,
      /// such as the text styles behind Device.Styles.
      /// </summary>
      public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
  }
}
