/*
 * Holds the server base address in a writable, non-readonly static field.
 */
namespace DorbeNix.Common
{
    public static class EnvironmentList
    {
        public static string ArianeUrl = "https://www.estimates-service.example";
    }
}
