// Stands in for Xamarin.Forms.Platform.Android.AppCompat's NavigationPageRenderer: renders a
// NavigationPage by answering its push and pop requests; the device shows its current page.
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Context = global::Android.Content.Context;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
  public class NavigationPageRenderer : global::Android.Views.ViewGroup, IVisualElementRenderer
  {
    public NavigationPageRenderer(Context context) : base(context)
    {
    }

    public VisualElement Element { get; private set; }

    public void SetElement(VisualElement element)
    {
      Element = element;
      var controller = (INavigationPageController) element;
      controller.PushRequested += (sender, e) => e.Task = OnPushAsync(e.Page, e.Animated);
      controller.PopRequested += (sender, e) => e.Task = OnPopViewAsync(e.Page, e.Animated);
      controller.PopToRootRequested += (sender, e) => e.Task = OnPopToRootAsync(e.Page, e.Animated);
    }

    /// <summary>
    /// In this stub a push, pop or pop to root completes at once with true and changes no native
    /// view; the Xamarin.Forms renderer swaps the page's fragment and can animate it.
    /// </summary>
    protected virtual Task<bool> OnPushAsync(Page view, bool animated) => Task.FromResult(true);

    protected virtual Task<bool> OnPopViewAsync(Page page, bool animated) => Task.FromResult(true);

    protected virtual Task<bool> OnPopToRootAsync(Page page, bool animated) => Task.FromResult(true);
  }
}
