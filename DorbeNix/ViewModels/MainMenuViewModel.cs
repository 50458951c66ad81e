/*
 * Backs the side menu, where each entry briefly dims its item, then navigates and closes the
 * popup. The four opacity properties give the press feedback: each is set to OpacityClicked, held
 * for AnimationDelay, restored to OpacityDefault, then held again before the action runs. The home
 * entry is the involved one. When IsEtatVehicule is set, it goes through CancelToHomePage, which
 * asks whether to save an edited vehicle state, then saves, reloads or just clears the modified
 * flag. The actions rely on state and helpers from AbstractBaseViewModel, such as SelectedDossier,
 * ClosePopup and the navigation service.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace DorbeNix.ViewModels
{
    public class MainMenuViewModel : AbstractBaseViewModel
    {
        /// <summary>
        /// No initial value is assigned, so each opacity holds 0 until first set.
        /// </summary>
        protected float _opacityMenuHome;
        protected float _opacityMenuIntroduction;
        protected float _opacityMenuConfidentialite;
        protected float _opacityMenuAuthenticate;


        public MainMenuViewModel(IConnectionService connectionService, 
            IAuthenticationService authenticationService, 
            IPermissionService permissionService, 
            INavigationService navigationService,
            IRemoteDossierService remoteDossierService,
            IDossierService dossierService,
            IEtatVehiculeService etatVehiculeService,
            IPhotoService photoService,
            IUploadService uploadService,
            ICategorieService categorieService) : base(connectionService, authenticationService, permissionService, navigationService, remoteDossierService, dossierService, etatVehiculeService, photoService, uploadService, categorieService)
        {

        }

        /// <summary>
        /// Each command property builds a new RelayCommand on every read and runs its action as an
        /// async lambda the command does not await.
        /// </summary>
        public ICommand HomePageCommand => new RelayCommand(
          async () => await HomePage());

        public ICommand AuthenticationPageCommand => new RelayCommand(
          async () => await AuthenticationPage());

        public ICommand IntroductionPageCommand => new RelayCommand(
          async () => await IntroductionPage());

        public ICommand CGUPageCommand => new RelayCommand(
          async () => await CGUPage());

        public float OpacityMenuHome
        {
            get { return _opacityMenuHome; }
            set { Set(() => OpacityMenuHome, ref _opacityMenuHome, value); }
        }

        public float OpacityMenuIntroduction
        {
            get { return _opacityMenuIntroduction; }
            set { Set(() => OpacityMenuIntroduction, ref _opacityMenuIntroduction, value); }
        }

        public float OpacityMenuConfidentialite
        {
            get { return _opacityMenuConfidentialite; }
            set { Set(() => OpacityMenuConfidentialite, ref _opacityMenuConfidentialite, value); }
        }

        public float OpacityMenuAuthenticate
        {
            get { return _opacityMenuAuthenticate; }
            set { Set(() => OpacityMenuAuthenticate, ref _opacityMenuAuthenticate, value); }
        }

        #region Action

        public async Task HomePage()
        {

            // The second delay lets the restored opacity show before anything else happens. Each
            // press therefore waits twice AnimationDelay, about 400 ms if AnimationDelay were 200
            // ms.
            OpacityMenuHome = ConstantList.OpacityClicked;
            await Task.Delay(ConstantList.AnimationDelay);
            OpacityMenuHome = ConstantList.OpacityDefault;

            await Task.Delay(ConstantList.AnimationDelay);

            // Home closes the popup before navigating, whereas the other entries navigate first
            // and close afterwards.
            await ClosePopup(false);

            if (IsEtatVehicule)
            {
                await CancelToHomePage();
            }
            else
            {

                await NavigateHome();

            }
        }

        public async Task CancelToHomePage()
        {
            // SelectedDossier is dereferenced without a check, so it must be set whenever this
            // runs. A null EtatVehicule skips the prompt and takes the plain return home below.
            if (SelectedDossier.EtatVehicule != null && SelectedDossier.EtatVehicule.Modified)
            {
                // The buttons are "Non" then "Oui", so DisplayAlert returns true for "Non" and
                // false for "Oui"; noSave is therefore true when the user declines saving.
                var noSave = await Application.Current.MainPage.DisplayAlert("Attention", "Voulez-vous sauvegarder ?", "Non", "Oui");


                if (!noSave)
                {
                    // IsLoading wraps the save. A delay follows each change so the loading state
                    // has time to appear and to clear.
                    IsLoading = true;

                    await Task.Delay(ConstantList.AnimationDelay);
                    await SaveEtatVehiculeAndNavigateHomePage();
                    IsLoading = false;

                    await Task.Delay(ConstantList.AnimationDelay);
                }
                else
                {
                    // Declining reloads the vehicle state from the service by its Id, replacing
                    // the edited in-memory copy. This drops the unsaved edits before going home.
                    SelectedDossier.EtatVehicule = _etatVehiculeService.GetEtatVehiculeById(SelectedDossier.EtatVehicule.Id);
                    await NavigateHome();

                }
            }
            else
            {
                if (SelectedDossier.EtatVehicule != null)
                {
                    // Nothing needs saving, so the flag is reset and LoopBackHome runs without any
                    // prompt.
                    SelectedDossier.EtatVehicule.Modified = false;
                }
                await LoopBackHome();
            }

        }

        public async Task AuthenticationPage()
        {
            OpacityMenuAuthenticate = ConstantList.OpacityClicked;
            await Task.Delay(ConstantList.AnimationDelay);
            OpacityMenuAuthenticate = ConstantList.OpacityDefault;

            await Task.Delay(ConstantList.AnimationDelay);

            // AlertEnabled is turned on after the authentication page is pushed. Among these
            // entries, only this one passes true to ClosePopup.
            await _navigationService.NavigateTo(new AuthenticationPage());
            AlertEnabled = true;

            await ClosePopup(true);
        }


        public async Task IntroductionPage()
        {

            OpacityMenuIntroduction = ConstantList.OpacityClicked;
            await Task.Delay(ConstantList.AnimationDelay);
            OpacityMenuIntroduction = ConstantList.OpacityDefault;

            await Task.Delay(ConstantList.AnimationDelay);

            await _navigationService.NavigateTo(new IntroductionPage());

            await ClosePopup(false);
        }

        public async Task CGUPage()
        {
            OpacityMenuConfidentialite = ConstantList.OpacityClicked;
            await Task.Delay(ConstantList.AnimationDelay);
            OpacityMenuConfidentialite = ConstantList.OpacityDefault;

            await Task.Delay(ConstantList.AnimationDelay);

            // The confidentiality entry opens the CGU page in the same navigate-then-close order
            // as the introduction entry.
            await _navigationService.NavigateTo(new CGUPage());

            await ClosePopup(false);
        }

        #endregion
    }
}
