using Android.Content;
using DorbeNix.Interfaces;
using VelriVel.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(OpenStore_Android))]
namespace VelriVel.Droid
{
  /// <summary>
  /// Opens the app's page in the store.
  /// </summary>
  public class OpenStore_Android : IOpenStore
  {
    public void OpenStore()
    {
      var context = Android.App.Application.Context;
      var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + context.PackageName));
      intent.AddFlags(ActivityFlags.NewTask);
      context.StartActivity(intent);
    }
  }
}
