using Acr.UserDialogs;
using DorbeNix.Dao;
using DorbeNix.Converters;
using DorbeNix.Interfaces;
using DorbeNix.RestClient;
using DorbeNix.Services;
using DorbeNix.ViewModels;
using DorbeNix.Views;
using Flurl.Http.Configuration;
using GalaSoft.MvvmLight.Ioc;
using NLog;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace DorbeNix
{
    public partial class App : Application
    {
        private readonly ILogger Logger;
        /// <summary>
        /// Built lazily and shared by every caller. The Locator resource declared in App.xaml is a
        /// separate object.
        /// </summary>
        private static ViewModelLocator _locator;

        public static ViewModelLocator Locator
        {
            get
            {
                return _locator ?? (_locator = new ViewModelLocator());
            }
        }

        /// <summary>
        /// This class never assigns it, so it stays null unless set elsewhere in the class.
        /// </summary>
        public System.Threading.CancellationTokenSource CancellationTokenSource { get; private set; }

        public App()
        {
            Logger = LogManager.GetCurrentClassLogger();
            InitializeComponent();

            // Register Dao
            SimpleIoc.Default.Register<IDossierDao, DossierDao>();
            SimpleIoc.Default.Register<IEtatVehiculeDao, EtatVehiculeDao>();
            SimpleIoc.Default.Register<ICategorieDao, CategorieDao>();

            // Register RestClient
            SimpleIoc.Default.Register<IFlurlClientFactory, PerBaseUrlFlurlClientFactory>();
            SimpleIoc.Default.Register<IAuthenticateRestClient, AuthenticateRestClient>();
            SimpleIoc.Default.Register<IDossierRestClient, DossierRestClient>();
            SimpleIoc.Default.Register<ICheckConnectionRestClient, CheckConnectionRestClient>();
            SimpleIoc.Default.Register<IProduitRestClient, ProduitRestClient>();
            SimpleIoc.Default.Register<IUploaderRestClient, UploaderRestClient>();

            // Register Service
            SimpleIoc.Default.Register<IConnectionService, ConnectionService>();
            SimpleIoc.Default.Register<IPermissionService, PermisssionService>();
            SimpleIoc.Default.Register<INavigationService, NavigationService>();
            SimpleIoc.Default.Register<IAuthenticationService, AuthenticationService>();
            SimpleIoc.Default.Register<IDossierService, DossierService>();
            SimpleIoc.Default.Register<IEtatVehiculeService, EtatVehiculeService>();
            SimpleIoc.Default.Register<IRemoteDossierService, RemoteDossierService>();
            SimpleIoc.Default.Register<IPhotoService, PhotoService>();
            SimpleIoc.Default.Register<IUploadService, UploadService>();
            SimpleIoc.Default.Register<ICategorieService, CategorieService>();

            // Register ViewModel
            SimpleIoc.Default.Register<AuthenticationViewModel>(true);
            // As with AuthenticationViewModel above, true makes SimpleIoc construct these view
            // models at registration. The Dao, rest client and service registrations must
            // therefore come first, or construction fails here.
            SimpleIoc.Default.Register<IntroductionViewModel>(true);
            SimpleIoc.Default.Register<MainMenuViewModel>(true);
            SimpleIoc.Default.Register<HomeViewModel>(true);
            SimpleIoc.Default.Register<DossierDetailViewModel>(true);
            SimpleIoc.Default.Register<CategoriePhotoViewModel>(true);
            SimpleIoc.Default.Register<EtatVehiculeViewModel>(true);
          

            // Set navigation root page
            if (Common.Settings.IsAlreadyConnectedAndCGUAccepted)
            {
                // Signed-in users who accepted the terms land on the home page, and all others
                // land on authentication. OnStart reads the same flag, so the root page and the
                // startup load agree.
                MainPage = new NavigationPage(new HomePage())
                {
			        BarTextColor = Color.White 
		        };
            }
            else
            {
                MainPage = new NavigationPage(new AuthenticationPage())
                {
                    BarTextColor = Color.White
                };
            }

            Logger.Debug("Application running on [" + DeviceInfo.Model + "] device");
        }

        protected override void OnStart()
        {
            Logger.Debug("---------------------------------------App.OnStart()------------------------------------------------------");

            // Handle when your app starts
            Logger.Debug("Preparing database...");
            // Refreshed on every start, signed in or not, and before the dossiers below.
            ICategorieService categorieService = SimpleIoc.Default.GetInstance<ICategorieService>();
            categorieService.RefreshCategories();

            
            if (Common.Settings.IsAlreadyConnectedAndCGUAccepted)
            {
                Logger.Debug("User already connected.");
                // Returns the singleton created during registration, so no second instance is
                // built.
                HomeViewModel homeViewModel = SimpleIoc.Default.GetInstance<HomeViewModel>();

                // Running inside Task.Run keeps the blocking Wait from deadlocking on the UI
                // synchronization context. Startup waits for the load to finish, and any exception
                // is rethrown here as an AggregateException.
                System.Threading.Tasks.Task.Run( async () => { await homeViewModel.GetDossiers(true); }).Wait();//Wait for dossiers to be refreshed. The initial select could have been returned empty

                //Set dossier tab by default
                homeViewModel.SelectAndShowDossierTab();                
            }
            else
            {
                Logger.Debug("No user connected | CGU not yet accepted...");
            }
        }

        protected override void OnSleep()
        {
            Logger.Debug("---------------------------------------App.OnSleep()------------------------------------------------------");

            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            Logger.Debug("--------------------------------------App.OnResume()------------------------------------------------------");

            // Handle when your app resumes
        }
    }
}
