using System.Collections.Generic;

namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// A dossier as it is uploaded: the content of DocCtrl.json and of the upload session request.
    /// DateModification is "yyyy-MM-dd HH:mm".
    /// </summary>
    public class DossierDto
    {
        public string Code { get; set; }

        public string CodeGarage { get; set; }

        public string Immatriculation { get; set; }

        public string Nomclient { get; set; }

        public string Prenomclient { get; set; }

        public string DateModification { get; set; }

        public bool Selnetec { get; set; }

        public bool DossierMobile { get; set; }

        public List<PhotoDto> Photos { get; set; }

        public EtatVehiculeDto EtatVehicule { get; set; }
    }
}
