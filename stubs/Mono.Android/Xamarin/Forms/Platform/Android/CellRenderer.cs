// Stands in for Xamarin.Forms.Platform.Android's CellRenderer and ViewCellRenderer: the native
// view of a list cell, holding the cell's Forms view for the device to show.
using Xamarin.Forms.Internals;
using Context = global::Android.Content.Context;

namespace Xamarin.Forms.Platform.Android
{
  public class CellRenderer : IRegisterable
  {
    /// <summary>For the device: the renderer registered for the cell, or null.</summary>
    public static CellRenderer For(Cell cell) => Registrar.Registered.GetHandlerForObject<CellRenderer>(cell);

    public global::Android.Views.View GetCell(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
    {
      return GetCellCore(item, convertView, parent, context);
    }

    protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
    {
      return new global::Android.Views.View(context);
    }
  }

  public class ViewCellRenderer : CellRenderer
  {
    protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
    {
      return new ViewCellContainer(context, ((ViewCell) item).View);
    }

    /// <summary>The native view of a ViewCell: its Forms view, for the device to show.</summary>
    public class ViewCellContainer : global::Android.Views.ViewGroup
    {
      public ViewCellContainer(Context context, View element) : base(context)
      {
        Element = element;
      }

      public View Element { get; }
    }
  }
}
