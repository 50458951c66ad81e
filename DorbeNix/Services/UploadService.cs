using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorbeNix.Common;
using DorbeNix.Exceptions;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Models.Dto;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using NLog;

namespace DorbeNix.Services
{
    /**
     * Service d'upload
     *
     * Gere l'upload des dossiers
     */
    class UploadService : IUploadService
    {
        /**
         * Instance du logger
         */
        private readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /**
         * Service des dossiers
         */
        private readonly IDossierService _dossierService;

        /**
         * Instance du client REST uploader
         */
        private readonly IUploaderRestClient _uploaderRestClient;

        /**
         * Constructeur par defaut
         *
         * @param dossierService le service de dossier
         * @param uploaderRestClient le client REST uploader
         */
        public UploadService(IDossierService dossierService, IUploaderRestClient uploaderRestClient)
        {
            //On met a jour les services
            _dossierService = dossierService;
            _uploaderRestClient = uploaderRestClient;
        }

        /**
         * Realise la construction du DTO contenant l'integralite des informations a uploader
         *
         * @param dossier le dossier a construire en DTO
         * @return l'etat des lieux a uploader
         */
        public DossierDto BuildDossierToSend(Dossier dossier)
        {
            // Building the photo entries may read a photo file from disk and write its length into
            // Photo.Size when that size is still 0.
            var photosDTO = new List<PhotoDto>();
            //On construit l'integralite des objets a upload
            foreach (var p in dossier.PhotosMobile)
                photosDTO.Add(BuildPhoto(p));

            // For a mobile dossier the first character of Code is dropped, so Code must then hold
            // at least one character or Substring throws. Empty client names become null so the
            // serializer, set to ignore defaults, leaves them out of DocCtrl.json.
            var dossierDTO = new DossierDto()
            {
                Code = dossier.DossierMobile ? dossier.Code.Substring(1) : dossier.Code,
                CodeGarage = Settings.CodeGarage,
                Selnetec = dossier.IsSelnetec,
                DossierMobile = dossier.DossierMobile,
                Immatriculation = dossier.Immatriculation,
                Nomclient = string.IsNullOrEmpty(dossier.Nomclient) ? null : dossier.Nomclient,
                Prenomclient = string.IsNullOrEmpty(dossier.Prenomclient) ? null : dossier.Prenomclient,
                DateModification = dossier.DateModification.ToString("yyyy-MM-dd HH:mm"),
                Photos = photosDTO,
                EtatVehicule = dossier.EtatVehicule != null ? new EtatVehiculeDto(dossier.EtatVehicule) : null
            };

            return dossierDTO;
        }

