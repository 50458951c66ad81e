/*
 * Drives the home screen. It shows dossiers in two tabs, one fed from DossierArianeList and one
 * from DossierMobileList, or a search result view in their place, and it runs refresh, upload,
 * creation and deletion of dossiers. GetDossiers can pull from the remote service first, then
 * reloads both lists from the local dossier service, rebuilds the bound collections and ends in
 * Refresh. Refresh calls RefreshView, which recomputes the upload count, the footer and which view
 * is visible through SearchDossiers. Uploads and refreshes share CancellationTokenSource,
 * IsUploadingDossiers and IsRefreshingListDossier with the base class, and each checks those flags
 * before it starts. Popups set SelectedDossier and the IsEtatVehicule and IsSelnetec flags, and
 * later creation and photo navigation read them.
 */
using DorbeNix.Common;
using DorbeNix.CustomTypes;
using DorbeNix.Exceptions;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.ViewModels;
using DorbeNix.Views;
using Flurl.Http;
using GalaSoft.MvvmLight.Command;
using Plugin.Messaging;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using NLog;

namespace DorbeNix.ViewModels {
    /// <summary>
    /// The service fields (_dossierService, _navigationService, _uploadService and the others),
    /// SelectedDossier, IsUploadingDossiers, IsRefreshingListDossier, CancellationTokenSource and
    /// the alert helpers are not declared here, so they come from AbstractBaseViewModel.
    /// </summary>
    public class HomeViewModel : AbstractBaseViewModel {
        private bool _isVisibleNoDossierArianeMessage;
        private bool _isVisibleNoDossierMobileMessage;
        private bool _isVisibleDossiersListFooter;
        private int _dossiersListFooterHeight;
        private int _existingDossierHeight;
        /// <summary>
        /// Both tab text colors start in the inactive grey. ShowDossiersArianeTab and
        /// ShowDossiersMobileTab swap them, so exactly one tab holds the orange text after either
        /// runs.
        /// </summary>
        private string _arianeTabTextColor = "#c3c3c3";
        private string _mobileTabTextColor = "#c3c3c3";
        private bool _isVisibleDossiersArianeList;
        public bool _isVisibleDossiersMobileList;
        private bool _isVisibleMenuCallClient;
        private bool _isVisibleDossiersResultList;
        private bool _isVisibleDossierTabs;
        private bool _isUploadButtonEnabled;
        private bool _isRefreshingListDossier;
        private int _nbDossierToUpload;
        /// <summary>
        /// Stays null until SearchDossiers first runs with a usable search text. From then on it
        /// always holds two groups: the Ariane group first, then the mobile group.
        /// </summary>
        private ItemsChangeObservableCollection<DossierGroup> _dossierGroupResultList;
        private ItemsChangeObservableCollection<Dossier> _dossiersArianeDisplayedList =
            new ItemsChangeObservableCollection<Dossier>();
        private ItemsChangeObservableCollection<Dossier> _dossiersMobileDisplayedList =
            new ItemsChangeObservableCollection<Dossier>();
        private ItemsChangeObservableCollection<Dossier> _existingDossiersArianeDisplayedList =
            new ItemsChangeObservableCollection<Dossier>();
        private DossierGroup _dossiersArianeResultList = new DossierGroup();
        private DossierGroup _dossiersMobileResultList = new DossierGroup();
        private bool _hasNoResult;
        private string _colorButtonAdd = "#f5f5f5";
        private string _colorButtonAddPhoto = "#ff6600";
        private string _colorButtonRefresh = "#f5f5f5";
        private string _colorButtonUpload = "#f5f5f5";
        private string _colorButtonEtatVehicule = "#ffffff";
        private string _colorButtonPhotos = "#ffffff";
        private string _colorButtonDeleteDossier = "#ffffff";
        private string _colorButtonCallClient = "#ffffff";
        private string _colorButtonMessageClient = "#ffffff";
        private string _colorButtonUploadDossier = "#ffffff";
        private string _colorDossierArianeTab = "#ffffff";
        private string _colorDossierMobileTab = "#ffffff";
        private string _searchText;
        private string _immatriculation;
        private string _clientName;
        private readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// GetDossiers fills these two lists with every dossier read from the local store. The
        /// bound collections are built from them, and the Ariane one is cut to DossierListMaxSize.
        /// Code that removes a mobile dossier must update both the list and its displayed
        /// collection.
        /// </summary>
        public List<Dossier> DossierArianeList = new List<Dossier>();
        public List<Dossier> DossierMobileList = new List<Dossier>();

        public HomeViewModel(
            IConnectionService connectionService,
            IAuthenticationService authenticationService,
            IPermissionService permissionService,
            INavigationService navigationService,
            IRemoteDossierService remoteDossierService,
            IDossierService dossierService,
            IEtatVehiculeService etatVehiculeService,
            IPhotoService photoService,
            IUploadService uploadService,
            ICategorieService categorieService)
            : base(connectionService, authenticationService, permissionService,
                navigationService, remoteDossierService, dossierService, 
                etatVehiculeService, photoService, uploadService, categorieService) {
        }

        /// <summary>
        /// Each command getter builds a new RelayCommand on every read. The async variants start
        /// their task without the command waiting for it, so a second tap can arrive while the
        /// first is still running. That is why the methods check ButtonClicked or the upload and
        /// refresh flags.
        /// </summary>
        public ICommand ShowDossiersArianeCommand {
            get => new RelayCommand(ShowDossiersArianeTab);
        }

        public ICommand ShowDossiersMobileCommand {
            get => new RelayCommand(ShowDossiersMobileTab);
        }

        public ICommand CallClientCommand {
            get => new RelayCommand(async () => await CallClient());
        }

        public ICommand MessageClientCommand {
            get => new RelayCommand(async () => await MessageClient());
        }

        public ICommand DeleteDossierCommand {
            get => new RelayCommand(async () => await DeleteDossier());
        }

        public ICommand ClosePopupCommand {
            get => new RelayCommand(async () => await ClosePopup(true));
        }

        public ICommand NavigateCreateDossierEADCommand {
            get => new RelayCommand(async () => await NavigateCreateDossierEAD());
        }

        public ICommand NavigateCreateDossierEADSelnetecCommand {
            get => new RelayCommand(async () => await NavigateCreateDossierEADSelnetec());
        }

        public ICommand NavigateCreateDossierEtatVehiculeCommand {
            get => new RelayCommand(async () => await NavigateCreateDossierEtatVehicule());
        }

        public ICommand NavigateMenuCreateDossierCommand {
            get => new RelayCommand(async () => await NavigateMenuCreateDossier());
        }

        public ICommand RefreshDossiersCommand {
            get => new RelayCommand(async () => await RefreshDossiers());
        }

        public ICommand UploadDossiersCommand {
            get => new RelayCommand(async () => await UploadAllDossiers());
        }

        public ICommand PhotosCommand {
            get => new RelayCommand(async () => await Photos());
        }

        public ICommand PhotosSelnetecCommand {
            get => new RelayCommand(async () => await PhotosSelnetec());
        }

        public ICommand UploadSelectedDossierCommand {
            get => new RelayCommand(async () => await UploadSelectedDossier());
        }

        public ICommand SelectDossierCommand {
            get => new RelayCommand<Dossier>(async (d) => await SelectDossier(d));
        }

        public ICommand OpenDossierCommand {
            get => new RelayCommand<Dossier>(async (d) => await OpenNewDossier(d, true));
        }

        public ICommand EtatVehiculeCommand {
            get => new RelayCommand(async () => await EtatVehicule());
        }

        public ICommand OpenMainMenuCommand {
            get => new RelayCommand(async () => await OpenMainMenu());
        }

        public ICommand HomePageCommand {
            get => new RelayCommand(async () => await NavigateHome());
        }

        public ICommand SearchForExistingImmatDossierCommand {
            get => new RelayCommand(async () => await SearchForExistingImmatDossier());
        }

