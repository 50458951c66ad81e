/*
 * Drives the dossier detail screens: listing a dossier's mobile photos, filtering them by
 * sub-category, deleting photos, moving a photo to another category and starting an upload.
 * Commands bound by the views call private async methods that change the shared selection state
 * (SelectedDossier, SelectedSousCategorie, SelectedPhoto, SelectedCategorie) inherited from the
 * base view model, then navigate. Refresh rebuilds the upload button state, the photo gallery and
 * the category list, and needs SelectedDossier to be set first. Broadcast boolean property
 * messages keep the upload button in step with any upload in progress.
 */
using DorbeNix.Common;
using DorbeNix.CustomTypes;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Views;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DorbeNix.ViewModels
{
    public class DossierDetailViewModel : AbstractBaseViewModel
    {
        private ItemsChangeObservableCollection<Photo> _photoList;
        private ItemsChangeObservableCollection<Photo> _photoListByCategorie;
        private bool _isVisibleUploadDossier;
        private bool _isWaitingUploadToComplete;

        public DossierDetailViewModel(IConnectionService connectionService, IAuthenticationService authenticationService, IPermissionService permissionService, INavigationService navigationService, IRemoteDossierService remoteDossierService, IDossierService dossierService, IEtatVehiculeService etatVehiculeService, IPhotoService photoService, IUploadService uploadService, ICategorieService categorieService)
            : base(connectionService, authenticationService, permissionService, navigationService, remoteDossierService, dossierService, etatVehiculeService, photoService, uploadService, categorieService)
        {
            // Listens for every PropertyChangedMessage<bool> broadcast through the default
            // messenger; UpdateBoolean filters them by property name.
            Messenger.Default.Register<PropertyChangedMessage<bool>>(this, UpdateBoolean);
        }

        private void UpdateBoolean(PropertyChangedMessage<bool> message)
        {
            // Only upload progress changes matter here, so the button state is recomputed from the
            // inherited IsUploadingDossiers flag.
            if (message.PropertyName.Equals("IsUploadingDossiers"))
            {
                RefreshUploadButton();
            }
        }

        /// <summary>
        /// Each read of a command property builds a new RelayCommand whose action awaits the
        /// matching private method.
        /// </summary>
        public ICommand OpenMainMenuCommand => new RelayCommand(async () => await OpenMainMenu());

        public ICommand PickPhotoCommand => new RelayCommand(async () => await PickPhoto());

        public ICommand DeletePhotosDossierCommand => new RelayCommand(async () => await DeletePhotosDossier());

        public ICommand DeleteAllPhotosDossierCommand => new RelayCommand(async () => await DeleteAllPhotosDossier());

        public ICommand HomePageCommand => new RelayCommand(async () => await NavigateHome());

        public ICommand DeletePhotoCommand => new RelayCommand(async () => await DeletePhoto());

        public ICommand ShowCategorieListCommand => new RelayCommand(async () => await ShowCategorieList());

        public ICommand NavigateCategorieListCommand => new RelayCommand(async () => await NavigateCategorieList());

        public ICommand UploadSelectedDossierCommand => new RelayCommand(async () => await UploadSelectedDossier());

        public ICommand SelectPhotoCommand => new RelayCommand<Photo>(async (Photo p) => await SelectPhoto(p));

        public ICommand ExpandCategorieCommand => new RelayCommand<CategoriePhoto>(async (CategoriePhoto c) => await ToggleCategorie(c));

        public ICommand SelectSousCategorieCommand => new RelayCommand<SousCategoriePhoto>(async (SousCategoriePhoto s) => await SelectSousCategorie(s));

        public ICommand PhotosCommand => new RelayCommand(async () => await Photos());

        public ICommand TakePhotoCommand => new RelayCommand(async () => await TakePhoto());

        public ItemsChangeObservableCollection<Photo> PhotoList
        {
            get
            {
                return _photoList;
            }
            set
            {
                Set(() => PhotoList, ref _photoList, value);
            }
        }

        public ItemsChangeObservableCollection<Photo> PhotoListByCategorie
        {
            get
            {
                return _photoListByCategorie;
            }
            set
            {
                Set(() => PhotoListByCategorie, ref _photoListByCategorie, value);
            }
        }

        public bool IsVisibleUploadDossier
        {
            get
            {
                return _isVisibleUploadDossier;
            }
            set
            {
                Set(() => IsVisibleUploadDossier, ref _isVisibleUploadDossier, value);
            }
        }

        public bool IsWaitingUploadToComplete
        {
            get
            {
                return _isWaitingUploadToComplete;
            }
            set
            {
                Set(() => IsWaitingUploadToComplete, ref _isWaitingUploadToComplete, value);
            }
        }

        /// <summary>
        /// Counts the dossier's PhotosAriane whose sub-category Id matches the selected one; both
        /// SelectedDossier and SelectedSousCategorie must be non-null when this is read.
        /// </summary>
        public int NbPhotoArianeBySelectedSousCategorie => SelectedDossier.PhotosAriane.Count(p => p.SousCategorie.Id == SelectedSousCategorie.Id);

        public bool ShowLabelNbPhotoArianeBySelectedSousCategorie => SelectedDossier.IsSelnetec && NbPhotoArianeBySelectedSousCategorie > 0;

        public string LabelNbPhotoArianeBySelectedSousCategorie
        {
            get
            {
                // Plural text only when the count exceeds one, so 0 and 1 both get the singular
                // text; the string begins with a space.
                if (NbPhotoArianeBySelectedSousCategorie > 1) return " photos présentes dans votre dossier de chiffrage";
                else return " photo présente dans votre dossier de chiffrage";
            }
        }

        /// <summary>
        /// Button state first, then the gallery, then the categories; BuildPhotoGallery reads
        /// SelectedDossier.PhotosMobile with no null check.
        /// </summary>
        public void Refresh()
        {
            RefreshUploadButton();
            BuildPhotoGallery();
            RefreshCategorieList();
        }

        public override async Task NavigateHome()
        {
            // Flashes the home button's opacity with a pause after each change, then empties the
            // shared photo list before the base navigation runs.
            OpacityButtonHome = ConstantList.OpacityClicked;
            await Task.Delay(ConstantList.AnimationDelay);
            OpacityButtonHome = ConstantList.OpacityDefault;
            await Task.Delay(ConstantList.AnimationDelay);
            if (PhotoList != null) PhotoList.Clear();
            await base.NavigateHome();
        }

        private void BuildPhotoGallery()
        {
            // The second OrderBy becomes the only sort key, but LINQ's sort is stable, so photos
            // keep date order within a category: A(order 2, 10:00), B(order 1, 11:00), C(order 1,
            // 09:00) gives C, B, A.
            PhotoList = new ItemsChangeObservableCollection<Photo>(SelectedDossier.PhotosMobile.OrderBy(p => p.Dateprisevue).OrderBy(p => p.Categorie.Order));
            // The by-category list is rebuilt only when a sub-category is selected, and it is
            // filtered on that sub-category's Id.
            if (SelectedSousCategorie != null) PhotoListByCategorie = new ItemsChangeObservableCollection<Photo>(SelectedDossier.PhotosMobile.FindAll(p => p.SousCategorie.Id == SelectedSousCategorie.Id).OrderBy(p => p.Dateprisevue).OrderBy(p => p.Categorie.Order));
        }

        private void RefreshUploadButton()
        {
            // Shown only for an existing dossier with at least one mobile photo, outside
            // vehicle-state mode and while no upload runs.
            IsVisibleUploadDossier = (SelectedDossier != null && SelectedDossier.PhotosMobile.Count > 0 && !IsEtatVehicule && !IsUploadingDossiers);
            // Mirrors the upload flag, so while an upload runs the waiting indicator is on and the
            // upload button is hidden.
            IsWaitingUploadToComplete = IsUploadingDossiers;
        }

        private async Task Photos()
        {
            await _navigationService.GoBack();
        }

        private async Task UploadSelectedDossier()
        {
            // The dossier is flagged and the navigation parameter is added before returning home,
            // so the destination can read the request to upload it.
            SelectedDossier.IsUploading = true;
            _navigationService.AddParameter("UploadSelectedDossier", true);
            await LoopBackHome();
        }

        private async Task DeletePhoto()
        {
            // DisplayAlert returns true for the accept button, which is labelled "NON"; keep is
            // false only when the user taps "OUI", and only then is the photo deleted.
            bool keep = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Attention", "Êtes-vous sûr de vouloir supprimer la photo ?", "NON", "OUI");
            if (!keep)
            {
                _dossierService.DeletePhoto(SelectedDossier, SelectedPhoto);

                // On retire la photo de la souscategorie
                if (SelectedDossier.IsSelnetec) SelectedSousCategorie.NbPhotosMobile--;
                // Recounts per-category totals after the deletion, then returns to the previous
                // page.
                SelectedDossier.RefreshNbPhotosByCategorie();
                await _navigationService.GoBack();
            }
        }

        private async Task OpenMainMenu()
        {
            await _navigationService.PushPopupAsync(new PopupMainMenu());
        }

        private async Task DeletePhotosDossier()
        {
            // Si dossier Selnetec, on propose de supprimer toutes les photos du dossier ou celles de la souscategorie
            if (SelectedDossier.IsSelnetec)
            {
                // With no sub-category selected a Selnetec dossier falls back to deleting every
                // photo; non-Selnetec dossiers always do.
                if (SelectedSousCategorie == null) await DeleteAllPhotosDossier();
                else await DeletePhotosDossierBySousCategorie(SelectedSousCategorie);
            }
            else await DeleteAllPhotosDossier();
        }

        private async Task DeleteAllPhotosDossier()
        {
            // Same inverted buttons as DeletePhoto: tapping "OUI" clears all photos.
            bool keep = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Attention", "Êtes-vous sûr de vouloir supprimer les photos prises pour ce véhicule ?\n\nVos photos sont conservées dans votre galerie", "NON", "OUI");
            if (!keep)
            {
                _dossierService.ClearPhotos(SelectedDossier);
                SelectedDossier.RefreshNbPhotosByCategorie();
                // Calls the base navigation directly, so the overridden animation and PhotoList
                // clearing are not run.
                await base.NavigateHome();
            }
        }

        private async Task DeletePhotosDossierBySousCategorie(SousCategoriePhoto sousCategoriePhoto)
        {
            // Tapping "OUI" clears only the photos of the given sub-category, then shows the
            // category list.
            bool keep = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Attention", "Etes-vous sûr de vouloir supprimer les photos prises pour cette catégorie ?\n\nVos photos sont conservées dans votre galerie", "NON", "OUI");
            if (!keep)
            {
                _dossierService.ClearPhotosBySousCategorie(SelectedDossier, sousCategoriePhoto);
                SelectedDossier.RefreshNbPhotosByCategorie();
                await _navigationService.NavigateTo(new CategorieListPage());
            }
        }

        private async Task SelectPhoto(Photo photo)
        {
            // Set before navigating so the detail page finds the chosen photo in the shared state.
            SelectedPhoto = photo;
            SelectedDossier.RefreshNbPhotosByCategorie();
            await _navigationService.NavigateTo(new PhotoDetailPage());
        }

        private async Task ToggleCategorie(CategoriePhoto categorie)
        {
            // Runs on the main thread because the Expanded flags drive bound UI.
            await Device.InvokeOnMainThreadAsync(() =>
            {
                this.SelectedCategorie = categorie;
                // Read before collapsing every category; otherwise the selected one would always
                // read false and could never be closed. Expanded A tapped again: all collapse, A
                // becomes false.
                var wasExpanded = this.SelectedCategorie.Expanded;
                this.CategoriePhotoList.ForEach(c => c.Expanded = false);
                this.SelectedCategorie.Expanded = !wasExpanded;
            });
        }

        private async Task SelectSousCategorie(SousCategoriePhoto sousCategorie)
        {
            this.SelectedSousCategorie = sousCategorie;
            // In category-change mode the tapped sub-category becomes the new home of
            // SelectedPhoto instead of opening a list.
            if (IsChangingCategorie)
            {
                // The selected sub-category's count rises only when the photo really moves;
                // picking its current sub-category leaves counts unchanged.
                if (SelectedPhoto.SousCategorie.Id != SelectedSousCategorie.Id) SelectedSousCategorie.NbPhotosMobile++;
                SelectedPhoto.Categorie = SelectedCategorie;
                SelectedPhoto.SousCategorie = SelectedSousCategorie;
                SelectedDossier.RefreshNbPhotosByCategorie();
                BuildPhotoGallery();
                // The mode flag is cleared before going back, and the dossier is saved on a worker
                // thread only after navigation completes.
                IsChangingCategorie = false;
                await _navigationService.GoBack();
                await Task.Run(() => _dossierService.UpdateDossier(SelectedDossier));
            }
            else
            {
                // Uses the sub-category's stored count, not a recount of PhotosMobile, to choose
                // between taking a photo and showing the list.
                if (SelectedSousCategorie.NbPhotosMobile == 0)
                {
                    // S'il n'y a pas de photo dans cette souscatégorie, on déclenche la prise de photo
                    await this.TakePhoto();
                }
                else
                {
                    // Rebuilt here so PhotoListByCategorie holds this sub-category's photos before
                    // PhotoListPage opens.
                    BuildPhotoGallery();
                    await _navigationService.NavigateTo(new PhotoListPage());
                }
            }
        }
    }
}