        /**
         * Realise l'upload d'un dossier
         *
         * Le dossier est bati avec le DTO dossier.
         * Les fichiers sont ensuite envoyes les uns a la suite des autres a l'UPLOADER
         *
         * @param dossier le dossier d'etat des lieux a uploader
         * @param cancellationToken le jeton d'annulation de l'upload
         * @throws UploaderConnectionException si erreur de connexion a l'UPLOADER
         */
        public async Task UploadDossier(Dossier dossier, CancellationToken cancellationToken)
        {
            //On construit le DTO dossier
            var dossierToSend = BuildDossierToSend(dossier);

            //On recupere le jeton UPLOADER stocke en memoire locale
            UploadTokenDto uploaderToken = Settings.UploaderToken;

            //Si le jeton n'a jamais ete recupere ou est expire
            if (uploaderToken == null || uploaderToken.Expired)
            {
                //On realise un appel pour rafraichir le jeton
                Logger.Debug("Refreshing UploaderToken...");
                // The refreshed token is written to Settings only after a non-null answer, so a
                // failed refresh leaves the stored token as it was.
                uploaderToken = await _uploaderRestClient.RefreshUploadToken(cancellationToken);


                //Si la requete est en echec
                if (uploaderToken == null)
                {
                    //On lance une exception
                    throw new UploaderConnectionException("Unable to retrieve Uploader Access token");
                }

                //On met a jour le jeton UPLOADER
                Settings.UploaderToken = uploaderToken;
            }
            else
                Logger.Debug($"Valid {uploaderToken} found");

            UploadSessionDto uploadSessionDto;

            //Si l'etat des lieux contient un jeton d'upload session
            if (dossier.UploadSessionToken != null)
            {
                // The stored token must be a GUID string, or Guid.Parse throws FormatException. A
                // session that still exists is reused as is, keeping the byte counts the server
                // already holds.
                Logger.Debug("Retrieving Upload session...");

                //On realise un appel pour recuperer les informations sur cette session
                uploadSessionDto = await _uploaderRestClient.GetUploadSession(Guid.Parse(dossier.UploadSessionToken), cancellationToken);

                //Si la session n'existe plus ou est expiree
                if (uploadSessionDto == null || uploadSessionDto.Expired)
                {
                    // An unknown or expired session is replaced by a fresh one built from the
                    // current DTO.
                    Logger.Debug($"Session expired...Initializing NEW Upload session...");

                    //On initialise une nouvelle session d'upload sur le serveur UPLOADER
                    uploadSessionDto = await _uploaderRestClient.InitUploadSession(dossierToSend, cancellationToken);

                    //Si la creation de se deroule mal
                    if (uploadSessionDto == null)
                    {
                        //On lance une exception
                        throw new UploaderConnectionException("Unable to initialize NEW Upload session");
                    }

                    //On stocke le jeton de session dans l'etat des lieux et on le met a jour
                    dossier.UploadSessionToken = uploadSessionDto.Token.ToString();
                    // The token is saved before any file is sent, so a cancel or failure in the
                    // loop below lets the next call resume this session.
                    _dossierService.UpdateDossier(dossier);
                }
            }
            //Il n'existe pas de session d'upload
            else
            {
                Logger.Debug("No session found...Initializing NEW Upload session...");

                //On initialise une nouvelle session d'upload sur le serveur UPLOADER
                uploadSessionDto = await _uploaderRestClient.InitUploadSession(dossierToSend, cancellationToken);

                //Si la creation de se deroule mal
                if (uploadSessionDto == null)
                {
                    //On lance une exception
                    throw new UploaderConnectionException("Unable to initialize NEW Upload session");
                }

                //On stocke le jeton de session dans l'etat des lieux et on le met a jour
                dossier.UploadSessionToken = uploadSessionDto.Token.ToString();
                // Saved before the first file for the same reason as above.
                _dossierService.UpdateDossier(dossier);
            }

            //On verifie que l'utilisateur n'a pas annule la requete
            cancellationToken.ThrowIfCancellationRequested();

            //On gere l'upload de l'ensemble des fichiers photos
            foreach (var photo in dossier.PhotosMobile)
            {
                //On recupere la photo dans notre objet de session
                var uploadPhoto = uploadSessionDto.Files.Find((file => photo.Nom.Equals(file.Name)));

                //Si la session n'est pas complete et si la photo n'est pas traitee
                if (uploadSessionDto.Complete == false && uploadPhoto.Complete == false)
                {
                    //Si la photo n'en est encore qu'au debut de l'upload
                    if (uploadPhoto.Remaining == uploadPhoto.ExpectedSize)
                    {
                        // Remaining equal to ExpectedSize means the server holds no byte of this
                        // file yet, so the whole file is sent. Every photo name is expected among
                        // the session's Files.
                        Logger.Debug("Uploading file [{0}]", photo.Nom);

                        //On recupere les bytes de la photo
                        byte[] photoContent = File.ReadAllBytes(photo.Url);

                        //On envoi la photo a UPLOADER
                        await _uploaderRestClient.UploadFile(photo.Nom, photoContent, uploadSessionDto.Token, cancellationToken);

                        //On verifie que l'utilisateur n'a pas annule la requete
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    //Si la photo a deja ete envoyee au moins en partie
                    else
                    {
                        // Skips the ActualSize bytes the server already has and sends the rest,
                        // with photo.Size as the total. Example: Size 500000 and ActualSize 200000
                        // send the last 300000 bytes. This lines up only if the file on disk is
                        // unchanged since the session began.
                        Logger.Debug("Resuming file [{0}]", photo.Nom);

                        //On recupere les bytes de la photo
                        byte[] photoContent = File.ReadAllBytes(photo.Url).Skip(uploadPhoto.ActualSize).ToArray();

                        //On envoi la photo a UPLOADER
                        await _uploaderRestClient.ResumeFile(photo.Nom, photo.Size, photoContent, uploadSessionDto.Token, cancellationToken);

                        //On verifie que l'utilisateur n'a pas annule la requete
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }
            }

            //On recupere le fichier de controle
            var controlFileDto = uploadSessionDto.Files.Find((file => "DocCtrl.json".Equals(file.Name)));

            //On construit le contenu du fichier DocCtrl.json
            string jsonfile = JsonConvert.SerializeObject(dossierToSend, Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            //Si la session n'est pas complete et si le fichier de controle n'est pas traite
            if (uploadSessionDto.Complete == false && controlFileDto.Complete == false)
            {
                //Si le fichier n'en est encore qu'au debut de l'upload
                if (controlFileDto.Remaining == controlFileDto.ExpectedSize)
                {
                    // The control file goes after every photo. Its bytes are the indented JSON of
                    // the same DTO in UTF-16, two bytes per char with no byte order mark, so 1000
                    // characters give 2000 bytes.
                    Logger.Debug("Uploading file [{0}]", "DocCtrl.json");

                    //On recupere les bytes du fichier
                    byte[] controlContent = Encoding.Unicode.GetBytes(jsonfile);

                    //On envoi le fichier a UPLOADER
                    await _uploaderRestClient.UploadFile("DocCtrl.json", controlContent, uploadSessionDto.Token, cancellationToken);

                    //On verifie que l'utilisateur n'a pas annule la requete
                    cancellationToken.ThrowIfCancellationRequested();
                }
                //Si le fichier a deja ete envoye au moins en partie
                else
                {
                    // The offset counts encoded bytes, so the JSON must serialize to the same text
                    // as in the interrupted attempt for the skipped prefix to line up.
                    Logger.Debug("Resuming file [{0}]", "DocCtrl.json");

                    //On recupere la taille totale du fichier
                    int controlTotalSize = Encoding.Unicode.GetBytes(jsonfile).Length;

                    //On recupere les bytes du fichier
                    byte[] controlContent = Encoding.Unicode.GetBytes(jsonfile).Skip(controlFileDto.ActualSize).ToArray();

                    //On envoi le fichier a UPLOADER
                    await _uploaderRestClient.ResumeFile("DocCtrl.json", controlTotalSize, controlContent, uploadSessionDto.Token, cancellationToken);

                    //On verifie que l'utilisateur n'a pas annule la requete
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }

            //On remet a jour le jeton de session
            dossier.UploadSessionToken = null;

            //On remet a jour l'etat des lieux vehicule
            if (dossier.EtatVehicule != null)
            {
                // Reached only after every file has been sent. A cancel or failure above throws
                // first and leaves these flags set for the next attempt.
                dossier.EtatVehicule.Modified = false;
                dossier.EtatVehicule.ToBeSent = false;
            }

            _dossierService.UpdateDossier(dossier);
        }

        /**
         * Construit un objet photo en version pretes a l'envoi
         *
         * @param itemPhoto l'objet photo en memoire
         * @return l'objet photo a envoyer a UPLOADER
         */
        private PhotoDto BuildPhoto(Photo itemPhoto)
        {
            //Si la photo n'a pas la taille en memoire
            if (itemPhoto.Size == 0)
            {
                //On met a jour les informations
                RefreshPhoto(itemPhoto);
            }

            // SousCategorie is set only when present and is otherwise left at its default, which
            // the serializer omits.
            var photoDTO = new PhotoDto()
            {
                Nom = itemPhoto.Nom,
                Categorie = itemPhoto.Categorie.Id,
                Md5 = itemPhoto.Md5,
                Dateprisevue = itemPhoto.Dateprisevue.ToString("yyyy-MM-dd HH:mm"),
                Size = itemPhoto.Size
            };

            if (itemPhoto.SousCategorie != null)
                photoDTO.SousCategorie = itemPhoto.SousCategorie.Id;

            return photoDTO;
        }

        /**
         * Met en memoire les informations sur UNE photo
         *
         * @param itemPhoto l'objet photo en memoire
         */
        private void RefreshPhoto(Photo itemPhoto)
        {
            // FileInfo.Length throws FileNotFoundException when no file exists at Url, and that
            // stops the whole upload before any request.
            itemPhoto.Size = new FileInfo(itemPhoto.Url).Length;
        }
    }
}