        public ICommand CreateDossierCommand {
            get => new RelayCommand(async () => await CreateDossier(true));
        }

        public ICommand NavigateHomePageCommand {
            get => new RelayCommand(async () => await base.NavigateHome());
        }

        public ICommand QuitCGUCommand {
            get => new RelayCommand(async () => await QuitCGU());
        }

        /// <summary>
        /// Counts failures during one upload run. UploadDossier adds one per failed dossier,
        /// DisplayUploadResult reports the total and sets it back to zero, and
        /// UploadSelectedDossier sets it to zero without any report.
        /// </summary>
        public int NbDossierNotUploaded { get; set; }

        public bool IsVisibleNoDossierArianeMessage {
            get => _isVisibleNoDossierArianeMessage;
            set => Set(() => IsVisibleNoDossierArianeMessage, ref _isVisibleNoDossierArianeMessage, value);
        }

        public bool IsVisibleNoDossierMobileMessage {
            get => _isVisibleNoDossierMobileMessage;
            set => Set(() => IsVisibleNoDossierMobileMessage, ref _isVisibleNoDossierMobileMessage, value);
        }

        public bool IsVisibleDossiersListFooter {
            get => _isVisibleDossiersListFooter;
            set => Set(() => IsVisibleDossiersListFooter, ref _isVisibleDossiersListFooter, value);
        }

        public int DossiersListFooterHeight {
            get => _dossiersListFooterHeight;
            set => Set(() => DossiersListFooterHeight, ref _dossiersListFooterHeight, value);
        }

        public int ExistingDossierHeight {
            get => _existingDossierHeight;
            set => Set(() => ExistingDossierHeight, ref _existingDossierHeight, value);
        }

        public bool IsVisibleDossiersArianeList {
            get => _isVisibleDossiersArianeList;
            set => Set(() => IsVisibleDossiersArianeList, ref _isVisibleDossiersArianeList, value);
        }

        public bool IsVisibleDossiersMobileList {
            get => _isVisibleDossiersMobileList;
            set => Set(() => IsVisibleDossiersMobileList, ref _isVisibleDossiersMobileList, value);
        }

        public bool IsVisibleMenuCallClient {
            // The getter recomputes its value on every read from the phone dialer and
            // SelectedDossier, so a value given to the setter only lasts until the next read.
            // SelectedDossier must not be null here. The menu shows when the device can place
            // calls and at least one of the two numbers is non-blank.
            get {
                if (!CrossMessaging.Current.PhoneDialer.CanMakePhoneCall
                    || (
                        string.IsNullOrWhiteSpace(SelectedDossier.TelephonePortable)
                        && string.IsNullOrWhiteSpace(SelectedDossier.TelephoneFixe)
                    )
                ) {
                    _isVisibleMenuCallClient = false;
                } else {
                    _isVisibleMenuCallClient = true;
                }
                return _isVisibleMenuCallClient;
            }
            set => Set(() => IsVisibleMenuCallClient, ref _isVisibleMenuCallClient, value);
        }

        public bool IsVisibleMenuMessageClient {
            get {
                // Shows only when the device can send SMS and SelectMobilePhoneNumber finds a
                // number starting with 06 or 07. A landline such as 01… returns null from it and
                // hides the entry.
                if (!CrossMessaging.Current.SmsMessenger.CanSendSms
                    || SelectMobilePhoneNumber() == null
                ) {
                    return false;
                } else {
                    return true;
                }
            }
        }

        public bool IsVisibleMenuUploadDossier {
            // Uses the same pending-work test as InitializeUpload and RefreshNbDossierToUpload:
            // the dossier has mobile photos, or it has an EtatVehicule flagged ToBeSent. The test
            // is also false whenever any upload is running. SelectedDossier must be set.
            get => (
                SelectedDossier.PhotosMobile.Count > 0
                || (
                    SelectedDossier.EtatVehicule != null
                    && SelectedDossier.EtatVehicule.ToBeSent
                )
            ) && !IsUploadingDossiers;
        }

        public bool IsVisibleDossiersResultList {
            get => _isVisibleDossiersResultList;
            set => Set(() => IsVisibleDossiersResultList, ref _isVisibleDossiersResultList, value);
        }

        public bool IsVisibleDossierTabs {
            get => _isVisibleDossierTabs;
            set => Set(() => IsVisibleDossierTabs, ref _isVisibleDossierTabs, value);
        }

        public bool IsUploadButtonEnabled {
            get => _isUploadButtonEnabled;
            set => Set(() => IsUploadButtonEnabled, ref _isUploadButtonEnabled, value);
        }

        public bool IsRefreshingListDossier {
            get => _isRefreshingListDossier;
            set => Set(() => IsRefreshingListDossier, ref _isRefreshingListDossier, value);
        }

        public string ArianeTabTextColor {
            get => _arianeTabTextColor;
            set => Set(() => ArianeTabTextColor, ref _arianeTabTextColor, value);
        }

        public string MobileTabTextColor {
            get => _mobileTabTextColor;
            set => Set(() => MobileTabTextColor, ref _mobileTabTextColor, value);
        }

        public int NbDossierToUpload {
            get => _nbDossierToUpload;
            set {
                // The button state is set before the count, so a count of zero disables it and any
                // positive count enables it. RefreshUploadButton then sets the same flag from the
                // same per-dossier test, so the two agree.
                IsUploadButtonEnabled = value > 0;
                Set(() => NbDossierToUpload, ref _nbDossierToUpload, value);
            }
        }

        public ItemsChangeObservableCollection<DossierGroup> DossierGroupResultList {
            get => _dossierGroupResultList;
            set => Set(() => DossierGroupResultList, ref _dossierGroupResultList, value);
        }

        public ItemsChangeObservableCollection<Dossier> DossierArianeDisplayedList {
            get => _dossiersArianeDisplayedList;
            set => Set(() => DossierArianeDisplayedList, ref _dossiersArianeDisplayedList, value);
        }

        public ItemsChangeObservableCollection<Dossier> DossierMobileDisplayedList {
            get => _dossiersMobileDisplayedList;
            set => Set(() => DossierMobileDisplayedList, ref _dossiersMobileDisplayedList, value);
        }

        public ItemsChangeObservableCollection<Dossier> ExistingDossierArianeDisplayedList {
            get => _existingDossiersArianeDisplayedList;
            set => Set(() => ExistingDossierArianeDisplayedList, ref _existingDossiersArianeDisplayedList, value);
        }

        public DossierGroup DossierArianeResultList {
            get => _dossiersArianeResultList;
            set => Set(() => DossierArianeResultList, ref _dossiersArianeResultList, value);
        }

        public DossierGroup DossierMobileResultList {
            get => _dossiersMobileResultList;
            set => Set(() => DossierMobileResultList, ref _dossiersMobileResultList, value);
        }

        /// <summary>
        /// Builds a new list on each read, with the Ariane dossiers first and then the mobile ones.
        /// Adding to or removing from the result does not touch the source lists, but the Dossier
        /// objects are shared, so flags set through it show in both.
        /// </summary>
        public List<Dossier> AllDossiers => DossierArianeList.Concat(DossierMobileList).ToList();

        public string ColorButtonAdd {
            get => _colorButtonAdd;
            set => Set(() => ColorButtonAdd, ref _colorButtonAdd, value);
        }

        public string ColorButtonAddPhoto {
            get => _colorButtonAddPhoto;
            set => Set(() => ColorButtonAddPhoto, ref _colorButtonAddPhoto, value);
        }

        public string ColorButtonRefresh {
            get => _colorButtonRefresh;
            set => Set(() => ColorButtonRefresh, ref _colorButtonRefresh, value);
        }

        public string ColorButtonUpload {
            get => _colorButtonUpload;
            set => Set(() => ColorButtonUpload, ref _colorButtonUpload, value);
        }

        public string ColorButtonEtatVehicule {
            get => _colorButtonEtatVehicule;
            set => Set(() => ColorButtonEtatVehicule, ref _colorButtonEtatVehicule, value);
        }

