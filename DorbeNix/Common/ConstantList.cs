/*
 * Holds the app's fixed values: timeouts and sizes, field length limits, web service paths, HTTP
 * header values, folder and file names, French display texts, image asset names, hex colors,
 * navigation keys, regex patterns and status codes. Most members are const, so their values are
 * copied into callers when those are compiled. The static readonly fields run their initializers
 * when the type initializes, and VersionApplication calls a platform service at that point.
 * Several entries form sets that must stay in step, such as the nine vehicle zones, their labels
 * and their thumbnails.
 */
using System;
using System.Collections.Generic;
using DorbeNix.Enums;
using DorbeNix.Interfaces;
using Xamarin.Forms;

namespace DorbeNix.Common
{
    public static class ConstantList
    {
        // technical
        public static readonly string VersionApplication = DependencyService.Get<IAppVersion>().GetVersion();
        /// <summary>
        /// Resolved once at type initialization together with VersionApplication, so the
        /// IAppVersion platform service must be registered before any readonly member here is first
        /// read.
        /// </summary>
        public static readonly string RootFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        public const string DatabaseName = "VelriVel.db";

        // size
        public const int UploadTimeout = 900000; // 15min
        public const int DossierListMaxSize = 10;
        /// <summary>
        /// The three HTTP timeouts are small plain numbers, while UploadTimeout and FtpTimeout run
        /// to thousands, so the two groups are in different units; check the consumer before mixing
        /// them.
        /// </summary>
        public const int HttpTimeout = 60;
        public const int HttpMediumTimeout = 10;
        public const int HttpQuickTimeout = 5;
        public const int FtpTimeout = 10000;
        /// <summary>
        /// 204800 is 200 × 1024, so the limit counts bytes with 1024 per kilobyte.
        /// </summary>
        public const int ImageFileMaxSize = 204800; // 200kb
        public const int ThumbnailSize = 500;
        public const int AlertDurationShort = 2;
        public const int AlertDurationLong = 3;
        public const int FooterHeight = 60;
        public const int UploadResultDelay = 3500;
        public const int ExistingDossierHeight = 42;
        /// <summary>
        /// 210 is five times ExistingDossierHeight (5 × 42), so changing one of the two changes
        /// that ratio.
        /// </summary>
        public const int ExistingDossierMaxHeight = 210;
        public const float OpacityClicked = 0.15f;
        /// <summary>
        /// A fully transparent default (0.0) against a faint 0.15 when clicked.
        /// </summary>
        public const float OpacityDefault = 0.0f;
        public const int AnimationDelay = 100;
        /// <summary>
        /// Applies only to devices whose identifier is in Model_iPhone_Old; that list is matched as
        /// exact, case-sensitive strings.
        /// </summary>
        public const int Model_iPhone_Old_StatusBarExtraHeight = 20;

        // sizes
        public const int ImmatMaxLength = 15;
        /// <summary>
        /// With ImmatMaxLength (15), an accepted plate entry is bounded to 7 through 15 characters.
        /// </summary>
        public const int ImmatMinLength = 7;
        public const int ClientMaxLength = 100;
        /// <summary>
        /// Seven characters allow readings up to 9999999.
        /// </summary>
        public const int KilometrageMaxLength = 7;
        public const int KilometrageThousandSplit = 3;
        public const int CodeAlarmeMaxLength = 10;
        public const int CommentaireMaxLength = 800;
        /// <summary>
        /// Must equal the number of entries in ZoneNameByType and the number of ZoneThumbnail
        /// constants, which is nine in both cases here.
        /// </summary>
        public const int EtatVehiculeNbZones = 9;

