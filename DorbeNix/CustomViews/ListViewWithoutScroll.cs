using Xamarin.Forms;

namespace DorbeNix.CustomViews
{
    /// <summary>
    /// Sub-category list nested in a category row; its height is bound to fit all its rows, so it
    /// does not scroll on its own.
    /// </summary>
    public class ListViewWithoutScroll : ListView
    {
    }
}