        public string ColorButtonPhotos {
            get => _colorButtonPhotos;
            set => Set(() => ColorButtonPhotos, ref _colorButtonPhotos, value);
        }

        public string ColorButtonDeleteDossier {
            get => _colorButtonDeleteDossier;
            set => Set(() => ColorButtonDeleteDossier, ref _colorButtonDeleteDossier, value);
        }

        public string ColorButtonCallClient {
            get => _colorButtonCallClient;
            set => Set(() => ColorButtonCallClient, ref _colorButtonCallClient, value);
        }

        public string ColorButtonMessageClient {
            get => _colorButtonMessageClient;
            set => Set(() => ColorButtonMessageClient, ref _colorButtonMessageClient, value);
        }

        public string ColorButtonUploadDossier {
            get => _colorButtonUploadDossier;
            set => Set(() => ColorButtonUploadDossier, ref _colorButtonUploadDossier, value);
        }

        public string ColorDossierArianeTab {
            get => _colorDossierArianeTab;
            set => Set(() => ColorDossierArianeTab, ref _colorDossierArianeTab, value);
        }

        public string ColorDossierMobileTab {
            get => _colorDossierMobileTab;
            set => Set(() => ColorDossierMobileTab, ref _colorDossierMobileTab, value);
        }

        public bool HasNoResult {
            get => _hasNoResult;
            set => Set(() => HasNoResult, ref _hasNoResult, value);
        }

        public string SearchText {
            get => _searchText;
            set {
                Set(() => SearchText, ref _searchText, value);
                // Every change reruns SearchDossiers, including the reset to an empty string in
                // NavigateHome. That switches the screen between the search result list and the
                // tabs.
                SearchDossiers();
            }
        }

        public string Immatriculation {
            get => _immatriculation;
            set => Set(() => Immatriculation, ref _immatriculation, value);
        }

        public string ClientName {
            get => _clientName;
            set => Set(() => ClientName, ref _clientName, value);
        }

        /// <summary>
        /// Gives 0 when any mobile dossier exists and 20 otherwise, so the blank-message area takes
        /// space only when the mobile list is empty.
        /// </summary>
        public int DossierMobileBlankMessageHeight => DossierMobileList.Count > 0 ? 0 : 20;

        public string CreateDossierEtatVehiculeLabel => "État du véhicule";
        public bool ButtonClicked { get; set; }

        public async override Task NavigateHome() {
            // The home button opacity is dimmed and then restored, each step followed by an
            // AnimationDelay wait, before any navigation.
            OpacityButtonHome = ConstantList.OpacityClicked;
            await Task.Delay(ConstantList.AnimationDelay);
            OpacityButtonHome = ConstantList.OpacityDefault;
            await Task.Delay(ConstantList.AnimationDelay);
            // Custom home page load
            if (_navigationService.GetCurrentPage() is HomePage) {
                // Already on the home page, so instead of navigating, the search is cleared. The
                // SearchText setter then brings back the tab view, and alerts are enabled again.
                SearchText = string.Empty;
                HasNoResult = false;
                AlertEnabled = true;
            } else {
                await base.NavigateHome();
            }
        }
        
        public async Task GetDossiers() {
            // The default path tries the remote service before the local reload.
            await GetDossiers(false);
        }

        public async Task GetDossiers(bool localOnly) {
            Logger.Debug("Getting dossiers...");
            // After a new connection the old lists are emptied first, so dossiers from the
            // previous session do not stay visible. Refresh, reached at the end of this method,
            // reads NewConnection again and would then call RefreshDossiers, which comes back
            // here. The parameters are reset before that check.
            if (_navigationService.GetParameter<bool>("NewConnection")) {
                EmptyListViews();
                _navigationService.ResetParameters();
            }

            // A remote failure or a missing connection only shows an alert. The local reload below
            // still runs, so the screen always shows what the local store holds.
            if (!localOnly) {
                if (IsInternetOK()) {
                    Logger.Debug("Remotely...");
                    try {
                        await _remoteDossierService.GetDossiers();
                    } catch (FlurlHttpTimeoutException exception) {
                        Logger.Debug(exception);
                        await Application.Current.MainPage.DisplayAlert("Mise à jour impossible",
                            "Veuillez vérifier votre connexion internet.", "OK");
                    } catch (Exception exception) {
                        Logger.Debug(exception);
                        await Application.Current.MainPage.DisplayAlert("Mise à jour impossible",
                            "Veuillez réessayer ultérieurement.", "OK");
                    }
                } else {
                    await Application.Current.MainPage.DisplayAlert("Mise à jour impossible",
                        "Veuillez vérifier votre connexion internet.", "OK");
                }
            }
            
            Logger.Debug("Locally...");
            // The Ariane list is cleared and refilled from the database on every call, so dossier
            // objects held from an earlier call are no longer in it afterwards.
            DossierArianeList.Clear();
            var dossiersArianeFromDb = _dossierService.GetAllDossierAriane();
            foreach (var dossier in dossiersArianeFromDb) {
                // Selnetec dossiers get the full category list sorted by Order before their
                // per-category photo counts are computed.
                if (dossier.IsSelnetec) {
                    dossier.CategoriePhotos = _categorieService.GetAllCategories()
                        .OrderBy(c => c.Order).ToList();
                }

                // Runs for every Ariane dossier, after a category list has been set where
                // IsSelnetec is true, so the per-category photo counts match the categories shown.
                dossier.RefreshNbPhotosByCategorie();
                DossierArianeList.Add(dossier);
            }

            var dossiersMobileFromDb = _dossierService.GetAllDossierMobile();
            DossierMobileList.Clear();
            foreach (var dossier in dossiersMobileFromDb) {
                DossierMobileList.Add(dossier);
            }

            var dossierArianeTruncatedList = new List<Dossier>();
            // Only the first DossierListMaxSize Ariane dossiers are displayed. For example, with a
            // maximum of 50 and 120 stored dossiers, 50 are shown, and RefreshFooter makes the
            // footer visible because 120 > 50. The mobile collection is never cut.
            for (var i = 0; i < DossierArianeList.Count && i < ConstantList.DossierListMaxSize; i++) {
                dossierArianeTruncatedList.Add(DossierArianeList[i]);
            }
            DossierArianeDisplayedList = new ItemsChangeObservableCollection<Dossier>(dossierArianeTruncatedList);
            DossierMobileDisplayedList = new ItemsChangeObservableCollection<Dossier>(DossierMobileList);

            // Refresh recounts pending uploads and chooses the visible view from the lists just
            // rebuilt.
            await Refresh();
        }

        public void SelectAndShowDossierTab() {
            // Trace: with no mobile dossiers the Ariane tab is shown. With mobile dossiers, the
            // mobile tab wins only while the selected mobile dossier is uploading; otherwise any
            // Ariane dossier selects the Ariane tab, and an empty Ariane list selects the mobile
            // tab.
            if (DossierMobileList.Count == 0) {
                ShowDossiersArianeTab();
            } else if (SelectedDossier != null && SelectedDossier.IsUploading && SelectedDossier.DossierMobile) {
                ShowDossiersMobileTab();
            } else if (AllDossiers.Count == 0 || DossierArianeList.Count > 0) {
                ShowDossiersArianeTab();
            } else if (DossierMobileList.Count > 0) {
                ShowDossiersMobileTab();
            } else {
                ShowDossiersArianeTab();
            }
        }

        public async Task Refresh() {
            Logger.Debug("Refreshing...");
            if (_navigationService.GetParameter<bool>("NewConnection")) {
                // A fresh login forces a full refresh, which calls GetDossiers, before the view is
                // recomputed.
                await RefreshDossiers();
            }

            // The view is recomputed before a pending upload so the counts are current when it
            // starts, and again afterwards because the upload changes photos and flags.
            RefreshView();

            // The UploadSelectedDossier parameter lets another page ask for an upload of
            // SelectedDossier once the home screen refreshes. UploadSelectedDossier resets the
            // parameters when it sees this flag.
            if (_navigationService.GetParameter<bool>("UploadSelectedDossier")) {
                await UploadSelectedDossier();
            }

            RefreshView();
        }

