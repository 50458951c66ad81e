/*
 * Renders every Xamarin.Forms NavigationPage on Android so that push, pop and pop-to-root always
 * run without animation. Each override ignores the caller's animated flag and passes false to the
 * base renderer.
 */
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(VelriVel.Droid.NavigationPage_Android))]
namespace VelriVel.Droid
{
  public class NavigationPage_Android : NavigationPageRenderer
  {
    public NavigationPage_Android(Context context) : base(context) { }

    protected override Task<bool> OnPushAsync(Page view, bool animated)
    {
      return base.OnPushAsync(view, false);
    }

    protected override Task<bool> OnPopViewAsync(Page page, bool animated)
    {
      return base.OnPopViewAsync(page, false);
    }

    protected override Task<bool> OnPopToRootAsync(Page page, bool animated)
    {
      return base.OnPopToRootAsync(page, false);
    }
  }
}
