/*
 * Drives page navigation on the Xamarin.Forms stack of Application.Current.MainPage and on the
 * Rg.Plugins.Popup popup stack. Data passes between pages in one shared NavigationParameters
 * object. Overloads that take parameters replace that object before pushing. The enum overloads
 * replace it before constructing the page, so the new page's constructor can read its inputs
 * through GetParameter. Enum values become pages by reflection: a loaded class whose simple name
 * equals the enum name is built with its parameterless constructor. Nearly every method does
 * nothing, or returns null, when MainPage or its Navigation is null.
 */
using DorbeNix.Interfaces;
using DorbeNix.Navigation;
using NLog;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorbeNix.Services
{
    public class NavigationService : INavigationService
    {
        readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by every caller of this service; ResetParameters and the parameter overloads
        /// replace it rather than clearing it, so a reference taken earlier keeps the old object.
        /// </summary>
        public DorbeNix.Navigation.NavigationParameters Params = new DorbeNix.Navigation.NavigationParameters();

        public NavigationService()
        {
            ResetParameters();
        }

        public NavigationParameters GetParameters()
        {
            return Params;
        }

        public void ResetParameters()
        {
            Params = new NavigationParameters();
        }

        public void AddParameter(string paramKey, object paramValue)
        {
            // Adds to whatever object Params holds now; after a parameter overload has run, that
            // is the object the caller passed in.
            Params.Add(paramKey, paramValue);
        }

        public T GetParameter<T>(string paramKey)
        {
            // Looks the key up in the current Params; if an overload was given a null
            // NavigationParameters, this call fails until ResetParameters runs.
            return GetParameters().GetValue<T>(paramKey);
        }

        public virtual Page GetCurrentPage()
        {
            // Returns the last entry of NavigationStack, the page most recently pushed with
            // PushAsync. Modally pushed pages sit on the separate modal stack and are not
            // returned. Returns null when there is no main page or the stack is empty.
            if (Xamarin.Forms.Application.Current.MainPage != null && Xamarin.Forms.Application.Current.MainPage.Navigation != null && Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack != null && Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Any())
            {
                return Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last();
            }
            return null;
        }

        public virtual Page GetPreviousPage()
        {
            // Needs at least two pages; for a stack [A, B, C], index Count - 2 = 1 gives B, the
            // page under the current one.
            if (Xamarin.Forms.Application.Current.MainPage != null && Xamarin.Forms.Application.Current.MainPage.Navigation != null && Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack != null && Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
            {
                var pages = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.ToList();
                return pages.ElementAt(pages.Count - 2);
            }
            return null;
        }

        public virtual bool CanGoBack()
        {
            // Same test as GetPreviousPage: with only the root page on the stack there is nothing
            // to pop, so GoBack returns null instead of popping.
            return (Xamarin.Forms.Application.Current.MainPage != null
                && Xamarin.Forms.Application.Current.MainPage.Navigation != null
                && Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack != null
                && Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count > 1);
        }

        public virtual void RemovePage(Page page)
        {
            if (Xamarin.Forms.Application.Current.MainPage != null && Xamarin.Forms.Application.Current.MainPage.Navigation != null)
            {
                Xamarin.Forms.Application.Current.MainPage.Navigation.RemovePage(page);
            }
        }

        public virtual void InsertPageBefore(Page page, Page before)
        {
            if (Xamarin.Forms.Application.Current.MainPage != null && Xamarin.Forms.Application.Current.MainPage.Navigation != null)
            {
                Xamarin.Forms.Application.Current.MainPage.Navigation.InsertPageBefore(page, before);
            }
        }

        public virtual async System.Threading.Tasks.Task<Page> GoBack()
        {
            // MainPage is captured before CanGoBack, which re-reads Application.Current.MainPage
            // itself; this overload always pops without animation and yields the removed page.
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (CanGoBack())
                return await MainPage.Navigation.PopAsync(false);
            return null;
        }

        public virtual async System.Threading.Tasks.Task<Page> GoBack(bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (CanGoBack())
                return await MainPage.Navigation.PopAsync(animated);
            return null;
        }

        /// <summary>
        /// Resolves and constructs the page on every call; when MainPage or its Navigation is null
        /// nothing is resolved, so an unknown page name raises no error in that case.
        /// </summary>
        public virtual async System.Threading.Tasks.Task NavigateTo(DorbeNix.Enums.AppPages pageName)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                try
                {
                    var constructor = GetConstructorByPageName(pageName);
                    // Invoke with null arguments runs the parameterless constructor; the as-cast
                    // gives null if the matched class is not a Page.
                    var page = constructor.Invoke(null) as Page;
                    await MainPage.Navigation.PushAsync(page, false);
                }
                catch (Exception ex)
                {
                    // Lookup, construction and push failures are logged at debug level and then
                    // rethrown to the caller.
                    Logger.Debug(ex);
                    throw ex;
                }
            }
        }

        public virtual async System.Threading.Tasks.Task NavigateTo(DorbeNix.Enums.AppPages pageName, bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                try
                {
                    var constructor = GetConstructorByPageName(pageName);
                    var page = constructor.Invoke(null) as Page;
                    await MainPage.Navigation.PushAsync(page, animated);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                    throw ex;
                }

            }
        }

        public virtual async System.Threading.Tasks.Task NavigateTo(DorbeNix.Enums.AppPages pageName, NavigationParameters parameter)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                try
                {
                    var constructor = GetConstructorByPageName(pageName);
                    // Set before the constructor runs so the new page can read its parameters
                    // there; a null argument leaves Params null.
                    Params = parameter;
                    var page = constructor.Invoke(null) as Page;
                    await MainPage.Navigation.PushAsync(page, false);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                    throw ex;
                }
            }
        }

        public virtual async System.Threading.Tasks.Task NavigateTo(DorbeNix.Enums.AppPages pageName, NavigationParameters parameter, bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                try
                {
                    var constructor = GetConstructorByPageName(pageName);
                    Params = parameter;
                    var page = constructor.Invoke(null) as Page;
                    await MainPage.Navigation.PushAsync(page, animated);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The page already exists here, so unlike the enum overloads there is no reflection lookup
        /// and nothing is caught.
        /// </summary>
        public virtual async System.Threading.Tasks.Task NavigateTo(Page page)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
                await MainPage.Navigation.PushAsync(page, false);
        }

        public virtual async System.Threading.Tasks.Task NavigateTo(Page page, bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
                await MainPage.Navigation.PushAsync(page, animated);
        }

        public virtual async System.Threading.Tasks.Task NavigateTo(Page page, NavigationParameters parameter)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                // Assigned after the caller built the page, so that page's constructor saw the
                // previous Params; only reads made after this assignment see the new ones.
                Params = parameter;
                await MainPage.Navigation.PushAsync(page, false);
            }
        }

        public virtual async System.Threading.Tasks.Task NavigateTo(Page page, NavigationParameters parameter, bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                Params = parameter;
                await MainPage.Navigation.PushAsync(page, animated);
            }
        }

        public virtual async System.Threading.Tasks.Task PopToRootAsync()
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
                await MainPage.Navigation.PopToRootAsync();
        }

        public virtual async System.Threading.Tasks.Task PopToRootAsync(bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
                await MainPage.Navigation.PopToRootAsync(animated);
        }

        public virtual async System.Threading.Tasks.Task<Page> PopModalAsync()
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            // Returns the page removed from the modal stack, or null when there is no main page to
            // navigate from.
            if (MainPage != null && MainPage.Navigation != null)
                return await MainPage.Navigation.PopModalAsync(false);
            return null;
        }

        public virtual async System.Threading.Tasks.Task<Page> PopModalAsync(bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
                return await MainPage.Navigation.PopModalAsync(animated);
            return null;
        }

        public virtual async System.Threading.Tasks.Task PushModalAsync(Page page)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
                await MainPage.Navigation.PushModalAsync(page, false);
        }

        public virtual async System.Threading.Tasks.Task PushModalAsync(Page page, bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
                await MainPage.Navigation.PushModalAsync(page, animated);
        }

        public virtual async System.Threading.Tasks.Task PushModalAsync(Page page, NavigationParameters parameter)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                // As with NavigateTo(Page, ...), the page is built before Params changes, so its
                // constructor cannot see these parameters.
                Params = parameter;
                await MainPage.Navigation.PushModalAsync(page, false);
            }
        }

        public virtual async System.Threading.Tasks.Task PushModalAsync(Page page, NavigationParameters parameter, bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                Params = parameter;
                await MainPage.Navigation.PushModalAsync(page, animated);
            }
        }

        public virtual async System.Threading.Tasks.Task PushModalAsync(DorbeNix.Enums.AppPages pageName)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                try
                {
                    // Same reflection path as the enum NavigateTo overloads, but the page goes on
                    // the modal stack, which GetCurrentPage and CanGoBack do not inspect.
                    var constructor = GetConstructorByPageName(pageName);
                    var page = constructor.Invoke(null) as Page;
                    await MainPage.Navigation.PushModalAsync(page, false);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                    throw ex;
                }
            }
        }

        public virtual async System.Threading.Tasks.Task PushModalAsync(DorbeNix.Enums.AppPages pageName, bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                try
                {
                    var constructor = GetConstructorByPageName(pageName);
                    var page = constructor.Invoke(null) as Page;
                    await MainPage.Navigation.PushModalAsync(page, animated);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                    throw ex;
                }
            }
        }

        public virtual async System.Threading.Tasks.Task PushModalAsync(DorbeNix.Enums.AppPages pageName, NavigationParameters parameter)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                try
                {
                    var constructor = GetConstructorByPageName(pageName);
                    // Params changes only after the page type and constructor are found, so a bad
                    // page name leaves the previous parameters in place.
                    Params = parameter;
                    var page = constructor.Invoke(null) as Page;
                    await MainPage.Navigation.PushModalAsync(page, false);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                    throw ex;
                }
            }
        }

        public virtual async System.Threading.Tasks.Task PushModalAsync(DorbeNix.Enums.AppPages pageName, NavigationParameters parameter, bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                try
                {
                    var constructor = GetConstructorByPageName(pageName);
                    Params = parameter;
                    var page = constructor.Invoke(null) as Page;
                    await MainPage.Navigation.PushModalAsync(page, animated);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Unlike the other push methods, this does not check MainPage; the popup goes straight to
        /// PopupNavigation, always without animation.
        /// </summary>
        public virtual async System.Threading.Tasks.Task PushPopupAsync(PopupPage page)
        {
            await PopupNavigation.Instance.PushAsync(page, false);
        }

        public virtual async System.Threading.Tasks.Task PushPopupAsync(DorbeNix.Enums.AppPopupPages pageName)
        {
            try
            {
                // Uses the AppPopupPages lookup; the as-cast yields null when the matched class is
                // not a PopupPage.
                var constructor = GetConstructorByPageName(pageName);
                var page = constructor.Invoke(null) as PopupPage;
                await PopupNavigation.Instance.PushAsync(page, false);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                throw ex;
            }
        }

        public virtual async System.Threading.Tasks.Task PopPopupAsync()
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            // The guard tests the main page even though the pop goes to PopupNavigation, so with
            // no main page no popup is removed.
            if (MainPage != null && MainPage.Navigation != null)
            {
                await PopupNavigation.Instance.PopAsync(false);
            }
        }

        public virtual async System.Threading.Tasks.Task PopPopupAsync(bool animated)
        {
            var MainPage = Xamarin.Forms.Application.Current.MainPage;
            if (MainPage != null && MainPage.Navigation != null)
            {
                await PopupNavigation.Instance.PopAsync(animated);
            }
        }

        private ConstructorInfo GetConstructorByPageName(DorbeNix.Enums.AppPages pageName)
        {
            // Scans every type in every assembly loaded in the app domain on each call, with no
            // caching, and matches on the simple class name only. For AppPages.X, any class named
            // X in any namespace matches. SingleOrDefault throws InvalidOperationException when
            // two such classes exist. When none exists, null falls through to the
            // ArgumentException below.
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(asm => asm.GetTypes(), (asm, objectType) => new { asm, objectType })
                .Where(c => c.objectType.IsClass == true && c.objectType.Name == pageName.ToString())
                .Select(c => c.objectType)
                .SingleOrDefault();

            if (type == null)
            {
                throw new ArgumentException(
                    string.Format("No such page: {0}.", pageName.ToString()),
                    nameof(pageName));
            }

            // DeclaredConstructors includes non-public ones, so a private parameterless
            // constructor qualifies; the IsStatic test excludes the static type initializer, which
            // also takes no parameters.
            var constructor = type.GetTypeInfo().DeclaredConstructors
                .FirstOrDefault(c => !c.IsStatic && !c.GetParameters().Any());

            if (constructor == null)
            {
                // Reached when every declared instance constructor of the matched class takes
                // parameters.
                throw new InvalidOperationException(
                    "No suitable constructor found for page " + pageName.ToString());
            }

            return constructor;
        }

        /// <summary>
        /// Same lookup as the AppPages overload, keyed on AppPopupPages names; it does not check
        /// that the type is a PopupPage and leaves that to the caller's cast.
        /// </summary>
        private ConstructorInfo GetConstructorByPageName(DorbeNix.Enums.AppPopupPages pageName)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(asm => asm.GetTypes(), (asm, objectType) => new { asm, objectType })
                .Where(c => c.objectType.IsClass == true && c.objectType.Name == pageName.ToString())
                .Select(c => c.objectType)
                .SingleOrDefault();

            if (type == null)
            {
                throw new ArgumentException(
                    string.Format("No such page: {0}.", pageName.ToString()),
                    nameof(pageName));
            }

            var constructor = type.GetTypeInfo().DeclaredConstructors
                .FirstOrDefault(c => !c.IsStatic && !c.GetParameters().Any());

            if (constructor == null)
            {
                throw new InvalidOperationException(
                    "No suitable constructor found for page " + pageName.ToString());
            }

            return constructor;
        }
    }
}
