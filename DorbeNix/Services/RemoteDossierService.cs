/*
 * Synchronises the local Ariane dossiers with the list returned by the dossier REST client.
 * GetDossiers fetches that list into the RemoteDossierList field, then runs WriteDossiers on a
 * thread-pool task. WriteDossiers matches local and remote dossiers by code and rebuilds each
 * remote one through BuildDossier. It adds or updates each rebuilt dossier, then deletes the local
 * Ariane dossiers the remote list no longer contains. BuildDossier keeps the local id, photos and
 * a pending vehicle state, and takes everything else from the remote copy.
 */
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DorbeNix.Services
{
    public class RemoteDossierService : IRemoteDossierService
    {

        public readonly IDossierService _dossierService;
        protected readonly IDossierRestClient _dossierRestClient;
        protected readonly ICategorieService _categorieService;

        /// <summary>
        /// Shared between GetDossiers and WriteDossiers; it holds the last fetched list and starts
        /// empty.
        /// </summary>
        private List<RemoteDossier> RemoteDossierList = new List<RemoteDossier>();

        public RemoteDossierService(IDossierService dossierService, IDossierRestClient dossierRestClient, ICategorieService categorieService)
        {
            _dossierRestClient = dossierRestClient;
            _dossierService = dossierService;
            _categorieService = categorieService;
        }

        public async Task<List<RemoteDossier>> GetDossiers()
        {
            RemoteDossierList = new List<RemoteDossier>(await _dossierRestClient.GetDossiers());
            await WriteDossiers();
            return RemoteDossierList;
        }

        /// <summary>
        /// Works on whatever RemoteDossierList holds; if called before any GetDossiers, the list is
        /// empty and CleanDossiers deletes every local Ariane dossier.
        /// </summary>
        public async Task WriteDossiers()
        {
            await Task.Run(() =>
            {
                List<Dossier> dossiers = _dossierService.GetAllDossierAriane();
                foreach (var remoteDossier in RemoteDossierList)
                {
                    // Codes are matched as strings, with the remote code converted by ToString;
                    // the first match wins.
                    Dossier existingDossier = dossiers.FirstOrDefault(dossier => dossier.Code.Equals(remoteDossier.Code.ToString()));
                    if (existingDossier == null)
                    {
                        AddDossier(remoteDossier, existingDossier);
                    }
                    else
                    {
                        UpdateDossier(remoteDossier, existingDossier);
                    }
                }
                // Uses the list read before the loop, so dossiers just added are not in it and
                // cannot be deleted here.
                CleanDossiers(dossiers);
            });

        }


        private void CleanDossiers(List<Dossier> dossiers)
        {
            for (int i = 0; i < dossiers.Count; i++)
            {
                var dossier = dossiers[i];
                if (!RemoteDossierList.Any(d => d.Code.ToString().Equals(dossier.Code)))
                {
                    _dossierService.DeleteDossier(dossier);
                }
            }
        }

        private void UpdateDossier(RemoteDossier remoteDossier, Dossier existingDossier)
        {
            var dossier = BuildDossier(remoteDossier, existingDossier);
            _dossierService.UpdateDossier(dossier);

        }

        private void AddDossier(RemoteDossier remoteDossier, Dossier existingDossier)
        {
            // Here existingDossier is always null, so the new dossier gets Id 0, NbPhotosMobile 0
            // and an empty Photos list.
            var dossier = BuildDossier(remoteDossier, existingDossier);
            _dossierService.AddDossier(dossier);
            CreateFolder(dossier);
        }

        private Dossier BuildDossier(RemoteDossier remoteDossier, Dossier existingDossier) {

            // The existing Photos list instance is reused rather than copied, so the RemoveAll and
            // AddRange below change the existing dossier's list too; DossierMobile is always false
            // for dossiers built here.
            Dossier dossier = new Dossier
            {
                Id = existingDossier != null ? existingDossier.Id : 0,
                Code = remoteDossier.Code.ToString(),
                CodeGarage = Settings.CodeGarage,
                DateModification = remoteDossier.DateCreation,
                NbPhotosAriane = remoteDossier.NbPhotos,
                NbPhotosMobile = existingDossier != null ? existingDossier.PhotosMobile.Count : 0,
                Immatriculation = remoteDossier.Vehicule.Immatriculation,
                Marque = remoteDossier.Vehicule.Marque,
                GroupeModel = remoteDossier.Vehicule.GroupeModele,
                Photos = existingDossier != null ? existingDossier.Photos : new List<Photo>(),
                DossierMobile = false,               
                Nomclient = remoteDossier.Client != null ? remoteDossier.Client.Nom : string.Empty,
                Prenomclient = remoteDossier.Client != null ? remoteDossier.Client.Prenom : string.Empty,
                TelephoneFixe = remoteDossier.Client != null ? remoteDossier.Client.TelephoneFixe : string.Empty,
                TelephonePortable = remoteDossier.Client != null ? remoteDossier.Client.TelephonePortable : string.Empty,
                IsSelnetec = remoteDossier.Selnetec
            };

            dossier.EtatVehicule = BuildEtatVehicule(remoteDossier, existingDossier);

            if (dossier.IsSelnetec)
            {
                // For Selnetec dossiers the unnamed photos are rebuilt from the remote categories:
                // old ones without a Nom are removed, named ones are kept and new unnamed ones are
                // appended.
                if (dossier.Photos == null)
                {
                    dossier.Photos = new List<Photo>();
                }
                else
                {
                    dossier.Photos.RemoveAll(p => string.IsNullOrEmpty(p.Nom));

                }
                dossier.Photos.AddRange(BuildDummyPhotosAriane(remoteDossier.CategoriePhotos));
            }

            dossier.LibelleGroupeModeleMarque = string.Format("{0} {1}", dossier.Marque, dossier.GroupeModel);
            // Example: Marque "ABCDEFG" and GroupeModel "HIJKLMNOP" give 17 characters, truncated
            // to "ABCDEFG HIJKLMN..."; a label of 15 characters or fewer is kept as is.
            if (dossier.LibelleGroupeModeleMarque.Length > 15)
            {
                dossier.LibelleGroupeModeleMarqueTruncated = dossier.LibelleGroupeModeleMarque.Substring(0, 15) + "...";
            }
            else {
                dossier.LibelleGroupeModeleMarqueTruncated= dossier.LibelleGroupeModeleMarque;

            }
            // Both names blank gives "-"; otherwise, e.g., an empty Prenomclient and a Nomclient
            // of "X" give " X", which is trimmed to "X".
            if (string.IsNullOrWhiteSpace(dossier.Nomclient) && string.IsNullOrWhiteSpace(dossier.Prenomclient))
            {
                dossier.FullName = "-";
            } else
            {
                dossier.FullName = string.Format("{0} {1}", dossier.Prenomclient, dossier.Nomclient).Trim();
            }
           

            return dossier;


        }

        /// <summary>
        /// Creates one Photo with no Nom per counted slot of each sub-category, e.g. sub-categories
        /// with NbPhotos 2 and 3 yield 5 photos; a count of 0 adds none.
        /// </summary>
        private List<Photo> BuildDummyPhotosAriane(List<CategoriePhotoJson> categoriePhotoJsons)
        {
            List<Photo> result = new List<Photo>();
            categoriePhotoJsons.ForEach(c =>
                                c.SousCategories.ForEach(s =>
                                {
                                    for (int i = 0; i < s.NbPhotos; i++)
                                    {
                                        Photo p = new Photo
                                        {
                                            Categorie = new CategoriePhoto(c),
                                            SousCategorie = new SousCategoriePhoto(s),
                                           
                                        };
                                        result.Add(p);
                                    }
                                }));
            return result;
        }

       

        private EtatVehicule BuildEtatVehicule(RemoteDossier remoteDossier, Dossier existingDossier)
        {
            // A local vehicle state flagged ToBeSent is kept over the remote one; any other local
            // state is replaced.
            if(existingDossier != null && existingDossier.EtatVehicule != null && existingDossier.EtatVehicule.ToBeSent)
            {
                // Reattaches each zone's EtatVehicule back-reference to the kept instance.
                for (int i = 0; i < existingDossier.EtatVehicule.Zones.Count; i++)
                {
                    Zone zone = existingDossier.EtatVehicule.Zones[i];
                    zone.EtatVehicule = existingDossier.EtatVehicule;
                }


                return existingDossier.EtatVehicule;
            } else
            {
                // Built from the remote state and marked as neither modified nor pending.
                EtatVehicule etatVehicule = new EtatVehicule(remoteDossier.EtatVehicule)
                {
                    Modified = false,
                    ToBeSent = false
                };
                return etatVehicule;
            }
        }

      
        /// <summary>
        /// Directory.CreateDirectory does nothing if the folder already exists and creates any
        /// missing parent folders.
        /// </summary>
        public void CreateFolder(Dossier dossier)
        {
            Directory.CreateDirectory(dossier.Path);
        }
    }
}
