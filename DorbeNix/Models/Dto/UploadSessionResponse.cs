using System.Collections.Generic;

namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// The uploader's reply to a session request (E7, E8); errors is null when all went well.
    /// </summary>
    public class UploadSessionResponse
    {
        public List<string> errors { get; set; }

        public UploadStatusDto Status { get; set; }

        public UploadSessionDto Session { get; set; }
    }
}
