using Xamarin.Forms;
using DorbeNix.Navigation;
using Rg.Plugins.Popup.Pages;
using DorbeNix.Enums;
using System.Threading.Tasks;

namespace DorbeNix.Interfaces
{
    /// <summary>
    /// Page, modal and popup navigation, with a shared parameter store for passing values between
    /// pages.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Récupère la page courante (affichée)
        /// </summary>
        /// <returns></returns>
        Page GetCurrentPage();

        /// <summary>
        /// Récupère la page précédente
        /// </summary>
        /// <returns></returns>
        Page GetPreviousPage();

        /// <summary>
        /// Récupère la liste des paramètres
        /// </summary>
        /// <returns></returns>
        NavigationParameters GetParameters();

        /// <summary>
        /// Reset des paramètres de navigation
        /// </summary>
        void ResetParameters();

        /// <summary>
        /// Ajout d'un paramètre de navigation
        /// </summary>
        /// <param name="paramKey"></param>
        /// <param name="paramValue"></param>
        void AddParameter(string paramKey, object paramValue);

        /// <summary>
        /// Récupère une valeur de type T correspondant à la clé spécifiée
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="paramKey"></param>
        /// <returns></returns>
        T GetParameter<T>(string paramKey);

        /// <summary>
        /// Se positionner sur la page précédente et la dépile
        /// </summary>
        /// <returns></returns>
        Task<Page> GoBack();

        /// <summary>
        /// Se positionner sur la page précédente et la dépile
        /// </summary>
        /// <param name="animated"></param>
        /// <returns></returns>
        Task<Page> GoBack(bool animated);

        /// <summary>
        /// Indique si la page peut revenir en arrière ou pas
        /// </summary>
        /// <returns></returns>
        bool CanGoBack();

            /// <summary>
            /// Pops every pushed page, leaving only the root of the stack.
            /// </summary>
            Task PopToRootAsync();
            Task PopToRootAsync(bool animated);

        /// <summary>
        /// Navigue vers la page spécifiée
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        Task NavigateTo(AppPages pageName);

        /// <summary>
        /// Navigue vers la page spécifiée
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        Task NavigateTo(AppPages pageName, bool animated);

        /// <summary>
        /// Navigue vers la page spécifiée en passant des paramètres
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        Task NavigateTo(AppPages pageName, NavigationParameters parameter);

        /// <summary>
        /// Navigue vers la page spécifiée en passant des paramètres
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        Task NavigateTo(AppPages pageName, NavigationParameters parameter, bool animated);

        /// <summary>
        /// Navigue vers la page spécifiée
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        Task NavigateTo(Page page);

        /// <summary>
        /// Navigue vers la page spécifiée
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        Task NavigateTo(Page page, bool animated);

        /// <summary>
        /// Navigue vers la page spécifiée
        /// </summary>
        /// <param name="page"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        Task NavigateTo(Page page, NavigationParameters parameter);

        /// <summary>
        /// Navigue vers la page spécifiée
        /// </summary>
        /// <param name="page"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        Task NavigateTo(Page page, NavigationParameters parameter, bool animated);

        /// <summary>
        /// Retire la page de la hiérarchie de navigation
        /// </summary>
        /// <param name="page"></param>
        void RemovePage(Page page);

        /// <summary>
        /// Insère une page à un index spécifié dans la hiérarchie de navigation
        /// </summary>
        /// <param name="page"></param>
        /// <param name="before"></param>
        void InsertPageBefore(Page page, Page before);

        /// <summary>
        /// Modal pages use their own stack, apart from the regular navigation stack; PopModalAsync
        /// returns the page it removed.
        /// </summary>
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task PushModalAsync(Page page, NavigationParameters parameter);
        Task PushModalAsync(Page page, NavigationParameters parameter, bool animated);
        /// <summary>
        /// The overloads that take a parameter set pass those values to the page opened by the
        /// push.
        /// </summary>
        Task PushModalAsync(AppPages pageName);
        Task PushModalAsync(AppPages pageName, bool animated);
        Task PushModalAsync(AppPages pageName, NavigationParameters parameter);
        Task PushModalAsync(AppPages pageName, NavigationParameters parameter, bool animated);

        /// <summary>
        /// Popups go through the Rg.Plugins.Popup stack, not the Forms navigation or modal stacks.
        /// </summary>
        Task PushPopupAsync(PopupPage page);

        /// <summary>
        /// The enum form lets callers open a popup without building the page themselves.
        /// </summary>
        Task PushPopupAsync(AppPopupPages page);

        /// <summary>
        /// Closes the popup on top of the popup stack.
        /// </summary>
        Task PopPopupAsync();

        Task PopPopupAsync(bool animated);
    }


}
