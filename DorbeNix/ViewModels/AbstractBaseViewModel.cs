/*
 * Base view model that keeps shared selection and status state in step across view model
 * instances. It also holds the photo capture, navigation, connection check and vehicle-condition
 * save flows. Broadcasting setters send a PropertyChangedMessage through the MvvmLight Messenger,
 * and the handlers registered in the constructor copy the new value into the receiving instance's
 * field, so a dossier, photo or flag chosen on one screen is seen by the others. TakePhoto and
 * PickPhoto write the image, build a Photo and move on to the identification page. CheckConnection
 * turns server answers into CheckConnectionException, and connectivity monitoring cancels
 * CancellationTokenSource when internet access drops.
 */
using DorbeNix.CustomTypes;
using DorbeNix.Common;
using DorbeNix.Exceptions;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Models.Dto;
using DorbeNix.Services;
using DorbeNix.Views;
using Acr.UserDialogs;
using Flurl.Http;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DorbeNix.ViewModels
{
    /**
     * Version abstract des view models de base.
     */
    public abstract class AbstractBaseViewModel : ViewModelBase
    {

        #region Attributes

        /// <summary>
        /// Services handed in by the constructor and used by this class and its derived view
        /// models; being readonly, none can be replaced after construction.
        /// </summary>
        protected readonly IConnectionService _connectionService;
        protected readonly IAuthenticationService _authenticationService;
        protected readonly IPermissionService _permissionService;
        protected readonly INavigationService _navigationService;
        protected readonly IRemoteDossierService _remoteDossierService;
        protected readonly IDossierService _dossierService;
        protected readonly IEtatVehiculeService _etatVehiculeService;
        protected readonly IPhotoService _photoService;
        protected readonly IUploadService _uploadService;
        protected readonly ICategorieService _categorieService;

        /// <summary>
        /// State mirrored across view model instances: every field from here to
        /// _isBackButtonPressed, except _isSelnetec and _opacityButtonHome, is also written by a
        /// message handler below, so each registered instance ends up holding the value last
        /// broadcast by any of them.
        /// </summary>
        protected Dossier _selectedDossier;
        protected Photo _selectedPhoto;
        protected CategoriePhoto _selectedCategorie;
        protected SousCategoriePhoto _selectedSousCategorie;
        protected bool _takingPhoto;
        protected bool _isChangingCategorie;
        protected bool _isEtatVehicule;
        protected bool _isSelnetec;
        protected ItemsChangeObservableCollection<CategoriePhoto> _categoriePhotoList;
        protected bool _isLoading;
        protected bool _isSaving;
        protected float _opacityButtonHome;
        protected bool _isUploadingDossiers;
        protected bool _isBackButtonPressed;

        protected readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts true. TakePhoto and PickPhoto clear it, and ClearAlerts, NavigateHome and
        /// ClosePopup(true) set it back.
        /// </summary>
        protected bool _alertEnabled = true;

        /// <summary>
        /// Computed once per instance: if the device model string equals one entry of
        /// ConstantList.Model_iPhone_Old, the extra status bar height from ConstantList applies,
        /// otherwise 0.
        /// </summary>
        protected int _statusBarExtraHeight = (ConstantList.Model_iPhone_Old.Any(model => model.Equals(Xamarin.Essentials.DeviceInfo.Model))) ? ConstantList.Model_iPhone_Old_StatusBarExtraHeight : 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Registers one handler per message type with derived message types turned off, so only
        /// exact PropertyChangedMessage&lt;T&gt; types reach them. A broadcasting setter sends to
        /// every registered recipient, including this instance. Because the setter has already
        /// stored the value, the handler here finds it unchanged and does nothing.
        /// </summary>
        protected AbstractBaseViewModel(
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
        {
            _connectionService = connectionService;
            _authenticationService = authenticationService;
            _permissionService = permissionService;
            _navigationService = navigationService;
            _remoteDossierService = remoteDossierService;
            _dossierService = dossierService;
            _etatVehiculeService = etatVehiculeService;
            _uploadService = uploadService;
            _photoService = photoService;
            _categorieService = categorieService;

            Messenger.Default.Register<PropertyChangedMessage<Dossier>>(this, UpdateDossier, false);
            Messenger.Default.Register<PropertyChangedMessage<Photo>>(this, UpdatePhoto, false);
            Messenger.Default.Register<PropertyChangedMessage<CategoriePhoto>>(this, UpdateCategoriePhoto, false);
            Messenger.Default.Register<PropertyChangedMessage<SousCategoriePhoto>>(this, UpdateSousCategoriePhoto, false);
            Messenger.Default.Register<PropertyChangedMessage<bool>>(this, UpdateBoolean, false);
            Messenger.Default.Register<PropertyChangedMessage<ItemsChangeObservableCollection<CategoriePhoto>>>(this, UpdateCategoriePhotoList, false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handlers write the backing field directly instead of the property, so receiving a
        /// message neither raises PropertyChanged on this instance nor broadcasts again, which
        /// stops one change from bouncing between view models. Only the name SelectedDossier is
        /// accepted; other Dossier messages are ignored.
        /// </summary>
        private void UpdateDossier(PropertyChangedMessage<Dossier> message)
        {
            if (message.PropertyName.Equals("SelectedDossier"))
            {
                if (_selectedDossier != message.NewValue)
                {
                    _selectedDossier = message.NewValue;
                }
            }
        }

        private void UpdatePhoto(PropertyChangedMessage<Photo> message)
        {
            if (message.PropertyName.Equals("SelectedPhoto"))
            {
                if (_selectedPhoto != message.NewValue)
                {
                    _selectedPhoto = message.NewValue;
                }
            }
        }

        private void UpdateCategoriePhoto(PropertyChangedMessage<CategoriePhoto> message)
        {
            if (message.PropertyName.Equals("SelectedCategorie"))
            {
                if (_selectedCategorie != message.NewValue)
                {
                    _selectedCategorie = message.NewValue;
                }
            }
        }

        private void UpdateSousCategoriePhoto(PropertyChangedMessage<SousCategoriePhoto> message)
        {
            if (message.PropertyName.Equals("SelectedSousCategorie"))
            {
                if (_selectedSousCategorie != message.NewValue)
                {
                    _selectedSousCategorie = message.NewValue;
                }
            }
        }

        /// <summary>
        /// All boolean properties share PropertyChangedMessage&lt;bool&gt;, so the property name
        /// picks which field to update; a name with no branch here changes nothing.
        /// </summary>
        private void UpdateBoolean(PropertyChangedMessage<bool> message)
        {
            if (message.PropertyName.Equals("TakingPhoto"))
            {
                if (_takingPhoto != message.NewValue)
                {
                    _takingPhoto = message.NewValue;
                }
            }
            else if (message.PropertyName.Equals("AlertEnabled"))
            {
                if (_alertEnabled != message.NewValue)
                {
                    _alertEnabled = message.NewValue;
                }
            }
            else if (message.PropertyName.Equals("IsChangingCategorie"))
            {
                if (_isChangingCategorie != message.NewValue)
                {
                    _isChangingCategorie = message.NewValue;
                }
            }
            else if (message.PropertyName.Equals("IsEtatVehicule"))
            {
                if (_isEtatVehicule != message.NewValue)
                {
                    _isEtatVehicule = message.NewValue;
                }
            }
            else if (message.PropertyName.Equals("IsLoading"))
            {
                if (_isLoading != message.NewValue)
                {
                    _isLoading = message.NewValue;
                }
            }
            else if (message.PropertyName.Equals("IsSaving"))
            {
                if (_isSaving != message.NewValue)
                {
                    _isSaving = message.NewValue;
                }
            }
            else if (message.PropertyName.Equals("IsUploadingDossiers"))
            {
                if (_isUploadingDossiers != message.NewValue)
                {
                    _isUploadingDossiers = message.NewValue;
                }
            }
            else if (message.PropertyName.Equals("IsBackButtonPressed"))
            {
                if (_isBackButtonPressed != message.NewValue)
                {
                    _isBackButtonPressed = message.NewValue;
                }
            }
        }

        /// <summary>
        /// Compares by reference: a message carrying the same collection instance is ignored;
        /// otherwise this field ends up pointing at the very collection object the sender holds.
        /// </summary>
        private void UpdateCategoriePhotoList(PropertyChangedMessage<ItemsChangeObservableCollection<CategoriePhoto>> message)
        {
            if (message.PropertyName.Equals("CategoriePhotoList"))
            {
                if (_categoriePhotoList != message.NewValue)
                {
                    _categoriePhotoList = message.NewValue;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set by callers before a cancellable operation; Connectivity_ConnectivityChanged cancels
        /// whatever source is held here when internet access is lost.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; set; }

        /// <summary>
        /// Broadcasting setters share one pattern: on a change they store the value, then
        /// RaisePropertyChanged with broadcast true raises PropertyChanged here and sends a
        /// PropertyChangedMessage to every registered view model. Here the old value is sent as
        /// null, which is harmless because the handlers read only NewValue.
        /// </summary>
        public Dossier SelectedDossier
        {
            get
            {
                return _selectedDossier;
            }
            set
            {
                if (_selectedDossier != value)
                {
                    _selectedDossier = value;

                    RaisePropertyChanged("SelectedDossier", null, value, true);
                }
            }
        }

        public Photo SelectedPhoto
        {
            get
            {
                return _selectedPhoto;
            }
            set
            {
                if (_selectedPhoto != value)
                {
                    _selectedPhoto = value;

                    RaisePropertyChanged("SelectedPhoto", null, value, true);
                }
            }
        }

        public CategoriePhoto SelectedCategorie
        {
            get
            {
                return _selectedCategorie;
            }
            set
            {
                if (_selectedCategorie != value)
                {
                    _selectedCategorie = value;

                    RaisePropertyChanged("SelectedCategorie", null, value, true);
                }
            }
        }

        public SousCategoriePhoto SelectedSousCategorie
        {
            get
            {
                return _selectedSousCategorie;
            }
            set
            {
                if (_selectedSousCategorie != value)
                {
                    _selectedSousCategorie = value;

                    RaisePropertyChanged("SelectedSousCategorie", null, value, true);
                }
            }
        }

        /// <summary>
        /// The old value is captured before assignment so the message carries it; assigning the
        /// current value again sends nothing.
        /// </summary>
        public bool TakingPhoto
        {
            get
            {
                return _takingPhoto;
            }
            set
            {
                bool oldValue = _takingPhoto;
                if (_takingPhoto != value)
                {
                    _takingPhoto = value;

                    RaisePropertyChanged("TakingPhoto", oldValue, value, true);
                }
            }
        }

        public bool AlertEnabled
        {
            get
            {
                return _alertEnabled;
            }
            set
            {
                bool oldValue = _alertEnabled;
                if (_alertEnabled != value)
                {
                    _alertEnabled = value;

                    RaisePropertyChanged("AlertEnabled", oldValue, value, true);
                }
            }
        }

        public bool IsChangingCategorie
        {
            get
            {
                return _isChangingCategorie;
            }
            set
            {
                bool oldValue = _isChangingCategorie;
                if (_isChangingCategorie != value)
                {
                    _isChangingCategorie = value;

                    RaisePropertyChanged("IsChangingCategorie", oldValue, value, true);
                }
            }
        }

        public bool IsEtatVehicule
        {
            get
            {
                return _isEtatVehicule;
            }
            set
            {
                bool oldValue = _isEtatVehicule;
                if (_isEtatVehicule != value)
                {
                    _isEtatVehicule = value;

                    RaisePropertyChanged("IsEtatVehicule", oldValue, value, true);
                }
            }
        }

        /// <summary>
        /// No message handler listens for "IsSelnetec", so this flag stays local to each view model
        /// even though its setter broadcasts.
        /// </summary>
        public bool IsSelnetec
        {

            get
            {
                return _isSelnetec;
            }
            set
            {
                bool oldValue = _isSelnetec;
                if (_isSelnetec != value)
                {
                    _isSelnetec = value;

                    RaisePropertyChanged("IsSelnetec", oldValue, value, true);
                }
            }
        }


        /// <summary>
        /// Only replacing the collection instance broadcasts; adding, removing or editing items
        /// inside it sends no message.
        /// </summary>
        public ItemsChangeObservableCollection<CategoriePhoto> CategoriePhotoList
        {
            get
            {
                return _categoriePhotoList;
            }
            set
            {
                var oldValue = _categoriePhotoList;

                if (_categoriePhotoList != value)
                {
                    _categoriePhotoList = value;

                    RaisePropertyChanged("CategoriePhotoList", oldValue, value, true);
                }
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                bool oldValue = _isLoading;
                if (_isLoading != value)
                {
                    _isLoading = value;

                    RaisePropertyChanged("IsLoading", oldValue, value, true);
                }
            }
        }

        public bool IsSaving
        {
            get
            {
                return _isSaving;
            }
            set
            {
                bool oldValue = _isSaving;
                if (_isSaving != value)
                {
                    _isSaving = value;

                    RaisePropertyChanged("IsSaving", oldValue, value, true);
                }
            }
        }

        /// <summary>
        /// Uses Set without the broadcast flag, so the value stays local to this instance and only
        /// PropertyChanged is raised, and only when the value differs.
        /// </summary>
        public float OpacityButtonHome
        {
            get
            {
                return _opacityButtonHome;
            }
            set
            {
                Set(() => OpacityButtonHome, ref _opacityButtonHome, value);
            }
        }

        /// <summary>
        /// Same local-only Set as OpacityButtonHome; the starting value comes from the device model
        /// check on the field.
        /// </summary>
        public int StatusBarExtraHeight
        {
            get
            {
                return _statusBarExtraHeight;
            }
            set
            {
                Set(() => StatusBarExtraHeight, ref _statusBarExtraHeight, value);
            }
        }

        public bool IsUploadingDossiers
        {
            get
            {
                return _isUploadingDossiers;
            }
            set
            {
                bool oldValue = _isUploadingDossiers;
                if (_isUploadingDossiers != value)
                {
                    _isUploadingDossiers = value;

                    RaisePropertyChanged("IsUploadingDossiers", oldValue, value, true);
                }
            }
        }

        public bool IsBackButtonPressed
        {
            get
            {
                return _isBackButtonPressed;
            }
            set
            {
                bool oldValue = _isBackButtonPressed;
                if (_isBackButtonPressed != value)
                {
                    _isBackButtonPressed = value;

                    RaisePropertyChanged("IsBackButtonPressed", oldValue, value, true);
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Resolves the platform IAlertManager through DependencyService on every call.
        /// AlertEnabled is not consulted here. The duration defaults to
        /// ConstantList.AlertDurationLong.
        /// </summary>
        public void DisplayAlert(string title, string message, int duration = ConstantList.AlertDurationLong)
        {
            DependencyService.Get<IAlertManager>().Alert(title, message, duration);
        }

        public void ClearAlerts()
        {
            // Clear runs on a thread-pool task that is not awaited, so AlertEnabled becomes true,
            // and is broadcast, possibly before the alerts are actually gone.
            Task.Run(() => DependencyService.Get<IAlertManager>().Clear());
            AlertEnabled = true;
        }

        /// <summary>
        /// Selnetec dossiers choose a category on a full page; other dossiers use a popup.
        /// </summary>
        public async Task ShowCategorieList()
        {
            // Set and broadcast before navigating, so the flag is already true on every view model
            // when the category page or popup opens.
            IsChangingCategorie = true;
            if (SelectedDossier.IsSelnetec)
            {
                await _navigationService.NavigateTo(new CategorieListPage());
            }
            else
            {
                await _navigationService.PushPopupAsync(new PopupCategorie());
            }
        }

        /// <summary>
        /// Always opens the full category page whatever the dossier type, and leaves
        /// IsChangingCategorie untouched, unlike ShowCategorieList.
        /// </summary>
        public async Task NavigateCategorieList()
        {
            await _navigationService.NavigateTo(new CategorieListPage());
        }

        /// <summary>
        /// Falls through to PickPhoto when there is no usable camera. A null MediaFile leads to the
        /// photo list, unless vehicle-condition mode is on. A captured image is written to storage,
        /// turned into SelectedPhoto and followed by the identification page. Any exception while
        /// processing deletes the written file and shows an invalid-format alert.
        /// </summary>
        public async Task TakePhoto()
        {
            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                _logger.Debug("Taking photo...");

                // Both setters broadcast. AlertEnabled stays false after this method returns, on
                // every path, until ClearAlerts, NavigateHome or ClosePopup(true) turns it back
                // on.
                AlertEnabled = false;
                TakingPhoto = true;

                MediaFile media = await _photoService.TakePhoto();

                if (media != null)
                {
                    //Le temps d'uploader la photo (plus long lors de la premiere fois) on affiche une page en loader
                    var progressDialog = UserDialogs.Instance.Loading("Traitement d\'image");

                    try
                    {
                        // Writing runs on a worker thread while the loading dialog shows;
                        // BuildPhoto only starts after WritePhoto has finished.
                        await Task.Run(() => _photoService.WritePhoto(media, SelectedDossier));

                        SelectedPhoto = _photoService.BuildPhoto(media, SelectedDossier);

                        // For Selnetec dossiers the category chosen before shooting is attached,
                        // and the dossier is counted and saved right away; other dossiers get the
                        // category later through the popup.
                        if (SelectedDossier.IsSelnetec)
                        {
                            //Assigne ajoute les objets lier a la photo (categorie et sous categorie)
                            SelectedPhoto.Categorie = SelectedCategorie;
                            SelectedPhoto.SousCategorie = SelectedSousCategorie;

                            // Worked example: a Selnetec dossier with NbPhotosMobile 4 gets the
                            // photo appended, the count becomes 5, the per-category counts are
                            // refreshed, and UpdateDossier runs on a worker thread before
                            // navigation.
                            SelectedDossier.Photos.Add(SelectedPhoto);

                            SelectedDossier.NbPhotosMobile += 1;

                            SelectedDossier.RefreshNbPhotosByCategorie();

                            await Task.Run(() => _dossierService.UpdateDossier(SelectedDossier));

                            // TakingPhoto is cleared before navigating; the dialog is hidden only
                            // after the identification page has been pushed.
                            TakingPhoto = false;

                            await _navigationService.NavigateTo(new IdentificationCategoriePage());

                            progressDialog.Hide();
                        }
                        else
                        {
                            // Order here: clear TakingPhoto, push the identification page, hide
                            // the dialog, then push the category popup on top of that page.
                            TakingPhoto = false;

                            await _navigationService.NavigateTo(new IdentificationCategoriePage());

                            progressDialog.Hide();

                            await _navigationService.PushPopupAsync(new PopupCategorie());
                        }

                    }
                    catch (Exception exception)
                    {
                        _logger.Debug(exception);

                        progressDialog.Hide();

                        TakingPhoto = false;

                        // Builds a Photo holding only the media's file name, so a path ending in
                        // /IMG_1.jpg gives Nom IMG_1.jpg, and passes it with the dossier to
                        // DeletePhoto.
                        await Task.Run(() => _photoService.DeletePhoto(SelectedDossier, new Photo { Nom = System.IO.Path.GetFileName(media.Path) }));

                        await Application.Current.MainPage.DisplayAlert("Traitement impossible", "Format de photo invalide.", "OK");

                        return;
                    }
                }
                else
                {
                    // No image: in vehicle-condition mode the current page is kept; otherwise the
                    // photo list is shown, without pushing a second copy when it is already the
                    // current page.
                    if (!IsEtatVehicule)
                    {
                        TakingPhoto = false;

                        if (!(_navigationService.GetCurrentPage() is PhotoListPage))
                        {
                            await _navigationService.NavigateTo(new PhotoListPage());
                        }
                    }
                    else
                    {
                        TakingPhoto = false;
                    }
                }
            }
            else
            {
                // If picking is unsupported too, PickPhoto does nothing and the flags keep their
                // current values.
                await PickPhoto();
            }
        }

        /// <summary>
        /// Same flow as TakePhoto but from the gallery, with two differences: an image the dossier
        /// already contains is handled like no image at all, and IsChangingCategorie is cleared
        /// before branching on the dossier type.
        /// </summary>
        public async Task PickPhoto()
        {
            if (CrossMedia.Current.IsPickPhotoSupported)
            {
                _logger.Debug("Picking photo...");

                AlertEnabled = false;
                TakingPhoto = true;

                MediaFile media = await _photoService.PickPhoto();

                // Short-circuit && means ContainsPhoto is only called with a non-null media.
                if (media != null && !SelectedDossier.ContainsPhoto(media))
                {
                    //Le temps d'uploader la photo (plus long lors de la premiere fois) on affiche une page en loader
                    var progressDialog = UserDialogs.Instance.Loading("Traitement d\'image");

                    try
                    {
                        await Task.Run(() => _photoService.WritePhoto(media, SelectedDossier));

                        SelectedPhoto = _photoService.BuildPhoto(media, SelectedDossier);

                        IsChangingCategorie = false;

                        if (SelectedDossier.IsSelnetec)
                        {
                            //Assigne ajoute les objets lier a la photo (categorie et sous categorie)
                            SelectedPhoto.Categorie = SelectedCategorie;
                            SelectedPhoto.SousCategorie = SelectedSousCategorie;

                            SelectedDossier.Photos.Add(SelectedPhoto);

                            SelectedDossier.NbPhotosMobile += 1;

                            SelectedDossier.RefreshNbPhotosByCategorie();

                            await Task.Run(() => _dossierService.UpdateDossier(SelectedDossier));

                            TakingPhoto = false;

                            await _navigationService.NavigateTo(new IdentificationCategoriePage());

                            progressDialog.Hide();
                        }
                        else
                        {
                            TakingPhoto = false;

                            await _navigationService.NavigateTo(new IdentificationCategoriePage());

                            progressDialog.Hide();

                            await _navigationService.PushPopupAsync(new PopupCategorie());
                        }

                    }
                    catch (Exception exception)
                    {
                        _logger.Debug(exception);

                        progressDialog.Hide();

                        TakingPhoto = false;

                        await Task.Run(() => _photoService.DeletePhoto(SelectedDossier, new Photo { Nom = System.IO.Path.GetFileName(media.Path) }));

                        await Application.Current.MainPage.DisplayAlert("Traitement impossible", "Format de photo invalide.", "OK");

                        return;
                    }

                }
                else
                {
                    if (!IsEtatVehicule)
                    {
                        TakingPhoto = false;

                        if (!(_navigationService.GetCurrentPage() is PhotoListPage))
                        {
                            await _navigationService.NavigateTo(new PhotoListPage());
                        }
                    }
                    else
                    {
                        TakingPhoto = false;
                    }
                }
            }
        }

        /// <summary>
        /// Resets CodeStatusMessage first so a message from an earlier check never lingers. A null
        /// answer or ConnectionOk false throws CheckConnectionException. When connected, a
        /// non-empty server message is shown in an alert. The message is stored before the
        /// connection test, so it remains in Settings even when the check then throws.
        /// </summary>
        public async Task CheckConnection(CancellationToken cancellationToken)
        {
            _logger.Debug("Checking connection...");

            try
            {
                Settings.CodeStatusMessage = null;

                CheckConnectionDto checkConnectionDto = await _connectionService.CheckConnection(cancellationToken);

                if (checkConnectionDto == null)
                {
                    throw new CheckConnectionException("Vous n'êtes plus connecté.\nVeuillez configurer votre application.");
                }

                Settings.IsConnected = checkConnectionDto.ConnectionOk;

                //Affichage message Alerte
                if (!string.IsNullOrEmpty(checkConnectionDto.Message))
                {
                    Settings.CodeStatusMessage = checkConnectionDto.Message;
                }

                if (!Settings.IsConnected)
                {
                    throw new CheckConnectionException("Vous n'êtes plus connecté.\nVeuillez configurer votre application.");
                }

                if (!string.IsNullOrEmpty(Settings.CodeStatusMessage))
                {
                    await Application.Current.MainPage.DisplayAlert("Attention", Settings.CodeStatusMessage, "OK");
                }
            }
            catch (OperationCanceledException cancelException)
            {
                // Cancellation is logged and passed on to the caller rather than being turned into
                // a connection error.
                _logger.Debug(cancelException);

                throw cancelException;
            }
            catch (FlurlHttpException flurlException)
            {
                _logger.Debug(flurlException);

                // Only an HTTP 500 becomes a CheckConnectionException; any other HTTP failure, or
                // a call that got no response at all, reaches the caller unchanged.
                if (flurlException.Call.Response?.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    throw new CheckConnectionException("Vous n'êtes plus connecté.\nVeuillez configurer votre application.");
                }
                else
                {
                    throw flurlException;
                }
            }
        }

        /// <summary>
        /// Pops to the root page first, then resets the mode flags, re-enables alerts and clears
        /// the category selection. Each setter broadcasts, so every view model is reset.
        /// SelectedDossier and SelectedPhoto are kept. Derived classes may override this, and
        /// LoopBackHome goes through it.
        /// </summary>
        public virtual async Task NavigateHome()
        {
            await _navigationService.PopToRootAsync();

            IsChangingCategorie = false;
            IsEtatVehicule = false;
            AlertEnabled = true;

            SelectedCategorie = null;
            SelectedSousCategorie = null;
        }

        /// <summary>
        /// Closes the top popup; AlertEnabled is turned back on only when enableAlert is true, and
        /// it defaults to false.
        /// </summary>
        public async Task ClosePopup(bool enableAlert = false)
        {
            await _navigationService.PopPopupAsync();

            if (enableAlert)
            {
                AlertEnabled = true;
            }
        }

        /// <summary>
        /// Only full internet access counts; every other NetworkAccess value returns false.
        /// </summary>
        public bool IsInternetOK()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Subscribes to a static event, which keeps this view model referenced until
        /// UnMonitorInternetConnection. Each call adds one more subscription, so calls need to be
        /// paired.
        /// </summary>
        public void MonitorInternetConnection()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        public void UnMonitorInternetConnection()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess != NetworkAccess.Internet)
            {
                _logger.Debug("Internet connection was LOST!");

                try
                {
                    // Exceptions from registered callbacks (Cancel(true) stops at the first one)
                    // or from a source that was never set are logged and dropped, so this event
                    // handler never throws.
                    CancellationTokenSource.Cancel(true);
                }
                catch (Exception exception)
                {
                    _logger.Debug(exception);
                }
            }
            else
            {
                _logger.Debug("Internet connection ACTIVE!");
            }
        }

        /// <summary>
        /// The save path runs only when no save is in progress and the dossier's vehicle condition
        /// exists and is modified; it saves, then goes home. Any other call made while not saving
        /// goes home without saving, and a call made while IsSaving is true does nothing.
        /// </summary>
        public async Task SaveEtatVehiculeAndNavigateHomePage()
        {
            if (!IsSaving && SelectedDossier.EtatVehicule != null && SelectedDossier.EtatVehicule.Modified)
            {
                IsSaving = true;

                IsLoading = true;

                // Waits once here and again after IsLoading is cleared; IsSaving stays true
                // through both waits, so a repeated call in that window is ignored.
                await Task.Delay(ConstantList.AnimationDelay);

                // The condition is marked for sending and the dossier's flag image set before
                // UpdateDossier is called; Modified is cleared only after that call returns.
                SelectedDossier.EtatVehicule.ResetSequence();

                SelectedDossier.EtatVehicule.ToBeSent = true;

                SelectedDossier.FlagImageEV = "dossier_flag_etat_vehicule.png";

                _dossierService.UpdateDossier(SelectedDossier);

                SelectedDossier.EtatVehicule.Modified = false;

                await NavigateHome();

                IsLoading = false;

                await Task.Delay(ConstantList.AnimationDelay);

                IsSaving = false;
            }
            else if (!IsSaving)
            {
                // Reached when the condition is unchanged or null; a null one has no flag to clear.
                if (SelectedDossier.EtatVehicule != null)
                {
                    SelectedDossier.EtatVehicule.Modified = false;
                }

                await LoopBackHome();
            }
        } 

        /// <summary>
        /// Not virtual itself, but NavigateHome is, so a derived override of NavigateHome also runs
        /// here.
        /// </summary>
        protected async Task LoopBackHome()
        {
            await NavigateHome();
        }

        /// <summary>
        /// Only Selnetec dossiers get a list; for others CategoriePhotoList is left as it is.
        /// </summary>
        protected void RefreshCategorieList()
        {
            if (SelectedDossier.IsSelnetec)
            {
                // Replaces the list with a new collection built from the dossier's categories,
                // which broadcasts it. Each category is then collapsed and its counts rebuilt.
                // Receivers hold the same instance, so they see the new counts. Example: photos
                // whose SousCategorie ids are 3, 3 and 5 give sub-category 3 a count of 2 and
                // sub-category 5 a count of 1. Category counts use each photo's Categorie id the
                // same way.
                CategoriePhotoList = new ItemsChangeObservableCollection<CategoriePhoto>(SelectedDossier.CategoriePhotos);

                CategoriePhotoList.ForEach(c =>
                {
                    c.Expanded = false;

                    c.SousCategories.ForEach(s =>
                    {
                        s.NbPhotosMobile = SelectedDossier.Photos.Count(p => p.SousCategorie.Id == s.Id);
                    });

                    c.NbPhotosMobile = SelectedDossier.Photos.Count(p => p.Categorie.Id == c.Id);
                });
            }
        }

        #endregion
    }
}
