using System.Collections.Generic;

namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// The uploader's reply to a file sent (E9, E10); errors is null when all went well.
    /// </summary>
    public class UploadFileResponse
    {
        public List<string> errors { get; set; }

        public UploadStatusDto Status { get; set; }

        public UploadSessionDto Session { get; set; }
    }
}
