// Stands in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: the activity that runs a
// Forms application, with the registered renderer of its main page (and of each new one).
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
  public class FormsAppCompatActivity : global::Android.App.Activity
  {
    private Application _application;

    protected void LoadApplication(Application application)
    {
      Application.Current = application;
      _application = application;
      application.PropertyChanged += (sender, e) =>
      {
        if (e.PropertyName == nameof(Application.MainPage)) SetMainPage();
      };
      SetMainPage();
      application.SendStart();
    }

    private void SetMainPage()
    {
      Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(_application.MainPage, this)?.SetElement(_application.MainPage);
    }
  }
}
