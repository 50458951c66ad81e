/*
 * Shows the introduction pages and lets the user leave them. The page images come from IntroList,
 * which the constructor fills with five help images. Skipping either pops back through the
 * navigation service or goes home, depending on the base view model's IsEtatVehicule flag.
 */
using DorbeNix.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DorbeNix.ViewModels
{
    public class IntroductionViewModel : AbstractBaseViewModel
    {
        public IntroductionViewModel(IConnectionService connectionService,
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
            IntroList = new List<string>{
            "aide_page_01.png",
            "aide_page_02.png",
            "aide_page_03.png",
            "aide_page_04.png",
            "aide_page_05.png"
            };
        }

        #region public

        /// <summary>
        /// The expression body creates a new RelayCommand on every read. The async lambda runs as
        /// an action the command does not await, so exceptions from IgnoreIntroduction are not
        /// returned to the command.
        /// </summary>
        public ICommand IgnoreIntroductionCommand => new RelayCommand(
           async () => await IgnoreIntroduction());

        List<string> _introList;
        public List<string> IntroList
        {
            get { return _introList; }
            // Set raises a change notification only when a different list reference is assigned,
            // so adding to the same list does not refresh the view.
            set { Set(() => IntroList, ref _introList, value); }
        }

        public async Task IgnoreIntroduction()
        {
            // With IsEtatVehicule set, this pops a single page. Otherwise NavigateHome from the
            // base view model decides the destination.
            if (IsEtatVehicule)
            {
                await _navigationService.GoBack();

            }
            else
            {
                await NavigateHome();

            }
        }

        #endregion
    }
}
