namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// The status part of the uploader's replies.
    /// </summary>
    public class UploadStatusDto
    {
        public string Message { get; set; }
    }
}
