namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// The authentication reply (E2). UploaderToken holds the JSON of an UploadTokenDto; Trigramme
    /// is set by the client to the product that answered.
    /// </summary>
    public class UserStatus
    {
        public string CodeStatut { get; set; }

        public string CodeStatutMessage { get; set; }

        public string CodeGarage { get; set; }

        public string CodeClient { get; set; }

        public string ArianeToken { get; set; }

        public string UploaderToken { get; set; }

        public string Trigramme { get; set; }
    }
}
