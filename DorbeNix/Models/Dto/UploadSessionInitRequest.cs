namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// The body of the upload session request (E8).
    /// </summary>
    public class UploadSessionInitRequest
    {
        public UploadSessionInitRequest(DossierDto dossier)
        {
            Dossier = dossier;
        }

        public DossierDto Dossier { get; set; }
    }
}