        // list
        public static readonly List<string> Model_iPhone_Old = new List<string> { "iPhone4,1", "iPhone5,1", "iPhone5,2", "iPhone5,3", "iPhone5,4", "iPhone6,1", "iPhone6,2" };
        /// <summary>
        /// Refers to const names declared further down, which is valid because const values are
        /// fixed at compile time; a static readonly field declared later would still be null when
        /// this initializer runs. A zone missing from this map makes an indexer lookup throw
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<EtatVehiculeZones, string> ZoneNameByType = new Dictionary<EtatVehiculeZones, string> {
            { EtatVehiculeZones.AvantGauche, ZoneAvantGaucheNameText },
            { EtatVehiculeZones.Avant, ZoneAvantNameText },
            { EtatVehiculeZones.AvantDroit, ZoneAvantDroitNameText },
            { EtatVehiculeZones.CoteDroit, ZoneCoteDroitNameText },
            { EtatVehiculeZones.ArriereDroit, ZoneArriereDroitNameText },
            { EtatVehiculeZones.Arriere, ZoneArriereNameText },
            { EtatVehiculeZones.ArriereGauche, ZoneArriereGaucheNameText },
            { EtatVehiculeZones.CoteGauche, ZoneCoteGaucheNameText },
            { EtatVehiculeZones.Toit, ZoneToitNameText }
        };

        // URL
        public const int HiddenUrlMinimumTap = 20;
        public const string AppStoreURL = "itms-apps://itunes.apple.com/app/APP_STORE_ID";

        // web service
        public const string WebServiceAuthenticatePath = "/rest/mobile/authenticate";
        /// <summary>
        /// Each path begins with a slash, so appending it to a base address that already ends in a
        /// slash gives a double slash.
        /// </summary>
        public const string WebServiceDossierPath = "/rest/mobile/dossier";
        public const string WebServiceCheckConnectionPath = "/rest/mobile/checkConnectionAndVersion";
        public const string WebServiceProduitUrlPath = "/rest/mobile/produit/url";
        public const string WebServiceRefreshTokenPath = "/rest/mobile/refreshUploaderToken";

        // Http
        public const string HttpHeaderAccept = "application/json";
        /// <summary>
        /// Same media type as the Accept value, so requests declare JSON both for the body and for
        /// the expected reply.
        /// </summary>
        public const string HttpHeaderContentType = "application/json";
        public const string HttpHeaderApplication = "ARIANE";
        public const string HttpHeaderService = "ATM";
        public const string Empty = "";
        public const string Space = " ";
        public const string ImagesFolder = "images";
        public const string ThumbnailFolder = "thumbnail";
        public const string AlbumPhotoFolder = "Raltelin";
        public const string ArianeFolder = "Ariane";
        public const string MobileFolder = "Mobile";
        /// <summary>
        /// Equals DocControlFileName plus the .temp suffix, so the two names differ only by that
        /// suffix.
        /// </summary>
        public const string DocControlFileNameTemp = "DocCtrl.json.temp";
        public const string DocControlFileName = "DocCtrl.json";

        // catégories
        public const string CategorieIdentification = "Identification";
        /// <summary>
        /// Each Categorie constant has a Json twin. The display text keeps accents and spaces,
        /// while the key is lowercase without them, e.g. État du véhicule against etatvehicule. Add
        /// both when adding a category.
        /// </summary>
        public const string CategorieIdentificationJson = "identification";
        
        /// <summary>
        /// Sub-category labels have no Json counterpart, unlike the Categorie constants.
        /// </summary>
        public const string SousCategorieVueEnsemble = "Vue d'ensemble";
        public const string SousCategorie34AVG = "3/4 AVG";
        public const string SousCategorie34AVD = "3/4 AVD";
        public const string SousCategorie34ARG = "3/4 ARG";
        public const string SousCategorie34ARD = "3/4 ARD";
        public const string SousCategoriePlaqueMineralogique = "Plaque minéralogique";
        public const string SousCategorieNumeroFrappeAFroid = "N° frappé à froid";
        public const string SousCategoriePlaqueConstructeur = "Plaque constructeur";
        public const string SousCategorieCompteurKilometrique = "Compteur kilométrique";
        public const string SousCategoriePneuAVG = "Pneu AVG";
        public const string SousCategoriePneuAVD = "Pneu AVD";
        public const string SousCategoriePneuARG = "Pneu ARG";
        public const string SousCategoriePneuARD = "Pneu ARD";

