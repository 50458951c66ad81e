using Android.App;
using Android.OS;
using DorbeNix;
using DorbeNix.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VelriVel.Droid
{
  /// <summary>
  /// The app's start: the platform services that App's view models need, then Xamarin.Forms and App.
  /// </summary>
  [Activity(Label = "VelriVel", MainLauncher = true)]
  public class MainActivity : FormsAppCompatActivity
  {
    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      SimpleIoc.Default.Register<IAccessMediaLocationPermission, AccessMediaLocationPermission_Android>();
      Forms.Init(this, savedInstanceState);
      LoadApplication(new App());
    }
  }
}
