/*
 * Exposes each view model as a property that resolves it from the MvvmLight SimpleIoc default
 * container on every read. GetInstance without a key returns the same cached default instance each
 * time, so repeated reads share one object.
 */
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Services;
using GalaSoft.MvvmLight.Ioc;

namespace DorbeNix.ViewModels
{
    /// <summary>
    /// Holds no state of its own; each view model type must be registered in SimpleIoc.Default
    /// before its property is first read, otherwise GetInstance throws.
    /// </summary>
    public class ViewModelLocator
    {

        public AuthenticationViewModel AuthenticationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AuthenticationViewModel>();
            }
        }

        public IntroductionViewModel IntroductionViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IntroductionViewModel>();
            }
        }

        public MainMenuViewModel MainMenuViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MainMenuViewModel>();
            }
        }

        public HomeViewModel HomeViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<HomeViewModel>();
            }
        }

        public DossierDetailViewModel DossierDetailViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<DossierDetailViewModel>();
            }
        }

        public CategoriePhotoViewModel CategoriePhotoViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CategoriePhotoViewModel>();
            }
        }

        public EtatVehiculeViewModel EtatVehiculeViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EtatVehiculeViewModel>();
            }
        }

    }
}
