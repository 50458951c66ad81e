/*
 * Registers CustomViewCell_Android as the Android renderer for CustomViewCell; its one override
 * hands every argument to the base ViewCellRenderer, so these cells render exactly as default view
 * cells do.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using VelriVel.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ViewCellRenderer = Xamarin.Forms.Platform.Android.ViewCellRenderer;

[assembly: ExportRenderer(typeof(DorbeNix.CustomViews.CustomViewCell), typeof(CustomViewCell_Android))]
namespace VelriVel.Droid
{
  /// <summary>
  /// Renders list cells through the default renderer.
  /// </summary>
  public class CustomViewCell_Android : ViewCellRenderer
  {
    /// <summary>
    /// convertView is passed on unchanged, so reusing cell views stays with the base renderer.
    /// </summary>
    protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent,
      Context context)
    {
      return base.GetCellCore(item, convertView, parent, context);
    }
  }
}
