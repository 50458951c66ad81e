/*
 * Signs a user in through the authentication REST client and copies the returned status, tokens
 * and codes into the static Settings. It also refreshes the product URL set from the product REST
 * client. Both methods catch every exception and only log it at debug level. As a result,
 * Authenticate signals failure by returning null, and RefreshProduitUrls signals it by leaving
 * Settings.Urls null.
 */
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Models.Dto;
using NLog;
using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;

namespace DorbeNix.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        protected readonly IAuthenticateRestClient _authenticationRestClient;
        protected readonly IProduitRestClient _produitRestClient;

        readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public AuthenticationService(IAuthenticateRestClient authenticationRestClient, IProduitRestClient produitRestClient)
        {
            _authenticationRestClient = authenticationRestClient;
            _produitRestClient = produitRestClient;
        }

        public async Task<UserStatus> Authenticate(User user, CancellationToken cancellationToken)
        {
            try
            {
                // When the submitted password equals this fixed literal, the password already held
                // in Settings is sent instead; it is read here, before Settings.Clear runs.
                if (user.Password.Equals("########"))
                {
                    user.Password = Settings.Password;
                }

                // If this call throws, the catch returns null before Clear runs, so the stored
                // settings stay as they were; a throw in any later step leaves them partly
                // rewritten.
                var userStatus = await _authenticationRestClient.Authenticate(user, cancellationToken);
                Settings.Clear();
                // Evaluated after Clear, so the result depends on what Clear leaves in
                // IsCGUAccepted and Login; it must stay before the next assignment, which
                // overwrites Login with the new user.
                Settings.IsAlreadyConnectedAndCGUAccepted = (Settings.IsCGUAccepted && user.Login.Equals(Settings.Login));
                Settings.Login = user.Login;
                Settings.Password = user.Password;

                Settings.CodeGarage = userStatus.CodeGarage;
                Settings.CodeStatus = userStatus.CodeStatut;

                // A null or empty message keeps whatever CodeStatusMessage Clear left in place.
                if (!string.IsNullOrEmpty(userStatus.CodeStatutMessage))
                {
                    Settings.CodeStatusMessage = userStatus.CodeStatutMessage;
                }

                Settings.PasswordFtp = string.Format("{0}/&{1}==", user.Login, userStatus.CodeClient);
                Settings.ArianeToken = userStatus.ArianeToken;
                Settings.Trigramme = userStatus.Trigramme;

                // The uploader token arrives as a JSON string and is parsed into an
                // UploadTokenDto; when absent, Settings.UploaderToken is not assigned.
                if (userStatus.UploaderToken != null)
                {
                    Settings.UploaderToken = JsonConvert.DeserializeObject<UploadTokenDto>(userStatus.UploaderToken);
                }
                else
                {
                    Logger.Debug("UploaderToken not received.");
                }
                return userStatus;
            }
            catch (System.Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        public async System.Threading.Tasks.Task RefreshProduitUrls(string arianeUrl)
        {
            // Cleared before the try, so Urls stays null if any step throws or if the server
            // returns an empty list.
            Settings.Urls = null;

            try
            {
                // A null or empty argument keeps the previously stored ArianeHiddenUrl.
                if (!string.IsNullOrEmpty(arianeUrl))
                {
                    Settings.ArianeHiddenUrl = arianeUrl;
                }

                await _produitRestClient.RefreshArianeUrl();
                var prodUrlMessage = await _produitRestClient.GetProduitUrls();
                if (prodUrlMessage.Urls.Count > 0)
                {
                    Settings.Urls = prodUrlMessage.Urls;
                }
                // These four are copied even when the Urls list was empty; if either REST call
                // throws, they keep their previous values.
                Settings.InitSessionUrl = prodUrlMessage.InitSessionUrl;
                Settings.UploadUrl = prodUrlMessage.UploadUrl;
                Settings.ResumeUrl = prodUrlMessage.ResumeUrl;
                Settings.SessionUrl = prodUrlMessage.SessionUrl;
            }
            catch (System.Exception ex)
            {
                Logger.Debug(ex);
            }
        }
    }
}