        private void ShowDossiersArianeTab() {
            IsVisibleDossierTabs = true;
            IsVisibleDossiersResultList = false;
            IsVisibleDossiersArianeList = true;
            ArianeTabTextColor = "#ff6600";
            ColorDossierArianeTab = "#f5f5f5";
            IsVisibleDossiersMobileList = false;
            MobileTabTextColor = "#c3c3c3";
            ColorDossierMobileTab = "#ffffff";
            // The no-dossier message appears only when both lists are empty, not when the Ariane
            // list alone is empty.
            IsVisibleNoDossierArianeMessage = AllDossiers.Count == 0;
            IsVisibleNoDossierMobileMessage = false;
        }

        private void ShowDossiersMobileTab() {
            IsVisibleDossierTabs = true;
            IsVisibleDossiersResultList = false;
            IsVisibleDossiersArianeList = false;
            ArianeTabTextColor = "#c3c3c3";
            ColorDossierArianeTab = "#ffffff";
            IsVisibleDossiersMobileList = true;
            MobileTabTextColor = "#ff6600";
            ColorDossierMobileTab = "#f5f5f5";
            // As in the Ariane tab, the message depends on both lists being empty, not on the
            // mobile list alone.
            IsVisibleNoDossierMobileMessage = AllDossiers.Count == 0;
            IsVisibleNoDossierArianeMessage = false;
        }

        private async Task CallClient() {
            // The button color changes briefly and is then restored, with an AnimationDelay wait
            // after each step, before the action runs. The other button handlers follow the same
            // pattern.
            ColorButtonCallClient = "#b3b3b3";
            await Task.Delay(ConstantList.AnimationDelay);
            ColorButtonCallClient = "#ffffff";
            await Task.Delay(ConstantList.AnimationDelay);
            // The mobile number is tried first and the landline second. When both are blank,
            // nothing is dialed and no message appears.
            if (CrossMessaging.IsSupported) {
                var phoneCallTask = CrossMessaging.Current.PhoneDialer;
                if (!string.IsNullOrWhiteSpace(SelectedDossier.TelephonePortable)) {
                    phoneCallTask.MakePhoneCall(SelectedDossier.TelephonePortable, string.Empty);
                } else if (!string.IsNullOrWhiteSpace(SelectedDossier.TelephoneFixe)) {
                    phoneCallTask.MakePhoneCall(SelectedDossier.TelephoneFixe, string.Empty);
                }
            }
        }

        private async Task MessageClient() {
            ColorButtonMessageClient = "#b3b3b3";
            await Task.Delay(ConstantList.AnimationDelay);
            ColorButtonMessageClient = "#ffffff";
            await Task.Delay(ConstantList.AnimationDelay);
            if (CrossMessaging.IsSupported) {
                var smsMessenger = CrossMessaging.Current.SmsMessenger;
                // Sends to the number chosen by SelectMobilePhoneNumber, which is null when
                // neither number starts with 06 or 07. The menu entry is hidden in that case.
                smsMessenger.SendSms(SelectMobilePhoneNumber(), string.Empty);
            }
        }

        /// <summary>
        /// Check if at least one dossier is uploading
        /// </summary>
        /// <returns>@TRUE if yes</returns>
        private bool IsAnyDossierUploading() {
            // A running batch upload answers true at once. Otherwise each dossier's own
            // IsUploading flag is checked, which also covers a single-dossier upload still in
            // progress.
            if (IsUploadingDossiers) {
                return IsUploadingDossiers;
            }
            foreach (var dossier in AllDossiers) {
                if (dossier.IsUploading) {
                    return true;
                }
            }
            return false;
        }

        private void CleanDossier(Dossier dossier) {
            Logger.Debug("Cleaning dossier...");
            // After a successful upload, a mobile dossier is removed from both lists and from the
            // store. An Ariane dossier stays, but loses its local photos and has its EtatVehicule
            // flags reset.
            if (dossier.DossierMobile) {
                DossierMobileList.Remove(dossier);
                DossierMobileDisplayedList.Remove(dossier);
                _dossierService.DeleteDossier(dossier);
            } else {
                _dossierService.ClearPhotos(dossier);
                // NbPhotos takes the count of mobile photos still attached if there are any,
                // otherwise NbPhotosAriane. For example, with no mobile photos left and 12 Ariane
                // photos, NbPhotos becomes 12.
                dossier.NbPhotos = dossier.PhotosMobile.Count > 0
                    ? dossier.PhotosMobile.Count
                    : dossier.NbPhotosAriane;
                // The record is saved only when an EtatVehicule exists, since the flags being
                // reset live on it.
                if (dossier.EtatVehicule != null) {
                    dossier.EtatVehicule.Modified = false;
                    dossier.EtatVehicule.ToBeSent = false;
                    _dossierService.UpdateDossier(dossier);
                }
            }
        }

        private void ShowDossiersResultList() {
            IsVisibleDossiersResultList = true;
            IsVisibleDossierTabs = false;
            IsVisibleDossiersArianeList = false;
            IsVisibleDossiersMobileList = false;
            IsVisibleNoDossierArianeMessage = false;
            IsVisibleNoDossierMobileMessage = false;
        }

        private void SearchDossiers() {
            // A search needs non-blank text at least two characters long, spaces included; shorter
            // input returns the screen to the tabs. A single letter such as "a" is ignored, while
            // "ab" searches.
            if (!string.IsNullOrWhiteSpace(SearchText) && SearchText.Length > 1) {
                var nbResultDossierMobile = 0;
                var nbResultDossierAriane = 0;
                DossierArianeResultList = new DossierGroup() { LongName = "Aucun dossier importé" };
                DossierMobileResultList = new DossierGroup() { LongName = "Aucun dossier Raltelin Mobile" };
                HasNoResult = false;
                // Matching ignores case and surrounding spaces, but it is a substring test on
                // Immatriculation alone. For example, "b12" matches "AB123CD". A dossier with a
                // null Immatriculation would throw inside FindAll.
                var cleanSearchText = SearchText.Trim().ToLower();
                // Matches are ordered newest DateModification first, and this order is kept inside
                // each group because results are added in sequence.
                var results = AllDossiers.FindAll(d => d.Immatriculation.ToLower().Contains(cleanSearchText))
                    .OrderByDescending(d => d.DateModification)
                    .ToList();

                if (results.Count == 0) {
                    HasNoResult = true;
                } else {
                    HasNoResult = false;
                    foreach (var result in results) {
                        if (result.DossierMobile) {
                            nbResultDossierMobile++;
                            DossierMobileResultList.Add(result);
                        } else {
                            nbResultDossierAriane++;
                            DossierArianeResultList.Add(result);
                        }
                    }
                }

                // The label holds a {0} placeholder only for one or more results. With 3 Ariane
                // matches, "{0} dossiers importés" is formatted to "3 dossiers importés". With 0,
                // the fixed text needs no argument.
                string labelArianeDossier;
                switch (nbResultDossierAriane) {
                    case 0:
                        labelArianeDossier = "Aucun dossier importé";
                        break;
                    case 1:
                        labelArianeDossier = "{0} dossier importé";
                        break;
                    default:
                        labelArianeDossier = "{0} dossiers importés";
                        break;
                }

                string labelMobileDossier;
                switch (nbResultDossierMobile) {
                    case 0:
                        labelMobileDossier = "Aucun dossier Raltelin Mobile";
                        break;
                    case 1:
                        labelMobileDossier = "{0} dossier Raltelin Mobile";
                        break;
                    default:
                        labelMobileDossier = "{0} dossiers Raltelin Mobile";
                        break;
                }

                DossierArianeResultList.LongName = string.Format(labelArianeDossier, nbResultDossierAriane);
                DossierMobileResultList.LongName = string.Format(labelMobileDossier, nbResultDossierMobile);
                // A new collection is assigned, instead of the existing one being edited, so the
                // Set call notifies the view of the whole result change.
                DossierGroupResultList = new ItemsChangeObservableCollection<DossierGroup>() {
                    DossierArianeResultList, DossierMobileResultList
                };

                ShowDossiersResultList();
            } else {
                HasNoResult = false;
                // Clearing the search lands here, so the tab choice follows
                // SelectAndShowDossierTab, and HasNoResult is reset so no stale "no result" state
                // remains.
                SelectAndShowDossierTab();
            }
        }

