namespace DorbeNix.Models
{
    /// <summary>
    /// The sign-in form, and the body of the authentication request (E2).
    /// </summary>
    public class User
    {
        public string Login { get; set; }

        public string Password { get; set; }

        public string VersionApplication { get; set; }
    }
}
