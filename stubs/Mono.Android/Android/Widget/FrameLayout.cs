// Stands in for Android's android.widget.FrameLayout: the view holding an activity's content.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
  public class FrameLayout : ViewGroup
  {
    public FrameLayout(Context context) : base(context)
    {
    }
  }
}