        private List<Dossier> InitializeUpload() {
            Logger.Debug("Initializing upload...");
            var dossiersToUpload = new List<Dossier>();
            // Uses the same pending test as RefreshNbDossierToUpload. Each matching dossier is
            // marked as uploading and shown with the default thumbnail before the transfer begins,
            // so the list reflects the upload at once.
            for (var index = 0; index < AllDossiers.Count; index++) {
                var dossier = AllDossiers[index];
                if (dossier.PhotosMobile.Count > 0
                    || (dossier.EtatVehicule != null && dossier.EtatVehicule.ToBeSent)) {
                    dossier.Thumbnail = "default_vehicule.png";
                    dossier.IsUploading = true;
                    dossiersToUpload.Add(dossier);
                }
            }
            return dossiersToUpload;
        }

        private async Task OnUploadCancelled() {
            IsUploadingDossiers = false;
            // Clears IsUploading on every dossier, not only the ones being sent, then recomputes
            // the view through Refresh.
            for (var index = 0; index < AllDossiers.Count; index++) {
                Dossier dossier = AllDossiers[index];
                dossier.IsUploading = false;
            }
            await Refresh();
        }

        private async Task OnUploadComplete() {
            IsUploadingDossiers = false;
            await Refresh();
        }

        private void RefreshView() {
            RefreshNbDossierToUpload();
            RefreshUploadButton();
            RefreshFooter();
            SearchDossiers();
        }

        private void RefreshNbDossierToUpload() {
            var nbDossierToUpload = 0;
            for (var index = 0; index < AllDossiers.Count; index++) {
                var dossier = AllDossiers[index];
                if (dossier.PhotosMobile.Count > 0
                    || (dossier.EtatVehicule != null && dossier.EtatVehicule.ToBeSent)) {
                    nbDossierToUpload++;
                }
            }
            NbDossierToUpload = nbDossierToUpload;
        }

        private void RefreshUploadButton() {
            IsUploadButtonEnabled = AllDossiers.Any(
                d => d.PhotosMobile.Count > 0
                     || (d.EtatVehicule != null && d.EtatVehicule.ToBeSent)
            );
        }

        private void RefreshFooter() {
            // The footer shows only when the Ariane list is longer than the displayed part, and
            // its height is zeroed otherwise so it takes no space.
            IsVisibleDossiersListFooter = DossierArianeList.Count > ConstantList.DossierListMaxSize;
            DossiersListFooterHeight = IsVisibleDossiersListFooter ? ConstantList.FooterHeight : 0;
        }

        private async Task DisplayUploadResult() {
            // Each count that needs a message waits UploadResultDelay before showing it. Zero
            // failures show nothing. The counter is reset in every case, so the next run starts
            // from zero.
            switch (NbDossierNotUploaded) {
                case 1:
                    await Task.Delay(ConstantList.UploadResultDelay);
                    await Application.Current.MainPage.DisplayAlert(
                        "Erreur de transfert", "1 dossier n'a pu être envoyé.\n" +
                        "veuillez vérifier votre connexion avant envoi.", "OK"
                    );
                    break;
                case 0:
                    // All dossiers uploaded
                    break;
                default:
                    await Task.Delay(ConstantList.UploadResultDelay);
                    await Application.Current.MainPage.DisplayAlert(
                        "Erreur de transfert", string.Format("{0} dossiers " +
                        "n'ont pu être envoyés.\nveuillez vérifier votre " +
                        "connexion avant envoi.", NbDossierNotUploaded), "OK"
                    );
                    break;
            }
            NbDossierNotUploaded = 0;
        }

        private void EmptyListViews() {
            DossierArianeList.Clear();
            DossierMobileList.Clear();
            DossierArianeDisplayedList.Clear();
            DossierMobileDisplayedList.Clear();
        }

        private void WriteDossier() {
            Logger.Debug("Writing dossier...");
            // The new Code is "M" followed by the highest numeric suffix among stored mobile codes
            // plus one. With codes M3 and M7 the next is M8; with none, DefaultIfEmpty gives 0 and
            // the code is M1. Every stored mobile code must be "M" plus an integer, or int.Parse
            // throws. Spaces are removed from the plate.
            var dossier = new Dossier() {
                Code = $"M{_dossierService.GetAllDossierMobile().Select(d => int.Parse(d.Code.Substring(1))).DefaultIfEmpty().Max() + 1}",
                CodeGarage = Settings.CodeGarage,
                Immatriculation = Immatriculation.Replace(" ", string.Empty).Trim(),
                Nomclient = ClientName,
                FullName = ClientName,
                DateModification = DateTime.Now,
                DossierMobile = true,
                Photos = new List<Photo>()
            };

            // A dossier created through the EtatVehicule path gets an empty EtatVehicule with both
            // flags false, so it does not count as pending upload yet.
            if (IsEtatVehicule) {
                dossier.EtatVehicule = new EtatVehicule() {
                    Modified = false,
                    ToBeSent = false
                };
            }

            _dossierService.AddDossier(dossier);
            // The dossier is read back by the Id set during AddDossier and made current. Its
            // folder under RootFolder is named after its Code, and it is put first in both mobile
            // lists so it appears at the top.
            SelectedDossier = _dossierService.GetDossierById(dossier.Id);
            var directoryPath = Path.Combine(ConstantList.RootFolder, SelectedDossier.Code);
            Directory.CreateDirectory(directoryPath);
            DossierMobileList.Insert(0, SelectedDossier);
            DossierMobileDisplayedList.Insert(0, SelectedDossier);
        }

        private string SelectMobilePhoneNumber() {
            // The patterns are anchored, so only a number that starts with "06" or "07" qualifies.
            // The mobile number is tried first, then the landline. The method returns null when
            // neither matches, and that null hides the SMS menu.
            if (!string.IsNullOrWhiteSpace(SelectedDossier.TelephonePortable)
                && Regex.IsMatch(SelectedDossier.TelephonePortable, "^0[67].*")
            ) {
                return SelectedDossier.TelephonePortable;
            } else if (!string.IsNullOrWhiteSpace(SelectedDossier.TelephoneFixe)
                && Regex.IsMatch(SelectedDossier.TelephoneFixe, "^0[67].*")
            ) {
                return SelectedDossier.TelephoneFixe;
            }
            return null;
        }

        private async Task EtatVehicule() {
            // ButtonClicked ignores repeated taps until navigation returns. The same flag is
            // shared by Photos and PhotosSelnetec.
            if (!ButtonClicked) {
                ButtonClicked = true;
                IsEtatVehicule = true;
                IsSelnetec = false;
                ColorButtonEtatVehicule = "#b3b3b3";
                await Task.Delay(ConstantList.AnimationDelay);
                ColorButtonEtatVehicule = "#ffffff";
                await Task.Delay(ConstantList.AnimationDelay);
                await ClosePopup(false);

                // A missing EtatVehicule is created, saved with the dossier, and then replaced by
                // the copy that _etatVehiculeService returns for its Id. An existing one only has
                // Modified cleared. ResetSequence runs in both cases before the vehicle page
                // opens.
                if (SelectedDossier.EtatVehicule == null) {
                    SelectedDossier.EtatVehicule = new EtatVehicule() {
                        Modified = false,
                        ToBeSent = false
                    };
                    _dossierService.UpdateDossier(SelectedDossier);
                    SelectedDossier.EtatVehicule = _etatVehiculeService
                        .GetEtatVehiculeById(SelectedDossier.EtatVehicule.Id);
                } else {
                    SelectedDossier.EtatVehicule.Modified = false;
                }

                SelectedDossier.EtatVehicule.ResetSequence();
                await _navigationService.NavigateTo(new EclateVehiculePage());
                ButtonClicked = false;
            }
        }

