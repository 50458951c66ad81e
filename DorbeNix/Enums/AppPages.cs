/*
 * Names each page for the AppPages overloads of INavigationService.NavigateTo and PushModalAsync.
 */
namespace DorbeNix.Enums
{
    public enum AppPages
    {
        AuthenticationPage,
        IntroductionPage,
        HomePage,
        CreateDossierPage,
        PhotoDetailPage,
        PhotoListPage,
        IdentificationCategoriePage,
        TourVehiculePage
    }
}