        public const string CategorieEtatVehicule = "État du véhicule";
        public const string CategorieEtatVehiculeJson = "etatvehicule";

        public const string CategorieSinistre = "Sinistre";
        public const string CategorieSinistreJson = "sinistre";
        public const string SousCategorieVueGlobalChoc = "Vue globale du choc";
        public const string SousCategorieElementEndommage = "Elément endommagé";
        
        public const string CategorieAdministratif = "Administratif";
        public const string CategorieAdministratifJson = "administratif";
        public const string SousCategorieCertificatImmatriculation = "Certificat immatriculation";

        // Format d'alerte
        public const string TwoLinesAlertFormat = "{0}\n{1}";

        // Texte retour serveur
        public const string ServerUnavailable = "Serveur momentanément indisponible.";
        /// <summary>
        /// string.Format(TwoLinesAlertFormat, ServerUnavailable, AlertRetryLater) puts the server
        /// message and this retry hint on two lines.
        /// </summary>
        public const string AlertRetryLater = "Veuillez réessayer ultérieurement.";
        
        // Titre alerte
        public const string TitleAuthenticationAlert = "Identification impossible";
        public const string TitlePhotoAlert = "Traitement impossible";

        // Contenu alerte
        public const string AlertPhotoInvalide = "Format de photo invalide.";
        public const string InternetConnexionKO = "Veuillez vérifier votre connexion internet.";
        public const string UpdateDossierKO = "Mise à jour impossible";
        /// <summary>
        /// Contains its own line break, so it shows on two lines without TwoLinesAlertFormat.
        /// </summary>
        public const string UserNotConnected = "Vous n'êtes plus connecté.\nVeuillez configurer votre application.";
        public const string LoginKO = "Veuillez vérifier votre saisie.";
        public const string VersionNumberKO = "Version invalide.";
        public const string AbonnementKO = "Votre abonnement est terminé.";

        // Photo loading
        public const string PhotoLoadingText = "Traitement d'image";

        // Warning content
        public const string WarningTitle = "Attention";
        public const string DeletePhotosDossierWarning = "Êtes-vous sûr de vouloir supprimer les photos prises pour ce véhicule ?\n\nVos photos sont conservées dans votre galerie";
        public const string DeletePhotosCategoriesDossierWarning = "Etes-vous sûr de vouloir supprimer les photos prises pour cette catégorie ?\n\nVos photos sont conservées dans votre galerie";
        
        public const string DeleteDossierWarning = "Êtes-vous sûr de vouloir supprimer votre dossier ?";
        
        public const string DeletePhotoWarning = "Êtes-vous sûr de vouloir supprimer la photo ?";
        
        public const string DeleteEtatVehiculeWarningTitle = "Suppression de l'état du véhicule";
        public const string DeleteEtatVehiculeWarning = "Êtes-vous sûr de vouloir supprimer les informations saisies pour ce véhicule ?";

        // button
        public const string Ok = "OK";
        /// <summary>
        /// Upper-case OUI and NON differ from the mixed-case SaveAndQuit and QuitNoSave (Oui, Non).
        /// A dialog result is compared as an exact string against whichever pair was shown.
        /// </summary>
        public const string Yes = "OUI";
        public const string No = "NON";

        // page
        public const string ErrorTitle = "Erreur";
        public const string UploadTitleKO = "Erreur de transfert";

        // upload message
        public const string UploadDossiersSingleOK = "1 dossier transféré avec succès.";
        public const string UploadDossiersSingleKO = "1 dossier n'a pu être envoyé.\nveuillez vérifier votre connexion avant envoi.";

        /// <summary>
        /// Singular texts carry no placeholder, while the plural ones take the count in {0}; e.g.
        /// string.Format(UploadDossiersOK, 3) gives 3 dossiers transférés avec succès.
        /// </summary>
        public const string UploadDossiersOK = "{0} dossiers transférés avec succès.";
        public const string UploadDossiersKO = "{0} dossiers n'ont pu être envoyés.\nveuillez vérifier votre connexion avant envoi.";
        public const string UploadDossiersAllKO = "Aucun dossier transféré.";

