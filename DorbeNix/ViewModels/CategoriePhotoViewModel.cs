/*
 * Lets the user pick one of four fixed categories for the selected photo and shows how many of the
 * dossier's photos fall in each. CategorieList rebuilds its counts from SelectedDossier on every
 * read. SelectCategorie takes an entry from that list by index and either retags a photo already
 * in the dossier or, when IsChangingCategorie is false, adds the photo to the dossier. Both paths
 * end by saving the dossier through the dossier service.
 */
using DorbeNix.CustomTypes;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Views;
using GalaSoft.MvvmLight.Command;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Windows.Input;

namespace DorbeNix.ViewModels
{
    public class CategoriePhotoViewModel : AbstractBaseViewModel
    {
        #region VARIABLES
        private bool _isUploadingSelectedDossier;
        readonly string _rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        #endregion

        #region GETTERS AND SETTERS
        /// <summary>
        /// Set raises a property change only when the new value differs from the stored one.
        /// </summary>
        public bool IsUploadingSelectedDossier
        {
            get => _isUploadingSelectedDossier;
            set => Set(() => IsUploadingSelectedDossier, ref _isUploadingSelectedDossier, value);
        }

        /// <summary>
        /// A new list is built on every read from the dossier's current photos, so counts are
        /// always current but item instances differ between reads.
        /// </summary>
        public ItemsChangeObservableCollection<CategoriePhoto> CategorieList
        {
            get
            {
                // The loop reads SelectedDossier and its Photos directly, so both must be
                // non-null; with no photos all four counts stay at zero.
                int nbPhotos1 = 0, nbPhotos2 = 0, nbPhotos3 = 0, nbPhotos4 = 0;

                // Count pictures in every categories
                foreach (var photo in SelectedDossier.Photos)
                {
                    // Photos whose category id is outside 1 to 4 are counted in no category.
                    switch (photo.CategorieId)
                    {
                        // For photos with category ids 1, 1 and 3, the counts end as 2, 0, 1 and
                        // 0.
                        case 1:
                            nbPhotos1++;
                            break;
                        case 2:
                            nbPhotos2++;
                            break;
                        case 3:
                            nbPhotos3++;
                            break;
                        case 4:
                            nbPhotos4++;
                            break;
                    }
                }

                // Order matters: SelectCategorie reads this list by index, so index 0 is id 1 and
                // so on up to index 3 for id 4.
                return new ItemsChangeObservableCollection<CategoriePhoto>
                {
                    new CategoriePhoto(){
                        Id = 1,
                        Name = "Identification",
                        NbPhotosMobile = nbPhotos1
                    },
                    new CategoriePhoto(){
                        Id = 2,
                        Name = "État du véhicule",
                        NbPhotosMobile = nbPhotos2
                    },
                    new CategoriePhoto(){
                        Id = 3,
                        Name = "Sinistre",
                        NbPhotosMobile = nbPhotos3
                    },
                    new CategoriePhoto(){
                        Id = 4,
                        Name = "Administratif",
                        NbPhotosMobile = nbPhotos4
                    }
                };
            }
        }
        #endregion

        #region COMMANDS
        /// <summary>
        /// Each read of a command property builds a new RelayCommand around the private method it
        /// wraps.
        /// </summary>
        public ICommand AddPhotoCommand
        {
            get { return new RelayCommand(async () => await AddPhoto()); }
        }

        public ICommand PhotosCommand
        {
            get { return new RelayCommand(async () => await Photos()); }
        }

        public ICommand ShowCategorieListCommand
        {
            get { return new RelayCommand(async () => await ShowCategorieList()); }
        }

        public ICommand SelectCategorie1Command
        {
            // Indexes are zero-based, so command 1 selects index 0, which is category id 1.
            get { return new RelayCommand(async () => await SelectCategorie(0)); }
        }

        public ICommand SelectCategorie2Command
        {
            get { return new RelayCommand(async () => await SelectCategorie(1)); }
        }

        public ICommand SelectCategorie3Command
        {
            get { return new RelayCommand(async () => await SelectCategorie(2)); }
        }

        public ICommand SelectCategorie4Command
        {
            get { return new RelayCommand(async () => await SelectCategorie(3)); }
        }
        #endregion

        #region CONSTRUCTORS
        public CategoriePhotoViewModel(IConnectionService connectionService, IAuthenticationService authenticationService,
            IPermissionService permissionService, INavigationService navigationService, IRemoteDossierService remoteDossierService,
            IDossierService dossierService, IEtatVehiculeService etatVehiculeService, IPhotoService photoService,
            IUploadService uploadService, ICategorieService categorieService) : base(connectionService, authenticationService,
            permissionService, navigationService, remoteDossierService, dossierService, etatVehiculeService, photoService,
            uploadService, categorieService)
        { }
        #endregion

        #region COMMANDS
        private async System.Threading.Tasks.Task AddPhoto()
        {
            await TakePhoto();
        }

        private async System.Threading.Tasks.Task Photos()
        {
            // In vehicle condition mode, goes back through every photo list and category page
            // until a different page is on top.
            if (IsEtatVehicule)
            {
                // Go back until leaving the photo pages
                do
                {
                    // The body runs before the test, so at least one page is popped even when the
                    // current page is neither kind; the loop ends at the first page that is
                    // neither a photo list nor a category list.
                    await _navigationService.GoBack();
                }
                while (_navigationService.GetCurrentPage() is PhotoListPage || _navigationService.GetCurrentPage() is CategorieListPage);
            }
            else
            {
                // Navigate
                await _navigationService.NavigateTo(new PhotoListPage());
            }
        }

        /// <summary>
        /// Only indexes 0 to 3 are valid, and the four commands pass exactly these; any other index
        /// makes the list indexer throw. For example, index 2 assigns the entry with id 3, named
        /// Sinistre, together with its count as read at that moment.
        /// </summary>
        private async System.Threading.Tasks.Task SelectCategorie(int categorieIndex)
        {
            // Close popup
            await ClosePopup(false);

            // Affect selectedPhoto
            SelectedPhoto.Categorie = CategorieList[categorieIndex];

            // If only categorie changed
            if (IsChangingCategorie)
            {
                // Clearing the flag makes the next selection treat its photo as new and add it to
                // the dossier.
                IsChangingCategorie = false;
            }
            // Else if new photo
            else
            {
                // The photo list and the dossier's mobile count grow together, so the stored count
                // matches the added photo.
                SelectedDossier.Photos.Add(SelectedPhoto);
                SelectedDossier.NbPhotosMobile++;
            }
            
            // Save
            _dossierService.UpdateDossier(SelectedDossier);
        }

        #endregion
    }
}
