/*
 * Drives the sign-in screen: it checks the typed login and password, then either reuses a stored
 * session or asks the authentication service to verify them against a chosen base URL. It then
 * routes by the status code in Settings to the home page, the terms popup, the app store or an
 * error alert. Settings is the shared state: Connect and NavigateFirstPage write credentials and
 * flags into it, ResetSettings clears them, and AlreadyConnectedAndCGUAccepted compares the form
 * against them. A hidden field for overriding the base URL appears after enough taps, and changing
 * that URL drops the stored session. Accepting the terms runs Start, which records the acceptance,
 * wipes local dossiers and opens the introduction page.
 */
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Views;
using GalaSoft.MvvmLight.Command;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorbeNix.ViewModels
{
    public class AuthenticationViewModel : AbstractBaseViewModel
    {
        #region VARIABLES
        /// <summary>
        /// Guards Connect against re-entry, so a second tap while a sign-in is running does
        /// nothing.
        /// </summary>
        private bool _isAuthenticating;
        /// <summary>
        /// Holds the credentials bound to the form; the CurrentUser getter fills it from Settings
        /// when its login is blank.
        /// </summary>
        public User _currentUser = new User();
        private string _trigramme;

        /// <summary>
        /// Starts from the URL saved in Settings when one exists, otherwise from the default
        /// environment URL; Connect trims it before passing it to RefreshProduitUrls.
        /// </summary>
        private string _hiddenUrl = string.IsNullOrEmpty(Settings.ArianeHiddenUrl) ? EnvironmentList.ArianeUrl : Settings.ArianeHiddenUrl;
        /// <summary>
        /// Counts taps on the hidden control; Connect sets it back to zero, which also hides the
        /// field again.
        /// </summary>
        private int _nbHiddenTap = 0;
        private bool _isVisibleHiddenUrl;
        private bool _isHiddenUrlUpdated;

        #endregion

        #region GETTERS AND SETTERS
        public string ApplicationVersion => ConstantList.VersionApplication;
        public bool IsAuthenticating
        {
            get => _isAuthenticating;
            set => Set(() => IsAuthenticating, ref _isAuthenticating, value);
        }

        public string Trigramme
        {
            get => _trigramme;
            set
            {
                _trigramme = value;
                RaisePropertyChanged("Trigramme", null, value);
            }
        }

        public User CurrentUser
        {
            get
            {
                // A blank or whitespace login is replaced by the saved login and password on every
                // read, so the form is prefilled after a restart; a login the user has typed is
                // never overwritten here.
                if (string.IsNullOrWhiteSpace(_currentUser.Login))
                {
                    _currentUser.Login = Settings.Login;
                    _currentUser.Password = Settings.Password;
                }

                return _currentUser;
            }
            set => Set(() => CurrentUser, ref _currentUser, value);
        }

        public string HiddenUrl
        {
            get => _hiddenUrl;
            set
            {
                // Any change of URL clears the connection flag, trigramme, terms acceptance and
                // status message, so AlreadyConnectedAndCGUAccepted returns false and the next
                // Connect authenticates against the new URL; login and password are kept.
                if (!value.Equals(_hiddenUrl))
                {
                    Settings.IsConnected = false;
                    Settings.Trigramme = null;
                    Settings.IsCGUAccepted = false;
                    Settings.CodeStatusMessage = null;
                }
                Set(() => HiddenUrl, ref _hiddenUrl, value);
                // Example: after ResetHiddenUrl sets the default environment URL this becomes
                // false; any other URL makes it true.
                IsHiddenUrlUpdated = HiddenUrl != EnvironmentList.ArianeUrl;
            }
        }

        public int NbHiddenTap { 
            get => _nbHiddenTap; 
            set 
            {
                // Visibility is computed from the incoming value before it is stored, so the tap
                // that reaches the minimum shows the field and a reset to zero hides it.
                IsVisibleHiddenUrl = value >= ConstantList.HiddenUrlMinimumTap;
                Set(() => NbHiddenTap, ref _nbHiddenTap, value); 
            }
        }

        public bool IsVisibleHiddenUrl
        {
            get => _isVisibleHiddenUrl;
            set => Set(() => IsVisibleHiddenUrl, ref _isVisibleHiddenUrl, value);
        }

        public bool IsHiddenUrlUpdated
        {
            get => _isHiddenUrlUpdated;
            set => Set(() => IsHiddenUrlUpdated, ref _isHiddenUrlUpdated, value);
        }
        #endregion

        #region COMMANDS
        public ICommand ConnectionCommand
        {
            // Each read builds a new RelayCommand that does not await the task, so re-entry is
            // blocked only by the IsAuthenticating check inside Connect.
            get { return new RelayCommand(async () => await Connect()); }
        }
        public ICommand InfoConnectionCommand
        {
            get { return new RelayCommand(async () => await OpenInfoConnection()); }
        }

        public ICommand CloseInfoConnectionCommand
        {
            get { return new RelayCommand(async () => await CloseCGU()); }
        }

        public ICommand AcceptCGUCommand
        {
            get { return new RelayCommand(async () => await AcceptCGU()); }
        }

        public ICommand DenyCGUCommand
        {
            get { return new RelayCommand(async () => await DenyCGU()); }
        }

        public ICommand ResetHiddenUrlCommand
        {
            get { return new RelayCommand(async () => await ResetHiddenUrl()); }
        }

        public ICommand HiddenTapCommand
        {
            get { return new RelayCommand(async () => await HiddenTap()); }
        }
        #endregion

        #region CONSTRUCTORS
        public AuthenticationViewModel(IConnectionService connectionService, IAuthenticationService authenticationService,
            IPermissionService permissionService, INavigationService navigationService, IRemoteDossierService remoteDossierService, 
            IDossierService dossierService, IEtatVehiculeService etatVehiculeService, IPhotoService photoService, 
            IUploadService uploadService, ICategorieService categorieService) : base(connectionService, authenticationService,
            permissionService, navigationService, remoteDossierService, dossierService, etatVehiculeService, photoService,
            uploadService, categorieService)
        { }
        #endregion

        #region COMMANDS
        private async Task AcceptCGU()
        {
            await Start();
        }
        private async Task DenyCGU()
        {
            // Declining the terms closes the popup and then wipes the saved credentials and flags,
            // so the next attempt must authenticate again.
            await ClosePopup(true);
            ResetSettings();
        }

        private async Task ResetHiddenUrl()
        {
            // Goes through the HiddenUrl setter, so a differing URL also clears the session and
            // recomputes IsHiddenUrlUpdated.
            await Task.Run(() => HiddenUrl = EnvironmentList.ArianeUrl);
        }

        private async Task HiddenTap()
        {
            // Incremented on the main thread because the setter changes bound visibility
            // properties.
            await Device.InvokeOnMainThreadAsync(() => NbHiddenTap++);
        }

        private async Task Connect()
        {
            if (!IsAuthenticating)
            {
                // Reading CurrentUser may load saved credentials, so an empty form with a stored
                // login still passes this check.
                if (!string.IsNullOrWhiteSpace(CurrentUser.Login) && !string.IsNullOrWhiteSpace(CurrentUser.Password))
                {
                    NbHiddenTap = 0;
                    IsAuthenticating = true;
                    ClearAlerts();
                    try
                    {
                        // Create cancellation token
                        CancellationTokenSource = new CancellationTokenSource();
                        // A fresh token for this attempt, shared by the stored-session check and
                        // the Authenticate call.
                        CancellationToken cancellationToken = CancellationTokenSource.Token;
                        // Paired with UnMonitorInternetConnection in the finally block, so
                        // monitoring stops on every path.
                        MonitorInternetConnection();


                        // Shortcut: when the form matches the saved credentials and both the
                        // session and terms flags are set, the user goes home without a call to
                        // the service.
                        if (await AlreadyConnectedAndCGUAccepted(cancellationToken))
                        {
                            await NavigateFirstPage(true);
                        }
                        else
                        {
                            if (IsInternetOK())
                            {
                                Trigramme = "";
                                CurrentUser.VersionApplication = ConstantList.VersionApplication;

                                // Refresh product urls
                                await _authenticationService.RefreshProduitUrls(HiddenUrl.Trim());

                                // Get user status
                                var userStatus = await _authenticationService.Authenticate(CurrentUser, cancellationToken);
                                // The outcome is read later from Settings.CodeStatus in
                                // NavigateFirstPage, and userStatus is only logged. Saved
                                // credentials are cleared first, and NavigateFirstPage writes them
                                // back only on AuthenticationOK, so any other result leaves none
                                // stored.
                                if (userStatus != null)
                                {
                                    Settings.Login = null;
                                    Settings.Password = null;
                                    _logger.Debug(userStatus);

                                    await NavigateFirstPage(false);
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Identification impossible", "Veuillez réessayer ultérieurement.", "OK");
                                }
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Identification impossible", "Veuillez vérifier votre connexion internet.", "OK");
                            }
                        }

                    }
                    catch (Exception exception)
                    {
                        _logger.Debug(exception);
                        // Any failure leaves the app signed out so the shortcut in
                        // AlreadyConnectedAndCGUAccepted is not taken next time.
                        Settings.IsConnected = false;

                        await Application.Current.MainPage.DisplayAlert("Identification impossible", "Veuillez réessayer ultérieurement.", "OK");
                    }
                    finally
                    {
                        UnMonitorInternetConnection();
                        // Runs after success, failure and exceptions alike, re-enabling Connect.
                        IsAuthenticating = false;
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Identification impossible", "Veuillez vérifier votre saisie.", "OK");
                }
            }
        }

        private async Task NavigateFirstPage(bool alreadyConnectedAndCGUAccepted)
        {
            try
            {
                // The stored-session path replaces the root with a navigation page holding
                // HomePage, then also navigates to a second HomePage instance.
                if (alreadyConnectedAndCGUAccepted)
                {
                    // Set page
                    Application.Current.MainPage = new NavigationPage(new HomePage()) { BarTextColor = Color.White };
                    await _navigationService.NavigateTo(new HomePage());
                }
                else
                {
                    // Any code not matched below, including AuthenticationKO, falls through to the
                    // default branch, which clears the session and asks the user to check their
                    // input.
                    switch (Settings.CodeStatus)
                    {
                        case ConstantList.AuthenticationOK:
                            // Credentials are saved only on success, which is what lets the
                            // shortcut in AlreadyConnectedAndCGUAccepted match them on a later
                            // attempt.
                            Settings.IsConnected = true;
                            Settings.Login = CurrentUser.Login;
                            Settings.Password = CurrentUser.Password;

                            // Message information
                            if (!string.IsNullOrEmpty(Settings.CodeStatusMessage))
                            {
                                await Application.Current.MainPage.DisplayAlert("Attention", Settings.CodeStatusMessage, "OK");
                            }

                            // Once Start has recorded acceptance, later successful logins go
                            // straight home; otherwise the sign-in page becomes the root and the
                            // terms popup opens, whose buttons continue in AcceptCGU or DenyCGU.
                            if (Settings.IsAlreadyConnectedAndCGUAccepted)
                            {
                                // Set page
                                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarTextColor = Color.White };
                                await _navigationService.NavigateTo(new HomePage());
                            }
                            else
                            {
                                // Set page
                                Application.Current.MainPage = new NavigationPage(new AuthenticationPage()) { BarTextColor = Color.White };
                                await _navigationService.PushPopupAsync(new PopupCGU());
                            }
                            break;
                        case ConstantList.AuthenticationVersionKO:
                            // A rejected version shows the server's message, clears the session
                            // and sends the user to the store: iOS through a store URI, other
                            // platforms through the IOpenStore dependency service.
                            await Application.Current.MainPage.DisplayAlert("Identification impossible", Settings.CodeStatusMessage, "OK");
                            ResetSettings();

                            if (Device.RuntimePlatform == Device.iOS)
                                await Launcher.OpenAsync(new Uri("itms-apps://itunes.apple.com/app/YOUR_APP_ID"));
                            else
                                DependencyService.Get<IOpenStore>().OpenStore();
                            break;
                        case ConstantList.AuthenticationAbonnementKO:
                            ResetSettings();
                            await Application.Current.MainPage.DisplayAlert("Identification impossible", "Votre abonnement est terminé.", "OK");
                            break;
                        case ConstantList.AuthenticationKO:
                        default:
                            ResetSettings();
                            await Application.Current.MainPage.DisplayAlert("Identification impossible", "Veuillez vérifier votre saisie.", "OK");
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure while routing or showing alerts also clears the session, so no
                // half-completed sign-in is kept.
                _logger.Debug(exception);
                ResetSettings();
                await Application.Current.MainPage.DisplayAlert("Identification impossible", "Veuillez réessayer ultérieurement.", "OK");
            }
            
        }

        private async Task Start()
        {
            // The flags are set first so that later successful logins take the home branch in
            // NavigateFirstPage.
            Settings.IsCGUAccepted = true;
            Settings.IsAlreadyConnectedAndCGUAccepted = true;
            // Local dossiers are deleted on each acceptance, so a new connection starts with no
            // leftover data.
            _dossierService.DeleteAllDossiers();

            // Set page
            Application.Current.MainPage = new NavigationPage(new HomePage()) { BarTextColor = Color.White };
            // The parameter is added before navigating to IntroductionPage; the terms popup is
            // closed only after that navigation finishes.
            _navigationService.AddParameter("NewConnection", true);
            await _navigationService.NavigateTo(new IntroductionPage());
            await ClosePopup(true);
        }

        private void ResetSettings()
        {
            // IsAlreadyConnectedAndCGUAccepted and CodeStatus are left untouched, so once the
            // terms have been accepted, a later successful login still goes straight home.
            Settings.IsConnected = false;
            Settings.Login = null;
            Settings.Password = null;
            Settings.Trigramme = null;
            Settings.IsCGUAccepted = false;
            Settings.CodeStatusMessage = null;
        }

        private async Task<bool> AlreadyConnectedAndCGUAccepted(CancellationToken cancellationToken)
        {
            try
            {
                // Any failure here, such as no network or a cancelled token, returns false, and
                // Connect then takes the full path, whose internet check shows its own alert.
                await CheckConnection(cancellationToken);
            }
            catch (Exception exception)
            {
                _logger.Debug(exception);
                return false;
            }

            // String Equals is ordinal and case-sensitive. Example: typed "abc" with "pw", saved
            // "abc" with "pw", both flags true gives true; typing "ABC" gives false, and a null
            // saved login also gives false.
            return CurrentUser.Login.Equals(Settings.Login) && CurrentUser.Password.Equals(Settings.Password) && Settings.IsConnected && Settings.IsCGUAccepted;
        }

        private async Task OpenInfoConnection()
        {
            // The popup opened here is closed by CloseInfoConnectionCommand through CloseCGU, the
            // same ClosePopup(true) call used for the terms popup.
            await _navigationService.PushPopupAsync(new PopupInfoConnection());
        }

        private async Task CloseCGU()
        {
            await ClosePopup(true);
        }


        #endregion
    }
}
