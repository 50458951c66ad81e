using Xamarin.Forms;

namespace DorbeNix.CustomViews
{
    /// <summary>
    /// Comment editor of the comments page.
    /// </summary>
    public class CommentaireEditor : Editor
    {
    }
}