        private async Task Photos() {
            if (!ButtonClicked) {
                ButtonClicked = true;
                // Both flags are cleared, so later pages treat this as plain photo work. A dossier
                // with no mobile photos goes straight to TakePhoto; otherwise the photo list
                // opens.
                IsEtatVehicule = false;
                IsSelnetec = false;
                ColorButtonPhotos = "#b3b3b3";
                await Task.Delay(ConstantList.AnimationDelay);
                ColorButtonPhotos = "#ffffff";
                await Task.Delay(ConstantList.AnimationDelay);
                await ClosePopup(false);

                if (SelectedDossier.PhotosMobile.Count == 0) {
                    await TakePhoto();
                } else {
                    await _navigationService.NavigateTo(new PhotoListPage());
                }
                ButtonClicked = false;
            }
        }

        private async Task PhotosSelnetec() {
            if (!ButtonClicked) {
                ButtonClicked = true;
                IsEtatVehicule = false;
                // IsSelnetec is set before the category list opens, which keeps the photo path in
                // category mode. ButtonClicked is cleared only after navigation returns.
                IsSelnetec = true;
                ColorButtonPhotos = "#b3b3b3";
                await Task.Delay(ConstantList.AnimationDelay);
                ColorButtonPhotos = "#ffffff";
                await Task.Delay(ConstantList.AnimationDelay);
                await ClosePopup(false);
                await _navigationService.NavigateTo(new CategorieListPage());
                ButtonClicked = false;
            }
        }

        private void LogPhotos() {
            // Logs every file in the images folder and in its thumbnail subfolder with its size in
            // bytes, then the Url and Nom of each mobile photo. Missing folders are skipped, not
            // created.
            Logger.Debug("----------------------IMAGE FILES-----------------------------------\n");
            var directory = Path.Combine(SelectedDossier.Path, "images");
            if (Directory.Exists(directory)) {
                string[] files_in_directory = Directory.GetFiles(directory);
                foreach (var file in files_in_directory) {
                    Logger.Debug(file);
                    Logger.Debug(Path.GetFileName(file) + " " + new FileInfo(file).Length);
                }
            }

            Logger.Debug("----------------------THUMBNAILS-------------------------------------\n");
            var thumbnailDirectory = Path.Combine(directory, "thumbnail");
            if (Directory.Exists(thumbnailDirectory)) {
                string[] thumbnails_in_directory = Directory.GetFiles(thumbnailDirectory);
                foreach (var file in thumbnails_in_directory) {
                    Logger.Debug(file);
                    Logger.Debug(Path.GetFileName(file) + " " + new FileInfo(file).Length);
                }
            }

            Logger.Debug("----------------------PHOTOS----------------------------------------\n");
            foreach (Photo photo in SelectedDossier.PhotosMobile) {
                Logger.Debug(photo.Url);
                Logger.Debug(photo.Nom);
            }
        }

        public async Task NavigateCreateDossierEAD() {
            // The three NavigateCreateDossier methods differ only in the IsEtatVehicule and
            // IsSelnetec flags. WriteDossier and OpenNewDossier read those flags once the new
            // dossier is created.
            IsEtatVehicule = false;
            IsSelnetec = false;
            await _navigationService.NavigateTo(new CreateDossierPage());

            // A blank plate is filled from the current search text, so a search that found nothing
            // can become a new dossier without retyping.
            if (string.IsNullOrWhiteSpace(Immatriculation)) {
                Immatriculation = SearchText;
            }
            await ClosePopup(false);
        }

        public async Task NavigateCreateDossierEADSelnetec() {
            IsEtatVehicule = false;
            IsSelnetec = true;
            await _navigationService.NavigateTo(new CreateDossierPage());

            if (string.IsNullOrWhiteSpace(Immatriculation)) {
                Immatriculation = SearchText;
            }

            await ClosePopup(false);
        }

        public async Task NavigateCreateDossierEtatVehicule() {
            IsEtatVehicule = true;
            IsSelnetec = false;
            await _navigationService.NavigateTo(new CreateDossierPage());

            if (string.IsNullOrWhiteSpace(Immatriculation)) {
                Immatriculation = SearchText;
            }

            await ClosePopup(false);
        }

        private async Task NavigateMenuCreateDossier() {
            ColorButtonAdd = "#b3b3b3";
            await Task.Delay(ConstantList.AnimationDelay);
            ColorButtonAdd = "#f5f5f5";
            await Task.Delay(ConstantList.AnimationDelay);
            // The plate is filled from the search text after the create menu opens, in the same
            // way as the three NavigateCreateDossier methods.
            await _navigationService.PushPopupAsync(new PopupMenuCreateDossier());

            if (string.IsNullOrWhiteSpace(Immatriculation)) {
                Immatriculation = SearchText;
            }
        }

        private async Task UploadSelectedDossier() {
            // Start upload if not already uploading
            if (!IsRefreshingListDossier && !IsUploadingDossiers) {
                Logger.Debug("Uploading SelectedDossier...");
                ColorButtonUploadDossier = "#b3b3b3";
                await Task.Delay(ConstantList.AnimationDelay);
                ColorButtonUploadDossier = "#ffffff";
                await Task.Delay(ConstantList.AnimationDelay);
                // IsUploadingDossiers is set here, after the guard and the button animation, and
                // OnUploadComplete or OnUploadCancelled clears it on every path below.
                IsUploadingDossiers = true;
                await Task.Delay(ConstantList.AnimationDelay);
                SelectedDossier.Thumbnail = "default_vehicule.png";
                SelectedDossier.IsUploading = true;

                // When the UploadSelectedDossier parameter started this run from Refresh, the
                // parameters are reset and no popup is closed; otherwise the open popup is closed.
                if (_navigationService.GetParameter<bool>("UploadSelectedDossier")) {
                    _navigationService.ResetParameters();
                } else {
                    await ClosePopup(true);
                }

                if (IsInternetOK()) {
                    // A new token source is created for each run. Its token reaches
                    // CheckConnection, the timeout delay and UploadDossier, so a single Cancel
                    // stops all three.
                    CancellationTokenSource = new CancellationTokenSource();
                    var cancellationToken = CancellationTokenSource.Token;
        
                    try {
                        MonitorInternetConnection();
                        await CheckConnection(cancellationToken);
                    } catch (CheckConnectionException exception) {
                        UnMonitorInternetConnection();
                        Logger.Debug(exception);
                        await OnUploadCancelled();
                        CancellationTokenSource.Cancel(true);
                        Settings.Password = null;
                        await Application.Current.MainPage.DisplayAlert("Attention", exception.Message, "OK");
                        Application.Current.MainPage = new NavigationPage(new AuthenticationPage()) {
                            BarTextColor = Color.White
                        };
                        await base.NavigateHome();
                        return;
                    } catch (Exception exception) {
                        // Any other connection check failure cancels the run, restores the flags
                        // and returns after a connection alert.
                        UnMonitorInternetConnection();
                        Logger.Debug(exception);
                        CancellationTokenSource.Cancel(true);
                        await OnUploadCancelled();
                        await Application.Current.MainPage.DisplayAlert("Erreur de transfert",
                            "Veuillez vérifier votre connexion internet.", "OK");
                        return;
                    }

                    var uploadTask = Task.Run(async () => {
                        await UploadDossier(SelectedDossier, cancellationToken);
                    });
                    // The delay finishes either after UploadTimeout or, cancelled, as soon as the
                    // token is cancelled. Either way WhenAny returns it before a slower upload,
                    // which is why one branch covers both timeout and cancellation.
                    var timeoutTask = Task.Delay(ConstantList.UploadTimeout, cancellationToken);
                    var completedTask = await Task.WhenAny(uploadTask, timeoutTask);
                    if (completedTask != uploadTask) {
                        Logger.Debug("############################\n" +
                                     "Upload TIMEOUT or CANCELED - Aborting...\n" +
                                     "############################");
                        CancellationTokenSource.Cancel(true);
                        await OnUploadCancelled();
                        // After cancelling, the upload task is still awaited so its catch and
                        // finally blocks, which reset IsUploading and count the failure, have
                        // finished before the method moves on.
                        await uploadTask;
                    } else {
                        Logger.Debug("#############################\n" +
                                     "Upload COMPLETE.\n" +
                                     "#############################");
                        await OnUploadComplete();
                    }
                    UnMonitorInternetConnection();
                } else {
                    await OnUploadCancelled();
                    await Application.Current.MainPage.DisplayAlert("Erreur de transfert",
                        "Veuillez vérifier votre connexion internet.", "OK"
                    );
                }
                // The failure count is cleared here without being shown, because this
                // single-dossier path does not call DisplayUploadResult.
                NbDossierNotUploaded = 0;
            } else {
                Logger.Debug("Upload conditions not met.");
            }
        }

