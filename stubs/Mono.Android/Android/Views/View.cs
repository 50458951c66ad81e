// Stands in for Android's android.view.View and ViewGroup: a piece of the screen, in its context.
using Android.Content;

namespace Android.Views
{
  public class View
  {
    public View(Context context)
    {
      Context = context;
    }

    public Context Context { get; }
  }

  public class ViewGroup : View
  {
    public ViewGroup(Context context) : base(context)
    {
    }
  }
}
