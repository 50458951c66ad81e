using DorbeNix.Common;
using DorbeNix.Enums;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DorbeNix.ViewModels
{
    /// <summary>
    /// View model de la page principale de saisie de l'état du véhicule
    /// </summary>
    public class EtatVehiculeViewModel : AbstractBaseViewModel
    {
        #region Private members

        // Is Extra button clicked
        private bool _isInfoVehicule;
        private bool _isAutresPieces;
        private bool _isCommentaires;

        // Extra page commands, made once so that the bound buttons hear their CanExecuteChanged
        private RelayCommand _infoVehiculeCommand;
        private RelayCommand _autresPiecesCommand;
        private RelayCommand _commentairesCommand;

        // Upload and delete manager
        private bool _isVisibleUploadDossier;
        private bool _isVisibleDeleteEtatVehicule;
        private bool _isVisibleUploadDroiteEtatVehicule;
        private bool _isVisibleUploadGaucheEtatVehicule;

        // For is uploading and is visible upload
        private bool _isUploadingAndIsDossierMobile;
        private bool _isUploadingAndIsDossierAriane;

        // Logger
        private readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        #endregion Private members

        #region Constructors

        /// <summary>
        /// Constructeur de injection de dépendances
        /// </summary>
        public EtatVehiculeViewModel(IConnectionService connectionService, 
            IAuthenticationService authenticationService,
            IPermissionService permissionService, 
            INavigationService navigationService, 
            IRemoteDossierService remoteDossierService, 
            IDossierService dossierService,
            IEtatVehiculeService etatVehiculeService,
            IPhotoService photoService,
            IUploadService uploadService,
            ICategorieService categorieService) :
            base (connectionService, 
                authenticationService, 
                permissionService, 
                navigationService, 
                remoteDossierService,  
                dossierService, 
                etatVehiculeService,
                photoService,
                uploadService,
                categorieService)
        {
            // Update IsEtatVehicule property listener
            Messenger.Default.Register<PropertyChangedMessage<bool>>(this, UpdateBoolean);
        }

        // Update IsEtatVehicule member
        private void UpdateBoolean(PropertyChangedMessage<bool> message)
        {
            // When the IsEtatVehicule message arrives, the three extra-button fields are cleared
            // directly. This bypasses the setters, so no PropertyChanged or CanExecuteChanged is
            // raised.
            if (message.PropertyName.Equals("IsEtatVehicule"))
            {
                _isInfoVehicule = false;
                _isAutresPieces = false;
                _isCommentaires = false;
            }
            else if (message.PropertyName.Equals("IsUploadingDossiers"))
            {
                // RefreshUploadAndDeleteButton dereferences EtatVehicule, so the refresh is
                // skipped while no dossier or record is selected.
                if (SelectedDossier != null && SelectedDossier.EtatVehicule != null)
                {
                    RefreshUploadAndDeleteButton();
                }
            }
        }

        #endregion Constructors


        #region Commands

        /// <summary>
        /// Command d'ouverture du menu principal
        /// </summary>
        public ICommand OpenMainMenuCommand => new RelayCommand(async () => await OpenMainMenu());

        /// <summary>
        /// Command de navigation vers la page d'accueil
        /// </summary>
        public ICommand HomePageCommand => new RelayCommand(async () => await NavigateHomePage());

        /// <summary>
        /// Command de prise de photo
        /// </summary>
        public ICommand TakePhotoCommand => new RelayCommand(async () => await TakePhotoEtatVehicule());

        /// <summary>
        /// Command de'upload du dossier en écrasant le dossier distant
        /// </summary>
        public ICommand UploadSelectedDossierCommand => new RelayCommand(async () => await UploadSelectedDossier());

        /// <summary>
        /// Command de navigation vers la page de l'éclaté du véhicule
        /// </summary>
        public ICommand EclateVehiculeCommand => new RelayCommand(async () => await NavigateEclateVehicule());

        /// <summary>
        /// Command du bouton enregistrer
        /// </summary>
        public ICommand SaveHomePageCommand => new RelayCommand(async () => await SaveEtatVehiculeAndNavigateHomePage());

        /// <summary>
        /// Command d'annulation et de retour à la page d'accueil
        /// </summary>        
        public ICommand CancelToHomePageCommand => new RelayCommand(async () => await CancelToHomePage());

        /// <summary>
        /// Command de navigation vers la zone suivante
        /// </summary>
        public ICommand NextZoneCommand => new RelayCommand(async () => await NavigateNextZone());

        /// <summary>
        /// Command de navigation vers la zone avant gauche
        /// </summary>
        public ICommand ZoneAvantGaucheCommand => new RelayCommand(async () => await NavigateZoneAvantGauche());

        /// <summary>
        /// Command de navigation vers la zone avant
        /// </summary>
        public ICommand ZoneAvantCommand => new RelayCommand(async () => await NavigateZoneAvant());

        /// <summary>
        /// Command de navigation vers la zone avant droit
        /// </summary>
        public ICommand ZoneAvantDroitCommand => new RelayCommand(async () => await NavigateZoneAvantDroit());

        /// <summary>
        /// Command de navigation vers la zone coté droit
        /// </summary>
        public ICommand ZoneCoteDroitCommand => new RelayCommand(async () => await NavigateZoneCoteDroit());

        /// <summary>
        /// Command de navigation vers la zone arrière droit
        /// </summary>
        public ICommand ZoneArriereDroitCommand => new RelayCommand(async () => await NavigateZoneArriereDroit());

        /// <summary>
        /// Command de navigation vers la zone arrière
        /// </summary>
        public ICommand ZoneArriereCommand => new RelayCommand(async () => await NavigateZoneArriere());

        /// <summary>
        /// Command de navigation vers la zone arrière gauche
        /// </summary>
        public ICommand ZoneArriereGaucheCommand => new RelayCommand(async () => await NavigateZoneArriereGauche());

        /// <summary>
        /// Command de navigation vers la zone coté gauche
        /// </summary>
        public ICommand ZoneCoteGaucheCommand => new RelayCommand(async () => await NavigateZoneCoteGauche());

        /// <summary>
        /// Command de navigation vers la zone toit
        /// </summary>
        public ICommand ZoneToitCommand => new RelayCommand(async () => await NavigateZoneToit());

        /// <summary>
        /// Command de navigation de la zone usure des pneus
        /// </summary>
        public ICommand UsurePneusCommand => new RelayCommand(async () => await NavigateUsurePneusPage());

        /// <summary>
        /// Command de sélection de l'usure des pneus non précisée
        /// </summary>
        public ICommand UsurePneuNonPreciseCommand => new RelayCommand<Zone>(async (Zone zone) => await UpdateUsurePneu(null, zone));

        /// <summary>
        /// Command de sélection de l'usure des pneus 0 %
        /// </summary>
        public ICommand UsurePneu0Command => new RelayCommand<Zone>(async (Zone zone) => await UpdateUsurePneu(ConstantList.UsurePneu0, zone));

        /// <summary>
        /// Command de sélection de l'usure des pneus 25 %
        /// </summary>
        public ICommand UsurePneu25Command => new RelayCommand<Zone>(async (Zone zone) => await UpdateUsurePneu(ConstantList.UsurePneu25, zone));

        /// <summary>
        /// Command de sélection de l'usure des pneus 50 %
        /// </summary>
        public ICommand UsurePneu50Command => new RelayCommand<Zone>(async (Zone zone) => await UpdateUsurePneu(ConstantList.UsurePneu50, zone));

        /// <summary>
        /// Command de sélection de l'usure des pneus 75 %
        /// </summary>
        public ICommand UsurePneu75Command => new RelayCommand<Zone>(async (Zone zone) => await UpdateUsurePneu(ConstantList.UsurePneu75, zone));

        /// <summary>
        /// Command de sélection de l'usure des pneus 100 %
        /// </summary>
        public ICommand UsurePneu100Command => new RelayCommand<Zone>(async (Zone zone) => await UpdateUsurePneu(ConstantList.UsurePneu100, zone));

        /// <summary>
        /// Command de sélection de l'usure du carburant non précisé
        /// </summary>
        public ICommand CarburantNonPreciseCommand => new RelayCommand(async () => await UpdateCarburant(null));

        /// <summary>
        /// Command de sélection de l'usure du carburant 0 %
        /// </summary>
        public ICommand Carburant0Command => new RelayCommand(async () => await UpdateCarburant(ConstantList.Carburant0));

        /// <summary>
        /// Command de sélection de l'usure du carburant 25 %
        /// </summary>
        public ICommand Carburant25Command => new RelayCommand(async () => await UpdateCarburant(ConstantList.Carburant25));

        /// <summary>
        /// Command de sélection de l'usure du carburant 50 %
        /// </summary>
        public ICommand Carburant50Command => new RelayCommand(async () => await UpdateCarburant(ConstantList.Carburant50));

        /// <summary>
        /// Command de sélection de l'usure du carburant 75 %
        /// </summary>
        public ICommand Carburant75Command => new RelayCommand(async () => await UpdateCarburant(ConstantList.Carburant75));

        /// <summary>
        /// Command de sélection de l'usure du carburant 100 %
        /// </summary>
        public ICommand Carburant100Command => new RelayCommand(async () => await UpdateCarburant(ConstantList.Carburant100));

        /// <summary>
        /// Command de suppression de l'état véhicule
        /// </summary>
        public ICommand DeleteEtatVehiculeCommand => new RelayCommand(async () => await DeleteEtatVehicule());


        /// <summary>
        /// Command de navigation vers la page infos véhicule
        /// </summary>
        public ICommand InfoVehiculeCommand => _infoVehiculeCommand ?? (_infoVehiculeCommand = new RelayCommand(async () => await NavigateInfoVehiculePage(), () => !IsInfoVehicule));

        /// <summary>
        /// Command de navigation vers la page autres pièces
        /// </summary>
        public ICommand AutresPiecesCommand => _autresPiecesCommand ?? (_autresPiecesCommand = new RelayCommand(async () => await NavigateAutresPiecesPage(), () => !IsAutresPieces));

        /// <summary>
        /// Command de navigation vers la page commentaires
        /// </summary>
        public ICommand CommentairesCommand => _commentairesCommand ?? (_commentairesCommand = new RelayCommand(async () => await NavigateCommentairesPage(), () => !IsCommentaires));


        #endregion Commands

        #region Properties

        /// <summary>
        /// Get the e.Etat Véhicule
        /// </summary>
        public EtatVehicule SelectedEtatVehicule => SelectedDossier.EtatVehicule;

        /// <summary>
        /// Is Info Véhicule
        /// </summary>
        public bool IsInfoVehicule
        {
            // This flag disables InfoVehiculeCommand while the page is shown, which prevents
            // pushing the same page twice.
            get => _isInfoVehicule;

            set
            {
                if (_isInfoVehicule != value)
                {
                    var old = _isInfoVehicule;
                    _isInfoVehicule = value;
                    // The broadcast argument is true, so the change is also sent through the
                    // Messenger as a PropertyChangedMessage<bool>. The command's CanExecute
                    // depends on this flag, so it is re-evaluated.
                    RaisePropertyChanged(nameof(IsInfoVehicule), old, value, true);
                    ((RelayCommand)InfoVehiculeCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Is Autres pièces
        /// </summary>
        public bool IsAutresPieces
        {
            get => _isAutresPieces;

            set
            {
                if (_isAutresPieces != value)
                {
                    var old = _isAutresPieces;
                    _isAutresPieces = value;
                    RaisePropertyChanged(nameof(IsAutresPieces), old, value, true);
                    ((RelayCommand)AutresPiecesCommand).RaiseCanExecuteChanged();

                }
            }
        }

        /// <summary>
        /// Is comments clicked ?
        /// </summary>
        public bool IsCommentaires
        {
            get => _isCommentaires;

            set
            {
                if (_isCommentaires != value)
                {
                    var old = _isCommentaires;
                    _isCommentaires = value;
                    RaisePropertyChanged(nameof(IsCommentaires), old, value, true);
                    ((RelayCommand)CommentairesCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Button infos véhicule border color
        /// </summary>
        public string ButtonInfoVehiculeBorderColor => IsInfoVehicule ? "#f5f5f5" : "#b3b3b3";

        /// <summary>
        /// Button autres pièces border color
        /// </summary>
        public string ButtonAutresPiecesBorderColor => IsAutresPieces ? "#f5f5f5" : "#b3b3b3";

        /// <summary>
        /// Button comments border color
        /// </summary>
        public string ButtonCommentairesBorderColor => IsCommentaires ? "#f5f5f5" : "#b3b3b3";

        /// <summary>
        /// Show infos véhicule
        /// </summary>
        public void ShowInfoVehicule()
        {
            // The three extra flags are kept mutually exclusive: at most one is true after any
            // Show method.
            IsInfoVehicule = true;
            IsAutresPieces = false;
            IsCommentaires = false;
        }

        /// <summary>
        /// Show Autres pièces
        /// </summary>  
        public void ShowAutresPieces()
        {
            IsInfoVehicule = false;
            IsAutresPieces = true;
            IsCommentaires = false;
        }

        /// <summary>
        /// Show comments
        /// </summary>        
        public void ShowCommentaires()
        {
            IsInfoVehicule = false;
            IsAutresPieces = false;
            IsCommentaires = true;
        }

        /// <summary>
        /// Hide all buttons
        /// </summary>
        public void ResetExtraButtons()
        {
            // Every flag is set through its setter, so bound border colours and command states
            // update.
            IsInfoVehicule = false;
            IsAutresPieces = false;
            IsCommentaires = false;
        }

        /// <summary>
        /// Is visible upload dossier
        /// </summary>
        public bool IsVisibleUploadDossier
        {
            get => _isVisibleUploadDossier;

            set
            {
                Set(() => IsVisibleUploadDossier, ref _isVisibleUploadDossier, value);
            }
        }

        /// <summary>
        /// Is visible delete etat véhicule
        /// </summary>
        public bool IsVisibleDeleteEtatVehicule
        {
            get => _isVisibleDeleteEtatVehicule;

            set
            {
                Set(() => IsVisibleDeleteEtatVehicule, ref _isVisibleDeleteEtatVehicule, value);
            }
        }

        /// <summary>
        /// Is only visible upload Etat véhicule ?
        /// </summary>
        public bool IsVisibleUploadDroiteEtatVehicule
        {
            get => _isVisibleUploadDroiteEtatVehicule;

            set
            {
                Set(() => IsVisibleUploadDroiteEtatVehicule, ref _isVisibleUploadDroiteEtatVehicule, value);
            }
        }

        /// <summary>
        /// Is not only visible upload Etat véhicule ?
        /// </summary>
        public bool IsVisibleUploadGaucheEtatVehicule
        {
            get => _isVisibleUploadGaucheEtatVehicule;

            set
            {
                Set(() => IsVisibleUploadGaucheEtatVehicule, ref _isVisibleUploadGaucheEtatVehicule, value);
            }
        }

        /// <summary>
        /// Is Uploading && is dossier mobile
        /// </summary>
        public bool IsUploadingAndIsDossierMobile
        {
            get => _isUploadingAndIsDossierMobile;

            set
            {
                Set(() => IsUploadingAndIsDossierMobile, ref _isUploadingAndIsDossierMobile, value);
            }
        }

        /// <summary>
        /// Is Uploading && is dossier ariane
        /// </summary>
        public bool IsUploadingAndIsDossierAriane
        {
            get => _isUploadingAndIsDossierAriane;

            set
            {
                Set(() => IsUploadingAndIsDossierAriane, ref _isUploadingAndIsDossierAriane, value);
            }
        }

        /// <summary>
        /// Upload dossier sélectionné et écrasement du dossier distant
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task UploadSelectedDossier()
        {
            // IsSaving blocks the zone and extra-page commands while this method runs, because
            // they check !IsSaving.
            IsSaving = true;
            IsLoading = true;
            await Task.Delay(ConstantList.AnimationDelay);

            // Supprimer les stacked photos après Upload
            SelectedDossier.EtatVehicule.ResetSequence();

            // Set flag <A envoyer>
            SelectedDossier.EtatVehicule.ToBeSent = true;
            // The flag image together with ToBeSent marks the dossier as pending upload. Both
            // values are written in the same UpdateDossier call.
            SelectedDossier.FlagImageEV = "dossier_flag_etat_vehicule.png";
            _dossierService.UpdateDossier(SelectedDossier);

            // Désactiver le bouton save
            SelectedDossier.EtatVehicule.Modified = false;

            IsLoading = false;
            await Task.Delay(ConstantList.AnimationDelay);
            IsSaving = false;

            // Communiquer l'uplod du dossier sélectionné
            _navigationService.AddParameter("UploadSelectedDossier", true);
            await LoopBackHome();
        }

        #endregion Properties

        #region Methods 

        /// <summary>
        /// Méthode de navigation vers le menu principal
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task OpenMainMenu()
        {
            // Alerts are turned off while the menu popup is open. Refresh turns them back on.
            AlertEnabled = false;
            await _navigationService.PushPopupAsync(new PopupMainMenu());
        }

        /// <summary>
        /// Méthode de prise de photo de l'état véhicule
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task TakePhotoEtatVehicule()
        {
            // Selnetec dossiers choose a category first, so no photo is taken directly.
            if (SelectedDossier.IsSelnetec)
            {
                //Selnetec : choix de la catégorie
                await _navigationService.NavigateTo(new CategorieListPage());
            }
            else
            {
                await TakePhoto();
            }
        }

        /// <summary>
        /// Navigation vers la page d'éclaté
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateEclateVehicule()
        {
            // Clearing CurrentZone means the exploded view has no selected zone, so the next-zone
            // logic does nothing there.
            ResetExtraButtons();
            SelectedDossier.EtatVehicule.CurrentZone = null;
            await _navigationService.NavigateTo(new EclateVehiculePage());
        }

        /// <summary>
        /// Navigation vers la page infos véhicule
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateInfoVehiculePage()
        {
            if (!IsSaving)
            {
                IsLoading = true;
                await Task.Delay(ConstantList.AnimationDelay);

                ShowInfoVehicule();
                // CurrentZone is cleared because extra pages do not belong to any zone.
                SelectedDossier.EtatVehicule.CurrentZone = null;
                await _navigationService.NavigateTo(new InfoVehiculePage());

                IsLoading = false;
                await Task.Delay(ConstantList.AnimationDelay);
            }
        }

        /// <summary>
        /// Navigation vers la page autres pièces
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateAutresPiecesPage()
        {
            if (!IsSaving)
            {
                IsLoading = true;
                await Task.Delay(ConstantList.AnimationDelay);

                ShowAutresPieces();
                SelectedDossier.EtatVehicule.CurrentZone = null;
                await _navigationService.NavigateTo(new AutresPiecesPage());

                IsLoading = false;
                await Task.Delay(ConstantList.AnimationDelay);
            }
        }

        /// <summary>
        /// Navigation vers la page commentaires
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateCommentairesPage()
        {
            if (!IsSaving)
            {
                IsLoading = true;
                await Task.Delay(ConstantList.AnimationDelay);

                ShowCommentaires();
                SelectedDossier.EtatVehicule.CurrentZone = null;
                await _navigationService.NavigateTo(new CommentairesPage());

                IsLoading = false;
                await Task.Delay(ConstantList.AnimationDelay);
            }
        }

        /// <summary>
        /// Navigation vers la page usure des pneus
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateUsurePneusPage()
        {
            if (!IsSaving)
            {
                IsLoading = true;
                await Task.Delay(ConstantList.AnimationDelay);

                // The tyre wear page covers all zones, so no single zone is current.
                SelectedDossier.EtatVehicule.CurrentZone = null;
                await _navigationService.NavigateTo(new UsurePneusPage());

                IsLoading = false;
                await Task.Delay(ConstantList.AnimationDelay);
            }
        }

        /// <summary>
        /// Méthode de navigation vers la zone avant gauche
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateZoneAvantGauche()
        {
            if (!IsSaving)
            {
                await UpdateCurrentZone(SelectedDossier.EtatVehicule.ZoneAVG);
                await _navigationService.NavigateTo(new ZoneAvantGauchePage());
            }
        }

        /// <summary>
        /// Méthode de navigation vers la zone avant
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateZoneAvant()
        {
            if (!IsSaving)
            {
                await UpdateCurrentZone(SelectedDossier.EtatVehicule.ZoneAV);
                await _navigationService.NavigateTo(new ZoneAvantPage());
            }
        }

        /// <summary>
        /// Méthode de navigation vers la zone avant droit
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateZoneAvantDroit()
        {
            if (!IsSaving)
            {
                await UpdateCurrentZone(SelectedDossier.EtatVehicule.ZoneAVD);
                await _navigationService.NavigateTo(new ZoneAvantDroitPage());
            }
        }

        /// <summary>
        /// Méthode de navigation vers la zone coté droit
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateZoneCoteDroit()
        {
            if (!IsSaving)
            {
                await UpdateCurrentZone(SelectedDossier.EtatVehicule.ZoneCD);
                await _navigationService.NavigateTo(new ZoneCoteDroitPage());
            }
        }

        /// <summary>
        /// Méthode de navigation vers la zone arrière droit
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateZoneArriereDroit()
        {
            if (!IsSaving)
            {
                await UpdateCurrentZone(SelectedDossier.EtatVehicule.ZoneARD);
                await _navigationService.NavigateTo(new ZoneArriereDroitPage());
            }
        }

        /// <summary>
        /// Méthode de navigation vers la zone arrière
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateZoneArriere()
        {
            if (!IsSaving)
            {
                await UpdateCurrentZone(SelectedDossier.EtatVehicule.ZoneAR);
                await _navigationService.NavigateTo(new ZoneArrierePage());
            }
        }

        /// <summary>
        /// Méthode de navigation vers la zone arrière gauche
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateZoneArriereGauche()
        {
            if (!IsSaving)
            {
                await UpdateCurrentZone(SelectedDossier.EtatVehicule.ZoneARG);
                await _navigationService.NavigateTo(new ZoneArriereGauchePage());
            }
        }

        /// <summary>
        /// Méthode de navigation vers la zone coté gauche
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateZoneCoteGauche()
        {
            if (!IsSaving)
            {
                await UpdateCurrentZone(SelectedDossier.EtatVehicule.ZoneCG);
                await _navigationService.NavigateTo(new ZoneCoteGauchePage());
            }
        }

        /// <summary>
        /// Méthode de navigation vers la zone toit
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateZoneToit()
        {
            if (!IsSaving)
            {
                await UpdateCurrentZone(SelectedDossier.EtatVehicule.ZoneT);
                await _navigationService.NavigateTo(new ZoneToitPage());
            }
        }

        private async Task UpdateCurrentZone(Zone selectedZone)
        {
            // Clicked is set and then cleared with short pauses so the button press animation can
            // play before navigation starts.
            selectedZone.Clicked = true;
            await Task.Delay(ConstantList.AnimationDelay);
            selectedZone.Clicked = false;
            await Task.Delay(ConstantList.AnimationDelay);

            // First navigation ?
            if (selectedZone.Sequence == 0)
            {
                SelectedDossier.EtatVehicule.InitWorkflowSequence(selectedZone);
            }

            // Update CurrentZone
            SelectedDossier.EtatVehicule.CurrentZone = selectedZone;

            // Reset extra buttons
            ResetExtraButtons();
        }

        /// <summary>
        /// Méthode de mise à jour de l'usure du pneu d'une zone (zone courante par défaut)
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task UpdateUsurePneu(string usurePneu, Zone zone = null)
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                // A null zone means the wear is applied to the current zone. A null usurePneu
                // value means "not specified".
                if (zone == null)
                {
                    SelectedDossier.EtatVehicule.CurrentZone.Pneu.Usure = usurePneu;
                    SelectedDossier.EtatVehicule.CurrentZone.Pneu.UpdateCheckBox();
                }
                else
                {
                    zone.Pneu.Usure = usurePneu;
                    zone.Pneu.UpdateCheckBox();
                }
            });
        }

        /// <summary>
        /// Méthode de mise à jour du niveau de carburant
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task UpdateCarburant(string carburant)
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                // A null value records the fuel level as not specified.
                SelectedDossier.EtatVehicule.InfoVehicule.Carburant.NiveauCarburant = carburant;
                SelectedDossier.EtatVehicule.InfoVehicule.Carburant.UpdateCheckBox();
            });
        }

        /// <summary>
        /// Méthode de navigation vers la zone suivante
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateNextZone()
        {
            // IsLoading is raised and followed by a short delay so the busy indicator has a chance
            // to render before the navigation work runs. The same pattern appears in the other
            // navigation methods.
            IsLoading = true;
            await Task.Delay(ConstantList.AnimationDelay);

            if (SelectedDossier.EtatVehicule.CurrentZone != null)
            {
                // Navigation moves on to Next unless the current zone is the roof and not the
                // first zone. The roof-but-not-first case is the end of the walk and returns to
                // the exploded view.
                if (!SelectedDossier.EtatVehicule.CurrentZone.IsToit || SelectedDossier.EtatVehicule.CurrentZone.IsFirst)
                {
                    if (SelectedDossier.EtatVehicule.CurrentZone != null)
                    {
                        Zone nextZone = SelectedDossier.EtatVehicule.CurrentZone.Next;
                        // The page is computed before CurrentZone is changed. A null Next yields
                        // the exploded-view page, and in that case CurrentZone becomes null.
                        Page nextPage = CalculateZonePage(nextZone);
                        SelectedDossier.EtatVehicule.CurrentZone = nextZone;
                        await _navigationService.NavigateTo(nextPage);
                    }
                    else
                    {
                        Logger.Debug("Zone courante null!...");
                    }
                }
                else if (SelectedDossier.EtatVehicule.CurrentZone != null)
                {
                    // Dernière zone : retour à l'éclaté
                    await NavigateEclateVehicule();
                }
            }

            IsLoading = false;
            await Task.Delay(ConstantList.AnimationDelay);
        }

        /// <summary>
        /// Calcul de la page correspondant à une zone
        /// </summary>
        /// <returns>Page de la zone, ou page de l'éclaté</returns>
        private Page CalculateZonePage(Zone zone)
        {
            // A null zone, or a name not listed below, falls back to the exploded-view page.
            if (zone == null)
            {
                return new EclateVehiculePage();
            }

            switch (zone.Name)
            {
                case EtatVehiculeZones.AvantGauche:
                    return new ZoneAvantGauchePage();
                case EtatVehiculeZones.Avant:
                    return new ZoneAvantPage();
                case EtatVehiculeZones.AvantDroit:
                    return new ZoneAvantDroitPage();
                case EtatVehiculeZones.CoteDroit:
                    return new ZoneCoteDroitPage();
                case EtatVehiculeZones.ArriereDroit:
                    return new ZoneArriereDroitPage();
                case EtatVehiculeZones.Arriere:
                    return new ZoneArrierePage();
                case EtatVehiculeZones.ArriereGauche:
                    return new ZoneArriereGauchePage();
                case EtatVehiculeZones.CoteGauche:
                    return new ZoneCoteGauchePage();
                case EtatVehiculeZones.Toit:
                    return new ZoneToitPage();
            }

            return new EclateVehiculePage();
        }

        /// <summary>
        /// Calcul de la zone correspondant à une page
        /// </summary>
        /// <returns>Zone de la page, ou null</returns>
        private Zone CalculatePageZone(Page page)
        {
            if (page is ZoneAvantGauchePage)
            {
                return SelectedDossier.EtatVehicule.ZoneAVG;
            }
            else if (page is ZoneAvantPage)
            {
                return SelectedDossier.EtatVehicule.ZoneAV;
            }
            else if (page is ZoneAvantDroitPage)
            {
                return SelectedDossier.EtatVehicule.ZoneAVD;
            }
            else if (page is ZoneCoteDroitPage)
            {
                return SelectedDossier.EtatVehicule.ZoneCD;
            }
            else if (page is ZoneArriereDroitPage)
            {
                return SelectedDossier.EtatVehicule.ZoneARD;
            }
            else if (page is ZoneArrierePage)
            {
                return SelectedDossier.EtatVehicule.ZoneAR;
            }
            else if (page is ZoneArriereGauchePage)
            {
                return SelectedDossier.EtatVehicule.ZoneARG;
            }
            else if (page is ZoneCoteGauchePage)
            {
                return SelectedDossier.EtatVehicule.ZoneCG;
            }
            else if (page is ZoneToitPage)
            {
                return SelectedDossier.EtatVehicule.ZoneT;
            }

            return null;
        }


        /// <summary>
        /// Méthode de suppression d'un état véhicule
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task DeleteEtatVehicule()
        {
            // DisplayAlert returns true for its accept button, and the accept label here is "NON".
            // So keep is true when the operator taps NON, and the deletion branch runs on
            // !keep, which means OUI was tapped.
            bool keep = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Suppression de l'état du véhicule",
                "Êtes-vous sûr de vouloir supprimer les informations saisies pour ce véhicule ?",
                "NON", "OUI");

            // Si l'opérateur veut supprimer
            if (!keep)
            {
                // Supprimer l'entitée de la base de données
                _etatVehiculeService.DeleteEtatVehicule(SelectedDossier.EtatVehicule);
                // Clearing the reference before UpdateDossier is what removes the link from the
                // stored dossier. Doing it in the other order would persist a dossier that still
                // points at the deleted record.
                SelectedDossier.EtatVehicule = null;

                // Supprimer la référence dans le dossier
                _dossierService.UpdateDossier(SelectedDossier);
                await NavigateHome();
            }
        }

        /// <summary>
        /// Méthode de navigation vers la page d'accueil
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        private async Task NavigateHomePage()
        {
            // Petite pause pour voir l'animation du bouton home
            OpacityButtonHome = ConstantList.OpacityClicked;
            await Task.Delay(ConstantList.AnimationDelay);
            OpacityButtonHome = ConstantList.OpacityDefault;
            await Task.Delay(ConstantList.AnimationDelay);
            await CancelToHomePage();
        }

        /// <summary>
        /// Méthode de navigation vers la page d'accueil
        /// </summary>
        /// <returns>Tâche asynchrone</returns>
        public async Task CancelToHomePage()
        {
            if (SelectedDossier.EtatVehicule != null && SelectedDossier.EtatVehicule.Modified)
            {
                // The buttons are swapped in the same way as in the delete prompt: "Non" is the
                // accept button. So noSave is false when the operator taps "Oui", and that branch is
                // the one that saves.
                bool noSave = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Attention", 
                    "Voulez-vous sauvegarder ?", "Non", "Oui");

                // Si l'opérateur veut sauvegarder
                if (!noSave)
                {
                    IsLoading = true;
                    await Task.Delay(ConstantList.AnimationDelay);
                    await SaveEtatVehiculeAndNavigateHomePage();
                    IsLoading = false;
                    await Task.Delay(ConstantList.AnimationDelay);
                }
                else
                {
                    // Recharger l'état véhicule depuis la base de données
                    SelectedDossier.EtatVehicule = _etatVehiculeService.GetEtatVehiculeById(SelectedDossier.EtatVehicule.Id);
                    await NavigateHome();
                }
            }
            else
            {
                // With nothing modified, or no record at all, the current page is popped first and
                // then home is reached. No prompt is shown.
                await _navigationService.GoBack();
                await NavigateHome();
            }
        }

        /// <summary>
        /// Rafraîchir la page
        /// </summary>
        public void Refresh()
        {
            Logger.Debug("Refreshing...");
            // Refresh turns alerts back on, which OpenMainMenu had turned off.
            AlertEnabled = true;
            ResetExtraButtons();
            RefreshUploadAndDeleteButton();
        }

        /// <summary>
        /// Rafraichir les boutons upload et delete
        /// </summary>
        private void RefreshUploadAndDeleteButton()
        {
            // The upload button shows only for records flagged to be sent while no upload is
            // running. Delete shows only for mobile dossiers, and only when upload is visible.
            IsVisibleUploadDossier = SelectedDossier.EtatVehicule.ToBeSent && !IsUploadingDossiers;
            IsVisibleDeleteEtatVehicule = SelectedDossier.DossierMobile && IsVisibleUploadDossier;
            // Exactly one of the right and left upload positions is true when upload is visible.
            // Right is used when upload is alone, left when it shares the row with delete.
            IsVisibleUploadDroiteEtatVehicule = IsVisibleUploadDossier && !IsVisibleDeleteEtatVehicule;
            IsVisibleUploadGaucheEtatVehicule = IsVisibleUploadDossier && IsVisibleDeleteEtatVehicule;
            // While uploads run, one of these two is true depending on whether the dossier is
            // mobile. When no upload is running, both are false.
            IsUploadingAndIsDossierMobile = IsUploadingDossiers && SelectedDossier.DossierMobile;
            IsUploadingAndIsDossierAriane = IsUploadingDossiers && !SelectedDossier.DossierMobile;
        }

        /// <summary>
        /// Is previous page of type AbstractZonePage
        /// </summary>
        public bool IsPreviousPageTypeZone()
        {
            Logger.Debug(_navigationService.GetPreviousPage());
            return IsZonePage(_navigationService.GetPreviousPage());
        }

        /// <summary>
        /// Is given page of type AbstractZonePage
        /// </summary>
        public bool IsZonePage(Page page)
        {
            // This list must be kept in step with CalculateZonePage and CalculatePageZone when
            // zones are added.
            return (page is ZoneAvantGauchePage) ||
                   (page is ZoneAvantPage) ||
                   (page is ZoneAvantDroitPage) ||
                   (page is ZoneArriereGauchePage) ||
                   (page is ZoneArrierePage) ||
                   (page is ZoneArriereDroitPage) ||
                   (page is ZoneCoteGauchePage) ||
                   (page is ZoneCoteDroitPage) ||
                   (page is ZoneToitPage);
        }

        /// <summary>
        /// Is previous page of type AbstractExtraPage
        /// </summary>
        public bool IsPreviousPageTypeExtra()
        {
            Logger.Debug(_navigationService.GetPreviousPage());
            return IsExtraPage(_navigationService.GetPreviousPage());
        }

        /// <summary>
        /// Is given page of type AbstractExtraPage
        /// </summary>
        public bool IsExtraPage(Page page)
        {
            // These are the three pages that set one of the extra-button flags.
            return (page is AutresPiecesPage) || 
                   (page is InfoVehiculePage) || 
                   (page is CommentairesPage);
        }

        /// <summary>
        /// Go Back from zone managements
        /// </summary>
        /// <returns>If previous page is zone management</returns>
        public bool NavigateBackFromZone()
        {
            // The flag is read and cleared by NavigateBackFromEclateVehicule. It makes the next
            // back press from the exploded view show the save prompt even when nothing was
            // modified.
            IsBackButtonPressed = true;
            // The previous page is resolved before the main-thread callback runs. At that point
            // GoBack has not yet changed the stack, so the zone matches the page being returned
            // to. Pages that are not zone pages give null.
            Zone previousZone = CalculatePageZone(_navigationService.GetPreviousPage());
            // The work is deferred to the main thread so that the method can return true at once.
            // Returning true tells the caller the back press was handled here.
            Device.BeginInvokeOnMainThread(async () =>
            {
                SelectedDossier.EtatVehicule.CurrentZone = previousZone;
                await _navigationService.GoBack();
            });
            // This method always returns true, so the hardware back action is never left to
            // default handling.
            return true;
        }

        public bool NavigateBackFromEclateVehicule()
        {
            Zone previousZone = CalculatePageZone(_navigationService.GetPreviousPage());

            // Si l'utilisateur a appuyé sur le bouton back du device : on affiche l'alert
            if (IsBackButtonPressed  || SelectedDossier.EtatVehicule.Modified)
            {                
                // The flag is cleared before the prompt is scheduled, so the alert is triggered
                // once per back press.
                IsBackButtonPressed = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await CancelToHomePage();
                });
                return true;
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Restoring CurrentZone keeps the state in step with the zone page being
                    // returned to. If the previous page is not a zone page, CurrentZone becomes
                    // null.
                    SelectedDossier.EtatVehicule.CurrentZone = previousZone;
                    await _navigationService.GoBack();
                });
                return true;
            }
        }

        #endregion Methods
    }
}