        private async Task UploadAllDossiers() {
            // Start upload if not already uploading
            if (!IsRefreshingListDossier && IsUploadButtonEnabled && !IsUploadingDossiers) {
                Logger.Debug("Uploading all dossiers...");
                ColorButtonUpload = "#b3b3b3";
                await Task.Delay(ConstantList.AnimationDelay);
                ColorButtonUpload = "#f5f5f5";
                await Task.Delay(ConstantList.AnimationDelay);
                IsUploadingDossiers = true;
                await Task.Delay(ConstantList.AnimationDelay);
                // Alerts are cleared before the run so each dossier's success or failure alert
                // from UploadDossier is shown fresh. dossiersToUpload is fixed now and is not
                // rebuilt if the lists change during the run.
                ClearAlerts();
                var dossiersToUpload = InitializeUpload();

                if (IsInternetOK()) {
                    CancellationTokenSource = new CancellationTokenSource();
                    var cancellationToken = CancellationTokenSource.Token;

                    try {
                        MonitorInternetConnection();
                        await CheckConnection(cancellationToken);
                    } catch (CheckConnectionException exception) {
                        UnMonitorInternetConnection();
                        Logger.Debug(exception);
                        await OnUploadCancelled();
                        CancellationTokenSource.Cancel(true);
                        Settings.Password = null;
                        await Application.Current.MainPage.DisplayAlert("Attention", exception.Message, "OK");
                        Application.Current.MainPage = new NavigationPage(new AuthenticationPage()) {
                            BarTextColor = Color.White
                        };
                        await base.NavigateHome();
                        return;
                    } catch (Exception exception) {
                        UnMonitorInternetConnection();
                        Logger.Debug(exception);
                        CancellationTokenSource.Cancel(true);
                        await OnUploadCancelled();
                        await Application.Current.MainPage.DisplayAlert("Erreur de transfert",
                            "Veuillez vérifier votre connexion internet.", "OK");
                        return;
                    }

                    // Dossiers are sent one after another, not in parallel. A failure on one is
                    // caught inside UploadDossier, so the loop moves on to the next one.
                    var uploadTask = Task.Run(async () => {
                        for (int index = 0; index < dossiersToUpload.Count; index++) {
                            var dossier = dossiersToUpload[index];
                            await UploadDossier(dossier, cancellationToken);
                        }
                    }, cancellationToken);
                    var timeoutTask = Task.Delay(ConstantList.UploadTimeout, cancellationToken);
                    
                    var completedTask = await Task.WhenAny(uploadTask, timeoutTask);
                    
                    if (completedTask != uploadTask) {
                        Logger.Debug("############################\n" +
                                     "Upload TIMEOUT or CANCELED - Aborting...\n" +
                                     "############################");
                        CancellationTokenSource.Cancel(true);
                        await OnUploadCancelled();
                        // Waiting for the cancelled loop means NbDossierNotUploaded is final
                        // before DisplayUploadResult reports it.
                        await uploadTask;
                        await DisplayUploadResult();
                    } else {
                        Logger.Debug("#############################\n" +
                                     "Upload COMPLETE.\n" +
                                     "#############################");
                        await OnUploadComplete();
                        await DisplayUploadResult();
                    }

                    UnMonitorInternetConnection();
                } else {
                    await OnUploadCancelled();
                    await Application.Current.MainPage.DisplayAlert("Erreur de transfert",
                        "Veuillez vérifier votre connexion internet.", "OK"
                    );
                }
            }
        }

        public async Task UploadDossier(Dossier dossier, CancellationToken cancellationToken) {
            Logger.Debug("Uploading dossier [" + dossier.Immatriculation + "]...");
            try {
                // IsUploading and the default thumbnail are set again here, because this method is
                // also reached from UploadSelectedDossier, which set them on SelectedDossier only.
                var uploadTask = Task.Run(async () => {
                    dossier.IsUploading = true;
                    dossier.Thumbnail = "default_vehicule.png";
                    await _uploadService.UploadDossier(dossier, cancellationToken);
                }, cancellationToken);
                // The continuation runs after the upload task ends. A fault is logged and
                // rethrown, and a cancelled token cancels the continuation itself. Either case
                // ends in the catch block below, through Unwrap and await.
                await uploadTask.ContinueWith(async (task) => {
                    if (task.Exception != null) {
                        Logger.Debug(task.Exception);
                        throw task.Exception;
                    }
                    // Even when the transfer finished, a cancelled run skips the local cleanup.
                    // The dossier then counts as not sent and keeps its local photos.
                    cancellationToken.ThrowIfCancellationRequested();
                    // Cleanup, the alert and the reload run on the main thread because they change
                    // bound collections and properties. GetDossiers reloads both lists from the
                    // store and refreshes the view.
                    await Device.InvokeOnMainThreadAsync(async () => {
                        CleanDossier(dossier);
                        DisplayAlert(string.Format("Le dossier [{0}]\n a été envoyé.",
                            dossier.Immatriculation), string.Empty, ConstantList.AlertDurationLong);
                        await GetDossiers();
                    });
                }, cancellationToken).Unwrap();
            } catch (Exception exception) {
                Logger.Debug(exception);
                NbDossierNotUploaded++;
                DisplayAlert(string.Format("Le dossier [{0}]\n n'a pu être envoyé.",
                    dossier.Immatriculation), "Veuillez réessayer ultérieurement.", ConstantList.AlertDurationLong);
                // The placeholder thumbnail is replaced by the last mobile photo's Url. A dossier
                // without mobile photos keeps the default thumbnail.
                if (dossier.PhotosMobile.Count > 0) {
                    dossier.Thumbnail = dossier.PhotosMobile.LastOrDefault().Url;
                }
            } finally {
                // Runs on success, failure and cancellation alike, so a dossier is never left
                // flagged as uploading by this method.
                dossier.IsUploading = false;
                await Task.Delay(ConstantList.AnimationDelay);
            }
        }

