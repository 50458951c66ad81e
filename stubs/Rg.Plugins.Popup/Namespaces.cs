// Stands in for the namespaces Rg.Plugins.Popup.Extensions and Rg.Plugins.Popup.Animations, which the project's
// files import without using any of their types; each holds one empty type so that the namespace exists.
namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public static class PopupAnimations
    {
    }
}
