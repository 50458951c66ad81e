/*
 * Holds the app's persisted user and session state as static properties that read straight from
 * storage on every access, so nothing is cached and a value written anywhere is seen everywhere.
 * Strings and flags go to the Plugin.Settings key/value store, the uploader token goes there as
 * JSON, and the two passwords go to Xamarin.Essentials secure storage. Urls is the one member kept
 * only in memory. Clear resets six of the session values and leaves the rest.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Collections.Generic;
using DorbeNix.Models;
using Xamarin.Essentials;

namespace DorbeNix.Common
{
    public static class Settings
    {
        /// <summary>
        /// Each property keys the store with nameof of one of these constants, so the stored key is
        /// the constant's name, such as "TrigrammeKey", not its string value; renaming a constant
        /// therefore points the property at a new, empty key and the old value is no longer read.
        /// </summary>
        const string TrigrammeKey = "trigramme_Key";
        const string CodeGarageKey = "codeGarage_Key";
        const string CodeStatutKey = "codeStatut_Key";
        const string CodeStatutMessageKey = "codeStatutMessage_Key";
        const string ArianeUrlKey = "ariane_url_Key";
        const string ArianeHiddenUrlKey = "ariane_hidden_url_Key";
        const string ArianeTokenKey = "ariane_token_Key";
        const string UploaderTokenKey = "uploader_token_Key";
        const string InitSessionUrlKey = "init_session_url_Key";
        const string UploadUrlKey = "upload_url_Key";
        const string ResumeUrlKey = "resume_url_Key";
        const string SessionUrlKey = "session_url_Key";
        const string LoginKey = "login_Key";
        const string PasswordKey = "password_Key";
        const string FtpPasswordKey = "FTPPassword_Key";
        const string IsConnectedKey = "IsConnected_Key";
        const string IsAlreadyConnectedAndCGUAcceptedKey = "IsAlreadyConnectedAndCGUAccepted_Key";
        const string IsCGUAcceptedKey = "IsCGUAccepted_Key";

        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// Unlike every other member, Urls is not persisted: it is null until assigned and is lost
        /// when the process ends.
        /// </summary>
        public static Dictionary<string, string> Urls { get; set; }

        #region Ariane

        public static string ArianeUrl
        {
            // A key that was never written reads as string.Empty, so on a fresh install these
            // string getters return empty rather than null.
            get => AppSettings.GetValueOrDefault(nameof(ArianeUrlKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(ArianeUrlKey), value);
        }

        public static string ArianeHiddenUrl
        {
            get => AppSettings.GetValueOrDefault(nameof(ArianeHiddenUrlKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(ArianeHiddenUrlKey), value);
        }

        #endregion

        #region User/Connexion

        public static string Trigramme
        {
            get => AppSettings.GetValueOrDefault(nameof(TrigrammeKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(TrigrammeKey), value);
        }

        public static string CodeGarage
        {
            get => AppSettings.GetValueOrDefault(nameof(CodeGarageKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(CodeGarageKey), value);
        }

        public static string CodeStatus
        {
            get => AppSettings.GetValueOrDefault(nameof(CodeStatutKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(CodeStatutKey), value);
        }

        public static string CodeStatusMessage
        {
            get => AppSettings.GetValueOrDefault(nameof(CodeStatutMessageKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(CodeStatutMessageKey), value);
        }

        public static string ArianeToken
        {
            get => AppSettings.GetValueOrDefault(nameof(ArianeTokenKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(ArianeTokenKey), value);
        }

        public static UploadTokenDto UploaderToken
        {
            get
            {
                // The (string)null cast picks the string overload and makes a missing key come
                // back as null, so nothing is deserialized and the getter returns null.
                string tokenString = AppSettings.GetValueOrDefault(nameof(UploaderTokenKey), (string)null);
                if (tokenString != null)
                {
                    return JsonConvert.DeserializeObject<UploadTokenDto>(tokenString);
                }
                else
                    return null;
            }
            // Serializing a null token writes the JSON text "null", which the getter turns back
            // into null, so after Clear UploaderToken reads as null.
            set => AppSettings.AddOrUpdateValue(nameof(UploaderTokenKey), JsonConvert.SerializeObject(value));
        }

        public static string InitSessionUrl
        {
            get => AppSettings.GetValueOrDefault(nameof(InitSessionUrlKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(InitSessionUrlKey), value);
        }


        public static string UploadUrl
        {
            get => AppSettings.GetValueOrDefault(nameof(UploadUrlKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(UploadUrlKey), value);
        }

        public static string ResumeUrl
        {
            get => AppSettings.GetValueOrDefault(nameof(ResumeUrlKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(ResumeUrlKey), value);
        }

        public static string SessionUrl
        {
            get => AppSettings.GetValueOrDefault(nameof(SessionUrlKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(SessionUrlKey), value);
        }

        public static string Login
        {
            get => AppSettings.GetValueOrDefault(nameof(LoginKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(LoginKey), value);

        }

        /// <summary>
        /// The two passwords are kept in the platform's secure storage, encrypted, not in the
        /// key/value store.
        /// </summary>
        public static string Password
        {
            // .Result blocks the caller until secure storage answers; a missing entry yields null
            // and is reported as string.Empty, matching the other string getters.
            get => SecureStorage.GetAsync(nameof(PasswordKey)).Result ?? string.Empty;
            set => SetSecureValue(nameof(PasswordKey), value);
        }

        public static string PasswordFtp
        {
            get => SecureStorage.GetAsync(nameof(FtpPasswordKey)).Result ?? string.Empty;
            set => SetSecureValue(nameof(FtpPasswordKey), value);
        }

        /// <summary>
        /// Secure storage takes no null, so a null value removes the entry, as the key/value store does.
        /// </summary>
        private static void SetSecureValue(string key, string value)
        {
            if (value == null) SecureStorage.Remove(key);
            else SecureStorage.SetAsync(key, value).Wait();
        }

        public static bool IsConnected
        {
            // A flag that was never written reads as false.
            get => AppSettings.GetValueOrDefault(nameof(IsConnectedKey), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsConnectedKey), value);
        }

        public static bool IsAlreadyConnectedAndCGUAccepted
        {
            get => AppSettings.GetValueOrDefault(nameof(IsAlreadyConnectedAndCGUAcceptedKey), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsAlreadyConnectedAndCGUAcceptedKey), value);
        }

        public static bool IsCGUAccepted
        {
            get => AppSettings.GetValueOrDefault(nameof(IsCGUAcceptedKey), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsCGUAcceptedKey), value);
        }

        /// <summary>
        /// Only these six values are reset: CodeStatusMessage, Login, Password, the URL settings
        /// and the three flags keep their stored values. The null given to PasswordFtp goes through
        /// SetSecureValue, which removes its entry.
        /// </summary>
        public static void Clear()
        {
            CodeGarage = null;
            CodeStatus = null;
            ArianeToken = null;
            Trigramme = null;
            UploaderToken = null;
            PasswordFtp = null;
        }
        #endregion
    }
}
