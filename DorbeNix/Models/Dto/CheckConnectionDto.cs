namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// The connection and version check reply (E4).
    /// </summary>
    public class CheckConnectionDto
    {
        public bool ConnectionOk { get; set; }

        public string Message { get; set; }
    }
}
