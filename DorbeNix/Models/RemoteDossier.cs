using System;
using System.Collections.Generic;
using DorbeNix.Models.Dto;

namespace DorbeNix.Models
{
    /// <summary>
    /// A dossier of the back-office, as the dossier list (E5) sends it.
    /// </summary>
    public class RemoteDossier
    {
        /// <summary>
        /// Key of the dossier in the back-office.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an absent date reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime DateCreation { get; set; }

        public int NbPhotos { get; set; }

        public bool Selnetec { get; set; }

        /// <summary>
        /// Stays null, not empty, when the list sends no categories.
        /// </summary>
        public List<CategoriePhotoJson> CategoriePhotos { get; set; }

        public EtatVehiculeDto EtatVehicule { get; set; }

        public RemoteVehicule Vehicule { get; set; }

        public RemoteClient Client { get; set; }

        public class RemoteVehicule
        {
            public string Immatriculation { get; set; }

            public string GroupeModele { get; set; }

            public string Marque { get; set; }
        }

        public class RemoteClient
        {
            public string Nom { get; set; }

            public string Prenom { get; set; }

            public string TelephoneFixe { get; set; }

            public string TelephonePortable { get; set; }
        }
    }
}