        private async Task RefreshDossiers() {
            // Start refresh if not already refreshing or uploading
            if (!IsAnyDossierUploading() && !IsRefreshingListDossier) {
                Logger.Debug("Refreshing all dossiers...");
                ColorButtonRefresh = "#b3b3b3";
                await Task.Delay(ConstantList.AnimationDelay);
                ColorButtonRefresh = "#f5f5f5";
                await Task.Delay(ConstantList.AnimationDelay);
                // IsRefreshingListDossier blocks SelectDossier and both upload commands while the
                // refresh runs. The final assignment at the end of this method clears it on every
                // path that passed the guard.
                IsRefreshingListDossier = true;
                await Task.Delay(ConstantList.AnimationDelay);
                ClearAlerts();

                if (IsInternetOK()) {
                    CancellationTokenSource = new CancellationTokenSource();
                    var cancellationToken = CancellationTokenSource.Token;

                    try {
                        MonitorInternetConnection();
                        await CheckConnection(cancellationToken);
                    } catch (CheckConnectionException exception) {
                        UnMonitorInternetConnection();
                        Logger.Debug(exception);
                        // An authentication failure returns the app to the login page. The token
                        // was cancelled just above, so the IsCancellationRequested check below
                        // skips the reload.
                        IsRefreshingListDossier = false;
                        CancellationTokenSource.Cancel(true);
                        Settings.Password = null;
                        await Application.Current.MainPage.DisplayAlert("Attention", exception.Message, "OK");
                        Application.Current.MainPage = new NavigationPage(new AuthenticationPage()) {
                            BarTextColor = Color.White
                        };
                        await base.NavigateHome();
                    } catch (Exception exception) {
                        UnMonitorInternetConnection();
                        Logger.Debug(exception);
                        CancellationTokenSource.Cancel(true);
                        // Other connection failures go through OnUploadCancelled, which resets
                        // every dossier's upload flag and calls Refresh. The cancelled token then
                        // stops the reload below.
                        await OnUploadCancelled();
                        await Application.Current.MainPage.DisplayAlert("Mise à jour impossible",
                            "Veuillez vérifier votre connexion internet.", "OK");
                    }

                    // GetDossiers runs on the main thread because it rebuilds bound collections.
                    // Its own remote call is made inside it, so a remote failure there shows
                    // GetDossiers' alert, not the one below.
                    if (!cancellationToken.IsCancellationRequested) {
                        try {
                            await Device.InvokeOnMainThreadAsync(async () => {
                                await GetDossiers();
                            });
                        } catch (Exception exception) {
                            Logger.Debug(exception);
                            await Application.Current.MainPage.DisplayAlert("Mise à jour impossible",
                                "Veuillez réessayer ultérieurement.", "OK");
                        }
                    }
                    UnMonitorInternetConnection();
                } else {
                    IsRefreshingListDossier = false;
                    await Application.Current.MainPage.DisplayAlert("Mise à jour impossible",
                        "Veuillez vérifier votre connexion internet.", "OK"
                    );
                }

                IsRefreshingListDossier = false;
            }
        }

        private async Task OpenMainMenu() {
            // Alerts are disabled while the main menu popup is open. NavigateHome enables them
            // again when the home button is pressed on this page.
            AlertEnabled = false;
            await _navigationService.PushPopupAsync(new PopupMainMenu());
        }

        private async Task DeleteDossier() {
            ColorButtonDeleteDossier = "#b3b3b3";
            await Task.Delay(ConstantList.AnimationDelay);
            ColorButtonDeleteDossier = "#ffffff";
            await Task.Delay(ConstantList.AnimationDelay);
            await ClosePopup(true);
            // In DisplayAlert the accept button is "NON" and the cancel button is "OUI", so keep
            // is true for "NON" and false for "OUI". Only "OUI" deletes.
            bool keep = await Application.Current.MainPage.DisplayAlert(
                "Attention", "Êtes-vous sûr de vouloir supprimer votre dossier ?", "NON", "OUI"
            );
            if (!keep) {
                // The dossier is removed from the store and from both mobile lists, then the
                // counts and view are recomputed.
                _dossierService.DeleteDossier(SelectedDossier);
                DossierMobileList.Remove(SelectedDossier);
                DossierMobileDisplayedList.Remove(SelectedDossier);
                RefreshView();
            }
            // Navigation goes back whether or not the dossier was deleted.
            await _navigationService.GoBack();
        }

        private async Task SelectDossier(Dossier dossier) {
            // A tap is ignored while a refresh runs or while this dossier is uploading. Otherwise
            // the dossier becomes SelectedDossier, which the dossier menu popup and its commands
            // then act on.
            if (!IsRefreshingListDossier && !dossier.IsUploading) {
                AlertEnabled = false;
                SelectedDossier = dossier;
                await _navigationService.PushPopupAsync(new PopupMenuDossier());
            }
        }

        private async Task SearchForExistingImmatDossier() {
            ColorButtonAddPhoto = "#ffb600";
            await Task.Delay(ConstantList.AnimationDelay);
            ColorButtonAddPhoto = "#ff6600";
            await Task.Delay(ConstantList.AnimationDelay);

            // A valid plate must contain two letters directly followed by two digits, in any case,
            // and be at least ImmatMinLength long. For example, "AB123CD" passes the pattern,
            // while "AB-123-CD" fails because a dash separates the letters from the digits.
            if (string.IsNullOrWhiteSpace(Immatriculation)
                || !Regex.IsMatch(Immatriculation, ".*[a-z]{2}[0-9]{2}.*", RegexOptions.IgnoreCase)
                || Immatriculation.Length < ConstantList.ImmatMinLength
            ) {
                await _navigationService.PushPopupAsync(new PopupAlertImmat());
            } else {
                // Spaces are removed so the plate is matched the same way it is stored by
                // WriteDossier. This match ignores case, as the search box does.
                string searchImmatriculation = Immatriculation.Replace(" ", string.Empty).Trim().ToLower();
                var existingDossiers = AllDossiers.Where(d => d.Immatriculation.ToLower().Contains(searchImmatriculation)).ToList();
                ExistingDossierArianeDisplayedList = new ItemsChangeObservableCollection<Dossier>(existingDossiers);
                // The list height is the row height times the match count, capped at
                // ExistingDossierMaxHeight. With a row of 60, a cap of 180 and 4 matches, 240
                // becomes 180.
                var calculatedHeight = ConstantList.ExistingDossierHeight * ExistingDossierArianeDisplayedList.Count;
                ExistingDossierHeight = calculatedHeight > ConstantList.ExistingDossierMaxHeight ? ConstantList.ExistingDossierMaxHeight : calculatedHeight;

                if (ExistingDossierArianeDisplayedList.Count > 0) {
                    await _navigationService.PushPopupAsync(new PopupMenuExistingDossiers());
                } else {
                    // With no existing match, the dossier is created at once, and false is passed
                    // because no popup was opened on this path.
                    await CreateDossier(false);
                }
            }
        }

        private async Task CreateDossier(bool closePopup = true) {
            // WriteDossier sets SelectedDossier to the new dossier. The plate and client name are
            // then cleared for the next creation, and null is passed so OpenNewDossier keeps that
            // selection.
            WriteDossier();
            Immatriculation = string.Empty;
            ClientName = string.Empty;
            await OpenNewDossier(null, closePopup);
        }

        private async Task OpenNewDossier(Dossier dossier, bool closePopup = true) {
            if (closePopup) {
                await ClosePopup(false);
            }

            // A null dossier keeps the current SelectedDossier, which CreateDossier relies on
            // after WriteDossier.
            if (dossier != null) {
                SelectedDossier = dossier;
            }

            // IsEtatVehicule decides the first page: the vehicle page, with an empty EtatVehicule
            // attached if none exists, or the photo path. The photo path takes a photo first when
            // there are none, otherwise it opens the list.
            if (IsEtatVehicule) {
                if (SelectedDossier.EtatVehicule == null) {
                    SelectedDossier.EtatVehicule = new EtatVehicule() {
                        Modified = false,
                        ToBeSent = false
                    };
                }
                await _navigationService.NavigateTo(new EclateVehiculePage());
            } else {
                if (SelectedDossier.PhotosMobile.Count == 0) {
                    await TakePhoto();
                } else {
                    await _navigationService.NavigateTo(new PhotoListPage());
                }
            }
        }

        private async Task QuitCGU() {
            // Leaving the CGU page only goes back one step. No state on this view model changes.
            await _navigationService.GoBack();
        }
    }
}
