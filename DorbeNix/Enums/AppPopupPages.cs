/*
 * Names the popups that INavigationService.PushPopupAsync can open by value.
 */
namespace DorbeNix.Enums
{
    public enum AppPopupPages
    {
        PopupInfoConnection,
        PopupMenuDossier,
        PopupMenuCreateDossier,
        PopupMainMenu,
        PopupAlertImmat,
        PopupCategorie
    }
}