        /// <summary>
        /// {0} sits inside square brackets, so the formatted name appears bracketed and is followed
        /// by a line break.
        /// </summary>
        public const string UploadDossierOK = "Le dossier [{0}]\n a été envoyé.";
        public const string UploadDossierKO = "Le dossier [{0}]\n n'a pu être envoyé.";

        // default image
        public const string DefaultThumbnail = "default_vehicule.png";
        public const string FlagPhoto = "dossier_flag_photo.png";
        public const string FlagPhotoEmpty = "dossier_flag_photo_import.png";
        public const string FlagEtatVehicule = "dossier_flag_etat_vehicule.png";
        public const string FlagEtatVehiculeEmpty = "dossier_flag_etat_vehicule_import.png";

        // intro image
        public const string Intro_1 = "aide_page_01.png";
        public const string Intro_2 = "aide_page_02.png";
        public const string Intro_3 = "aide_page_03.png";
        public const string Intro_4 = "aide_page_04.png";
        public const string Intro_5 = "aide_page_05.png";

        // couleur
        public const string CategorieColorBlack = "#000000";
        /// <summary>
        /// Colors are hex strings in #rrggbb form that Color.FromHex can parse, and none carries an
        /// alpha channel.
        /// </summary>
        public const string CategorieColorRed = "#ef5350";
        public const string CategorieColorGreen = "#26a69a";
        public const string CategorieColorYellow = "#ffc107";
        public const string CategorieColorBlue = "#00a0d9";
        public const string ColorDarkGrey = "#b3b3b3";
        public const string ColorGrey = "#f5f5f5";
        public const string ColorWhite = "#ffffff";
        public const string ColorLightGrey = "#c3c3c3";
        public const string ColorOrange = "#ff6600";
        public const string ColorYellow = "#ffb600";

        // dossier list title
        public const string TitleDossierArianeSingleResultList = "{0} dossier importé";
        /// <summary>
        /// Unlike the Single and Multiple titles, the NoResult ones have no {0}. Passing a count to
        /// string.Format with them does no harm, because unused arguments are ignored.
        /// </summary>
        public const string TitleDossierArianeNoResultList = "Aucun dossier importé";
        public const string TitleDossierArianeMultipleResultList = "{0} dossiers importés";
        public const string TitleDossierMobileSingleResultList = "{0} dossier Raltelin Mobile";
        public const string TitleDossierMobileNoResultList = "Aucun dossier Raltelin Mobile";
        public const string TitleDossierMobileMultipleResultList = "{0} dossiers Raltelin Mobile";

        // alert titre
        public const string NoCameraAlert = "Appareil photo indisponible";

        // navigation param
        public const string NewConnectionNavigationParam = "NewConnection";
        /// <summary>
        /// Navigation keys are matched as strings, so the page that sends a key and the page that
        /// reads it must use the same constant.
        /// </summary>
        public const string UploadSelectedDossierNavigationParam = "UploadSelectedDossier";
        public const string DeleteDossierNavigationParam = "DeleteSelectedDossier";

        // Regex
        public const string AlphaNumRegex = "[a-z0-9\\s]";
        /// <summary>
        /// Lowercase only: without RegexOptions.IgnoreCase it matches any text that holds two
        /// lowercase letters followed by two digits. For example, ab12cd matches, while AB12CD and
        /// a1b2 do not.
        /// </summary>
        public const string ImmatValidationRegex = ".*[a-z]{2}[0-9]{2}.*";
        /// <summary>
        /// Not anchored, so Regex.IsMatch finds 0 followed by 6 or 7 anywhere in the text; both
        /// 0612 and 1067 match unless the caller anchors the pattern.
        /// </summary>
        public const string MobileRegex = "0[67].*";
        /// <summary>
        /// Like AlphaNumRegex, this is a one-character class, so with IsMatch it only tells whether
        /// the input holds at least one such character.
        /// </summary>
        public const string NumRegex = "[0-9]";

