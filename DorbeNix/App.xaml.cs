/*
 * Xamarin.Forms application class that wires up the app's dependencies and chooses its first
 * screen. The constructor registers data access objects, REST clients, services and view models in
 * the shared SimpleIoc default container, then sets the root page from a saved "connected and CGU
 * accepted" flag. OnStart later resolves services from that same container, so every registration
 * must be done before it runs. When the flag is set, OnStart waits for the home view model to load
 * dossiers and then opens the dossier tab. The Locator is created on first access and reused
 * afterwards.
 */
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
        private static ViewModelLocator _locator;

        public static ViewModelLocator Locator
        {
            get
            {
                // Lazy creation: the first call stores a new ViewModelLocator and every later call
                // returns that same instance.
                return _locator ?? (_locator = new ViewModelLocator());
            }
        }

        public System.Threading.CancellationTokenSource CancellationTokenSource { get; private set; }

        public App()
        {
            // The logger is set before anything else so that the constructor and the lifecycle
            // methods can log.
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
            SimpleIoc.Default.Register<IPermissionService, PermissionService>();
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
            SimpleIoc.Default.Register<IntroductionViewModel>(true);
            SimpleIoc.Default.Register<MainMenuViewModel>(true);
            SimpleIoc.Default.Register<HomeViewModel>(true);
            SimpleIoc.Default.Register<DossierDetailViewModel>(true);
            SimpleIoc.Default.Register<CategoriePhotoViewModel>(true);
            SimpleIoc.Default.Register<EtatVehiculeViewModel>(true);
          

            // Set navigation root page
            if (Common.Settings.IsAlreadyConnectedAndCGUAccepted)
            {
                // This checks the same flag that OnStart checks, so the root page matches the
                // start-up work. HomePage is shown to a returning user who has already accepted
                // the CGU, and AuthenticationPage is shown to anyone else. Wrapping the page in a
                // NavigationPage gives it a navigation stack with white bar text.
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

            // Logs the device model once the setup is finished.
            Logger.Debug("Application running on [" + Xamarin.Essentials.DeviceInfo.Model + "] device");
        }

        protected override void OnStart()
        {
            Logger.Debug("---------------------------------------App.OnStart()------------------------------------------------------");

            // Handle when your app starts
            Logger.Debug("Preparing database...");
            // Categories are refreshed on every start, whether a user is connected or not, before
            // any dossier loading happens.
            ICategorieService categorieService = SimpleIoc.Default.GetInstance<ICategorieService>();
            categorieService.RefreshCategories();


            if (Common.Settings.IsAlreadyConnectedAndCGUAccepted)
            {
                Logger.Debug("User already connected.");
                HomeViewModel homeViewModel = SimpleIoc.Default.GetInstance<HomeViewModel>();

                // Running the async load on a thread-pool task and calling Wait blocks OnStart
                // until GetDossiers has finished. This way the tab selection below uses the loaded
                // dossiers rather than a possibly empty first result.
                System.Threading.Tasks.Task.Run(async () => { await homeViewModel.GetDossiers(true); }).Wait();//Wait for dossiers to be refreshed. The initial select could have been returned empty

                //Set dossier tab by default
                homeViewModel.SelectAndShowDossierTab();
            }
            else
            {
                Logger.Debug("No user connected | CGU not yet accepted...");
            }
        }

        /// <summary>
        /// Only logs the transition. No state is saved when the app goes to sleep.
        /// </summary>
        protected override void OnSleep()
        {
            Logger.Debug("---------------------------------------App.OnSleep()------------------------------------------------------");

            // Handle when your app sleeps
        }

        /// <summary>
        /// Only logs the transition. Nothing is reloaded on resume, so dossiers are refreshed only
        /// through OnStart or other code.
        /// </summary>
        protected override void OnResume()
        {
            Logger.Debug("--------------------------------------App.OnResume()------------------------------------------------------");

            // Handle when your app resumes
        }
    }
}
