using System;
using Newtonsoft.Json;

namespace DorbeNix.Models
{
    /// <summary>
    /// The uploader's access token (E6, and inside the sign-in reply), kept in the settings.
    /// </summary>
    public class UploadTokenDto
    {
        public Guid Token { get; set; }

        public DateTime ExpirationDate { get; set; }

        [JsonIgnore]
        public bool Expired => ExpirationDate <= DateTime.Now;
    }
}