        /// <summary>
        /// Status codes are strings, so a server reply must be compared as text; the four values 1
        /// to 4 are distinct.
        /// </summary>
        public const string AuthenticationOK = "1";
        public const string AuthenticationKO = "2";
        public const string AuthenticationVersionKO = "3";
        public const string AuthenticationAbonnementKO = "4";

        public const string DummyPassword = "########";

        // état du véhicule card
        public const string CreateDossierEtatVehiculeLabel = "État du véhicule";
        public const string CreateDossierEtatVehiculeImage = "car.png";

        // état du véhicule description
        public const string ZoneAvantGaucheNameText = "Avant gauche";
        public const string ZoneAvantNameText = "Avant";
        public const string ZoneAvantDroitNameText = "Avant droit";
        public const string ZoneCoteDroitNameText = "Latéral droit";
        public const string ZoneArriereDroitNameText = "Arrière droit";
        public const string ZoneArriereNameText = "Arrière";
        public const string ZoneArriereGaucheNameText = "Arrière gauche";
        public const string ZoneCoteGaucheNameText = "Latéral gauche";
        public const string ZoneToitNameText = "Pavillon";

        // état pneu
        public const string UsurePneuNonPrecise = null;
        /// <summary>
        /// UsurePneuNonPrecise is null, so "not specified" is told apart from "0" only by a null
        /// check.
        /// </summary>
        public const string UsurePneu0 = "0";
        public const string UsurePneu25 = "25";
        public const string UsurePneu50 = "50";
        public const string UsurePneu75 = "75";
        public const string UsurePneu100 = "100";
        public const int UsurePneuSquareRadius = 0;
        public const int UsurePneuRoundedRadius = 5;

        // carburant
        public const string CarburantNonPrecise = null;
        /// <summary>
        /// As with tyre wear, the null value marks "not specified" separately from "0".
        /// </summary>
        public const string Carburant0 = "0";
        public const string Carburant25 = "25";
        public const string Carburant50 = "50";
        public const string Carburant75 = "75";
        public const string Carburant100 = "100";
        /// <summary>
        /// A second encoding: 1 to 4 here against 25 to 100 above, with no Bis form for 0. A stored
        /// value must be read with the same set it was written in.
        /// </summary>
        public const string Carburant25Bis = "1";
        public const string Carburant50Bis = "2";
        public const string Carburant75Bis = "3";
        public const string Carburant100Bis = "4";
        public const int CarburantSquareRadius = 0;
        public const int CarburantRoundedRadius = 5;

        // état du véhicule registration
        public const string SaveAndQuit = "Oui";
        public const string QuitNoSave = "Non";
        public const string QuitEtatVehiculeWarning = "Voulez-vous sauvegarder ?";

        // état du véhicule thumbnail
        public const string ZoneThumbnail_1 = "zone1.png";
        public const string ZoneThumbnail_2 = "zone2.png";
        public const string ZoneThumbnail_3 = "zone3.png";
        public const string ZoneThumbnail_4 = "zone4.png";
        public const string ZoneThumbnail_5 = "zone5.png";
        public const string ZoneThumbnail_6 = "zone6.png";
        public const string ZoneThumbnail_7 = "zone7.png";
        public const string ZoneThumbnail_8 = "zone8.png";
        /// <summary>
        /// One thumbnail per zone, nine in all, matching EtatVehiculeNbZones.
        /// </summary>
        public const string ZoneThumbnail_9 = "zone9.png";
    
        // value
        public const string LabelNbPhotoSingle = " photo présente dans votre dossier de chiffrage";
        /// <summary>
        /// Both labels begin with a space, so they follow a count directly; e.g. 3 +
        /// LabelNbPhotoMultiple reads 3 photos présentes dans votre dossier de chiffrage.
        /// </summary>
        public const string LabelNbPhotoMultiple = " photos présentes dans votre dossier de chiffrage";
    }
}
