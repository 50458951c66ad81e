using System.Collections.Generic;

namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// The product URLs reply (E1): the back-office base URL by trigramme, and the uploader URLs.
    /// </summary>
    public class ProduitUrlDto
    {
        public Dictionary<string, string> Urls { get; set; }

        public string InitSessionUrl { get; set; }

        public string UploadUrl { get; set; }

        public string ResumeUrl { get; set; }

        public string SessionUrl { get; set; }
    }
}
